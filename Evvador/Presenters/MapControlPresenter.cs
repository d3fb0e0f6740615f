/*
 * Drives a tiled map view. It creates a map service from the configured provider, fetches tiles
 * for a center coordinate and zoom level, streams the bytes of each ready tile to the screen, and
 * redraws markers for contacts, geo tags and the user's own position. The constructor subscribes
 * to config, contact and location changes, and Dispose removes those subscriptions along with the
 * map handler's event handlers. Changes pass through RefreshMap, which picks the center from the
 * tracking mode, into FetchMap. FetchMap skips refetching for small moves, reports the pan offset
 * and zoom scale to the screen, asks the handler to fetch, and raises MapChanged.
 */
using System;
using System.IO;
using Evvador.Interfaces;
using Evvador.Presenters.Interfaces;
using Evvador.Mapping;
using Evvador.Core;
using Evvador.Managers;

namespace Evvador.Presenters
{
	public class MapControlPresenter : PresenterBase<IMapControl>, IMapControlObserver, 
										IConfigObserver, ILocationObserver, IContactObserver
	{
		public event MapChangedEventHandler MapChanged;

		#region Private fields
		/// <summary>
		/// Static, so every presenter instance shares one tile cache.
		/// </summary>
		private static ICache<string, ITile> m_cache = new MemoryCache<string, ITile>();
		private MapHandler m_mapHandler = new MapHandler( m_cache, m_logger );
		private ICoordinate m_mapOrigin = Coordinate.Empty;
		/// <summary>
		/// Zero means no map has been fetched yet; RefreshMap and the zoom scale in FetchMap treat
		/// it specially.
		/// </summary>
		private int m_mapZoom = 0;
		private IMapSettings m_mapSettings = MapSettings.Empty;
		private ITrackable m_trackingSubject = null;
		private IPerson m_me = new Person();
		private TrackerMode m_trackerMode = TrackerMode.Self;
        /// <summary>
        /// Pixel threshold below which moving the center does not trigger a new fetch.
        /// </summary>
        private int m_scrollSize = 10;
		#endregion

		#region Constructors
        public MapControlPresenter( IMapControl screen )
			: base( screen )
		{
			m_me.Name = "me";
            m_configPublisher.AddObserver( this );
            m_contactManager.AddObserver( this );
            m_locationEngine.AddObserver( this );
			// Config has already been set from the config publisher by the base constructor, which
			// runs before this body.
			m_mapSettings = Config.MapSettings;
			AttachMapHandler();
            SetMapService();
		}
		#endregion

        #region Properties
        public int ScrollSize
        {
            get { return m_scrollSize; }
            set { m_scrollSize = value; }
        }
        #endregion

        #region Public methods
        public void EndTracking()
        {
            m_trackingSubject = null;
            m_trackerMode = TrackerMode.Self;
            RefreshMap();
        }

        public void Track( ITrackable subject, int zoom )
        {
            m_trackerMode = TrackerMode.Subject;
            m_trackingSubject = subject;
            EnsureOverlays();
            // Needs a subject with a last known location; EnsureOverlays draws around the old
            // origin before FetchMap moves it.
            FetchMap( m_trackingSubject.LastKnownLocation.Coordinate, zoom );
        }
        #endregion

        #region Private events
        private void SetMapService()
        {
            m_mapHandler.MapService = GetMapService();
            if( null != m_mapHandler.MapService )
            {
                InitScreenDimensions();
                // Looks up the provider by the key in the current config, which is the same
                // provider GetMapService used.
                string copyright = string.Format( "Maps {0}{1}", '©', Config.MapProviders[Config.MapSettings.MappingProvider].Name );
                m_screen.Copyright = copyright;
            }
        }

        private static IMapService GetMapService()
        {
            string providerKey = Config.MapSettings.MappingProvider;
            // With no provider key there is no map service, and FetchMap and InitScreenDimensions
            // then do nothing.
            if ( string.IsNullOrEmpty( providerKey ) ) return null;

            IMappingProvider provider = Config.MapProviders[providerKey];

            // Creates the provider's type from its assembly by reflection, passing the tile URL
            // and tile size to its constructor.
            return ReflectionUtility.CreateInstance<IMapService>(
                                                            provider.Assembly,
                                                            provider.Type,
                                                            new object[] { provider.Url, provider.TileSize } );
        }
        #endregion

        #region Public events
        private void AttachMapHandler()
        {
            m_mapHandler.TileStarted += new TileEventHandler( Map_TileStarted );
            m_mapHandler.TileReady += new TileEventHandler( Map_TileReady );
            m_mapHandler.MapStarted += new MapEventHandler( Map_Started );
            m_mapHandler.MapFinished += new MapEventHandler( Map_Finished );
        }

        private void DetachMapHandler()
        {
            // Removal works because delegates for the same method on the same instance compare
            // equal.
            m_mapHandler.TileStarted -= new TileEventHandler( Map_TileStarted );
            m_mapHandler.TileReady -= new TileEventHandler( Map_TileReady );
            m_mapHandler.MapStarted -= new MapEventHandler( Map_Started );
            m_mapHandler.MapFinished -= new MapEventHandler( Map_Finished );
        }
        #endregion

        #region Overlay methods
        private void Map_Started( object sender, MapEventArgs e )
        {
            EnsureOverlays();
        }

        private void Map_Finished( object sender, MapEventArgs e )
        {
            EnsureOverlays();
        }
        #endregion

        #region Map methods
        private void Map_TileStarted( object sender, TileEventArgs e )
        {
            m_screen.PrepareTile( e.TileXY );
        }

        private void Map_TileReady( object sender, TileEventArgs e )
        {
            byte[] buffer = e.Tile.Buffer;
            // Copies the tile bytes into a new stream rewound to the start; the stream is disposed
            // as soon as AddTile returns, so the screen must read it during the call.
            using( MemoryStream stream = new MemoryStream() )
            {
                stream.Write( buffer, 0, buffer.Length );
                stream.Position = 0;
                m_screen.AddTile( stream, e.TileXY );
            }
        }

        public IPosition GetPositionOfCoordinateOnTile( int[] tileXY )
        {
            return m_mapHandler.MapService.GetPositionOfCoordinateOnTile(
                                    m_mapOrigin, m_mapZoom, tileXY[0], tileXY[1] );
        }
        #endregion

        public override void Dispose()
        {
            DetachMapHandler();
            m_locationEngine.RemoveObserver( this );
            m_configPublisher.RemoveObserver( this );
            m_contactManager.RemoveObserver( this );
        }

        private void RefreshMap()
        {
            // Tracking a subject always centers on that subject at the current zoom.
            if( m_trackerMode == TrackerMode.Subject )
                FetchMap( m_trackingSubject.LastKnownLocation.Coordinate, m_mapZoom );
            // A map still at the startup coordinate zooms to level 1 on the user's location; a
            // level that the user chose stays.
            else if( m_trackerMode == TrackerMode.Self && !m_me.LastKnownLocation.Coordinate.IsNull )
                FetchMap( m_me.LastKnownLocation.Coordinate, m_mapZoom == 0 || m_mapOrigin == m_mapSettings.StartupCoordinate ? 1 : m_mapZoom );
            else
            {
                // With no known own position, the current center is kept, or the startup view is
                // used if no center has been set.
                if( !m_mapOrigin.IsNull )
                {
                    FetchMap( m_mapOrigin, m_mapZoom );
                }
                else
                {
                    FetchMap( m_mapSettings.StartupCoordinate, m_mapSettings.StartupZoomLevel );
                }
            }
        }

        private void FetchMap( ICoordinate coordinate, int zoom )
        {
            //we better have some kind of mapprovider.  If not just exit
            if( m_mapHandler.MapService == null || coordinate.IsNull ) return;

            //if we're changing the center of the map
            if( coordinate != m_mapOrigin )
            {
                // The offset is measured in pixels at the current zoom from the old origin, before
                // m_mapOrigin changes.
                int[] offset = GetOffsetOfCoordinateFromOrigin( coordinate );

                //we're still within range, don't bother fetching new map but do call Ensure overlays
                if( Math.Abs( offset[0] ) < ScrollSize && Math.Abs( offset[1] ) < ScrollSize && zoom == m_mapZoom )
                {
                    // With ScrollSize 10 and the same zoom, an offset of (6, 3) keeps the old
                    // origin and only redraws overlays; an offset of (12, 3) moves the map.
                    EnsureOverlays();
                    return;
                }

                //new map origin
                m_mapOrigin = coordinate;

                // Reports the pan offset to the screen before new tiles are fetched.
                m_screen.MapMoving( offset[0], offset[1] );
            }

            //if we're changing the zoom level
            if( zoom != this.m_mapZoom )
            {
                // The ratio of pixels per degree at the new zoom to the old zoom; for example, it
                // is 2 when the new level has twice as many pixels per degree. The first fetch,
                // from zoom 0, uses 1.
                double scale = m_mapZoom == 0 ? 1 :
                               (double)m_mapHandler.MapService.DegreePixels( zoom ) / (double)m_mapHandler.MapService.DegreePixels( m_mapZoom );

                //fire our zoom event before changing the maps zoom
                m_screen.ZoomChanging( zoom, scale );

                //new zoom level
                m_mapZoom = zoom;
            }

            // Runs even when the origin did not change, for example on a zoom-only change.
            m_mapHandler.Fetch( coordinate, zoom );

            if( MapChanged != null )
                MapChanged( this, new MapChangedEventArgs( new MapInfo( coordinate, MapType.Map, zoom ) ) );
        }
        #region Public methods
        public void EnsureOverlays()
        {
            drawOverlays();
        }
        #endregion

        #region Overlay methods
        private void drawOverlays()
        {
            // Overlays are redrawn as a full set between OverlaysStarted and OverlaysFinished:
            // contacts, then geo tags, then the user, each only if in range.
            m_screen.OverlaysStarted();

            foreach( IPerson person in m_contactManager.FindContacts( new ContactFinder() ) )
                AddOverlay( person, person.LastKnownLocation.Coordinate );

            foreach( IGeoTag tag in m_tagManager.FindTags( new GeoTagFinder() ) )
                AddOverlay( tag, tag.Coordinate );

            AddOverlay( m_me, m_me.LastKnownLocation.Coordinate );

            m_screen.OverlaysFinished();
        }

        private void AddOverlay( IOverlay overlay, ICoordinate coord )
        {
            // Null coordinates are skipped, so contacts or the user without a known location get
            // no marker.
            if( !coord.IsNull && IsWithinRange( coord ) )
            {
                int[] offset = GetPixelVectorFromOriginOffsetFromCenter( coord );
                m_screen.AddOverlay( overlay, offset[0], offset[1] );
            }
        }

        private bool IsWithinRange( ICoordinate coordinate )
        {
            // For a 480 by 640 map, maxDimension is 320 pixels. At 2.5 metres per pixel that is
            // 800 m, so with MarkerRadiusKm 1 a point is in range when it is closer than 1.8 km to
            // the origin.
            int maxDimension = Math.Max( m_mapHandler.MapService.MapWidth, m_mapHandler.MapService.MapHeight ) / 2;
            double maxMetresFromCenter = maxDimension * m_mapHandler.MapService.MetresPerPixel( m_mapZoom, m_mapOrigin.Latitude );

            return GeoMath.Distance( coordinate, m_mapOrigin, DistanceUnits.Kilometers ) < Config.MapSettings.MarkerRadiusKm + maxMetresFromCenter / 1000;
        }

        public int[] GetPixelVectorFromOriginOffsetFromCenter( ICoordinate coordinate )
        {
            int[] offset = GetOffsetOfCoordinateFromOrigin( coordinate );

            //Translate offset to actually screen coordinates by centering it
            offset[0] += m_mapHandler.MapService.MapWidth / 2;
            // Shifts the origin-relative offset so that the origin sits at the map's center pixel;
            // on a 480 by 640 map, offset (0, 0) becomes (240, 320).
            offset[1] += m_mapHandler.MapService.MapHeight / 2;

            return offset;
        }

        public int[] GetOffsetOfCoordinateFromOrigin( ICoordinate coordinate )
        {
            return m_mapHandler.MapService.GetOffsetMeasuredInPixels( coordinate, m_mapOrigin, m_mapZoom );
        }
        #endregion

		#region Map Control Methods
		public void SetZoom( int zoom )
		{
            FetchMap( m_mapOrigin, zoom );
		}

        public void Shift( int bearing, int pixelDistance )
        {
            // The service computes the coordinate reached by moving pixelDistance pixels along
            // bearing at the current zoom; FetchMap then decides whether that move needs new
            // tiles.
            ICoordinate newOrigin = m_mapHandler.MapService.Shift( m_mapOrigin, m_mapZoom, bearing, pixelDistance );
			FetchMap( newOrigin, m_mapZoom );
        }

        public void Resize()
        {
            // Dimensions are passed to the service before refreshing, because offsets and range
            // checks use its map width and height.
            InitScreenDimensions();
            RefreshMap();
        }

        private void InitScreenDimensions()
        {
            if ( m_mapHandler.MapService != null )
            {
                m_mapHandler.MapService.SetMapDimensions( m_screen.Width, m_screen.Height );
                m_screen.Initialize( m_mapHandler.MapService.TileSize );
            }
        }
        #endregion

		#region Observer methods
        /// <summary>
        /// fires when a contact is updated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ContactUpdated( object sender, ContactEventArgs e )
        {
            if ( !e.Person.LastKnownLocation.IsNull ) //only update the last position if their not null
            {
                // Matches the tracked subject by name and copies the new location so that
                // RefreshMap centers on it.
                if ( m_trackerMode == TrackerMode.Subject && m_trackingSubject.Name == e.Person.Name )
                    m_trackingSubject.LastKnownLocation = e.Person.LastKnownLocation;

                //refresh when the contact gps location is not null
                RefreshMap();
            }
        }

        public void LocationChanged( object sender, LocationChangedEventArgs e )
        {
            if( e.Target == LocationChangedItem.Location )
            {
                // Own position is always stored, so the self marker is current at the next overlay
                // redraw even while a subject is tracked.
                m_me.LastKnownLocation = e.Location;
                //refresh only when following my own position
                if( m_trackerMode == TrackerMode.Self ) RefreshMap();
            }
        }

		public void ConfigChanged( object sender, ConfigEventArgs e )
		{
            // The map service is then rebuilt from the config's provider, and the view is
            // refreshed with it.
            m_mapSettings = e.Config.MapSettings;
            SetMapService();
            RefreshMap();
		}
		#endregion
	}
}
