/*
 * Starts the application. The constructor prepares the settings file, fills the dependency
 * resolver, loads the configuration and subscribes to the web service scheduler. Run then gets the
 * map screen from the presentation chooser and runs the message loop on it. Closing that screen,
 * or a fatal error, leads to Exit, which tears the managers down once and ends the loop. As a
 * scheduler observer, the shell receives version information; when the version is newer, it offers
 * to download the update package and, on Windows CE, to install it.
 */
using System;
using System.IO;
using System.Net;
using Evvador.Interfaces;

using Evvador.Services;
using Evvador.Presenters.Interfaces;
using Evvador.Managers;
using System.Runtime.InteropServices;

namespace Evvador
{
	public abstract class ApplicationShell : IWebServiceScheduleObserver
	{
		/// <summary>
		/// Native process launch from coredll, used only on Windows CE to start the package
		/// installer, with most arguments passed as zero.
		/// </summary>
		[DllImport("coredll.Dll")]
		private static extern int CreateProcess(
			string strImageName,           /* Pointer to the module name*/           
			string strCmdLine,             /* Pointer to the command line*/             
			IntPtr pProcessAttributes,  /* Ignored*/        
			IntPtr pThreadAttributes,   /* Ignored*/        
			int bInheritsHandle,           /* Ignored*/        
			int wCreationFlags,            /* Creation flags are ignored on WCE 1.0*/            
			IntPtr pEnvironment,        /* Ignored*/        
			IntPtr pCurrentDir,         /* Ignored*/        
			byte[] bArray,               /* Ignored*/          
			ProcessInfo oProc            /* obtain info from process created*/            
		);
	
		private SimpleDependencyResolver m_resolver = new SimpleDependencyResolver();
		protected ILogger m_logger = LoggerFactory.Instance.Logger;
		private WebServiceScheduler m_webServiceScheduler;
        private ILocationEngine m_locationEngine;
        private ContactManager m_contactManager;
        private GeoTagManager m_tagManager;
        /// <summary>
        /// TearDown sets this flag and mapScreen_Closing checks it, so repeated closes do not run
        /// the shutdown twice.
        /// </summary>
        private bool m_tornDown;

        private IConfigEventPublisher m_configManager;
		private VersionInfo m_appVers = VersionInfo.Empty;
        
        // ---------------
        // Initialization
        // ---------------
        public ApplicationShell()
        {
            // The order matters. InitializeConfig creates the config manager that LoadDependencies
            // registers, and Load needs the settings file that InitializeConfig prepares. The
            // scheduler that is observed last is only created in LoadDependencies.
            InitializeConfig();
         	LoadDependencies();
        	m_configManager.Load();
            m_webServiceScheduler.AddObserver(this);
        }

        public abstract void RegisterPlatformDependencies(SimpleDependencyResolver resolver);

        /// <summary>
        /// The scheduler is registered both as the observer publisher and as the map observer, so
        /// one instance serves both roles. Platform registrations come last, after the shared
        /// services are in place.
        /// </summary>
        private void LoadDependencies()
        {
            IoC.Initialize(m_resolver);
            m_resolver.Register<ILogger>(m_logger);
        	m_resolver.Register<IConfigEventPublisher>(m_configManager);
            
            m_resolver.Register<IGeocoder>(new Core.Geocoder("http://city.ask.com/rlook?ll={lat}%2C{lon}&r=m50", new Ask.AskReverseGeocoderDeserializer()));
            m_resolver.Register<ICellTowerInfoGeocoder>(new Google.GMMCellTowerInfoGeocoder());
            m_resolver.Register<IGpsProvider>(new Gps.GeoFrameworksGpsProvider());
            m_locationEngine = new Gps.LocationEngine();
            m_resolver.Register<ILocationEngine>(m_locationEngine);
			
            m_webServiceScheduler = new WebServiceScheduler();
            m_resolver.Register<IPublisher<IWebServiceScheduleObserver>>(m_webServiceScheduler);
            m_resolver.Register<IMapObserver>(m_webServiceScheduler);
            
            m_contactManager = new ContactManager();
            m_resolver.Register<ContactManager>(m_contactManager);
            m_tagManager = new GeoTagManager();
            m_resolver.Register<GeoTagManager>(m_tagManager);

            RegisterPlatformDependencies(m_resolver);
        }

        public abstract VersionInfo GetAppVersion();
        public abstract ICryptoProvider GetCryptoProvider();
        
        private void InitializeConfig()
		{
        	// GetAppVersion and GetCryptoProvider are called during the base constructor. Their
        	// overrides therefore run before the subclass constructor body and must not rely on
        	// fields that body sets.
        	m_appVers = GetAppVersion();
			AppVersion.Initialize( m_appVers );
			
			string directory = Path.Combine(PathUtility.GetApplicationDataDirectory(), "Evvador");
			string file = Path.Combine(directory, "settings.config");

			if (!Directory.Exists(directory))
			    Directory.CreateDirectory(directory);
			
			ConfigUpdater upd = new ConfigHttpUpdater(m_appVers, "http://config.tracker-app.example/professional/config/");
			
			m_configManager = new ConfigManager(file, upd, GetCryptoProvider());

            // A settings file that exists and is not empty is kept and only checked for updates. A
            // missing or zero-length file is overwritten from default.config in the application
            // directory.
            if (File.Exists(file) && GetFileSize(file) > 0)
            {
                UpdateConfig();
                return;
            }

            string defaultConfigPath = Path.Combine(PathUtility.GetApplicationDirectory(), "default.config");
            File.Copy(defaultConfigPath, file, true);
        }

