/*
 * Checks map tiles and drawing: tile queues and keys for OpenStreetMap and Virtual Earth, the
 * presenter's zoom, shift and provider switch, the map screen's menu and mini map, marker drawing,
 * and the tile cache's byte count. MapWebFixture runs one local web server for the class. Each
 * test's constructor routes web requests through that server, loads default.config into FakeConfig
 * and registers the objects the presenters use in a new IoC resolver. FakeMap records the
 * presenter's calls as strings, counts and tile colours, so assertions compare lists. TestMap
 * reaches the real MapControl's protected key and paint handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Evvador.Core;
using Evvador.Interfaces;
using Evvador.Managers;
using Evvador.Mapping;
using Evvador.Microsoft;
using Evvador.Nullables;
using Evvador.OpenStreetMap;
using Evvador.Presenters;
using Evvador.Presenters.Interfaces;
using Evvador.Windows.Controls;
using Evvador.WindowsMobile6.Standard;
using Xunit;

namespace Evvador.Tests
{
    public class MapWebFixture : IDisposable
    {
        /// <summary>
        /// Started once when xUnit builds the class fixture and stopped when the fixture is
        /// disposed; it serves files from the Data folder beside the test binaries.
        /// </summary>
        Web.WebServer m_web = Web.WebServer.Start(8102, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));

        public void Dispose()
        {
            m_web.Stop();
        }
    }

    [Collection("IoC")]
    public class MapTests : IClassFixture<MapWebFixture>
    {
        const string OsmUrl = "http://tile.openstreetmap.org/{z}/{x}/{y}.png";
        const string VeUrl = "http://r0.ortho.tiles.virtualearth.net/tiles/r{0}.png?g=45";
        static readonly ICoordinate Seattle = new Coordinate(47.6097, -122.3422);
        FakeConfig m_config = new FakeConfig();
        FakeLocation m_location = new FakeLocation();

        public MapTests()
        {
            // Every WebRequest goes through the local server. Tile URLs keep their real hosts, and
            // the answers come from the Data files.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", 8102);
            // Deserialized again for each test, so a zoom or provider change made by one test does
            // not carry over to the next.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../default.config");
            using (XmlTextReader reader = new XmlTextReader(file))
                m_config.Config = new ConfigDeserializer().Deserialize(reader);
            FakeServices services = new FakeServices();
            // Rebuilt for each test, so anything resolved through IoC gets this test's config and
            // location objects; IPresentationChooser is registered as null.
            SimpleDependencyResolver resolver = new SimpleDependencyResolver();
            resolver.Register<ILogger>(NullLogger.Instance);
            resolver.Register<IConfigEventPublisher>(m_config);
            resolver.Register<IPresentationChooser>(null);
            resolver.Register<ILocationEngine>(m_location);
            resolver.Register<IPublisher<IWebServiceScheduleObserver>>(services);
            resolver.Register(new ContactManager(services));
            resolver.Register(new GeoTagManager(services));
            IoC.Initialize(resolver);
        }

        static void WaitFor(Func<bool> done)
        {
            // At most 300 checks 100 ms apart, about thirty seconds, followed by one final
            // asserting check.
            for (int i = 0; i < 300 && !done(); i++)
                Thread.Sleep(100);
            Assert.True(done());
        }

        [Fact]
        public void MapDrawsTheProvidersTilesAndCopyrightAndFollowsAProviderChange()
        {
            // A level no other test shows, so every tile is downloaded.
            m_config.Config.MapSettings.StartupZoomLevel = 9;
            // A separate service with the same 176 by 180 size and level gives the expected tile
            // count, so the presenter must draw exactly that many tiles.
            MercatorMapService osm = new OpenStreetMapService(OsmUrl, 256);
            osm.SetMapDimensions(176, 180);
            int count = osm.GetTileCommandQueue(Seattle, 9).Count;
            FakeMap view = new FakeMap();
            MapControlPresenter presenter = new MapControlPresenter(view);
            Assert.Equal("Maps ©OpenStreetMap", view.Copyright);
            presenter.Resize();
            WaitFor(delegate { return view.Finished >= 2 && view.Backgrounds.Count == count; });
            // FakeMap reduces each tile to its most common colour. Every OpenStreetMap tile must
            // be 242, 239, 233 and every Virtual Earth tile 224, 234, 246, so the provider is
            // checked from the images alone.
            Assert.All(view.Backgrounds, c => Assert.Equal(Color.FromArgb(242, 239, 233), c));

            view.Backgrounds.Clear();
            m_config.Config.MapSettings.MappingProvider = "virtualearth";
            m_config.Save();
            Assert.Equal("Maps ©Virtual Earth", view.Copyright);
            WaitFor(delegate { return view.Backgrounds.Count == count; });
            Assert.All(view.Backgrounds, c => Assert.Equal(Color.FromArgb(224, 234, 246), c));
        }

        /// <summary>
        /// The rows fix how zoom maps to tile level: zoom 12 gives OpenStreetMap level 5 and a
        /// five-digit Virtual Earth key, and zoom 1 gives level 16 and a sixteen-digit key. The
        /// level is 17 minus the zoom in both cases.
        /// </summary>
        [Theory]
        [InlineData(false, 12, "http://tile.openstreetmap.org/5/5/11.png")]
        [InlineData(false, 1, "http://tile.openstreetmap.org/16/10496/22887.png")]
        [InlineData(true, 12, "http://r0.ortho.tiles.virtualearth.net/tiles/r02123.png?g=45")]
        [InlineData(true, 1, "http://r0.ortho.tiles.virtualearth.net/tiles/r0212300302200222.png?g=45")]
        public void TileQueueCoversTheMapAroundTheCoordinate(bool virtualEarth, int zoom, string centreTile)
        {
            MercatorMapService service = virtualEarth ? (MercatorMapService)new VirtualEarthMapService(VeUrl, 256) : new OpenStreetMapService(OsmUrl, 256);
            service.SetMapDimensions(176, 180);
            List<Rectangle> tiles = new List<Rectangle>();
            Rectangle centre = Rectangle.Empty;
            foreach (ITileCommand command in service.GetTileCommandQueue(Seattle, zoom))
            {
                // Each tile's pixel rectangle in view coordinates must overlap the 176 by 180
                // view, so no queued tile is wasted.
                IPosition p = service.GetPositionOfCoordinateOnTile(Seattle, zoom, command.TileRow, command.TileCol);
                Rectangle r = new Rectangle(p.X, p.Y, p.Width, p.Height);
                Assert.True(r.IntersectsWith(new Rectangle(0, 0, 176, 180)));
                tiles.Add(r);
                if (command.Key == centreTile)
                    centre = r;
            }
            // The centre tile must hold the view's middle pixel, (88, 90).
            Assert.True(centre.Contains(88, 90));
            // Every seventh pixel must fall in exactly one tile, so the queue covers the view
            // without gaps or overlaps at that spacing.
            for (int x = 0; x < 176; x += 7)
                for (int y = 0; y < 180; y += 7)
                    Assert.Single(tiles, r => r.Contains(x, y));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void MapStartsAtTheStartupZoomAndScalesToLevelOneOnTheFirstLocation(bool locationFirst)
        {
            // ZoomChanging records entries as level:factor. When the location comes first, Resize
            // draws level 1 at factor 1. Otherwise the map opens at startup level 12, and the
            // first location goes to level 1 with factor 2048, which is 2 to the 11th for the
            // eleven levels crossed.
            FakeMap view = new FakeMap();
            MapControlPresenter presenter = new MapControlPresenter(view);
            ILocation portland = new CellTowerLocation(new Coordinate(45.5152, -122.6784), CellTowerInfo.Empty, DateTime.Now);
            if (locationFirst)
                m_location.Publish(portland);
            presenter.Resize();
            m_location.Publish(portland);
            Assert.Equal(locationFirst ? new[] { "1:1" } : new[] { "12:1", "1:2048" }, view.Zooms.ToArray());
            // The user's own level 12 (the startup level) stays on the next location.
            presenter.SetZoom(12);
            m_location.Publish(portland);
            Assert.StartsWith("12:", view.Zooms[view.Zooms.Count - 1]);
        }

        [Theory]
        [InlineData(5, false)]
        [InlineData(20, true)]
        public void ShiftsUnderTheScrollSizeOnlyRedrawTheOverlays(int pixels, bool moves)
        {
            FakeMap view = new FakeMap();
            MapControlPresenter presenter = new MapControlPresenter(view);
            presenter.Resize();
            // Clears the moves made by Resize and notes the overlay count, so the assertions see
            // only what the shift did.
            view.Moves.Clear();
            int overlays = view.Started;
            // With 90 as the first argument the move is horizontal only, as the expected "20,0"
            // shows. Five pixels stays under the scroll size and moves nothing, but the overlays
            // are still redrawn.
            presenter.Shift(90, pixels);
            Assert.Equal(moves ? new[] { pixels + ",0" } : new string[0], view.Moves.ToArray());
            Assert.True(view.Started > overlays);
        }

        [Fact]
        public void ZoomMenuCheckFollowsTheMapsLevel()
        {
            using (MapScreen screen = new MapScreen())
            {
                screen.ClientSize = new Size(176, 200);
                // Startup level 12 is where zoom out is disabled. One step down to 11 enables it,
                // and a direct set to 5 is kept as given.
                Assert.Equal(12, screen.CurrentZoom);
                // The menu item is private and read by reflection, so renaming the field breaks
                // this test.
                MenuItem zoomOut = (MenuItem)typeof(MapScreen).GetField("menuZoomOut", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
                Assert.False(zoomOut.Enabled);
                screen.CurrentZoom--;
                Assert.Equal(11, screen.CurrentZoom);
                Assert.True(zoomOut.Enabled);
                screen.CurrentZoom = 5;
                Assert.Equal(5, screen.CurrentZoom);
            }
        }

        [Fact]
        public void HiddenMiniMapIsDrawnOnTheScreensThread()
        {
            using (MapScreen screen = new MapScreen())
            {
                Control miniMap = (Control)typeof(MapScreen).GetField("miniMapControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
                bool invokes = false;
                // InvokeRequired is true off the creating thread only once a handle exists. True
                // here shows that the hidden mini map's handle already belongs to the test thread.
                Thread other = new Thread(delegate() { invokes = miniMap.InvokeRequired; });
                other.Start();
                other.Join();
                Assert.False(miniMap.Visible);
                Assert.True(invokes);
            }
        }

        [Fact]
        public void AfterTheMiniMapEndsTrackingAWideNotificationLeavesTheMapFillingTheScreen()
        {
            using (MapScreen screen = new MapScreen())
            {
                screen.Presenter = new MapScreenPresenter(screen);
                Control miniMap = (Control)typeof(MapScreen).GetField("miniMapControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
                Control mainMap = (Control)typeof(MapScreen).GetField("mainMapControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
                screen.Show();
                screen.MapInMapVisible = true;
                // Touching the mini map gives it the focus, and its click ends tracking.
                screen.ActiveControl = miniMap;
                // OnClick is protected, so reflection raises the click as a tap would.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(miniMap, new object[] { EventArgs.Empty });
                screen.AddNotification("L:51.51,-0.13 posted to Tracker and more", TimeSpan.FromSeconds(1));
                // Pumps messages for about three seconds, long enough for the one-second
                // notification to appear and clear. After that, the mini map must be hidden and
                // the main map must fill the client area.
                for (int i = 0; i < 30; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
                Assert.False(miniMap.Visible);
                Assert.Equal(new Rectangle(Point.Empty, screen.ClientSize), mainMap.Bounds);
            }
        }

        [Theory]
        [InlineData(Keys.Left, 44, 0)]
        [InlineData(Keys.Right, -44, 0)]
        [InlineData(Keys.Up, 0, 44)]
        [InlineData(Keys.Down, 0, -44)]
        public void ArrowKeysPanTheMapByAQuarterOfItsWidth(Keys key, int x, int y)
        {
            // At a width of 176, a quarter is 44 pixels. Left moves Seattle 44 pixels right, Up
            // moves it 44 pixels down, and the other keys move it the opposite way.
            using (TestMap map = new TestMap())
            {
                map.Size = new Size(176, 180);
                MapControlPresenter presenter = new MapControlPresenter(map);
                presenter.Resize();
                map.Press(key);
                int[] offset = presenter.GetOffsetOfCoordinateFromOrigin(Seattle);
                // One pixel either way is allowed for rounding.
                Assert.InRange(offset[0], x - 1, x + 1);
                Assert.InRange(offset[1], y - 1, y + 1);
            }
        }

        [Fact]
        public void MoveGoesTheWayOfThePixelOffset()
        {
            IMapService service = new OpenStreetMapService(OsmUrl, 256);
            // A positive y offset must go south with the longitude unchanged to six places. A
            // positive x offset must go east with the latitude unchanged to four places, matching
            // screen axes where y grows downward.
            ICoordinate south = service.Move(Seattle, 1, 0, 100), east = service.Move(Seattle, 1, 100, 0);
            Assert.True(south.Latitude < Seattle.Latitude);
            Assert.Equal(Seattle.Longitude, south.Longitude, 6);
            Assert.True(east.Longitude > Seattle.Longitude);
            Assert.Equal(Seattle.Latitude, east.Latitude, 4);
        }

        [Theory]
        [InlineData(false, MarkerStyle.Standard, "bubble")]
        [InlineData(false, MarkerStyle.Small, "dot")]
        [InlineData(true, MarkerStyle.Standard, "pin")]
        public void MarkerIsChosenByOverlayAndStyle(bool tag, MarkerStyle style, string drawn)
        {
            TestMap map = new TestMap();
            map.Size = new Size(200, 200);
            map.MarkerStyle = style;
            // The tile size must be set before drawing. The overlay is placed at (100, 100), which
            // is why pixel (99, 99) is sampled for the dot.
            map.Initialize(256);
            Person person = new Person();
            person.Name = "Bob";
            person.LastKnownLocation = new CellTowerLocation(Seattle, CellTowerInfo.Empty, DateTime.Now);
            map.AddOverlay(tag ? (IOverlay)new GeoTag() : person, 100, 100);
            Bitmap shot = map.Snapshot();
            int white = 0, red = 0;
            for (int x = 0; x < 200; x++)
                for (int y = 0; y < 200; y++)
                {
                    Color c = shot.GetPixel(x, y);
                    white += c.ToArgb() == Color.White.ToArgb() ? 1 : 0;
                    red += c.R > 200 && c.G < 80 && c.B < 80 ? 1 : 0;
                }
            // The checks run in order: more than 300 white pixels is a bubble, then a blue pixel
            // beside the point is a dot, then more than 20 strong reds is a pin. A person gets a
            // bubble or a dot by style, and a GeoTag gets a pin.
            Assert.Equal(drawn, white > 300 ? "bubble" : shot.GetPixel(99, 99).ToArgb() == Color.Blue.ToArgb() ? "dot" : red > 20 ? "pin" : "none");
        }

        [Fact]
        public void NoteBubbleIsSizedToItsTagsTitleAndTextAndDrawnAndOnlyTheNewestNotesTimerRuns()
        {
            Control map = new Control();
            map.Size = new Size(200, 200);
            NoteMarker empty = new NoteMarker(map, new GeoTag());
            // m_timer is static, so all notes share one timer field. It is read here, before the
            // second note replaces it.
            System.Threading.Timer first = NoteMarker.m_timer;
            GeoTag tag = new GeoTag();
            tag.Title = "Pike Place Market";
            tag.Text = "Fish thrown daily";
            NoteMarker note = new NoteMarker(map, tag);
            // Each overlay round makes new notes: the timer a note replaces stops.
            Assert.Throws<ObjectDisposedException>(() => first.Change(0, 0));
            note.Location = new Point(100, 100);
            // The empty tag's note is the baseline. A title and text must widen the note by 60 to
            // 200 pixels and raise the bubble by 15 to 60.
            Assert.InRange(note.Width - empty.Width, 60, 200);
            Assert.InRange(note.GetBubbleHeight() - empty.GetBubbleHeight(), 15, 60);

            Bitmap shot = new Bitmap(200, 200);
            using (Graphics g = Graphics.FromImage(shot))
                note.Paint(g);
            int white = 0;
            for (int x = 0; x < 200; x++)
                for (int y = 0; y < 200; y++)
                    white += shot.GetPixel(x, y).ToArgb() == Color.White.ToArgb() ? 1 : 0;
            // More than half the bubble's area must be white, which shows the bubble was painted
            // and not just sized.
            Assert.True(white > note.Width * note.GetBubbleHeight() / 2);

            // A person's bubble is rebuilt on each move; the buffer it replaces is freed.
            Person person = new Person();
            person.Name = "Bob";
            PersonMarker bubble = new PersonMarker(map, person);
            FieldInfo buffer = typeof(PersonMarker).GetField("m_backBuffer", BindingFlags.NonPublic | BindingFlags.Instance);
            Bitmap replaced = (Bitmap)buffer.GetValue(bubble);
            bubble.Location = new Point(100, 100);
            // Reading Width on a disposed Bitmap throws ArgumentException, so this is how the
            // freed buffer shows.
            Assert.Throws<ArgumentException>(() => replaced.Width);
        }

        [Fact]
        public void TilesAreDownloadedOnceAndTheCacheCountsTheirBytes()
        {
            MemoryCache<string, ITile> cache = new MemoryCache<string, ITile>();
            MapHandler handler = new MapHandler(cache, NullLogger.Instance);
            handler.MapService = new OpenStreetMapService(OsmUrl, 256);
            handler.MapService.SetMapDimensions(176, 180);
            List<string> started = new List<string>();
            List<ITile> ready = new List<ITile>();
            handler.TileStarted += delegate(object s, TileEventArgs e) { lock (started) started.Add(e.Key); };
            handler.TileReady += delegate(object s, TileEventArgs e) { lock (ready) ready.Add(e.Tile); };
            int finished = 0;
            handler.MapFinished += delegate { Interlocked.Increment(ref finished); };
            // Fetch is asked for zoom 3 around Seattle, which here yields four tiles.
            Assert.True(handler.Fetch(Seattle, 3));
            // Each started key must also be in the cache, so the wait covers storage as well as
            // the ready events.
            WaitFor(delegate { return started.TrueForAll(cache.ContainsKey) && ready.Count == 4; });

            long bytes = 0;
            ready.ForEach(t => bytes += t.Buffer.Length);
            Assert.Equal(bytes, cache.BytesUsed);
            // The second fetch raises four more ready events but no start events, so the cached
            // tiles are not downloaded again.
            Assert.True(handler.Fetch(Seattle, 3));
            Assert.Equal(4, started.Count);
            Assert.Equal(8, ready.Count);
            // Once per fetch, also when the tiles come from the cache.
            Assert.Equal(2, finished);

            // Replacing a tile with one byte changes BytesUsed by the difference, and removing it
            // subtracts that byte. With 40,000 bytes in total and a 10,000-byte first tile, the
            // total becomes 30,001 and then 30,000.
            long first = cache[started[0]].Buffer.Length;
            cache.Add(started[0], new Tile(new byte[1]));
            Assert.Equal(bytes - first + 1, cache.BytesUsed);
            cache.Remove(started[0]);
            Assert.Equal(bytes - first, cache.BytesUsed);
        }

        class TestMap : MapControl
        {
            public void Press(Keys key)
            {
                // Goes through IsInputKey as a form would, so a key the control does not accept as
                // input is ignored.
                if (IsInputKey(key))
                    OnKeyDown(new KeyEventArgs(key));
            }

            public Bitmap Snapshot()
            {
                // Paints the whole control into a new bitmap of its current size.
                Bitmap bitmap = new Bitmap(Width, Height);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    OnPaint(new PaintEventArgs(g, new Rectangle(0, 0, Width, Height)));
                    // The paint event's Graphics is still the caller's after OnPaint.
                    Assert.False(g.ClipBounds.IsEmpty);
                }
                return bitmap;
            }
        }

        /// <summary>
        /// Reports a fixed 176 by 180 size. It records zooms as "level:factor" and moves as "x,y",
        /// counts overlay rounds, and ignores tiles except for their main colour.
        /// </summary>
        class FakeMap : IMapControl
        {
            public List<string> Zooms = new List<string>(), Moves = new List<string>();
            public List<Color> Backgrounds = new List<Color>();
            public int Started, Finished;
            public string Copyright { get; set; }
            public IPresenter Presenter { get; set; }
            public string Title { get; set; }
            public bool Visible { get; set; }
            public int Width { get { return 176; } set { } }
            public int Height { get { return 180; } set { } }
            public event ClosingHandler Closing;
            public void Close() { Closing(); }
            public void Show() { }
            public void ShowDialog() { }
            public void ExceptionThrown(Exception ex) { }
            public void Initialize(int tileSize) { }
            public void PrepareTile(int[] tileXY) { }
            public void AddOverlay(IOverlay overlay, int x, int y) { }
            public void ZoomChanging(int level, double factor) { Zooms.Add(level + ":" + factor); }
            public void MapMoving(int x, int y) { Moves.Add(x + "," + y); }
            public void OverlaysStarted() { Started++; }
            public void OverlaysFinished() { Finished++; }

            public void AddTile(MemoryStream imageStream, int[] tileXY)
            {
                // The colour of most of the tile, sampled off its grid lines.
                Dictionary<Color, int> counts = new Dictionary<Color, int>();
                using (Bitmap tile = new Bitmap(imageStream))
                    for (int i = 0; i < 256; i++)
                    {
                        // Samples the centre of each 16-pixel cell on a 16 by 16 grid: i = 17
                        // reads (24, 24). A tie keeps the colour already chosen.
                        Color c = tile.GetPixel(8 + i % 16 * 16, 8 + i / 16 * 16);
                        counts[c] = (counts.ContainsKey(c) ? counts[c] : 0) + 1;
                    }
                Color best = Color.Empty;
                foreach (Color c in counts.Keys)
                    if (best.IsEmpty || counts[c] > counts[best])
                        best = c;
                // The lock keeps adds from concurrent callers from colliding while the test thread
                // reads the list.
                lock (Backgrounds)
                    Backgrounds.Add(best);
            }
        }

        class FakeConfig : IConfigEventPublisher
        {
            public IConfig Config { get; set; }
            event ConfigEventHandler Changed;
            /// <summary>
            /// Observers are joined to one event. Save raises a Save event through it, and that
            /// event is how a provider change reaches the presenter.
            /// </summary>
            public void AddObserver(IConfigObserver observer) { Changed += observer.ConfigChanged; }
            public void RemoveObserver(IConfigObserver observer) { Changed -= observer.ConfigChanged; }
            public void CheckForUpdates() { }
            public void Load() { }
            public void Save() { Changed(this, new ConfigEventArgs(Config, ConfigEventType.Save)); }
        }

        class FakeServices : IPublisher<IWebServiceScheduleObserver>
        {
            /// <summary>
            /// Accepts observers without keeping them, so none of them is ever notified.
            /// </summary>
            public void AddObserver(IWebServiceScheduleObserver observer) { }
            public void RemoveObserver(IWebServiceScheduleObserver observer) { }
        }

        class FakeLocation : ILocationEngine
        {
            event LocationChangedEventHandler Changed;
            /// <summary>
            /// Raises LocationChanged on the calling thread, so the zoom entries are already
            /// recorded when Publish returns. Location always reports Location.Empty.
            /// </summary>
            public void Publish(ILocation location) { Changed(this, new LocationChangedEventArgs(location)); }
            public void AddObserver(ILocationObserver observer) { Changed += observer.LocationChanged; }
            public void RemoveObserver(ILocationObserver observer) { Changed -= observer.LocationChanged; }
            public void Dispose() { }
            public void Detect() { }
            public void StartGps() { }
            public void StopGps() { }
            public IGpsSettings GpsSettings { get; set; }
            public bool IsRunning { get { return true; } }
            public bool Paused { get; set; }
            public ILocation Location { get { return Evvador.Location.Empty; } }
            public double Speed { get { return 0; } }
            public double Bearing { get { return 0; } }
            public string DeviceName { get { return ""; } }
            public GpsDeviceState DeviceState { get { return GpsDeviceState.Stopped; } }
            public GpsFixState FixState { get { return GpsFixState.Unknown; } }
        }
    }
}
