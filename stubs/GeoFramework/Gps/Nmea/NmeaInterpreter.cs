// Stand-in for the GeoFramework GPS library: the NMEA interpreter, called members only. Start
// refuses while no valid licence key has been added, which is always in this stand-in, so no
// sentence is ever read and its events are never raised.
using System;
using System.IO;
using GeoFramework.Licensing;

namespace GeoFramework.Gps.Nmea
{
    public class NmeaInterpreter : IDisposable
    {
        private Stream m_baseStream;
        private ExecutionState m_state = ExecutionState.Uninitilized;

        public event PositionEventHandler PositionChanged;
        public event EventHandler FixObtained;
        public event EventHandler FixLost;
        public event AzimuthEventHandler BearingChanged;
        public event SpeedEventHandler SpeedChanged;

        public NmeaInterpreter()
        {
        }

        public ExecutionState State
        {
            get { return m_state; }
        }

        /// <summary>
        /// The stream NMEA data would be read from; its owner closes it.
        /// </summary>
        public Stream BaseStream
        {
            get { return m_baseStream; }
            set { m_baseStream = value; }
        }

        /// <summary>
        /// Throws an IOException: the licence check refuses every key.
        /// </summary>
        public void Start()
        {
            GeoFrameworksLicenseProvider.Validate();
            m_state = ExecutionState.Locked;
        }

        public void Stop()
        {
            if (m_state == ExecutionState.Locked)
                m_state = ExecutionState.Stopped;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
