using System;
using Evvador.Interfaces;
using System.Runtime.CompilerServices;

namespace Evvador.Gps
{
    /// <summary>
    /// Never starts, detects or raises events. IsStarted is always false and DeviceSettings is
    /// always GpsSettings.Empty.
    /// </summary>
    public class NullGpsProvider : IGpsProvider
    {

        public event EventHandler<PositionEventArgs> PositionChanged;
        public event EventHandler<SpeedEventArgs> SpeedChanged;
        /// <summary>
        /// Subscriptions made through IGpsProvider are dropped. The public FixObtained below has a
        /// different argument type and is reached only through the class type.
        /// </summary>
        event EventHandler<EventArgs> IGpsProvider.FixObtained
        {
            add {}
            remove {}
        }

        public event EventHandler<FixEventArgs> FixObtained;
        public event EventHandler<StateEventArgs> DeviceStateChanged;
        public event EventHandler<BearingEventArgs> BearingChanged;
        public event EventHandler<DeviceEventArgs> DeviceDetected;
        public event EventHandler DeviceDetectionComplete;
        public void Start(IGpsSettings settings)
        {
        }

        private static NullGpsProvider m_instance;
        public static IGpsProvider Instance { get { return m_instance; } }

        /// <summary>
        /// The single instance is created by the static constructor, and the private constructor
        /// prevents any others.
        /// </summary>
        static NullGpsProvider() { m_instance = new NullGpsProvider(); }
        private NullGpsProvider() { }

        public void Stop()
        {
        }

        public void Detect()
        {
        }

        public void Dispose()
        {
        }

        public bool IsStarted
        {
            get { return false; }
        }

        public IGpsSettings DeviceSettings
        {
            get { return GpsSettings.Empty; }
        }

        public event EventHandler<EventArgs> FixLost;
    }
}
