using Evvador.Interfaces;
using GeoFramework;
using GeoFramework.Gps.Nmea;
using GeoFramework.Licensing;
using GeoFramework.IO.Serial;
using GeoFramework.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace Evvador.Gps
{
    /// <summary>
    /// Adapts a GeoFramework NMEA interpreter and the static Devices detector to IGpsProvider.
    /// Library events are re-raised with this provider as sender and with Evvador event-argument
    /// types.
    /// </summary>
    public class GeoFrameworksGpsProvider : IGpsProvider
    {
        /// <summary>
        /// GetComPort returns this for any port name it does not recognise.
        /// </summary>
        private const CommunicationPort UnknownComPort = unchecked((CommunicationPort)(-1));

        NmeaInterpreter m_nmea;
        /// <summary>
        /// Keyed by Device.ToString(), the same text sent out in DeviceDetected, so a name chosen
        /// from those events can be looked up in Start. Every Detect replaces this with an empty
        /// map.
        /// </summary>
        Dictionary<string, Device> m_devices = new Dictionary<string, GeoFramework.IO.Device>();
        IGpsSettings m_gpsSettings = GpsSettings.Empty;
        /// <summary>
        /// IsStarted reads only this field. Start sets it only after the interpreter has started
        /// without throwing, and Stop resets it.
        /// </summary>
        GpsDeviceState m_state = GpsDeviceState.Stopped;

        public event EventHandler<Interfaces.PositionEventArgs> PositionChanged;
        public event EventHandler<EventArgs> FixObtained;
        public event EventHandler<EventArgs> FixLost;
        public event EventHandler<StateEventArgs> DeviceStateChanged;
        public event EventHandler<BearingEventArgs> BearingChanged;
        public event EventHandler<Interfaces.SpeedEventArgs> SpeedChanged;
        public event EventHandler<Interfaces.DeviceEventArgs> DeviceDetected;
        public event EventHandler DeviceDetectionComplete;

        public GeoFrameworksGpsProvider()
            : base()
        {
            GeoFrameworksLicenseProvider.AddLicense("YOUR-GEOFRAMEWORKS-LICENSE-KEY");
            m_nmea = new NmeaInterpreter();
            AddEventHandlers();
        }
        /// <summary>
        /// Devices is static, so these subscriptions keep this instance reachable until
        /// RemoveEventHandlers runs.
        /// </summary>
        private void AddEventHandlers()
        {
            m_nmea.PositionChanged += new PositionEventHandler(m_nmea_PositionChanged);
            m_nmea.FixObtained += new EventHandler(m_nmea_FixObtained);
            m_nmea.FixLost += new EventHandler(m_nmea_FixLost);
            m_nmea.BearingChanged += new AzimuthEventHandler(m_nmea_BearingChanged);
            m_nmea.SpeedChanged += new SpeedEventHandler(m_nmea_SpeedChanged);
            Devices.DeviceDetected += new GeoFramework.IO.DeviceEventHandler(Devices_DeviceDetected);
            Devices.DeviceDetectionCompleted += new EventHandler(Devices_DeviceDetectionCompleted);
        }
        /// <summary>
        /// Removing through a new delegate works because delegates for the same method and target
        /// compare equal. Removing a handler that is not attached does nothing.
        /// </summary>
        private void RemoveEventHandlers()
        {
            m_nmea.PositionChanged -= new PositionEventHandler(m_nmea_PositionChanged);
            m_nmea.FixObtained -= new EventHandler(m_nmea_FixObtained);
            m_nmea.FixLost -= new EventHandler(m_nmea_FixLost);
            m_nmea.BearingChanged -= new AzimuthEventHandler(m_nmea_BearingChanged);
            m_nmea.SpeedChanged -= new SpeedEventHandler(m_nmea_SpeedChanged);
            Devices.DeviceDetected -= new GeoFramework.IO.DeviceEventHandler(Devices_DeviceDetected);
            Devices.DeviceDetectionCompleted -= new EventHandler(Devices_DeviceDetectionCompleted);
        }
        private void m_nmea_FixLost(object sender, EventArgs e)
        {
            if (FixLost != null)
                FixLost(this, EventArgs.Empty);
        }
        private void m_nmea_FixObtained(object sender, EventArgs e)
        {
            if (FixObtained != null)
                FixObtained(this, EventArgs.Empty);
        }
        private void m_nmea_SpeedChanged(object sender, GeoFramework.SpeedEventArgs e)
        {
            if (SpeedChanged != null)
                SpeedChanged(this, new Interfaces.SpeedEventArgs(e.Speed.Value));
        }
        private void m_nmea_BearingChanged(object sender, GeoFramework.AzimuthEventArgs e)
        {
            if (BearingChanged != null)
                BearingChanged(this, new BearingEventArgs(e.Azimuth.DecimalDegrees));
        }
        /// <summary>
        /// The timestamp is the local time the event arrived, not a time read from the NMEA data.
        /// </summary>
        private void m_nmea_PositionChanged(object sender, GeoFramework.PositionEventArgs e)
        {
            if (PositionChanged != null)
                PositionChanged(this, new Interfaces.PositionEventArgs(new GpsLocation((double)e.Position.Latitude, (double)e.Position.Longitude, DateTime.Now)));
        }
        public bool IsStarted { get { return m_state != GpsDeviceState.Stopped; } }
        public IGpsSettings DeviceSettings { get { return m_gpsSettings; } }
        /// <summary>
        /// A non-empty DeviceName uses the detected device of that name. If that device has not
        /// been detected yet, detection runs and Start is called again when it completes. Otherwise
        /// a serial port is opened from the ComPort and BaudRate strings.
        /// </summary>
        public void Start(IGpsSettings settings)
        {
            EventHandler eventHandler = null;

            // A locked interpreter is stopped before its BaseStream is replaced.
            if (m_nmea.State == GeoFramework.Gps.ExecutionState.Locked)
                Stop();

            if (!string.IsNullOrEmpty(settings.DeviceName))
            {
                if (m_devices.ContainsKey(settings.DeviceName))
                {
                    var device = m_devices[settings.DeviceName];
                    m_nmea.BaseStream = device.GetHardwareStream();
                }
                else // Setting will be set in the event handler
                {
                    if (eventHandler == null)
                    {
                        // The handler removes itself before calling Start, so one detection run
                        // causes only one retry. If the device is still missing, the retry
                        // subscribes again and starts another detection.
                        eventHandler = (sender, e) =>
                        {
                            Devices.DeviceDetectionCompleted -= eventHandler;
                            Start(settings);
                        };

                    }
                    // Subscribed before Detect, so a detection that completes quickly still
                    // triggers the retry.
                    Devices.DeviceDetectionCompleted += eventHandler;
                    Detect();
                    return;
                }
            }
            else // Serial port
            {
                // Unrecognised port or baud strings become UnknownComPort and default(BaudRate).
                m_nmea.BaseStream = new SerialStream(GetComPort(settings.ComPort), GetBaudRate(settings.BaudRate));
            }

            try
            {
                // Removing before adding keeps each handler attached only once, however many times
                // Start runs.
                RemoveEventHandlers();
                AddEventHandlers();
                m_nmea.Start();
                // Settings and state are recorded only after a successful start. A failed start
                // leaves IsStarted and DeviceSettings unchanged.
                m_gpsSettings = settings;
                m_state = GpsDeviceState.Connected;
                if (DeviceStateChanged != null)
                    DeviceStateChanged(this, new StateEventArgs(m_state, null));
            }
            catch (IOException ioe)
            {
                // IO failures are rethrown as GpsDeviceException with the library message
                // included.
                var message = string.Format("Could not connect to GPS - {0}", ioe.Message);
                throw new GpsDeviceException(message);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void Stop()
        {
            // An interpreter that was never started has nothing to stop.
            if (m_nmea.State == GeoFramework.Gps.ExecutionState.Uninitilized)
                return;

            // Marked stopped first, so IsStarted is false even if closing or stopping throws.
            m_state = GpsDeviceState.Stopped;
            if (m_nmea.BaseStream != null)
                m_nmea.BaseStream.Close();
            m_nmea.Stop();
            if (DeviceStateChanged != null)
                DeviceStateChanged(this, new StateEventArgs(m_state, null));
        }
        public void Detect()
        {
            // Devices found in earlier runs are forgotten until they are detected again.
            m_devices = new Dictionary<string, GeoFramework.IO.Device>();
            // The scan stops at port 20, the highest name GetComPort accepts.
            Devices.MaximumSerialPortToScan = 20;
            // A detection already in progress is cancelled so that a new one can start.
            if (Devices.IsDetectionInProgress)
                Devices.CancelDetection();

            Devices.Detect();
        }
        private void Devices_DeviceDetected(object sender, GeoFramework.IO.DeviceEventArgs e)
        {
            // Dictionary.Add throws ArgumentException if the same name is reported twice in one
            // detection run.
            m_devices.Add(e.Device.ToString(), e.Device);
            if (DeviceDetected != null)
                DeviceDetected(this, new Interfaces.DeviceEventArgs(e.Device.ToString()));
        }
        private void Devices_DeviceDetectionCompleted(object sender, EventArgs e)
        {
            if (DeviceDetectionComplete != null)
                DeviceDetectionComplete(this, EventArgs.Empty);
        }
        public void Dispose()
        {
            RemoveEventHandlers();
            m_nmea.Dispose();
        }
        /// <summary>
        /// Matches "COM0" to "COM20" exactly and case-sensitively. Any other string, including
        /// null, returns UnknownComPort.
        /// </summary>
        private static CommunicationPort GetComPort(string port)
        {
            switch (port)
            {
                case "COM0":
                    return CommunicationPort.COM0;
                case "COM1":
                    return CommunicationPort.COM1;
                case "COM2":
                    return CommunicationPort.COM2;
                case "COM3":
                    return CommunicationPort.COM3;
                case "COM4":
                    return CommunicationPort.COM4;
                case "COM5":
                    return CommunicationPort.COM5;
                case "COM6":
                    return CommunicationPort.COM6;
                case "COM7":
                    return CommunicationPort.COM7;
                case "COM8":
                    return CommunicationPort.COM8;
                case "COM9":
                    return CommunicationPort.COM9;
                case "COM10":
                    return CommunicationPort.COM10;
                case "COM11":
                    return CommunicationPort.COM11;
                case "COM12":
                    return CommunicationPort.COM12;
                case "COM13":
                    return CommunicationPort.COM13;
                case "COM14":
                    return CommunicationPort.COM14;
                case "COM15":
                    return CommunicationPort.COM15;
                case "COM16":
                    return CommunicationPort.COM16;
                case "COM17":
                    return CommunicationPort.COM17;
                case "COM18":
                    return CommunicationPort.COM18;
                case "COM19":
                    return CommunicationPort.COM19;
                case "COM20":
                    return CommunicationPort.COM20;
            }
            return UnknownComPort;
        }
        /// <summary>
        /// Accepts the eight listed rates as plain decimal strings such as "9600". Any other
        /// string, including null or "9,600", returns default(BaudRate).
        /// </summary>
        private static BaudRate GetBaudRate(string baud)
        {
            switch (baud)
            {
                case "4800":
                    return BaudRate.Baud4800;
                case "9600":
                    return BaudRate.Baud9600;
                case "14400":
                    return BaudRate.Baud14400;
                case "19200":
                    return BaudRate.Baud19200;
                case "28800":
                    return BaudRate.Baud28800;
                case "38400":
                    return BaudRate.Baud38400;
                case "57600":
                    return BaudRate.Baud57600;
                case "115200":
                    return BaudRate.Baud115200;
            }
            return default(BaudRate);
        }

    }
}
