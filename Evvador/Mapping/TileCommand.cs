/*
 * Base for a unit of work that yields one tile. Subclasses implement Execute and Key and report
 * progress through the protected On helpers, which raise the events MapHandler subscribes to.
 */
using Evvador.Interfaces;

namespace Evvador.Mapping
{
    public abstract class TileCommand : ITileCommand
    {
        public abstract void Execute();
        /// <summary>
        /// MapHandler uses this as the cache key, so two commands for the same tile need the same
        /// Key.
        /// </summary>
        public abstract string Key { get; }

        public event TileEventHandler TileStarted;
        public event TileEventHandler TileReady;
        public event TileEventHandler TileException;

        private int m_tileRow;
        public int TileRow
        {
            get
            {
                return m_tileRow;
            }
            set
            {
                m_tileRow = value;
            }
        }

        private int m_tileCol;
        public int TileCol
        {
            get
            {
                return m_tileCol;
            }
            set
            {
                m_tileCol = value;
            }
        }

        protected TileCommand(int tileRow, int tileCol)
        {
            this.m_tileRow = tileRow;
            this.m_tileCol = tileCol;
        }

        /// <summary>
        /// Each helper raises its event with this command as sender and does nothing when there are
        /// no subscribers.
        /// </summary>
        protected void OnTileStarted(TileEventArgs e)
        {
            if(TileStarted != null) TileStarted(this, e);
        }

        protected void OnTileReady(TileEventArgs e)
        {
            if(TileReady != null) TileReady(this, e);
        }

        protected void OnTileException(TileEventArgs e)
        {
            if(TileException != null) TileException(this, e);
        }
    }
}
