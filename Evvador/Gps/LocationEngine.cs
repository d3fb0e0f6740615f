using System;
using Evvador.Interfaces;
using System.Runtime.CompilerServices;
using Evvador.RIL;
using Evvador.Nullables;

namespace Evvador.Gps
{
    /// <summary>
    /// Merges GPS events and periodic cell-tower lookups into one LocationChanged stream. Each
    /// property change is published to observers unless the engine is paused.
    /// </summary>
    public class LocationEngine : ILocationEngine, IPublisher<ILocationObserver>, IDisposable, IConfigObserver
    {
        public event LocationChangedEventHandler LocationChanged;

        public LocationEngine()
            : this(IoC.Resolve<IConfigEventPublisher>(), IoC.Resolve<ICellTowerInfoGeocoder>(), IoC.Resolve<ILogger>(), IoC.Resolve<IGpsProvider>())
        {
        }

        private ILocation m_location = Evvador.Location.Empty;
        private double m_speed;
        private double m_bearing;
        private string m_deviceName;
        private GpsDeviceState m_deviceState;
        private GpsFixState m_fixState;
        private ICellTowerInfo m_cellTowerInfo = CellTowerInfo.Empty;
        private bool m_paused;
        private IGpsProvider m_gpsProvider;
        private ICellTowerInfoGeocoder m_cellTowerGeocoder;
        private ILogger m_logger = NullLogger.Instance;
        private IConfigEventPublisher m_configPublisher;
        private System.Threading.Timer m_rilPollTimer;
        /// <summary>
        /// Stays null until the first ConfigChanged. StartGps, the GpsSettings setter and the poll
        /// timer all read members of it, so ConfigChanged must run before any of them.
        /// </summary>
        private IGpsSettings m_gpsSettings = null;

        public LocationEngine(IConfigEventPublisher configPublisher, ICellTowerInfoGeocoder cellTowerGeocoder, ILogger logger, IGpsProvider gpsProvider)
            : base()
        {
            m_logger = logger;
            m_cellTowerGeocoder = cellTowerGeocoder;
            m_gpsProvider = gpsProvider;
            // Provider events are forwarded from construction onward, before any configuration
            // arrives.
            AddGpsEventHandlers();
            m_configPublisher = configPublisher;
            m_configPublisher.AddObserver(this);
        }


        public void AddObserver(ILocationObserver observer)
        {
            // Removal works with a new delegate because delegates for the same method and target
            // compare equal.
            LocationChanged += new LocationChangedEventHandler(observer.LocationChanged);
        }

        public void RemoveObserver(ILocationObserver observer)
        {
            LocationChanged -= new LocationChangedEventHandler(observer.LocationChanged);
        }

        private void AddGpsEventHandlers()
        {
            m_gpsProvider.PositionChanged += new EventHandler<PositionEventArgs>(PositionChanged);
            m_gpsProvider.SpeedChanged += new EventHandler<SpeedEventArgs>(SpeedChanged);
            m_gpsProvider.BearingChanged += new EventHandler<BearingEventArgs>(BearingChanged);
            m_gpsProvider.DeviceStateChanged += new EventHandler<StateEventArgs>(DeviceStateChanged);
            m_gpsProvider.DeviceDetected += new EventHandler<DeviceEventArgs>(DeviceDetected);
            m_gpsProvider.FixObtained += new EventHandler<EventArgs>(FixObtained);
            m_gpsProvider.FixLost += new EventHandler<EventArgs>(FixLost);
        }

        private void RemoveGpsEventHandlers()
        {
            m_gpsProvider.PositionChanged -= new EventHandler<PositionEventArgs>(PositionChanged);
            m_gpsProvider.SpeedChanged -= new EventHandler<SpeedEventArgs>(SpeedChanged);
            m_gpsProvider.BearingChanged -= new EventHandler<BearingEventArgs>(BearingChanged);
            m_gpsProvider.DeviceStateChanged -= new EventHandler<StateEventArgs>(DeviceStateChanged);
            m_gpsProvider.DeviceDetected -= new EventHandler<DeviceEventArgs>(DeviceDetected);
            m_gpsProvider.FixObtained -= new EventHandler<EventArgs>(FixObtained);
            m_gpsProvider.FixLost -= new EventHandler<EventArgs>(FixLost);
        }

        public void StartGps()
        {
            if (IsRunning || m_gpsSettings.Disabled) // Can be started even when not configured
                return;

            m_gpsProvider.Start(m_gpsSettings);
        }

        public void StopGps()
        {
            if (IsRunning)
                m_gpsProvider.Stop();
        }

        public void Detect()
        {
            m_gpsProvider.Detect();
        }


        public bool IsRunning { get { return m_gpsProvider.IsStarted; } }

        public IGpsSettings GpsSettings
        {
            get { return m_gpsSettings; }
            // Assigning settings immediately tries to start the GPS.
            set { m_gpsSettings = value; StartGps(); }
        }


        private void DeviceStateChanged(object sender, StateEventArgs e)
        {
            DeviceState = e.State;
        }