        private static long GetFileSize(string filename)
        {
            return new FileInfo(filename).Length;
        }
        
        private void UpdateConfig()
        {
            try
            {
                m_configManager.CheckForUpdates();
            }
            catch (Exception ex)
            {
                m_logger.Log(ex);
   			    // supress any exceptions because if the config update fails, we can move on..
            }
        }
		

		// -------------
		// Main Routine
		// -------------
		public void Run()
		{
			try
			{
				IPresentationChooser chooser = IoC.Resolve<IPresentationChooser>();
				// The map screen comes back with its presenter already attached, and its Closing
				// event drives the shutdown through mapScreen_Closing.
				IMapScreen mainScreen = chooser.GetView<IMapScreen>();
				mainScreen.Closing += new ClosingHandler(mapScreen_Closing);
				System.Windows.Forms.Application.Run(mainScreen as System.Windows.Forms.Form);
			}
			catch(WebException ex)
			{
				// A WebException is only logged: no message is shown and Exit is not called, so
				// Run simply returns.
				m_logger.Log(ex);
			}
			catch (Exception ex)
			{
				m_logger.Log(ex);
				// Any other exception also logs its inner exception, warns the user and then shuts
				// down through Exit.
				if (ex.InnerException != null)
				{
					m_logger.Log(ex.InnerException);
				}
				string mssg = "HELP! A serious error has occured. Please run Evvador again and email support@tracker-app.example if this problem persists.";
				System.Windows.Forms.MessageBox.Show(mssg, "Evvador", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1);
				Exit();
			}
		}
		
		private void mapScreen_Closing()
		{
			// Desktop Windows Forms raise the map screen's Closing again from Application.Exit;
			// that second close must not run Exit again.
			if (m_tornDown)
				return;
			Exit();
		}
		
		protected virtual void Exit()
		{
			// TearDown runs before the loop is told to exit, and its flag makes a second Exit only
			// end the loop.
			TearDown();
			System.Windows.Forms.Application.Exit();
		}
		

		private void TearDown()
		{
			// The managers are torn down once, however often Exit runs.
			if (m_tornDown)
				return;
			m_tornDown = true;
            m_locationEngine.Dispose();
            m_contactManager.Dispose();
            m_tagManager.Dispose();
			// The shell is detached before the scheduler is disposed, so no callback reaches a
			// shell that is shutting down.
			m_webServiceScheduler.RemoveObserver(this);
			m_webServiceScheduler.Dispose();
		}
		
		
		/// <summary>
		/// Scheduler callback; results that carry no version information are ignored.
		/// </summary>
		public void WebServiceInvoked(object sender, WebServiceEventArgs e)
		{
			if (e.VersionInfo != null)
			{
				Update(e.VersionInfo as VersionInfo);
			}
		}
        
        private void Update(VersionInfo vers)
        {
            // Only a version that compares greater than the running one prompts the user; equal or
            // older versions are ignored.
            if (vers > m_appVers)
            {
                string mssg = string.Format("An update has been found. Do you want to download version {0}?", vers.Version);
                System.Windows.Forms.DialogResult dlg = System.Windows.Forms.MessageBox.Show(mssg, "Evvador", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                if (dlg == System.Windows.Forms.DialogResult.Yes)
                {
                    IHttpHandler handler = new StandardHttpHandler();
                    IHttpRequestInfo request = new HttpRequestInfo(vers.Url);
                    request.IsBinary = true;
                    
                    Stream remote = handler.GetResponseStream(request);
                    // The package is always written to Evvador.cab in My Documents, and
                    // FileMode.Create replaces any earlier download.
                    string path = Path.Combine(PathUtility.GetMyDocumentsDirectory(), "Evvador.cab");
                    
                    FileStream local = new FileStream(path, FileMode.Create, FileAccess.Write);
                    StreamUtility.ReadWriteStream(remote, local);
                    local.Close();
                    remote.Close();

                    ProcessInfo processInfo = new ProcessInfo();
                    // The installer is launched only on Windows CE; on other platforms the package
                    // is downloaded and left in place. Exit runs first, so the managers are torn
                    // down and the message loop is told to end before the installer starts.
                    if (Environment.OSVersion.Platform == PlatformID.WinCE)
                    {
                        Exit();
                        CreateProcess("\\Windows\\wceload.exe", "\"" + path + "\"", IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero, IntPtr.Zero, new byte[128], processInfo);
                    }
                }
            }
        }
		

		/// <summary>
		/// Scheduler errors are ignored here.
		/// </summary>
		public void WebServiceException(object sender, WebServiceEventArgs e)
		{
		}
	}
}
