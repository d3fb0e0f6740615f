/*
 * Tests the scheduler, the invoker, request building per authentication mode, and the contact and
 * tag managers against WebServer on port 8104. StandIn is a class fixture made once for the class;
 * it starts the server and routes all WebRequest traffic through it. Recorder is made per test,
 * installs its own IoC resolver, and acts as observer, publisher and logger so tests can count
 * which command types ran and what failed. Service and Config build services from inline
 * configuration XML through ConfigDeserializer. Commands report from other threads, so tests poll
 * with Recorder.WaitFor before asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml;
using Evvador.Commands;
using Evvador.Core;
using Evvador.Interfaces;
using Evvador.Managers;
using Evvador.Services;
using Evvador.Web;
using Xunit;

namespace Evvador.Tests
{
    [Collection("IoC")]
    public class ServicesTests : IClassFixture<ServicesTests.StandIn>
    {
        /// <summary>The web stand-in on this helper's port, with the program's HTTP routed through it.</summary>
        public class StandIn : IDisposable
        {
            /// <summary>
            /// The server starts during field initialization, before the constructor sets the
            /// proxy, so it is listening before any request is routed to it.
            /// </summary>
            public readonly WebServer Server = WebServer.Start(8104, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));

            public StandIn()
            {
                WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", 8104);
            }

            public void Dispose()
            {
                Server.Stop();
            }
        }

        /// <summary>Records what the scheduler and the commands report and log.</summary>
        public class Recorder : IWebServiceScheduleObserver, IPublisher<IWebServiceScheduleObserver>, ILogger
        {
            /// <summary>
            /// Senders and Invoked grow together under one lock, one entry per successful run.
            /// Failed and Logged are filled separately, so their counts need not match.
            /// </summary>
            public List<object> Senders = new List<object>();
            public List<WebServiceEventArgs> Invoked = new List<WebServiceEventArgs>();
            public List<WebServiceEventArgs> Failed = new List<WebServiceEventArgs>();
            public List<Exception> Logged = new List<Exception>();

            /// <summary>
            /// Replaces the whole IoC resolver for each test instance. Only ILogger and IGeocoder
            /// are registered, the latter supplying the street that the scheduler test expects in
            /// the posted address.
            /// </summary>
            public Recorder()
            {
                SimpleDependencyResolver resolver = new SimpleDependencyResolver();
                resolver.Register<ILogger>(this);
                resolver.Register<IGeocoder>(new Geocoder("http://city.ask.com/rlook?ll={lat}%2C{lon}&r=m50", new Ask.AskReverseGeocoderDeserializer()));
                IoC.Initialize(resolver);
            }

            /// <summary>
            /// The lock guards the lists because commands report from worker threads while the test
            /// thread reads them.
            /// </summary>
            public void WebServiceInvoked(object sender, WebServiceEventArgs e) { lock (this) { Senders.Add(sender); Invoked.Add(e); } }
            public void WebServiceException(object sender, WebServiceEventArgs e) { lock (this) Failed.Add(e); }
            public void AddObserver(IWebServiceScheduleObserver observer) { }
            public void RemoveObserver(IWebServiceScheduleObserver observer) { }
            public void Log(string message) { }
            public void Log(Exception ex) { lock (this) Logged.Add(ex); }
            public void LogFormat(string format, params object[] args) { }
            public void LogFormat(IFormatProvider provider, string format, params object[] args) { }

            /// <summary>
            /// Returns nothing and always sleeps a further 300 ms after the wait, so late reports
            /// have time to arrive before exact counts are asserted. The wait gives up after about
            /// 15 seconds even if the condition never holds.
            /// </summary>
            public void WaitFor(Func<bool> condition)
            {
                for (int i = 0; i < 150 && !condition(); i++)
                    Thread.Sleep(100);
                Thread.Sleep(300);
            }

            /// <summary>
            /// Counts only successful runs, by the type of the sender that reported them.
            /// </summary>
            public int Count<T>() { lock (this) return Senders.Count(s => s is T); }
        }

        private StandIn m_standIn;
        /// <summary>
        /// A new Recorder is built with each test instance, so every test starts with a fresh
        /// resolver and empty lists.
        /// </summary>
        private Recorder m_recorder = new Recorder();
        private static readonly ICoordinate PikePlace = new Coordinate(47.6097, -122.3422);

        public ServicesTests(StandIn standIn)
        {
            m_standIn = standIn;
        }

        /// <summary>
        /// Has no behavior; the tests hand locations to the scheduler directly through
        /// LocationChanged.
        /// </summary>
        private class Engine : ILocationEngine
        {
            public void AddObserver(ILocationObserver observer) { }
            public void RemoveObserver(ILocationObserver observer) { }
            public void Dispose() { }
            public void Detect() { }
            public void StartGps() { }
            public void StopGps() { }
            public IGpsSettings GpsSettings { get; set; }
            public bool IsRunning { get; }
            public bool Paused { get; set; }
            public ILocation Location { get; }
            public double Speed { get; }
            public double Bearing { get; }
            public string DeviceName { get; }
            public GpsDeviceState DeviceState { get; }
            public GpsFixState FixState { get; }
        }

        /// <summary>
        /// Wraps the given elements in an enabled service named S and returns it from the parsed
        /// config. xml therefore holds only the service's authentication and command elements.
        /// </summary>
        internal static IWebService Service(string xml)
        {
            return Config("<service name='S' enabled='true'>" + xml + "</service>").WebServices["S"];
        }

        private static IConfig Config(string services)
        {
            return new ConfigDeserializer().Deserialize(new XmlTextReader(new StringReader("<configuration><webServices>" + services + "</webServices></configuration>")));
        }

        private static WebServiceCommandArgs At(ILocation location)
        {
            WebServiceCommandArgs args = new WebServiceCommandArgs();
            args.Location = location;
            return args;
        }

        [Fact]
        public void SchedulerRunsTheDefaultTrackerCommandsAndFeedsContactsAndTags()
        {
            // Copies default.config with alice's credentials filled in, then encrypts it into
            // settings.config, the file the ConfigManager is created to load. The Replace matches
            // only the exact empty-credential SHA1 attribute text; otherwise the service keeps
            // empty credentials.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string plain = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../default.config"));
            File.WriteAllText(Path.Combine(dir, "plain.config"), plain.Replace("username=\"\" password=\"\" signature=\"SHA1\"", "username=\"alice\" password=\"wonderland\" signature=\"SHA1\""));
            ConfigManager configManager = new ConfigManager(Path.Combine(dir, "settings.config"), null, new WindowsMobile.CryptoProvider());
            configManager.Encrypt(Path.Combine(dir, "plain.config"), Path.Combine(dir, "settings.config"));

            WebServiceScheduler scheduler = new WebServiceScheduler(configManager, new Engine());
            ContactManager contacts = new ContactManager(scheduler);
            GeoTagManager tags = new GeoTagManager(scheduler);
            scheduler.AddObserver(m_recorder);
            // The location and map are handed to the scheduler before the configuration is loaded,
            // so they are already set when Load starts the services.
            scheduler.LocationChanged(this, new LocationChangedEventArgs(new CellTowerLocation(PikePlace, new CellTowerInfo(310, 410, 7033, 10101), DateTime.Now)));
            scheduler.MapChanged(this, new MapChangedEventArgs(new MapInfo(new Coordinate(47.6205, -122.3493), MapType.Map, 12)));
            configManager.Load();

            // Waits for a success from each of the three command kinds, then stops the scheduler
            // so later runs cannot change the lists being checked.
            m_recorder.WaitFor(() => m_recorder.Count<WebServicePostCommand>() > 0 && m_recorder.Count<WebServiceFriendFinderCommand>() > 0 && m_recorder.Count<WebServiceTagFinderCommand>() > 0);
            scheduler.Dispose();

            Assert.Empty(m_recorder.Failed);   // the disabled services are not run
            // The message rounds to two decimals, so 47.6097,-122.3422 reads L:47.61,-122.34,
            // while the server stores the full 47.6097.
            Assert.Contains(m_recorder.Invoked, e => e.Message == "L:47.61,-122.34 posted to Tracker");
            Web.Position posted = m_standIn.Server.Accounts.GetPosition("alice");
            Assert.Equal(47.6097, posted.Latitude);
            // The address combines the geocoder's street with the cell tower's four numbers, in
            // the order they were passed to CellTowerInfo.
            Assert.Equal("85 Pike Street [cell 310/410/7033/10101]", posted.Address);
            IPerson bob = contacts.FindContacts(new ContactFinder()).Single(p => p.Name == "Bob Baker");
            Assert.Equal(47.6205, bob.LastKnownLocation.Coordinate.Latitude);
            // Titles are sorted before comparing, so the order in which tags arrive does not
            // matter.
            Assert.Equal(new[] { "Campus quad", "Fish market", "Needle view", "Underground tour" }, tags.FindTags(new GeoTagFinder()).Select(t => t.Title).OrderBy(t => t));
        }

        [Fact]
        public void InvokerSkipsDisabledCommandsAndThrottlesByLocationIntervalAndRadius()
        {
            // The post runs at any time but only after moving at least the radius of 1; the
            // version checker waits 60 seconds between runs; the friend finder is disabled.
            WebServiceInvoker invoker = new WebServiceInvoker(Service(
                "<authentication mode='querystring' username='alice' password='wonderland'/>" +
                "<command type='WebServicePostCommand' enabled='true' interval='0' radius='1' uri='http://api.tracker-app.example/location/post?lat={lat}&amp;lon={lon}'/>" +
                "<command type='WebServiceVersionCheckerCommand' enabled='true' interval='60' uri='http://api.tracker-app.example/version'/>" +
                "<command type='WebServiceFriendFinderCommand' enabled='false' uri='http://api.tracker-app.example/friends'/>"));
            WebServiceEventHandler invoked = new WebServiceEventHandler(m_recorder.WebServiceInvoked);
            WebServiceEventHandler failed = new WebServiceEventHandler(m_recorder.WebServiceException);

            invoker.Invoke(At(Location.Empty), invoked, failed);                        // version only
            invoker.Invoke(At(new GpsLocation(PikePlace, DateTime.Now)), invoked, failed); // post
            invoker.Invoke(At(new GpsLocation(47.6140, -122.3422, DateTime.Now)), invoked, failed); // 0.3 miles
            invoker.Invoke(At(new GpsLocation(47.6400, -122.3422, DateTime.Now)), invoked, failed); // 2 miles: post

            // Three of the four calls lead to a run. The 0.3-mile move is inside the 1-mile radius
            // and is skipped. The version checker's 60-second interval keeps it from running after
            // the first call.
            m_recorder.WaitFor(() => m_recorder.Senders.Count >= 3);
            Assert.Equal(2, m_recorder.Count<WebServicePostCommand>());
            Assert.Equal(1, m_recorder.Count<WebServiceVersionCheckerCommand>());
            // The exact total also proves the disabled friend finder never ran.
            Assert.Equal(3, m_recorder.Senders.Count);

            // A map change runs only the map-aware commands; a type in other letter case throttles too.
            invoker = new WebServiceInvoker(Service("<authentication mode='querystring' username='alice' password='wonderland'/>" +
                "<command type='webservicetagfindercommand' enabled='true' interval='60' uri='http://api.tracker-app.example/tags?lat={lat}&amp;lon={lon}' deserializer='Evvador.MeldaZa.MeldaZaTagListDeserializer'/>" +
                "<command type='WebServiceVersionCheckerCommand' enabled='true' interval='0' uri='http://api.tracker-app.example/version'/>"));
            // Limits the pass to commands implementing IMapAwareWebServiceCommand, so the version
            // checker is skipped even with interval 0.
            WebServiceCommandFinder finder = new WebServiceCommandFinder();
            finder.CmdType = typeof(IMapAwareWebServiceCommand);
            invoker.Invoke(At(Location.Empty), invoked, failed, finder);
            invoker.Invoke(At(Location.Empty), invoked, failed, finder);
            // Failures are counted with successes, so the check holds however the tag request
            // ends. The second invoke is throttled by the 60-second interval even though the type
            // is written in lower case, so exactly one more report arrives.
            m_recorder.WaitFor(() => m_recorder.Senders.Count + m_recorder.Failed.Count >= 4);
            Assert.Equal(1, m_recorder.Count<WebServiceTagFinderCommand>());
            Assert.Equal(4, m_recorder.Senders.Count + m_recorder.Failed.Count);
        }

        [Fact]
        public void AServiceDeletedFromTheSettingsIsNoLongerRun()
        {
            // Created with null paths; configuration reaches the scheduler only through
            // ConfigChanged.
            WebServiceScheduler scheduler = new WebServiceScheduler(new ConfigManager(null, null, new WindowsMobile.CryptoProvider()), new Engine());
            scheduler.AddObserver(m_recorder);
            scheduler.ConfigChanged(this, new ConfigEventArgs(Config("<service name='S' enabled='true'><command type='WebServiceVersionCheckerCommand' " +
                                                                     "enabled='true' interval='0' uri='http://api.tracker-app.example/version'/></service>"), ConfigEventType.Load));
            // At least one run of the interval-0 version checker must happen before the service is
            // removed.
            m_recorder.WaitFor(() => m_recorder.Invoked.Count > 0);
            // A Save carrying a config without services removes S. The first sleep lets any run
            // already under way report; runs is then the baseline that must not grow over the next
            // 2.5 seconds.
            scheduler.ConfigChanged(this, new ConfigEventArgs(Config(""), ConfigEventType.Save));
            Thread.Sleep(1500);
            int runs = m_recorder.Invoked.Count;
            Thread.Sleep(2500);
            scheduler.Dispose();
            Assert.Equal(runs, m_recorder.Invoked.Count);
        }

        [Fact]
        public void AFailingCommandIsReportedAndLoggedAndAnUnknownTypeStopsThePass()
        {
            // The wrong password makes the friend request fail. The failure goes to the exception
            // handler, and the same exception is logged.
            WebServiceInvoker invoker = new WebServiceInvoker(Service(
                "<authentication mode='querystring' username='alice' password='wrong'/>" +
                "<command type='WebServiceFriendFinderCommand' enabled='true' uri='http://api.tracker-app.example/friends'/>"));
            invoker.Invoke(At(Location.Empty), m_recorder.WebServiceInvoked, m_recorder.WebServiceException);
            m_recorder.WaitFor(() => m_recorder.Failed.Count > 0);

            Assert.Equal("FriendFinder exception!!!", m_recorder.Failed.Single().Message);
            // Contains uses the exceptions' default reference equality, so this shows the reported
            // exception and the logged one are the same object.
            Assert.Contains(m_recorder.Failed[0].Exception, m_recorder.Logged);

            // An unknown command type is not reported through the handlers. Invoke throws on the
            // caller's thread instead, ending the pass.
            invoker = new WebServiceInvoker(Service("<command type='WebServiceNoSuchCommand' enabled='true' uri='http://api.tracker-app.example/'/>"));
            Exception ex = Assert.Throws<Exception>(() => invoker.Invoke(At(Location.Empty), m_recorder.WebServiceInvoked, m_recorder.WebServiceException));
            Assert.Equal("WebService Command WebServiceNoSuchCommand not found", ex.Message);
        }

        /// <summary>
        /// Each row gives the authentication attributes, the HTTP method, and the expected URL,
        /// Authorization header and body. mcc has no parameter, so its placeholder is left empty.
        /// querystring mode appends the credentials, and signature='SHA1' puts a hash in place of
        /// the plain password. windows mode sends an Authorization header instead, and a Post
        /// repeats the filled lat parameter as the body. In the last row, "Café &amp; Bar" is
        /// percent-encoded as UTF-8, so the '&amp;' inside the value does not split it.
        /// </summary>
        [Theory]
        [InlineData("mode='querystring'", "Get", "http://h.example/p?lat=1.5&mcc=&username=alice&password=wonderland", null, "")]
        [InlineData("mode='querystring' signature='SHA1'", "Get", "http://h.example/p?lat=1.5&mcc=&username=alice&password=b68521fafea36ee45f4b2eb301e387501d72242d", null, "")]
        [InlineData("mode='windows'", "Post", "http://h.example/p?lat=1.5&mcc=", "Basic YWxpY2U6d29uZGVybGFuZA==", "lat=1.5&")]
        [InlineData("mode='windows'", "Post", "http://h.example/p?lat=Caf%C3%A9%20%26%20Bar&mcc=", "Basic YWxpY2U6d29uZGVybGFuZA==", "lat=Caf%C3%A9%20%26%20Bar&", "Café & Bar")]
        public void WebServiceBuildsTheRequestForEachAuthenticationMode(string mode, string method, string url, string authorization, string body, string lat = "1.5")
        {
            IWebService service = Service("<authentication " + mode + " username='alice' password='wonderland'/>" +
                                          "<command type='WebServicePostCommand' method='" + method + "' uri='http://h.example/p?lat={lat}&amp;mcc={mcc}'/>");
            CommandParameters parameters = new CommandParameters();
            parameters.Add("lat", lat);

            // Data is read as ASCII below, which is enough because the body is already
            // percent-encoded.
            IHttpRequestInfo request = service.GetHttpWebRequest(service.Commands[0], parameters);

            Assert.Equal(url, request.Url);
            Assert.Equal(authorization, request.Headers["Authorization"]);
            Assert.Equal(body, System.Text.Encoding.ASCII.GetString(request.Data));
        }

        [Fact]
        public void ContactManagerAddsNewContactsAndUpdatesKnownOnes()
        {
            // The recorder is the publisher the manager is given. The test calls WebServiceInvoked
            // directly instead of running commands.
            ContactManager contacts = new ContactManager(m_recorder);
            List<IPerson> updated = new List<IPerson>();
            contacts.ContactUpdated += (sender, e) => updated.Add(e.Person);

            contacts.WebServiceInvoked(this, new WebServiceEventArgs(new List<IPerson> { Friend(47.6) }));
            contacts.WebServiceInvoked(this, new WebServiceEventArgs(new List<IPerson> { Friend(47.7) }));

            // Both reports carry ID bob, so the second updates the kept person rather than adding
            // one. Both raise ContactUpdated with that same instance.
            IPerson kept = contacts.FindContacts(new ContactFinder()).Single();
            Assert.Equal(47.7, kept.LastKnownLocation.Coordinate.Latitude);
            Assert.Equal(new[] { kept, kept }, updated);
            IPerson same = Friend(47.7);
            same.LastKnownLocation = kept.LastKnownLocation;
            // A separate Person with the same fields and location collapses into one entry of a
            // HashSet with the kept contact.
            Assert.Single(new HashSet<IPerson> { kept, same });
        }

        private static IPerson Friend(double latitude)
        {
            IPerson person = new Person();
            person.ID = "bob";
            person.Name = "Bob Baker";
            person.LastKnownLocation = new GpsLocation(latitude, -122.3, DateTime.Now);
            return person;
        }

        [Fact]
        public void GeoTagManagerKeepsTheNewestTagPerIdAndFindsTheUnexpiredOnes()
        {
            GeoTagManager tags = new GeoTagManager(m_recorder);

            // t2 expired a day ago and is left out of the results. t1 arrives twice, and only the
            // newer title remains.
            tags.WebServiceInvoked(this, new WebServiceEventArgs(new List<IGeoTag> { Tag("t1", "Fish market", 1), Tag("t2", "Old tag", -1) }));
            tags.WebServiceInvoked(this, new WebServiceEventArgs(new List<IGeoTag> { Tag("t1", "Fish market moved", 1), Tag("t3", "Lions", 1) }));

            Assert.Equal(new[] { "Fish market moved", "Lions" }, tags.FindTags(new GeoTagFinder()).Select(t => t.Title).OrderBy(t => t));
            GeoTagFinder finder = new GeoTagFinder();
            // Matches the start of the title, so only the moved fish market tag is found.
            finder.NameStartsWith = "Fish";
            Assert.Equal("t1", tags.FindTags(finder).Single().ID);
        }

        private static IGeoTag Tag(string id, string title, int days)
        {
            GeoTag tag = new GeoTag();
            tag.ID = id;
            tag.Title = title;
            tag.Coordinate = PikePlace;
            // days may be negative, which creates a tag that has already expired.
            tag.Expires = DateTime.Now.AddDays(days);
            return tag;
        }
    }
}
