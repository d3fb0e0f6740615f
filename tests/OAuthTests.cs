/*
 * Exercises OAuth 1.0 signing and the authorize flow against a local WebServer that all HTTP is
 * routed through as a proxy. The constructor installs a fresh IoC resolver before each test, so
 * OAuth hashes through RecordingHashProvider, which captures the key and base string it hands to
 * the real HashProvider. The signing theory compares those captures with the specification
 * example. The end-to-end test drives ServiceConfigScreenPresenter through a BROWSER script that
 * writes the authorize URL to a file. It then approves the token over HTTP and posts a location
 * signed with the stored access token. Dispose stops the server only when a test started one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Evvador;
using Evvador.Commands;
using Evvador.Interfaces;
using Evvador.Managers;
using Evvador.Nullables;
using Evvador.Presenters;
using Evvador.Presenters.Interfaces;
using Evvador.Web;
using Evvador.WindowsMobile;
using Xunit;

namespace Evvador.Tests
{
    /// <summary>
    /// Shares the "IoC" collection with ServicesTests, so xunit never runs the two classes in
    /// parallel. Both replace the global IoC resolver and the process-wide
    /// WebRequest.DefaultWebProxy, and overlapping runs would see each other's registrations.
    /// </summary>
    [Collection("IoC")]
    public class OAuthTests : IDisposable
    {
        /// <summary>
        /// Kept apart from port 8104, which ServicesTests.StandIn uses, so starting this server
        /// does not collide with that one.
        /// </summary>
        private const int Port = 8105;
        // The example of the OAuth 1.0 specification, Appendix A.5.
        private const string SpecBaseString = "GET&http%3A%2F%2Fphotos.example.net%2Fphotos&file%3Dvacation.jpg%26oauth_consumer_key%3Ddpf43f3p2l4k3l03%26oauth_nonce%3Dkllo9940pd9333jh%26oauth_signature_method%3DHMAC-SHA1%26oauth_timestamp%3D1191242096%26oauth_token%3Dnnch734d00sl2jdk%26oauth_version%3D1.0%26size%3Doriginal";
        /// <summary>
        /// Consumer secret and token secret joined by '&amp;'. These are the same two secrets the
        /// signing theory passes to GetUrl, so the captured key must equal this string.
        /// </summary>
        private const string SpecKey = "kd24iq12o263ja94&pfkkdhi9sl3r4s00";

        /// <summary>
        /// A new instance comes with each test instance and is registered in the constructor, so a
        /// test reads only the hashes its own OAuth made. Only the values of the last call are
        /// held.
        /// </summary>
        private RecordingHashProvider m_hash = new RecordingHashProvider();
        /// <summary>
        /// Set only by StartServer. It stays null in the signing theory, which is why Dispose
        /// checks it.
        /// </summary>
        private WebServer m_server;

        /// <summary>
        /// Runs before every test, because xunit builds a new instance per test, and replaces the
        /// whole IoC resolver. Only the logger, hash provider and config publisher are real
        /// objects. The other services are registered as null rather than left out.
        /// </summary>
        public OAuthTests()
        {
            SimpleDependencyResolver resolver = new SimpleDependencyResolver();
            resolver.Register<ILogger>(NullLogger.Instance);
            resolver.Register<IHashProvider>(m_hash);
            resolver.Register<IConfigEventPublisher>(new NullConfigPublisher());
            resolver.Register<IPresentationChooser>(null);
            resolver.Register<ILocationEngine>(null);
            resolver.Register<ContactManager>(null);
            resolver.Register<GeoTagManager>(null);
            resolver.Register<IPublisher<IWebServiceScheduleObserver>>(null);
            resolver.Register<IGeocoder>(null);
            IoC.Initialize(resolver);
        }

        public void Dispose()
        {
            if (m_server != null)
                m_server.Stop();
        }

        /// <summary>
        /// The same request is signed with each signature type. Only the oauth_signature_method
        /// value in the base string changes; the key and the rest of the base string stay those of
        /// the specification example.
        /// </summary>
        [Theory]
        [InlineData(SignatureTypes.Plaintext, "PLAINTEXT")]
        [InlineData(SignatureTypes.SHA1, "SHA1")]
        [InlineData(SignatureTypes.HMACSHA1, "HMAC-SHA1")]
        public void SignsTheBaseStringWithBothSecrets(SignatureTypes type, string method)
        {
            // The method is passed in lower case as "get" while the expected base string starts
            // with "GET". The URL's own query parameters file and size must also appear among the
            // sorted oauth parameters of the base string.
            string url = new OAuth().GetUrl("http://photos.example.net/photos?file=vacation.jpg&size=original",
                                            "dpf43f3p2l4k3l03", "kd24iq12o263ja94", "get", "nnch734d00sl2jdk", "pfkkdhi9sl3r4s00", type);

            // Query unescapes every value, so oauth_signature is compared with the raw hash result
            // rather than its URL-encoded form.
            Dictionary<string, string> query = Query(url);
            // The nonce and timestamp are generated at call time, so they are read back from the
            // signed URL and substituted into the specification string instead of being fixed.
            string expected = SpecBaseString.Replace("kllo9940pd9333jh", query["oauth_nonce"])
                                            .Replace("1191242096", query["oauth_timestamp"])
                                            .Replace("HMAC-SHA1", method);
            Assert.Equal(expected, m_hash.Data);
            Assert.Equal(SpecKey, m_hash.Key);
            // The signature placed in the URL must be the exact hash result, which ties the URL to
            // the base string and key checked above.
            Assert.Equal(m_hash.Result, query["oauth_signature"]);
        }

        [Fact]
        public void AuthorizeStoresTheAccessTokenThatSignsAcceptedLocationPosts()
        {
            // Starting the server also points DefaultWebProxy at it, so the example hosts used
            // below reach the local WebServer.
            StartServer();
            string browsed = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string script = browsed + ".sh";
            // The script writes its first argument into the browsed file. With BROWSER set to run
            // it, the URL the presenter opens lands in that file, which the test then polls for.
            File.WriteAllText(script, "echo \"$1\" > " + browsed + "\n");
            Environment.SetEnvironmentVariable("BROWSER", "sh " + script);

            WebService service = OAuthService();
            FakeServiceScreen screen = new FakeServiceScreen();
            ServiceConfigScreenPresenter presenter = new ServiceConfigScreenPresenter(screen);
            presenter.WebService = service;
            // The unauthorized status is reported through SetAuthorizationStatus as soon as
            // WebService is assigned, before any authorization is attempted.
            Assert.Equal("You have not authorized Tracker OAuth", screen.Status);

            // AuthorizeService returns before authorization completes. The browsed file and the
            // screen status are therefore polled rather than checked at once.
            presenter.AuthorizeService();
            // Trim drops the newline echo appends. The length check waits for the script to finish
            // writing, not just for the file to appear.
            Assert.True(WaitFor(delegate() { return File.Exists(browsed) && File.ReadAllText(browsed).Trim().Length > 0; }));
            string page = File.ReadAllText(browsed).Trim();
            Assert.StartsWith("http://oauth.tracker-app.example/oauth/authorize?oauth_token=", page);
            // The user signs in on the authorize page and so approves the request token.
            HttpWebRequest approve = (HttpWebRequest)WebRequest.Create(page);
            // Approval is sent as the user alice. The location posts below are later looked up on
            // the server under that same account.
            approve.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("alice:wonderland"));
            // Closing the response frees the connection. The access token exchange that follows is
            // observed only through the screen status in the next wait.
            approve.GetResponse().Close();

            Assert.True(WaitFor(delegate() { return screen.Status == "You authorized your Tracker OAuth account"; }));
            presenter.Dispose();
            OAuthAuthenticationInfo info = (OAuthAuthenticationInfo)service.AuthenticationInfo;
            // Both the token and the secret must be set, since signing the post below needs the
            // pair.
            Assert.False(string.IsNullOrEmpty(info.Token) || string.IsNullOrEmpty(info.Secret));

            // Built directly on the service's only command and executed on the test thread. Both
            // handlers write to the same variable, so message shows whether the signed request was
            // accepted or failed.
            WebServicePostCommand post = new WebServicePostCommand(service.Commands[0], service, NullLogger.Instance);
            post.Args = new WebServiceCommandArgs();
            post.Args.Location = new GpsLocation(47.61, -122.33, DateTime.Now);
            string message = null;
            post.RequestComplete += delegate(object sender, WebServiceEventArgs e) { message = e.Message; };
            post.RequestException += delegate(object sender, WebServiceEventArgs e) { message = e.Message; };
            post.Execute();
            Assert.Equal("L:47.61,-122.33 posted to Tracker OAuth", message);
            // The server files the position under alice, the account that approved the token. This
            // shows the access token mapped back to that user.
            Assert.Equal(47.61, m_server.Accounts.GetPosition("alice").Latitude);

            // A command sent with GET is signed for GET.
            ((WebServiceCommandInfo)service.Commands[0]).HttpMethod = HttpMethod.Get;
            // A different latitude makes the second post distinguishable from the first on the
            // server.
            post.Args.Location = new GpsLocation(47.62, -122.33, DateTime.Now);
            post.Execute();
            Assert.Equal("L:47.62,-122.33 posted to Tracker OAuth", message);
            Assert.Equal(47.62, m_server.Accounts.GetPosition("alice").Latitude);
        }

        [Fact]
        public void RefusedTokenRequestsGiveNullTokens()
        {
            StartServer();
            // Each call below builds a fresh OAuth, so nothing from an earlier token request
            // carries over between the three attempts.
            OAuthAuthenticationInfo info = (OAuthAuthenticationInfo)OAuthService().AuthenticationInfo;
            // A wrong consumer secret makes the server refuse the request-token call.
            // GetRequestToken reports that refusal as a null token rather than by throwing.
            info.Consumersecret = "not-the-secret";
            Assert.True(new OAuth().GetRequestToken(info).IsNull);

            info.Consumersecret = "evvador-secret";
            OAuthToken requestToken = new OAuth().GetRequestToken(info);
            Assert.False(requestToken.IsNull);
            // Not approved by the user yet.
            Assert.True(new OAuth().GetAccessToken(info, requestToken).IsNull);
        }

        private void StartServer()
        {
            // Serves files from the Data folder next to the test assembly. The proxy then sends
            // every WebRequest in the process, the program's included, to this server until
            // another test sets a different proxy.
            m_server = WebServer.Start(Port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", Port);
        }

        /// <summary>The "Tracker OAuth" service of default.config.</summary>
        private static WebService OAuthService()
        {
            // The flow test expects the authorize page to start with AuthorizeUrl plus
            // "?oauth_token=". HMACSHA1 selects which hash the signature uses.
            OAuthAuthenticationInfo info = new OAuthAuthenticationInfo();
            info.Consumerkey = "evvador";
            info.Consumersecret = "evvador-secret";
            info.ApiUrl = "http://oauth.tracker-app.example/oauth/";
            info.AuthorizeUrl = "http://oauth.tracker-app.example/oauth/authorize";
            info.SignatureType = SignatureTypes.HMACSHA1;
            WebService service = new WebService("Tracker OAuth");
            service.AuthenticationInfo = info;
            WebServiceCommandInfo post = new WebServiceCommandInfo();
            post.CommandType = "WebServicePostCommand";
            post.HttpMethod = HttpMethod.Post;
            // The {lat} and {lon} placeholders are filled from the command arguments' location
            // when the post executes.
            post.Uri = new Uri("http://api.tracker-app.example/location/post?lat={lat}&lon={lon}");
            service.AddCommandInfo(post);
            return service;
        }

        /// <summary>
        /// Takes everything after the first '?', splits it on '&amp;' and unescapes only the
        /// values; for example "a=1&amp;b=x%20y" gives a=1 and b="x y". Without a '?', IndexOf
        /// returns -1 and the whole URL is parsed. A repeated name keeps its last value, and a pair
        /// without '=' throws.
        /// </summary>
        private static Dictionary<string, string> Query(string url)
        {
            Dictionary<string, string> query = new Dictionary<string, string>();
            foreach (string pair in url.Substring(url.IndexOf('?') + 1).Split('&'))
                query[pair.Substring(0, pair.IndexOf('='))] = Uri.UnescapeDataString(pair.Substring(pair.IndexOf('=') + 1));
            return query;
        }

        /// <summary>
        /// Polls up to 150 times with 100 ms sleeps, about 15 seconds. The condition is checked
        /// once more at the end, so a condition met during the last sleep still counts.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 150 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        /// <summary>
        /// Wraps the real HashProvider. It records the key as ASCII text, the data and the result
        /// of the last call, then returns that same result so signing behaves as it would without
        /// the wrapper.
        /// </summary>
        private class RecordingHashProvider : IHashProvider
        {
            public string Key;
            public string Data;
            public string Result;

            public string ComputeHash(SignatureTypes signatureType, byte[] key, string data)
            {
                Key = Encoding.ASCII.GetString(key);
                Data = data;
                Result = new HashProvider().ComputeHash(signatureType, key, data);
                return Result;
            }
        }

        /// <summary>
        /// Does nothing, and Config is always null.
        /// </summary>
        private class NullConfigPublisher : IConfigEventPublisher
        {
            public IConfig Config { get { return null; } }
            public void CheckForUpdates() { }
            public void Load() { }
            public void Save() { }
            public void AddObserver(IConfigObserver observer) { }
            public void RemoveObserver(IConfigObserver observer) { }
        }

        /// <summary>
        /// Keeps only the last status message. The other members ignore what is set or return fixed
        /// values, and Closing never keeps a handler.
        /// </summary>
        private class FakeServiceScreen : IServiceConfigScreen
        {
            /// <summary>
            /// Volatile because the test thread polls it while the presenter's background work may
            /// still be setting it.
            /// </summary>
            public volatile string Status;

            public void SetAuthorizationStatus(bool authorized, string message) { Status = message; }
            public IAuthenticationInfo AuthenticationInfo { get; set; }
            public bool IsEnabled { get; set; }
            public bool IsMandatory { set { } }
            public IEnumerable<IWebServiceCommandInfo> Commands { set { } }
            public IList<IWebServiceCommandInfo> CheckedCommands { get { return new List<IWebServiceCommandInfo>(); } }
            public IWebServiceCommandInfo SelectedCommand { get { return null; } }
            public List<string> ValidationErrors { set { } }
            public IPresenter Presenter { get; set; }
            public string Title { get; set; }
            public bool Visible { get; set; }
            public event ClosingHandler Closing { add { } remove { } }
            public void Close() { }
            public void Show() { }
            public void ShowDialog() { }
            public void ExceptionThrown(Exception ex) { }
        }
    }
}
