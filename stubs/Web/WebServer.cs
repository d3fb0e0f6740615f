// The web stand-in for every outside web server Evvador talks to: one HttpListener that tells the
// real host apart by the request's URL (the program runs with http_proxy pointing here, so each
// request names the host it was meant for) and hands it to that host's class.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace Evvador.Web
{
    /// <summary>
    /// One outside host (or family of hosts). Add a new host by writing one subclass in its own file
    /// and registering it in WebServer.CreateHosts.
    /// </summary>
    public abstract class WebHost
    {
        /// <summary>True when this class answers requests meant for the given host name (lower case).</summary>
        public abstract bool Serves(string host);

        /// <summary>Answers one request; must call one of the exchange's Send methods.</summary>
        public abstract void Handle(WebExchange exchange);
    }

    /// <summary>
    /// The stand-in server. Tests start it in-process with WebServer.Start(port, dataDirectory) and
    /// send requests either through it as an HTTP proxy (WebProxy("127.0.0.1", port)) or directly as
    /// http://127.0.0.1:port/{host}/{path} (a loopback request whose first path segment holds a dot
    /// is treated as a request to that host).
    /// </summary>
    public class WebServer
    {
        private HttpListener m_listener;
        private Thread m_thread;
        private IList<WebHost> m_hosts;
        private Accounts m_accounts;
        private string m_dataDirectory;
        private int m_port;
        private volatile bool m_running;

        private WebServer(int port, string dataDirectory)
        {
            m_port = port;
            m_dataDirectory = Path.GetFullPath(dataDirectory);
            m_accounts = new Accounts(m_dataDirectory);
            m_hosts = CreateHosts(m_dataDirectory, m_accounts);
        }

        public int Port
        {
            get { return m_port; }
        }

        public string DataDirectory
        {
            get { return m_dataDirectory; }
        }

        /// <summary>Users, friendships, last posted positions and access tokens (shared by the location service and OAuth).</summary>
        public Accounts Accounts
        {
            get { return m_accounts; }
        }

        /// <summary>
        /// The one list of hosts served. The OAuth provider registers the access tokens it issues
        /// with accounts, so the location service accepts requests signed with them.
        /// </summary>
        private static IList<WebHost> CreateHosts(string dataDirectory, Accounts accounts)
        {
            TileDrawer drawer = new TileDrawer(dataDirectory);
            List<WebHost> hosts = new List<WebHost>();
            hosts.Add(new OpenStreetMapHost(drawer));
            hosts.Add(new VirtualEarthHost(drawer));
            hosts.Add(new AskHost(dataDirectory));
            hosts.Add(new GoogleHost(dataDirectory));
            hosts.Add(new TrackerApiHost(dataDirectory, accounts));
            hosts.Add(new ConfigHost(dataDirectory));
            hosts.Add(new OAuthProviderHost(dataDirectory, accounts));
            return hosts;
        }

        /// <summary>Starts listening on http://*:port/ and returns at once; call Stop() to end.</summary>
        public static WebServer Start(int port, string dataDirectory)
        {
            WebServer server = new WebServer(port, dataDirectory);
            server.Open();
            return server;
        }

        private void Open()
        {
            m_listener = new HttpListener();
            m_listener.Prefixes.Add(string.Format("http://*:{0}/", m_port));
            m_listener.Start();
            m_running = true;
            m_thread = new Thread(new ThreadStart(Listen));
            m_thread.IsBackground = true;
            m_thread.Name = "Evvador.Web listener";
            m_thread.Start();
        }

        public void Stop()
        {
            if (!m_running)
                return;
            m_running = false;
            try
            {
                m_listener.Stop();
                m_listener.Close();
            }
            catch (Exception)
            {
                // already closed
            }
            m_thread.Join(5000);
        }

        private void Listen()
        {
            while (m_running)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    // Stop() closes the listener under a blocked GetContext.
                    if (!m_running)
                        return;
                    continue;
                }
                ThreadPool.QueueUserWorkItem(new WaitCallback(Process), context);
            }
        }

        private void Process(object state)
        {
            WebExchange exchange = null;
            try
            {
                exchange = new WebExchange((HttpListenerContext)state);
                WebHost host = FindHost(exchange.Host);
                if (host == null)
                    exchange.SendText(502, "The web stand-in has no host " + exchange.Host);
                else
                    host.Handle(exchange);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                if (exchange != null && !exchange.IsSent)
                {
                    try { exchange.SendText(500, ex.Message); }
                    catch (Exception) { }
                }
            }
            finally
            {
                if (exchange != null)
                {
                    if (!exchange.IsSent)
                    {
                        try { exchange.SendText(500, "No answer"); }
                        catch (Exception) { }
                    }
                    Console.WriteLine("{0} {1} {2}", exchange.Method, exchange.Url, exchange.Status);
                }
            }
        }

        private WebHost FindHost(string host)
        {
            foreach (WebHost candidate in m_hosts)
            {
                if (candidate.Serves(host))
                    return candidate;
            }
            return null;
        }
    }
}
