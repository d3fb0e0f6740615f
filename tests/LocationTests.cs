using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Evvador.Google;
using Evvador.Gps;
using Evvador.Interfaces;
using Evvador.Managers;
using Evvador.Presenters;
using Evvador.Presenters.Interfaces;
using Evvador.Web;
using Xunit;

namespace Evvador.Tests
{
    // Shares the phone stand-in's folder (EVVADOR_PHONE) with SmsTests.
    [Collection("IoC")]
    public class LocationTests : IDisposable
    {
        private const string GmmUrl = "http://127.0.0.1:8103/www.google.com/glm/mmap";
        private WebServer m_web;
        private Recorder m_recorder = new Recorder();
        private FakePublisher m_publisher = new FakePublisher();
        private FakeGpsProvider m_provider = new FakeGpsProvider();

        public LocationTests()
        {
            Phone.UseTemporaryFolder();
        }

        public void Dispose()
        {
            if (m_web != null)
                m_web.Stop();
        }

        private void StartWeb()
        {
            m_web = WebServer.Start(8103, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));
        }

        private LocationEngine StartEngine(ICellTowerInfoGeocoder geocoder, GpsSettings gps)
        {
            LocationEngine engine = new LocationEngine(m_publisher, geocoder, m_recorder, m_provider);
            engine.AddObserver(m_recorder);
            gps.CellTowerPollInterval = 100;
            m_publisher.Publish(gps);
            return engine;
        }

