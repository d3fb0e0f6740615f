/*
 * Drives every enabled web service on a one-second timer and keeps one WebServiceInvoker per
 * service name in step with the configuration. The constructor registers the scheduler as a config
 * and location observer and starts the timer. Config changes add, update or drop invokers, and
 * location changes update the position handed to each pass. Map changes store the map info and
 * also run an immediate pass limited to map-aware commands. Each pass gives every invoker fresh
 * arguments plus the scheduler's two events, which observers join through AddObserver, and Dispose
 * undoes the registration and stops the timer.
 */
using System.Collections.Generic;
using System.Threading;
using System;
using Evvador;
using Evvador.Commands;
using Evvador.Core;
using Evvador.Interfaces;
using Evvador.Nullables;


namespace Evvador.Services
{
    public class WebServiceScheduler :
        IPublisher<IWebServiceScheduleObserver>,
        IConfigObserver,
        ILocationObserver,
        IMapObserver,
        IDisposable
    {
        /// <summary>
        /// The current subscriber lists are handed to each command when it is created, so observers
        /// added later reach only commands from later passes.
        /// </summary>
        public event WebServiceEventHandler WebServiceInvoked;
        public event WebServiceEventHandler WebServiceException;

        #region Properties

        /// <summary>
        /// Keyed by the service name from the config; each invoker keeps its own command history.
        /// </summary>
        private ThreadSafeDictionary<string, WebServiceInvoker> m_invokers = new ThreadSafeDictionary<string, WebServiceInvoker>();
        private Timer m_timer;
        /// <summary>
        /// These stay empty until the first location or map notification arrives, and post-type
        /// commands are held back while the location is empty.
        /// </summary>
        private ILocation m_location = Location.Empty;
        private IMapInfo m_mapInfo = MapInfo.Empty;
        private IConfigEventPublisher m_configPublisher;
        private ILocationEngine m_locationEngine;
        #endregion


        /// <summary>
        /// Takes both publishers from the IoC container.
        /// </summary>
        public WebServiceScheduler()
            : this(IoC.Resolve<IConfigEventPublisher>(), IoC.Resolve<ILocationEngine>())
        {
        }

        public WebServiceScheduler(IConfigEventPublisher configPublisher, ILocationEngine locationEngine)
        {
            this.m_configPublisher = configPublisher;
            this.m_locationEngine = locationEngine;
            AttachPublishers();
            // The timer starts inside the constructor, so passes can begin before any config has
            // created invokers; with no invokers, a pass does nothing.
            StartTimer();
        }


        private void AttachPublishers()
        {
            m_configPublisher.AddObserver(this);
            m_locationEngine.AddObserver(this);
        }

        public void Dispose()
        {
            // Clearing the events first means later passes hand commands no scheduler handlers,
            // while commands already launched keep the delegates they were given.
            WebServiceInvoked = null;
            WebServiceException = null;

            m_configPublisher.RemoveObserver(this);
            m_locationEngine.RemoveObserver(this);
            m_timer.Dispose();
        }

        private void StartTimer()
        {
            // The first tick comes after one second and then one every 1000 ms on a pool thread; a
            // slow pass can overlap the next tick, and the lock in InvokeServices serialises them.
            m_timer = new Timer(new TimerCallback(ProcessTimer), null, TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(1000));
        }


        private void ProcessTimer(object state)
        {
            InvokeServices(WebServiceCommandFinder.Empty);
        }


        private void InvokeServices(WebServiceCommandFinder finder)
        {
            WebServiceCommandArgs args;
            // The timer and MapChanged (called from the map's thread) both run passes; one at a
            // time, so an invoker's history is never read while another pass adds to it.
            lock (m_invokers.SyncRoot)
            {
                foreach (WebServiceInvoker invoker in m_invokers.Values)
                {
                    // A new args object for each invoker, because every command keeps the one it
                    // is given as its Args and later CanInvoke checks read its location.
                    args = new WebServiceCommandArgs();
                    args.Location = m_location;
                    args.MapInfo = m_mapInfo;
                    invoker.Invoke(args, WebServiceInvoked, WebServiceException, finder);
                }
            }
        }


        public void ConfigChanged(object sender, ConfigEventArgs e)
        {
            UpdateInvokers(e.Config);
        }


        private void UpdateInvokers(IConfig config)
        {
            WebServiceInvoker existingInvoker, newInvoker;
            foreach (IWebService webService in config.WebServices.Values)
            {
                if (webService.IsEnabled)
                {
                    if (m_invokers.ContainsKey(webService.Name))
                    {
                        // An existing invoker only gets the new service object, so its command
                        // history, and with it the time and distance throttling, carries over the
                        // config change.
                        existingInvoker = m_invokers[webService.Name];
                        existingInvoker.WebService = webService;
                    }
                    else
                    {
                        newInvoker = new WebServiceInvoker(webService);
                        m_invokers.Add(webService.Name, newInvoker);
                    }
                }
                else if (m_invokers.ContainsKey(webService.Name))
                {
                    // Disabling a service drops its invoker together with that invoker's command
                    // history.
                    m_invokers.Remove(webService.Name);
                }
            }
            // A service deleted from the config loses its invoker too.
            foreach (string name in new List<string>(m_invokers.Keys))
            {
                // Works on a copy of the keys, since removing entries while enumerating the
                // dictionary's own key collection is not allowed.
                if (!config.WebServices.ContainsKey(name))
                    m_invokers.Remove(name);
            }
        }


        public void LocationChanged(object sender, LocationChangedEventArgs e)
        {
            // Other kinds of location change are ignored.
            if (e.Target == LocationChangedItem.Location)
            {
                m_location = e.Location;
            }
        }


        public void MapChanged(object sender, MapChangedEventArgs e)
        {
            if (e.Target == MapChangedItem.MapInfo)
            {
                m_mapInfo = e.MapInfo;

                WebServiceCommandFinder finder = new WebServiceCommandFinder();
                // Limits this extra pass to commands implementing IMapAwareWebServiceCommand; they
                // still face each invoker's interval and distance checks.
                finder.CmdType = typeof(IMapAwareWebServiceCommand);
                InvokeServices(finder);
            }
        }


        public void AddObserver(IWebServiceScheduleObserver observer)
        {
            // Both handlers are wired together, so an observer gets completions and exceptions as
            // a pair; RemoveObserver builds equal delegates, which is what lets -= find and remove
            // them.
            WebServiceInvoked += new WebServiceEventHandler(observer.WebServiceInvoked);
            WebServiceException += new WebServiceEventHandler(observer.WebServiceException);
        }


        public void RemoveObserver(IWebServiceScheduleObserver observer)
        {
            WebServiceInvoked -= new WebServiceEventHandler(observer.WebServiceInvoked);
            WebServiceException -= new WebServiceEventHandler(observer.WebServiceException);
        }
    }


