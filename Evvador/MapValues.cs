using Evvador.Interfaces;

namespace Evvador
{
    /// <summary>
    /// A rectangle in pixels. Empty is one shared instance, compared by reference.
    /// </summary>
    public class Position : IPosition
    {
        private int m_x;
        private int m_y;
        private int m_width;
        private int m_height;

        private static readonly IPosition m_empty = new Position(0, 0, 0, 0);

        public Position(int x, int y, int width, int height)
        {
            m_x = x;
            m_y = y;
            m_width = width;
            m_height = height;
        }

        public static IPosition Empty
        {
            get { return m_empty; }
        }

        public int X
        {
            get { return m_x; }
            set { m_x = value; }
        }

        public int Y
        {
            get { return m_y; }
            set { m_y = value; }
        }

        public int Width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        public int Height
        {
            get { return m_height; }
            set { m_height = value; }
        }
    }

    public class MapSettings : IMapSettings
    {
        private string m_mappingProvider = string.Empty;
        private int m_startupZoomLevel;
        private ICoordinate m_startupCoordinate = Coordinate.Empty;
        private int m_cacheMaxKBytes;
        private int m_markerRadiusKm;

        public static IMapSettings Empty
        {
            get { return new MapSettings(); }
        }

        public string MappingProvider
        {
            get { return m_mappingProvider; }
            set { m_mappingProvider = value; }
        }

        public int StartupZoomLevel
        {
            get { return m_startupZoomLevel; }
            set { m_startupZoomLevel = value; }
        }

        public ICoordinate StartupCoordinate
        {
            get { return m_startupCoordinate; }
            set { m_startupCoordinate = value; }
        }

        public int CacheMaxKBytes
        {
            get { return m_cacheMaxKBytes; }
            set { m_cacheMaxKBytes = value; }
        }

        public int MarkerRadiusKm
        {
            get { return m_markerRadiusKm; }
            set { m_markerRadiusKm = value; }
        }
    }

    /// <summary>
    /// The map's view: its centre, type and zoom.
    /// </summary>
    public class MapInfo : IMapInfo
    {
        private ICoordinate m_origin = Coordinate.Empty;
        private MapType m_mapType;
        private int m_zoomLevel;

        public MapInfo()
        {
        }

        public MapInfo(ICoordinate origin, MapType mapType, int zoomLevel)
        {
            m_origin = origin;
            m_mapType = mapType;
            m_zoomLevel = zoomLevel;
        }

        public static IMapInfo Empty
        {
            get { return new MapInfo(); }
        }

        public ICoordinate Origin
        {
            get { return m_origin; }
            set { m_origin = value; }
        }

        public MapType MapType
        {
            get { return m_mapType; }
            set { m_mapType = value; }
        }

        public int ZoomLevel
        {
            get { return m_zoomLevel; }
            set { m_zoomLevel = value; }
        }
    }

    /// <summary>
    /// What a scheduled command is run with: the user's location and the map's view.
    /// </summary>
    public class WebServiceCommandArgs
    {
        private ILocation m_location = Evvador.Location.Empty;
        private IMapInfo m_mapInfo = Evvador.MapInfo.Empty;

        public WebServiceCommandArgs()
        {
        }

        public static WebServiceCommandArgs Empty
        {
            get { return new WebServiceCommandArgs(); }
        }

        public ILocation Location
        {
            get { return m_location; }
            set { m_location = value; }
        }

        public IMapInfo MapInfo
        {
            get { return m_mapInfo; }
            set { m_mapInfo = value; }
        }
    }
}
