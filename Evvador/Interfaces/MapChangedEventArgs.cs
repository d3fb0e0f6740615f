/*
 * Carries an IMapInfo, holding origin, map type and zoom level, to IMapObserver.MapChanged. Target
 * is always MapInfo, the only MapChangedItem member, and has no setter. MapInfo itself can be
 * replaced.
 */
namespace Evvador.Interfaces
{
    using System;

    public class MapChangedEventArgs : System.EventArgs
    {
        private IMapInfo m_mapInfo;
        private MapChangedItem m_changeTarget;

        #region Constructors
        public MapChangedEventArgs(IMapInfo mapInfo)
        {
            m_mapInfo = mapInfo;
            m_changeTarget = MapChangedItem.MapInfo;
        } 
        #endregion

        #region Properties
        public MapChangedItem Target
        {
            get { return m_changeTarget; }
        }

        public IMapInfo MapInfo
        {
            get { return m_mapInfo; }
            set { m_mapInfo = value; }
        }
        #endregion

    }
}