    /// <summary>
    /// Selects which of a service's commands a pass considers; a null CmdType selects all of them.
    /// </summary>
    public class WebServiceCommandFinder
    {
        #region Properties

        private Type m_cmdType;
        public Type CmdType
        {
            get { return m_cmdType; }
            set { m_cmdType = value; }
        }

        public static WebServiceCommandFinder Empty
        {
            // Returns a new finder on each read, so setting CmdType on one never affects other
            // callers.
            get { return new WebServiceCommandFinder(); }
        }

        #endregion

        public WebServiceCommandFinder()
        {
        }
    }

    /// <summary>
    /// Process-wide holder for a logger and a config, created once by the static constructor and
    /// reached only through Instance.
    /// </summary>
    public class ServiceContext
    {
        /// <summary>
        /// Defaults to NullLogger.Instance, while Config stays null until something assigns it.
        /// </summary>
        private ILogger m_logger = NullLogger.Instance;
        private IConfig m_config;

        #region Properties

        public ILogger Logger
        {
            get { return m_logger; }
            set { m_logger = value; }
        }

        public IConfig Config
        {
            get { return m_config; }
            set { m_config = value; }
        }

        #endregion Properties

        static ServiceContext()
        {
            m_instance = new ServiceContext();
        }


        public static ServiceContext Instance
        {
            get { return m_instance; }
        }

        private static ServiceContext m_instance;

        private ServiceContext()
        {
        }

    }
}