        private void BearingChanged(object sender, BearingEventArgs e)
        {
            Bearing = e.DecimalDegrees;
        }

        private void SpeedChanged(object sender, SpeedEventArgs e)
        {
            Speed = e.Speed;
        }

        private void PositionChanged(object sender, PositionEventArgs e)
        {
            Location = e.Location;
        }

        private void DeviceDetected(object sender, DeviceEventArgs e)
        {
            DeviceName = e.DeviceName;
        }

        private void FixObtained(object sender, EventArgs e)
        {
            FixState = GpsFixState.Obtained;
        }
        private void FixLost(object sender, EventArgs e)
        {
            FixState = GpsFixState.Lost;
        }

        public void ConfigChanged(object sender, ConfigEventArgs e)
        {
            this.m_gpsSettings = e.Config.GpsSettings;
            // Each config change replaces the poll timer, and the old timer is disposed so only
            // one keeps polling. The first tick comes after one second, then every
            // CellTowerPollInterval milliseconds; for example, 30000 polls every 30 s.
            System.Threading.TimerCallback callBack = new System.Threading.TimerCallback(ProcessRilTimer);
            if (m_rilPollTimer != null)
                m_rilPollTimer.Dispose();
            m_rilPollTimer = new System.Threading.Timer(callBack, null, TimeSpan.FromSeconds(1),
                TimeSpan.FromMilliseconds(m_gpsSettings.CellTowerPollInterval));
            // GPS starts only when configured. Until then, the cell tower alone supplies the
            // location.
            if (m_gpsSettings.IsConfigured)
                StartGps();
        }

        private  void ProcessRilTimer(object state)
        {
            // Runs on a timer thread. The cell tower is used whenever GPS is unconfigured or has
            // no valid fix.
            if (!m_gpsSettings.IsConfigured || FixState != GpsFixState.Obtained)
                LocationFromCellTower();
        }

        private  void LocationFromCellTower()
        {
            try
            {
                ICellTowerInfo newCellTowerInfo = RIL.RIL.GetCellTowerInfo();
                // For an unchanged tower, the last location is published again with the current
                // time instead of being geocoded again. While there is none yet (the tower gave no
                // coordinate), nothing is published.
                if (!newCellTowerInfo.Equals(m_cellTowerInfo))
                {
                    // Stored even when geocoding gives no coordinate. The next tick then sees the
                    // same tower and only republishes the previous location.
                    m_cellTowerInfo = newCellTowerInfo;
                    ICoordinate coordinate = m_cellTowerGeocoder.Geocode(newCellTowerInfo);
                    if (!coordinate.IsNull)
                        Location = new CellTowerLocation(coordinate, m_cellTowerInfo, DateTime.Now);
                }
                else if (!m_location.IsNull)
                {
                    m_location.Date = DateTime.Now;
                    OnLocationChanged(new LocationChangedEventArgs(m_location));
                }
            }
            catch (Exception exc)
            {
                // Logged and swallowed, so a failed radio read or geocode never escapes the timer
                // callback.
                m_logger.Log(exc);
            }
        }

        public void Dispose()
        {
            // The timer goes first, and handlers are detached before the provider stops, so
            // nothing is published during teardown.
            if (m_rilPollTimer != null)
                m_rilPollTimer.Dispose();
            RemoveGpsEventHandlers();
            m_configPublisher.RemoveObserver(this);
            m_gpsProvider.Stop();
            m_gpsProvider.Dispose();
            m_gpsProvider = null;
        }

        protected virtual void OnLocationChanged(LocationChangedEventArgs e)
        {
            // While paused, fields still update but nothing is published, and nothing is replayed
            // on resume.
            if (LocationChanged != null && !m_paused)
                LocationChanged(this, e);
        }

        public virtual bool Paused { get { return m_paused; } set { m_paused = value; } }
        public ILocation Location
        {
            get { return m_location; }
            private set
            {
                m_location = value;
                // A null location is stored but not published.
                if (value.IsNull) return;
                OnLocationChanged(new LocationChangedEventArgs(value));
            }
        }
        public double Speed
        {
            get { return m_speed; }
            private set
            {
                m_speed = value;
                // Each kind of change is published on its own. The constructor overload chosen by
                // the argument type tells observers which kind it was.
                OnLocationChanged(new LocationChangedEventArgs(value));
            }
        }
        public double Bearing
        {
            get { return m_bearing; }
            private set
            {
                m_bearing = value;
                OnLocationChanged(new LocationChangedEventArgs(LocationChangedItem.Bearing, value));
            }
        }
        public string DeviceName
        {
            get { return m_deviceName; }
            private set
            {
                m_deviceName = value;
                OnLocationChanged(new LocationChangedEventArgs(value));
            }
        }
        public GpsDeviceState DeviceState
        {
            get { return m_deviceState; }
            private set
            {
                m_deviceState = value;
                OnLocationChanged(new LocationChangedEventArgs(value));
            }
        }
        public GpsFixState FixState
        {
            get { return m_fixState; }
            private set
            {
                m_fixState = value;
                OnLocationChanged(new LocationChangedEventArgs(value));
            }
        }
    }
}
