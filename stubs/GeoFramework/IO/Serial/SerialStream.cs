// Stand-in for the GeoFramework GPS library: a stream to a serial GPS receiver. There is no
// receiver here, so it only keeps its port and rate; nothing reads it behind the refusing licence
// check, and a read gives the end of the stream.
using System;
using System.IO;

namespace GeoFramework.IO.Serial
{
    public class SerialStream : Stream
    {
        private readonly CommunicationPort m_port;
        private readonly BaudRate m_baudRate;

        public SerialStream(CommunicationPort port, BaudRate baudRate)
        {
            m_port = port;
            m_baudRate = baudRate;
        }

        public override bool CanRead { get { return true; } }
        public override bool CanWrite { get { return false; } }
        public override bool CanSeek { get { return false; } }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return 0;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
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

        public override string ToString()
        {
            return m_port + " at " + (int)m_baudRate + " baud";
        }
    }
}
