// Stand-in for the GeoFramework GPS library: the event arguments and delegates of its
// interpreter events.
using System;

namespace GeoFramework
{
    public delegate void PositionEventHandler(object sender, PositionEventArgs e);
    public delegate void SpeedEventHandler(object sender, SpeedEventArgs e);
    public delegate void AzimuthEventHandler(object sender, AzimuthEventArgs e);

    public class PositionEventArgs : EventArgs
    {
        private Position m_position;

        public PositionEventArgs(Position position)
        {
            m_position = position;
        }
        public Position Position { get { return m_position; } }
    }

    public class SpeedEventArgs : EventArgs
    {
        private Speed m_speed;

        public SpeedEventArgs(Speed speed)
        {
            m_speed = speed;
        }
        public Speed Speed { get { return m_speed; } }
    }

    public class AzimuthEventArgs : EventArgs
    {
        private Azimuth m_azimuth;

        public AzimuthEventArgs(Azimuth azimuth)
        {
            m_azimuth = azimuth;
        }
        public Azimuth Azimuth { get { return m_azimuth; } }
    }
}