        private static void WriteCell(uint country, uint network, uint area, uint cell)
        {
            File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("EVVADOR_PHONE"), "cell.txt"),
                string.Format("country={0}\nnetwork={1}\narea={2}\ncell={3}\n", country, network, area, cell));
        }

        [Fact]
        public void ServingCellIsLookedUpAndTheLocationFollowsItsChanges()
        {
            StartWeb();
            WriteCell(310, 410, 7033, 10102);
            using (LocationEngine engine = StartEngine(new GMMCellTowerInfoGeocoder(GmmUrl), new GpsSettings()))
            {
                CellTowerLocation first = (CellTowerLocation)m_recorder.WaitForLocation(47.6205);
                Assert.Equal(-122.3493, first.Coordinate.Longitude, 4);
                Assert.Equal(10102u, first.CellTowerInfo.CellID);

                WriteCell(234, 15, 120, 4001);
                Assert.Equal(-0.1281, m_recorder.WaitForLocation(51.5080).Coordinate.Longitude, 4);
            }
        }

        [Fact]
        public void SameCellIsRepublishedWithoutALookupAndAnUnknownOrFailedLookupKeepsTheLocation()
        {
            FakeGeocoder geocoder = new FakeGeocoder();
            WriteCell(310, 410, 7033, 10101);
            using (LocationEngine engine = StartEngine(geocoder, new GpsSettings()))
            {
                ILocation first = m_recorder.WaitForLocation(47.0);
                DateTime firstDate = first.Date;
                m_recorder.WaitFor(delegate { return m_recorder.Events.Count >= 3; });
                Assert.Equal(1, geocoder.Calls);
                Assert.True(engine.Location.Date > firstDate);

                geocoder.Result = Coordinate.Empty;
                WriteCell(999, 1, 1, 1);
                m_recorder.WaitFor(delegate { return geocoder.Calls == 2; });
                geocoder.Fail = true;
                WriteCell(999, 1, 1, 2);
                m_recorder.WaitFor(delegate { return m_recorder.Errors.Count > 0; });
                Assert.Same(first, engine.Location);
                Assert.Equal(47.0, engine.Location.Coordinate.Latitude);
            }
        }

        [Theory]
        [InlineData(310u, 260u, 11501u, 1234567u, 47.4502)]
        [InlineData(999u, 1u, 1u, 1u, double.NaN)]
        [InlineData(0u, 0u, 0u, 0u, double.NaN)]
        public void GmmGeocoderReadsTheCellServicesAnswer(uint country, uint network, uint area, uint cell, double latitude)
        {
            StartWeb();
            ICoordinate coordinate = new GMMCellTowerInfoGeocoder(GmmUrl).Geocode(new CellTowerInfo(country, network, area, cell));
            if (double.IsNaN(latitude))
                Assert.True(coordinate.IsNull);
            else
                Assert.Equal(latitude, coordinate.Latitude, 4);
        }

        [Fact]
        public void GpsOnStartsTheGpsAndItsEventsReachTheMapScreenWhileTheCellTowerWaits()
        {
            FakeGeocoder geocoder = new FakeGeocoder();
            WriteCell(310, 410, 7033, 10101);
            GpsSettings gps = new GpsSettings();
            gps.ComPort = "COM1";
            using (LocationEngine engine = StartEngine(geocoder, gps))
            {
                FakeMapScreen screen = new FakeMapScreen();
                MapScreenPresenter presenter = UseMapScreen(engine, screen);
                Assert.Same(gps, screen.GpsSettings);
                Assert.True(m_provider.IsStarted);
                presenter.EnableGps(false);
                Assert.False(m_provider.IsStarted);
                presenter.EnableGps(true);
                Assert.True(m_provider.IsStarted);

                m_provider.Raise(new GpsLocation(10, 20, DateTime.Now), 12.5, 270, "GPS on COM1", GpsDeviceState.Connected);
                Thread.Sleep(1500);
                Assert.Equal(0, geocoder.Calls);
                m_provider.FixLostNow();

                List<LocationChangedEventArgs> events = m_recorder.Events.GetRange(0, 7);
                Assert.Equal(new LocationChangedItem[] { LocationChangedItem.Fix, LocationChangedItem.Location, LocationChangedItem.Speed, LocationChangedItem.Bearing, LocationChangedItem.State, LocationChangedItem.DeviceName, LocationChangedItem.Fix },
                    events.ConvertAll(delegate(LocationChangedEventArgs e) { return e.Target; }).ToArray());
                Assert.Equal(12.5, events[2].Speed);
                Assert.Equal(270, events[3].Bearing);
                Assert.Equal("GPS on COM1", events[5].DeviceName);
                Assert.Equal(new string[] { "GPS fix obtained", "GPS connected", "GPS fix lost" }, screen.Notifications.GetRange(0, 3).ToArray());
                Assert.Equal(20, screen.Locations[0].Coordinate.Longitude);
                Assert.True(screen.Locations[1].IsNull);
                m_recorder.WaitFor(delegate { return geocoder.Calls == 1; });
                presenter.Dispose();
            }
        }

        private MapScreenPresenter UseMapScreen(LocationEngine engine, FakeMapScreen screen)
        {
            SimpleDependencyResolver resolver = new SimpleDependencyResolver();
            resolver.Register<ILogger>(m_recorder);
            resolver.Register<IConfigEventPublisher>(m_publisher);
            resolver.Register<ILocationEngine>(engine);
            resolver.Register<IPresentationChooser>(null);
            resolver.Register<ContactManager>(null);
            resolver.Register<GeoTagManager>(null);
            resolver.Register<IPublisher<IWebServiceScheduleObserver>>(new FakePublisher());
            resolver.Register<IMapObserver>(new FakePublisher());
            IoC.Initialize(resolver);
            MapScreenPresenter presenter = new MapScreenPresenter(screen);
            presenter.Initialize();
            return presenter;
        }

        [Fact]
        public void PausedEngineKeepsTheLocationButPublishesNothing()
        {
            using (LocationEngine engine = StartEngine(new FakeGeocoder(), new GpsSettings()))
            {
                engine.Paused = true;
                m_provider.Raise(new GpsLocation(10, 20, DateTime.Now), 1, 2, "x", GpsDeviceState.Connected);
                Assert.Equal(20, engine.Location.Coordinate.Longitude);
                Assert.Empty(m_recorder.Events);
                engine.Paused = false;
                m_provider.FixLostNow();
                Assert.Single(m_recorder.Events);
            }
        }

        [Fact]
        public void GpsStartIsRefusedByTheLicenceCheck()
        {
            LocationEngine engine = new LocationEngine(m_publisher, new FakeGeocoder(), m_recorder, new GeoFrameworksGpsProvider());
            GpsSettings gps = new GpsSettings();
            gps.ComPort = "COM1";
            gps.BaudRate = "4800";
            GpsDeviceException refusal = Assert.Throws<GpsDeviceException>(delegate { engine.GpsSettings = gps; });
            Assert.StartsWith("Could not connect to GPS - ", refusal.Message);
            Assert.False(engine.IsRunning);
            engine.Dispose();
        }
    }

    internal static class Phone
    {
        private static string m_folder;

        public static void UseTemporaryFolder()
        {
            if (m_folder == null)
            {
                m_folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(Path.Combine(m_folder, "inbox"));
                Directory.CreateDirectory(Path.Combine(m_folder, "outbox"));
                Environment.SetEnvironmentVariable("EVVADOR_PHONE", m_folder);
            }
        }
    }

    internal class Recorder : ILocationObserver, ILogger
    {
        private List<LocationChangedEventArgs> m_events = new List<LocationChangedEventArgs>();
        public List<Exception> Errors = new List<Exception>();

        public List<LocationChangedEventArgs> Events
        {
            get { lock (m_events) { return new List<LocationChangedEventArgs>(m_events); } }
        }

        public void LocationChanged(object sender, LocationChangedEventArgs e)
        {
            lock (m_events) { m_events.Add(e); }
        }

        public void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        public ILocation WaitForLocation(double latitude)
        {
            ILocation found = null;
            WaitFor(delegate
            {
                List<LocationChangedEventArgs> events = Events;
                found = events.Count == 0 ? null : events[events.Count - 1].Location;
                return found != null && Math.Abs(found.Coordinate.Latitude - latitude) < 0.0001;
            });
            return found;
        }

        public void Log(string message) { }
        public void Log(Exception ex) { lock (Errors) { Errors.Add(ex); } }
        public void LogFormat(string format, params object[] args) { }
        public void LogFormat(IFormatProvider provider, string format, params object[] args) { }
    }

    internal class FakeGeocoder : ICellTowerInfoGeocoder
    {
        public int Calls;
        public bool Fail;
        public ICoordinate Result = new Coordinate(47.0, -122.0);

        public ICoordinate Geocode(ICellTowerInfo cellTowerInfo)
        {
            Interlocked.Increment(ref Calls);
            if (Fail)
                throw new IOException("lookup failed");
            return Result;
        }
    }

    internal class FakePublisher : IConfigEventPublisher, IPublisher<IWebServiceScheduleObserver>, IMapObserver
    {
        public void MapChanged(object sender, MapChangedEventArgs e) { }
        private List<IConfigObserver> m_observers = new List<IConfigObserver>();
        private Config m_config = new Config();

        public IConfig Config { get { return m_config; } }
        public void AddObserver(IConfigObserver observer) { m_observers.Add(observer); }
        public void RemoveObserver(IConfigObserver observer) { m_observers.Remove(observer); }
        public void AddObserver(IWebServiceScheduleObserver observer) { }
        public void RemoveObserver(IWebServiceScheduleObserver observer) { }
        public void CheckForUpdates() { }
        public void Load() { }
        public void Save() { }

        public void Publish(IGpsSettings gps)
        {
            m_config.GpsSettings = gps;
            foreach (IConfigObserver observer in m_observers.ToArray())
                observer.ConfigChanged(this, new ConfigEventArgs(m_config, ConfigEventType.Load));
        }
    }

    internal class FakeMapScreen : IMapScreen
    {
        public List<string> Notifications = new List<string>();
        public List<ILocation> Locations = new List<ILocation>();
        public IGpsSettings GpsSettings { get; set; }

        public void SetLocation(ILocation location) { Locations.Add(location); }
        public void AddNotification(string message, TimeSpan duration) { Notifications.Add(message); }
        public void EnsureMapControls() { }
        public bool MapInMapVisible { get; set; }
        public IMapControlObserver MapPresenter { get { return m_map; } }
        private FakeMapControlObserver m_map = new FakeMapControlObserver();
        public int CurrentZoom { get; set; }
        public IPresenter Presenter { get; set; }
        public string Title { get; set; }
        public void Close() { }
        public event ClosingHandler Closing;
        public void Show() { }
        public void ShowDialog() { }
        public void ExceptionThrown(Exception ex) { throw ex; }
        public bool Visible { get; set; }
    }

    internal class FakeMapControlObserver : IMapControlObserver
    {
        public event MapChangedEventHandler MapChanged;
        public void Resize() { }
        public void Shift(int bearing, int pixelDistance) { }
        public void SetZoom(int level) { }
        public void EndTracking() { }
        public void Track(ITrackable subject, int initialZoom) { }
        public IPosition GetPositionOfCoordinateOnTile(int[] tileXY) { return null; }
        public int[] GetOffsetOfCoordinateFromOrigin(ICoordinate coordinate) { return null; }
        public void EnsureOverlays() { }
        public int ScrollSize { set { } }
        public void ConfigureMenu(IMenuState state) { }
        public void Initialize() { }
        public IView View { get { return null; } }
        public void Dispose() { }
    }

    internal class FakeGpsProvider : IGpsProvider
    {
        public event EventHandler<PositionEventArgs> PositionChanged;
        public event EventHandler<SpeedEventArgs> SpeedChanged;
        public event EventHandler<EventArgs> FixObtained;
        public event EventHandler<EventArgs> FixLost;
        public event EventHandler<StateEventArgs> DeviceStateChanged;
        public event EventHandler<BearingEventArgs> BearingChanged;
        public event EventHandler<DeviceEventArgs> DeviceDetected;
        public event EventHandler DeviceDetectionComplete;

        public void Raise(ILocation location, double speed, double bearing, string device, GpsDeviceState state)
        {
            FixObtained(this, EventArgs.Empty);
            PositionChanged(this, new PositionEventArgs(location));
            SpeedChanged(this, new SpeedEventArgs(speed));
            BearingChanged(this, new BearingEventArgs(bearing));
            DeviceStateChanged(this, new StateEventArgs(state, null));
            DeviceDetected(this, new DeviceEventArgs(device));
        }

        public void FixLostNow() { FixLost(this, EventArgs.Empty); }
        public void Start(IGpsSettings settings) { IsStarted = true; }
        public void Stop() { IsStarted = false; }
        public void Detect() { }
        public void Dispose() { }
        public bool IsStarted { get; private set; }
        public IGpsSettings DeviceSettings { get { return GpsSettings.Empty; } }
    }
}
