/*
 * Carries the coordinate and zoom of one map fetch; MapHandler sends it with MapStarted and
 * MapFinished.
 */
using System;
using Evvador.Interfaces;

namespace Evvador.Mapping
{
    public class MapEventArgs : EventArgs
    {
        private ICoordinate m_coord;
        /// <summary>
        /// The coordinate is held as the reference given, not copied.
        /// </summary>
        public ICoordinate Coord
        {
            get
            {
                return m_coord;
            }
            set
            {
                m_coord = value;
            }
        }

        private int m_zoom;
        public int Zoom
        {
            get
            {
                return m_zoom;
            }
            set
            {
                m_zoom = value;
            }
        }

        public MapEventArgs(ICoordinate coord, int zoom)
        {
            m_coord = coord;
            m_zoom = zoom;
        }
    }
}
