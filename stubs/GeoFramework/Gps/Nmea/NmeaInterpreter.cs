// Stand-in for the GeoFramework GPS library: the NMEA interpreter. Start refuses while no valid
// licence key has been added (always, in this stand-in). Once started it reads NMEA sentences
// from BaseStream on a background thread and raises events from $GPGGA and $GPRMC sentences.
using System;
using System.IO;
using System.Text;
using System.Threading;
using GeoFramework.IO.Serial;
using GeoFramework.Licensing;

namespace GeoFramework.Gps.Nmea
{
    public class NmeaInterpreter : IDisposable
    {
        private const double KilometersPerHourPerKnot = 1.852;
        private const int MaximumSentenceLength = 200;

        private readonly object m_sync = new object();
        private Stream m_baseStream;
        private Thread m_thread;
        // One per Start; Stop sets its Stopping flag, so a thread left from an earlier run
        // cannot be revived by a later Start.
        private ReadRun m_run;
        private bool m_disposed;
        private ExecutionState m_state = ExecutionState.Uninitilized;

        // Last values reported, so events are raised only on change. Used by the reader thread only.
        private bool m_isFixed;
        private Position? m_position;
        private Speed? m_speed;
        private Azimuth? m_bearing;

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
            get { lock (m_sync) { return m_state; } }
        }

        /// <summary>
        /// The stream NMEA data is read from. It cannot be replaced while the interpreter is
        /// Locked (reading).
        /// </summary>
        public Stream BaseStream
        {
            get { lock (m_sync) { return m_baseStream; } }
            set
            {
                lock (m_sync)
                {
                    if (m_state == ExecutionState.Locked)
                        throw new InvalidOperationException("The interpreter must be stopped before its BaseStream is replaced.");
                    m_baseStream = value;
                }
            }
        }

        /// <summary>
        /// Checks the licence, opens a serial BaseStream and starts reading. Throws IOException
        /// when the licence is refused or the stream cannot be opened.
        /// </summary>
        public void Start()
        {
            lock (m_sync)
            {
                if (m_disposed)
                    throw new ObjectDisposedException("NmeaInterpreter");
                if (m_state == ExecutionState.Locked)
                    return;

                GeoFrameworksLicenseProvider.Validate();

                if (m_baseStream == null)
                    throw new IOException("No GPS stream has been set on the interpreter.");
                SerialStream serial = m_baseStream as SerialStream;
                if (serial != null)
                    serial.Open();

                m_run = new ReadRun(m_baseStream);
                m_isFixed = false;
                m_position = null;
                m_speed = null;
                m_bearing = null;
                m_thread = new Thread(ReadLoop);
                m_thread.IsBackground = true;
                m_thread.Name = "NMEA interpreter";
                m_state = ExecutionState.Locked;
                m_thread.Start(m_run);
            }
        }

        /// <summary>
        /// Stops reading and waits briefly for the reader thread. The stream is left open; its
        /// owner closes it.
        /// </summary>
        public void Stop()
        {
            Thread thread;
            lock (m_sync)
            {
                if (m_state != ExecutionState.Locked)
                    return;
                m_run.Stopping = true;
                m_run = null;
                m_state = ExecutionState.Stopped;
                thread = m_thread;
                m_thread = null;
            }
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join(2000);
        }

        public void Dispose()
        {
            Stop();
            lock (m_sync)
            {
                m_disposed = true;
            }
        }

        private void ReadLoop(object state)
        {
            ReadRun run = (ReadRun)state;
            Stream stream = run.Stream;
            byte[] buffer = new byte[256];
            StringBuilder line = new StringBuilder();

            while (!run.Stopping)
            {
                int count;
                try
                {
                    count = stream.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception)
                {
                    // Closed or failed stream: the device is gone.
                    break;
                }
                if (count == 0)
                    break;

                for (int i = 0; i < count && !run.Stopping; i++)
                {
                    char c = (char)buffer[i];
                    if (c == '\n')
                    {
                        Interpret(line.ToString());
                        line.Length = 0;
                    }
                    else if (c != '\r')
                    {
                        if (line.Length >= MaximumSentenceLength)
                            line.Length = 0;
                        line.Append(c);
                    }
                }
            }

            if (run.Stopping)
                return;
            // The stream ended by itself.
            lock (m_sync)
            {
                if (m_run == run)
                {
                    m_state = ExecutionState.Stopped;
                    m_run = null;
                    m_thread = null;
                }
            }
            SetFixed(false);
        }

        private class ReadRun
        {
            public readonly Stream Stream;
            public volatile bool Stopping;

            public ReadRun(Stream stream)
            {
                Stream = stream;
            }
        }

        private void Interpret(string line)
        {
            NmeaSentence sentence = NmeaSentence.Parse(line);
            if (sentence == null)
                return;

            if (sentence.Type == "GGA")
            {
                // $GPGGA,time,lat,N/S,lon,E/W,quality,satellites,hdop,altitude,M,...
                double quality;
                bool isFixed = NmeaSentence.TryParseNumber(sentence[6], out quality) && quality > 0;
                SetFixed(isFixed);
                if (isFixed)
                    SetPosition(sentence[2], sentence[3], sentence[4], sentence[5]);
            }
            else if (sentence.Type == "RMC")
            {
                // $GPRMC,time,status A/V,lat,N/S,lon,E/W,speed knots,course,date,...
                bool isFixed = sentence[2] == "A";
                SetFixed(isFixed);
                if (!isFixed)
                    return;
                SetPosition(sentence[3], sentence[4], sentence[5], sentence[6]);

                double knots;
                if (NmeaSentence.TryParseNumber(sentence[7], out knots))
                {
                    Speed speed = new Speed(knots * KilometersPerHourPerKnot);
                    if (!m_speed.HasValue || m_speed.Value.Value != speed.Value)
                    {
                        m_speed = speed;
                        SpeedEventHandler handler = SpeedChanged;
                        if (handler != null)
                            handler(this, new SpeedEventArgs(speed));
                    }
                }

                double course;
                if (NmeaSentence.TryParseNumber(sentence[8], out course))
                {
                    Azimuth bearing = new Azimuth(course);
                    if (!m_bearing.HasValue || m_bearing.Value.DecimalDegrees != bearing.DecimalDegrees)
                    {
                        m_bearing = bearing;
                        AzimuthEventHandler handler = BearingChanged;
                        if (handler != null)
                            handler(this, new AzimuthEventArgs(bearing));
                    }
                }
            }
        }

        private void SetFixed(bool isFixed)
        {
            if (isFixed == m_isFixed)
                return;
            m_isFixed = isFixed;
            EventHandler handler = isFixed ? FixObtained : FixLost;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void SetPosition(string latitude, string north, string longitude, string east)
        {
            double lat;
            double lon;
            if (!NmeaSentence.TryParseAngle(latitude, north, out lat)
                || !NmeaSentence.TryParseAngle(longitude, east, out lon)
                || Math.Abs(lat) > 90 || Math.Abs(lon) > 180)
                return;

            Position position = new Position(new Latitude(lat), new Longitude(lon));
            if (m_position.HasValue
                && m_position.Value.Latitude.DecimalDegrees == lat
                && m_position.Value.Longitude.DecimalDegrees == lon)
                return;
            m_position = position;
            PositionEventHandler handler = PositionChanged;
            if (handler != null)
                handler(this, new PositionEventArgs(position));
        }
    }
}
