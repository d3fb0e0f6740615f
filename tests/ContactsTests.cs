/*
 * Tests the contacts flow from the map screen: tracking a friend picked in the friend finder, and
 * the distance and age text shown for a location. Each test first calls Initialize, which
 * registers one Fakes object as location engine, config publisher, schedule publisher and map
 * observer, and maps the presenters to fake screens. Friends are fed in by calling the real
 * ContactManager's WebServiceInvoked directly. The user's position is moved with Fakes.MoveTo,
 * which notifies the registered location observers. FakeFriendFinderScreen acts as the user inside
 * ShowDialog, so a single presenter call runs the whole dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using Evvador.Interfaces;
using Evvador.Managers;
using Evvador.Nullables;
using Evvador.Presenters;
using Evvador.Presenters.Interfaces;
using Evvador.Web;
using Evvador.WindowsMobile.Controls;
using Xunit;

namespace Evvador.Tests
{
    [Collection("IoC")]
    public class ContactsTests : IDisposable
    {
        private const int Port = 8106;
        private WebServer m_web;

        /// <summary>
        /// xUnit builds a new instance for every test and calls Dispose after it, so each test gets
        /// its own Start and its own Stop.
        /// </summary>
        public ContactsTests()
        {
            // The map fetches its tiles through the web stand-in.
            m_web = WebServer.Start(Port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));
            // DefaultWebProxy is static, so this affects every WebRequest in the process that uses
            // the default proxy, not only this test's requests.
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", Port);
        }

        public void Dispose()
        {
            m_web.Stop();
        }

        /// <summary>
        /// The program's registrations with fakes for the location engine, the config and the web
        /// service publisher (the shipped default.config, wizard off), and fake screens.
        /// </summary>
        public static Fakes Initialize()
        {
            Fakes fakes = new Fakes();
            // The path goes three directories up from the test output directory to reach
            // default.config.
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../default.config");
            fakes.Config = new ConfigDeserializer().Deserialize(new XmlTextReader(config));
            fakes.Config.RunStartupWizard = false;
            SimpleDependencyResolver resolver = new SimpleDependencyResolver();
            // The new resolver is handed to IoC before anything is registered on it, and every
            // registration below goes into this fresh resolver.
            IoC.Initialize(resolver);
            resolver.Register<ILogger>(NullLogger.Instance);
            // One Fakes instance is registered under four interfaces, so a position set through
            // MoveTo or Location is what the presenters get from the location engine.
            resolver.Register<IConfigEventPublisher>(fakes);
            resolver.Register<ILocationEngine>(fakes);
            resolver.Register<IPublisher<IWebServiceScheduleObserver>>(fakes);
            resolver.Register<IMapObserver>(fakes);
            // Real managers, not fakes: FriendsArrive feeds this ContactManager and the presenters
            // read contacts from it.
            resolver.Register<ContactManager>(new ContactManager());
            resolver.Register<GeoTagManager>(new GeoTagManager());
            IPresentationChooser chooser = new PresentationChooser();
            // GetView<IMapScreen> then returns a FakeMapScreen whose Presenter is a
            // MapScreenPresenter, which the tests cast to IMapScreenObserver.
            chooser.RegisterPresenter(typeof(MapScreenPresenter), typeof(FakeMapScreen));
            chooser.RegisterPresenter(typeof(FriendFinderScreenPresenter), typeof(FakeFriendFinderScreen));
            chooser.RegisterPresenter(typeof(AboutScreenPresenter), typeof(AboutTests.FakeAboutScreen));
            resolver.Register<IPresentationChooser>(chooser);
            return fakes;
        }

        /// <summary>
        /// ID and Name are both set to the given name, and the fix is 15 minutes old, so every
        /// friend has a known position.
        /// </summary>
        private static IPerson Friend(string name, double lat, double lon)
        {
            Person person = new Person();
            person.ID = name;
            person.Name = name;
            person.LastKnownLocation = new GpsLocation(lat, lon, DateTime.Now.AddMinutes(-15));
            return person;
        }

        private static void FriendsArrive(params IPerson[] friends)
        {
            // Calls ContactManager's handler with a null sender, as if the web service had
            // answered with exactly these people.
            IoC.Resolve<ContactManager>().WebServiceInvoked(null, new WebServiceEventArgs(new List<IPerson>(friends)));
        }

        private static void AssertCentredOn(IMapControlObserver map, double lat, double lon)
        {
            // A coordinate counts as centred when the map presenter gives it a zero offset from
            // its origin in both x and y.
            Assert.Equal(new int[] { 0, 0 }, map.GetOffsetOfCoordinateFromOrigin(new Coordinate(lat, lon)));
        }

        [Fact]
        public void TrackFromContactsFollowsTheFriendUntilTrackingEnds()
        {
            Fakes fakes = Initialize();
            // Three friends, and only "Carol Carter" contains "Ca", the search text that the fake
            // finder types.
            FriendsArrive(Friend("Bob Baker", 47.6205, -122.3493), Friend("Carol Carter", 47.6687, -122.3847), Friend("Erin Evans", 51.508, -0.1281));
            FakeMapScreen screen = (FakeMapScreen)IoC.Resolve<IPresentationChooser>().GetView<IMapScreen>();
            IMapScreenObserver presenter = (IMapScreenObserver)screen.Presenter;
            // The map is sized from the fake control (240 by 240) before the user's first position
            // is sent.
            screen.MapPresenter.Resize();
            fakes.MoveTo(47.6097, -122.3422);

            presenter.ShowContacts();

            FakeFriendFinderScreen finder = FakeFriendFinderScreen.Last;
            // Listed holds the names before the search. Filtered holds the names the presenter
            // left in Contacts after NameSearchChanged, which are only the names matching "Ca".
            Assert.Equal(new[] { "Bob Baker", "Carol Carter", "Erin Evans" }, finder.Listed);
            Assert.Equal(new[] { "Carol Carter" }, finder.Filtered);
            // Executing Track closes the finder, and the map then centres on the tracked friend's
            // last position.
            Assert.True(finder.Closed);
            Assert.Equal("Tracking Carol Carter...", screen.Notification);
            Assert.True(screen.MapInMapVisible);
            AssertCentredOn(screen.MapPresenter, 47.6687, -122.3847);

            // While tracking, the friend's new position moves the map and the user's does not.
            FriendsArrive(Friend("Carol Carter", 47.65, -122.35));
            fakes.MoveTo(47.61, -122.33);
            AssertCentredOn(screen.MapPresenter, 47.65, -122.35);

            // MapScreen's mini map click or maximize.
            presenter.EndTracking();
            Assert.False(screen.MapInMapVisible);
            AssertCentredOn(screen.MapPresenter, 47.61, -122.33);
        }

        [Theory]
        [InlineData(0.005, 12, true, "556m 12mi ago")]
        [InlineData(0.02, 180, true, "2.2km 3hr ago")]
        [InlineData(0.02, 5 * 1440, false, "5days ago")]
        [InlineData(0.02, 40 * 1440, false, "on {0}")]
        public void LocationInfoGivesDistanceWhenTheUserIsKnownAndAgeInItsUnit(double lat, int minutesAgo, bool userKnown, string expected)
        {
            Fakes fakes = Initialize();
            // When userKnown is false, Location stays Location.Empty from Fakes, so the user's
            // position is unknown.
            if (userKnown)
                fakes.Location = new GpsLocation(0, 0, DateTime.Now);
            DateTime seen = DateTime.Now.AddMinutes(-minutesAgo);

            // The user's position can only come from the Fakes registered in Initialize, which is
            // why Location is set on it before this call.
            string info = new ContactList().GetLocationInfo(new GpsLocation(lat, 0, seen));

            // For rows without {0} the format leaves the expected text unchanged. The date uses
            // the current culture's short format, the same as for seen.
            Assert.Equal(string.Format(expected, seen.ToShortDateString()), info);
        }

        /// <summary>
        /// Only location observers are kept. Config and schedule observers are dropped, so no
        /// config or schedule event ever reaches the code under test.
        /// </summary>
        public class Fakes : ILocationEngine, IConfigEventPublisher, IPublisher<IWebServiceScheduleObserver>, IMapObserver
        {
            public void MapChanged(object sender, MapChangedEventArgs e) { }
            private List<ILocationObserver> m_observers = new List<ILocationObserver>();

            public IConfig Config { get; set; }
            /// <summary>
            /// Starts as Location.Empty, meaning the user's position is unknown until MoveTo runs
            /// or Location is set.
            /// </summary>
            public ILocation Location { get; set; } = Evvador.Location.Empty;

            public void MoveTo(double lat, double lon)
            {
                Location = new GpsLocation(lat, lon, DateTime.Now);
                // Iterates over a copy, so an observer that adds or removes observers during
                // LocationChanged does not change the list being enumerated, which would throw.
                foreach (ILocationObserver observer in m_observers.ToArray())
                    observer.LocationChanged(this, new LocationChangedEventArgs(Location));
            }

            public void AddObserver(ILocationObserver observer) { m_observers.Add(observer); }
            public void RemoveObserver(ILocationObserver observer) { m_observers.Remove(observer); }
            public void AddObserver(IConfigObserver observer) { }
            public void RemoveObserver(IConfigObserver observer) { }
            public void AddObserver(IWebServiceScheduleObserver observer) { }
            public void RemoveObserver(IWebServiceScheduleObserver observer) { }
            public void CheckForUpdates() { }
            public void Load() { }
            public void Save() { }
            public void Detect() { }
            public void StartGps() { }
            public void StopGps() { }
            public void Dispose() { }
            public IGpsSettings GpsSettings { get; set; }
            public bool IsRunning { get { return false; } }
            public bool Paused { get; set; }
            public double Speed { get { return 0; } }
            public double Bearing { get { return 0; } }
            public string DeviceName { get { return null; } }
            public GpsDeviceState DeviceState { get { return GpsDeviceState.Stopped; } }
            public GpsFixState FixState { get { return GpsFixState.Unknown; } }
        }

        /// <summary>
        /// Records Show, ShowDialog and Close in public flags. Closing is never raised, and an
        /// exception reported by a presenter is rethrown so that the test fails.
        /// </summary>
        public class FakeView : IView
        {
            public bool Shown;
            public bool Closed;

            public IPresenter Presenter { get; set; }
            public string Title { get; set; }
            public bool Visible { get; set; }
            public event ClosingHandler Closing;
            public void Close() { Closed = true; }
            public void Show() { Shown = true; }
            /// <summary>
            /// Virtual so that the fake screens can act while the presenter waits in its modal
            /// call.
            /// </summary>
            public virtual void ShowDialog() { Shown = true; }
            public void ExceptionThrown(Exception ex) { throw ex; }
        }

        public class FakeMapScreen : FakeView, IMapScreen
        {
            private FakeMapControl m_map = new FakeMapControl();

            public string Notification;

            public FakeMapScreen()
            {
                // The presenter is not kept here. MapPresenter reads it back from the control's
                // Presenter property, so this call must leave it set there.
                new MapControlPresenter(m_map).Initialize();
            }

            public void SetLocation(ILocation location) { }
            /// <summary>
            /// Keeps only the latest message, and the duration is ignored.
            /// </summary>
            public void AddNotification(string message, TimeSpan duration) { Notification = message; }
            public void EnsureMapControls() { }
            public bool MapInMapVisible { get; set; }
            public IMapControlObserver MapPresenter { get { return (IMapControlObserver)m_map.Presenter; } }
            public int CurrentZoom { get; set; }
            public IGpsSettings GpsSettings { set { } }
        }

        public class FakeMapControl : FakeView, IMapControl
        {
            public void Initialize(int tileSize) { }
            /// <summary>
            /// A fixed 240 by 240 size, and setters are ignored.
            /// </summary>
            public int Width { get { return 240; } set { } }
            public int Height { get { return 240; } set { } }
            public string Copyright { set { } }
            public void PrepareTile(int[] tileXY) { }
            public void AddTile(MemoryStream imageStream, int[] tileXY) { }
            public void AddOverlay(IOverlay overlay, int x, int y) { }
            public void ZoomChanging(int level, double factor) { }
            public void MapMoving(int x, int y) { }
            public void OverlaysStarted() { }
            public void OverlaysFinished() { }
        }

        /// <summary>
        /// Plays the user: reads the list, types "Ca" in the name search and tracks the selection.
        /// </summary>
        public class FakeFriendFinderScreen : FakeView, IFriendFinderScreen
        {
            public static FakeFriendFinderScreen Last;
            private List<IPerson> m_contacts;

            public string[] Listed;
            public string[] Filtered;

            /// <summary>
            /// Never raised; the selection reaches the presenter only through
            /// Execute(FriendFinderCommands.Track).
            /// </summary>
            public event FriendSelectedHandler FriendSelected;
            /// <summary>
            /// Copies on every set, so after NameSearchChanged the field holds whatever list the
            /// presenter set last.
            /// </summary>
            public IEnumerable<IPerson> Contacts { set { m_contacts = new List<IPerson>(value); } }
            /// <summary>
            /// Always the first contact of the current list, so after the filter leaves one friend,
            /// Track picks that friend; reading it on an empty list would throw.
            /// </summary>
            public IPerson SelectedContact { get { return m_contacts[0]; } }
            public string NameSearchText { get; set; }

            public override void ShowDialog()
            {
                // Set first so the test can find this dialog after the presenter's call returns.
                Last = this;
                IFriendFinderScreenObserver presenter = (IFriendFinderScreenObserver)Presenter;
                Listed = m_contacts.Select(p => p.Name).ToArray();
                NameSearchText = "Ca";
                presenter.NameSearchChanged();
                Filtered = m_contacts.Select(p => p.Name).ToArray();
                presenter.Execute(FriendFinderCommands.Track);
            }
        }
    }
}
