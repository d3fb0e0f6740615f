// Stand-in for the GeoFramework GPS library: a GPS receiver found on a serial port by listening
// for NMEA sentences.
using System;
using System.IO;
using System.Text;

namespace GeoFramework.IO.Serial
{
    internal sealed class SerialDevice : Device
    {
        // Rates tried, most common first; each is listened to for ListenMilliseconds.
        private static readonly BaudRate[] m_probeRates = new BaudRate[] { BaudRate.Baud4800, BaudRate.Baud9600 };
        private const int ListenMilliseconds = 1500;

        private readonly CommunicationPort m_port;
        private readonly BaudRate m_baudRate;

        private SerialDevice(CommunicationPort port, BaudRate baudRate)
        {
            m_port = port;
            m_baudRate = baudRate;
        }

        public override Stream GetHardwareStream()
        {
            return new SerialStream(m_port, m_baudRate);
        }

        public override string ToString()
        {
            return "Serial GPS on " + m_port;
        }

        /// <summary>
        /// The device on this port if it sends a valid NMEA sentence at one of the probed rates;
        /// null when the port is missing, cannot be opened or stays silent.
        /// </summary>
        internal static SerialDevice Probe(CommunicationPort port, Func<bool> cancelled)
        {
            string name = SerialStream.GetPortName(port);
            if (name.StartsWith("/", StringComparison.Ordinal) && !File.Exists(name))
                return null;

            foreach (BaudRate rate in m_probeRates)
            {
                if (cancelled())
                    return null;
                SerialStream stream = new SerialStream(port, rate);
                try
                {
                    stream.Open();
                    if (HearsNmea(stream, cancelled))
                        return new SerialDevice(port, rate);
                }
                catch (IOException)
                {
                    // Missing, busy or forbidden port: other rates will not help.
                    return null;
                }
                finally
                {
                    stream.Close();
                }
            }
            return null;
        }

        private static bool HearsNmea(SerialStream stream, Func<bool> cancelled)
        {
            stream.ReadTimeout = 250;
            DateTime deadline = DateTime.UtcNow.AddMilliseconds(ListenMilliseconds);
            byte[] buffer = new byte[128];
            StringBuilder line = new StringBuilder();
            while (DateTime.UtcNow < deadline && !cancelled())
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
                    return false;
                }
                if (count == 0)
                    return false;
                for (int i = 0; i < count; i++)
                {
                    char c = (char)buffer[i];
                    if (c == '\n')
                    {
                        if (line.ToString().StartsWith("$GP", StringComparison.Ordinal))
                            return true;
                        line.Length = 0;
                    }
                    else if (c != '\r' && line.Length < 200)
                        line.Append(c);
                }
            }
            return false;
        }
    }
}
