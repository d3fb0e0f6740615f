// Stand-in for the GeoFramework GPS library: a stream over a serial port, using
// System.IO.Ports.SerialPort. COMn is the port "COMn" on Windows and /dev/ttySn elsewhere. The
// port is opened on first use; failure to open it is an IOException.
using System;
using System.IO;
using System.IO.Ports;

namespace GeoFramework.IO.Serial
{
    public class SerialStream : Stream
    {
        private readonly CommunicationPort m_port;
        private readonly BaudRate m_baudRate;
        private SerialPort m_serialPort;
        private int m_readTimeout = 500;
        private bool m_closed;

        public SerialStream(CommunicationPort port, BaudRate baudRate)
        {
            m_port = port;
            m_baudRate = baudRate;
        }

        /// <summary>
        /// The operating system's name for a port: "COM3" on Windows, "/dev/ttyS3" elsewhere.
        /// </summary>
        internal static string GetPortName(CommunicationPort port)
        {
            if (!Enum.IsDefined(typeof(CommunicationPort), port))
                throw new IOException(string.Format("{0} is not a serial port number.", (int)port));
            int number = (int)port;
            PlatformID platform = Environment.OSVersion.Platform;
            if (platform == PlatformID.Unix || platform == PlatformID.MacOSX)
                return "/dev/ttyS" + number;
            return "COM" + number;
        }

        /// <summary>
        /// Opens the port unless it is open already.
        /// </summary>
        internal void Open()
        {
            if (m_closed)
                throw new ObjectDisposedException("SerialStream");
            if (m_serialPort != null)
                return;

            string name = GetPortName(m_port);
            if (!Enum.IsDefined(typeof(BaudRate), m_baudRate))
                throw new IOException(string.Format("{0} is not a supported baud rate.", (int)m_baudRate));

            SerialPort serialPort = new SerialPort(name, (int)m_baudRate, Parity.None, 8, StopBits.One);
            serialPort.ReadTimeout = m_readTimeout;
            serialPort.WriteTimeout = 500;
            try
            {
                serialPort.Open();
            }
            catch (Exception e)
            {
                if (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is InvalidOperationException)
                    throw new IOException(string.Format("Could not open {0} ({1}): {2}", m_port, name, e.Message), e);
                throw;
            }
            m_serialPort = serialPort;
        }

        public override bool CanRead { get { return !m_closed; } }
        public override bool CanWrite { get { return !m_closed; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanTimeout { get { return true; } }

        /// <summary>
        /// Milliseconds a Read waits for data before throwing TimeoutException.
        /// </summary>
        public override int ReadTimeout
        {
            get { return m_readTimeout; }
            set
            {
                m_readTimeout = value;
                if (m_serialPort != null)
                    m_serialPort.ReadTimeout = value;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            Open();
            return m_serialPort.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            Open();
            m_serialPort.Write(buffer, offset, count);
        }

        public override void Flush()
        {
        }

        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }
        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !m_closed)
            {
                m_closed = true;
                if (m_serialPort != null)
                {
                    m_serialPort.Close();
                    m_serialPort = null;
                }
            }
            base.Dispose(disposing);
        }

        public override string ToString()
        {
            return m_port + " at " + (int)m_baudRate + " baud";
        }
    }
}
