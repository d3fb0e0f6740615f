/*
 * Carries the outcome of a tile command to TileEventHandler subscribers of ITileCommand's events.
 * The constructor chosen decides which fields are set: an exception alone, a key and tile
 * position, or a key, position and ITile. The rest stay null.
 */
namespace Evvador.Interfaces
{
    using System;

    public class TileEventArgs : System.EventArgs
    {
        private ITile m_tile;
        /// <summary>
        /// Stored as the same array passed in, so changes made by the sender or a handler show
        /// through TileXY.
        /// </summary>
        private int[] m_tileXY;
        private string m_key;
        private Exception m_exception;

        #region Constructor
        public TileEventArgs(Exception exception)
        {
            m_exception = exception;
        }

        public TileEventArgs(string key, int[] xy)
        {
            m_key = key;
            m_tileXY = xy;
        }

        public TileEventArgs(string key, ITile tile, int[] xy)
        {
            m_key = key;
            m_tile = tile;
            m_tileXY = xy;
        } 
        #endregion

        #region Properties
        public ITile Tile
        {
            get { return m_tile; }
            set { m_tile = value; }
        }

        public int[] TileXY
        {
            get { return m_tileXY; }
            set { m_tileXY = value; }
        }

        public Exception Exception
        {
            get { return m_exception; }
            set { m_exception = value; }
        }

        public string Key
        {
            get { return m_key; }
            set { m_key = value; }
        }
        #endregion

    }
}
