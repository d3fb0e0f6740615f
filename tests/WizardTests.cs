using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Evvador.Gps;
using Evvador.Interfaces;
using Evvador.Managers;
using Evvador.Nullables;
using Evvador.Presenters;
using Evvador.Presenters.Interfaces;
using Evvador.WindowsMobile;
using Evvador.WindowsMobile6.Standard;
using Xunit;

namespace Evvador.Tests
{
    /// <summary>
    /// The wizard and the GPS, service and command settings screens, through their presenters, the
    /// encrypted settings file of default.config and the real location engine (GPS licence refusing).
    /// </summary>
    [Collection("IoC")]
    public class WizardTests : IDisposable
    {
        public class FakeView : IValidationView
        {
            public static Action<FakeView> Shown;
            public Exception Error;
            public bool Closed;
            public IPresenter Presenter { get; set; }
            public string Title { get; set; }
            public bool Visible { get; set; }
            public List<string> ValidationErrors { get; set; }
            public event ClosingHandler Closing;
            public void Close() { Closed = true; if (Closing != null) Closing(); }
            public void Show() { }
            public void ShowDialog() { if (Shown != null) Shown(this); }
            public void ExceptionThrown(Exception ex) { Error = ex; }
        }

        public class FakeWizard : FakeView, IWizardScreen
        {
            public WizardSteps Step;
            public IWebService Selected;
            public IList<IWebService> Checked = new List<IWebService>();
            public IDictionary<string, string> MappingProviders { get; set; }
            public string SelectedMappingProvider { get; set; }
            public void ShowStep(WizardSteps step) { Step = step; }
            public bool GpsEnabled { get; set; }
            public string GpsSettings { get; set; }
            public IEnumerable<IWebService> Services { get; set; }
            public IWebService SelectedService { get { return Selected; } }
            public IList<IWebService> CheckedServices { get { return Checked; } }
            public string Terms { get; set; }
            public bool AcceptTerms { get; set; }
            public bool EnableSmsInterceptor { get; set; }
            public string SmsInterceptorPassphase { get; set; }
        }

        public class FakeGps : FakeView, IGpsConfigScreen
        {
            public void ClearDevices() { }
            public void AddDevice(string name) { }
            public void ChangeConfigMode(GpsMode mode) { }
            public Dictionary<string, string> ComPorts { get; set; }
            public Dictionary<string, string> BaudRates { get; set; }
            public GpsMode Mode { get; set; }
            public string SelectedDevice { get; set; }
            public string ComPort { get; set; }
            public string BaudRate { get; set; }
        }

        public class FakeService : FakeView, IServiceConfigScreen
        {
            public IAuthenticationInfo AuthenticationInfo { get; set; }
            public bool IsEnabled { get; set; }
            public bool IsMandatory { get; set; }
            public void SetAuthorizationStatus(bool authorized, string message) { }
            public IEnumerable<IWebServiceCommandInfo> Commands { get; set; }
            public IList<IWebServiceCommandInfo> CheckedCommands { get { return null; } }
            public IWebServiceCommandInfo SelectedCommand { get { return null; } }
        }

        public class FakeCommand : FakeView, ICommandConfigScreen
        {
            public string CommandTitle { get; set; }
            public string Uri { get; set; }
            public TimeSpan ScheduleInterval { get; set; }
        }

        private class NoScheduler : IPublisher<IWebServiceScheduleObserver>
        {
            public void AddObserver(IWebServiceScheduleObserver observer) { }
            public void RemoveObserver(IWebServiceScheduleObserver observer) { }
        }

        private class NoCells : ICellTowerInfoGeocoder
        {
            public ICoordinate Geocode(ICellTowerInfo cellTowerInfo) { return Coordinate.Empty; }
        }

        private readonly string m_file = Path.GetTempFileName();
        private readonly ConfigManager m_config;
        private readonly LocationEngine m_engine;
        private readonly PresentationChooser m_chooser = new PresentationChooser();
        private int m_saves;

        public WizardTests()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "012_EvvadorWindowsMobile6/src/default.config")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            m_config = new ConfigManager(m_file, null, new CryptoProvider());
            m_config.Encrypt(Path.Combine(dir, "012_EvvadorWindowsMobile6/src/default.config"), m_file);
            m_config.ConfigChanged += delegate(object sender, ConfigEventArgs e) { if (e.EventType == ConfigEventType.Save) m_saves++; };

            SimpleDependencyResolver resolver = new SimpleDependencyResolver();
            IoC.Initialize(resolver);
            NoScheduler scheduler = new NoScheduler();
            resolver.Register<ILogger>(NullLogger.Instance);
            resolver.Register<IConfigEventPublisher>(m_config);
            resolver.Register<IPresentationChooser>(m_chooser);
            resolver.Register<IPublisher<IWebServiceScheduleObserver>>(scheduler);
            resolver.Register(new ContactManager(scheduler));
            resolver.Register(new GeoTagManager(scheduler));
            m_engine = new LocationEngine(m_config, new NoCells(), NullLogger.Instance, new GeoFrameworksGpsProvider());
            resolver.Register<ILocationEngine>(m_engine);
            m_config.Load();
            FakeView.Shown = null;
        }

        public void Dispose()
        {
            m_engine.Dispose();
            File.Delete(m_file);
        }

        private T View<T>(Type presenter, Type view) where T : class, IView
        {
            m_chooser.RegisterPresenter(presenter, view);
            return m_chooser.GetView<T>();
        }

        private IWebService Service(string name)
        {
            return m_config.Config.WebServices[name];
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        private static StandardAuthenticationInfo Credentials(string username, string password)
        {
            StandardAuthenticationInfo info = new StandardAuthenticationInfo();
            info.Username = username;
            info.Password = password;
            return info;
        }

        private static void Next(FakeWizard wizard, WizardSteps step, params string[] errors)
        {
            wizard.ValidationErrors = new List<string>();
            ((IWizardScreenObserver)wizard.Presenter).MoveNext();
            Assert.Equal(step, wizard.Step);
            Assert.Equal(errors, wizard.ValidationErrors);
        }

        [Fact]
        public void WizardChecksEachStepAndFinishSavesTheChoicesForTheNextStart()
        {
            View<IServiceConfigScreen>(typeof(ServiceConfigScreenPresenter), typeof(FakeService));
            FakeWizard wizard = View<IWizardScreen>(typeof(WizardScreenPresenter), typeof(FakeWizard)) as FakeWizard;
            IWizardScreenObserver presenter = (IWizardScreenObserver)wizard.Presenter;
            IWebService tracker = Service("Tracker");
            Assert.Equal(WizardSteps.Welcome, wizard.Step);
            Assert.Equal(3, wizard.MappingProviders.Count);

            Next(wizard, WizardSteps.Welcome, "Please read and accept the terms of service.");
            wizard.AcceptTerms = true;
            Next(wizard, WizardSteps.Gps);
            wizard.GpsEnabled = true;
            Next(wizard, WizardSteps.Gps, "Please configure your GPS device");
            wizard.GpsEnabled = false;
            Next(wizard, WizardSteps.Maps);
            wizard.SelectedMappingProvider = string.Empty;
            Next(wizard, WizardSteps.Maps, "Please select a mapping provider");
            wizard.SelectedMappingProvider = "virtualearth";
            Next(wizard, WizardSteps.Services);

            // Unticking the mandatory service disables it; ticking it again opens its settings.
            wizard.Selected = tracker;
            wizard.Checked.Add(tracker);
            presenter.ServiceEnabledStateBeforeChange();
            Next(wizard, WizardSteps.Services, "Please configure Tracker");
            wizard.Checked.Clear();
            FakeView.Shown = delegate(FakeView view)
            {
                ((FakeService)view).AuthenticationInfo = Credentials("alice", "wonderland");
                ((IServiceConfigScreenObserver)view.Presenter).Save();
            };
            presenter.ServiceEnabledStateBeforeChange();
            Next(wizard, WizardSteps.Sms);

            wizard.EnableSmsInterceptor = true;
            wizard.SmsInterceptorPassphase = string.Empty;
            Next(wizard, WizardSteps.Sms, "Please enter a passphase");
            presenter.MovePrevious();
            Assert.Equal(WizardSteps.Services, wizard.Step);
            Next(wizard, WizardSteps.Sms);
            wizard.SmsInterceptorPassphase = "whereru";
            Assert.Equal(0, m_saves);
            Next(wizard, WizardSteps.Sms);

            Assert.True(wizard.Closed);
            Assert.Equal(1, m_saves);
            ConfigManager next = new ConfigManager(m_file, null, new CryptoProvider());
            next.Load();
            Assert.False(next.Config.RunStartupWizard);
            Assert.Equal("virtualearth", next.Config.MapSettings.MappingProvider);
            Assert.True(next.Config.SmsSettings.IsInterceptorEnabled);
            Assert.Equal("whereru", next.Config.SmsSettings.Passphrase);
            Assert.True(next.Config.GpsSettings.Disabled);
            Assert.True(next.Config.WebServices["Tracker"].IsEnabled);
            Assert.Equal("wonderland", ((StandardAuthenticationInfo)next.Config.WebServices["Tracker"].AuthenticationInfo).Password);
        }

        [Fact]
        public void SettingsFileKeepsWhatNoScreenChangesAndReadsBackEachChange()
        {
            IConfig config = m_config.Config;
            GpsSettings gps = new GpsSettings();
            gps.ComPort = "COM3";
            gps.BaudRate = "4800";
            gps.Disabled = true;
            config.GpsSettings = gps;
            OAuthAuthenticationInfo oauth = (OAuthAuthenticationInfo)Service("Tracker OAuth").AuthenticationInfo;
            oauth.Token = "token";
            oauth.Secret = "secret";
            IWebServiceCommandInfo command = Service("Tracker").Commands[2];
            command.IsEnabled = false;
            command.Uri = new Uri("http://api.tracker-app.example/tags?near={lat},{lon}");
            command.ScheduleInterval = TimeSpan.FromMinutes(5);
            m_config.Save();

            Assert.NotEqual((byte)'<', File.ReadAllBytes(m_file)[0]);
            m_config.Load();
            config = m_config.Config;
            Assert.Equal("COM3", config.GpsSettings.ComPort);
            Assert.Equal("4800", config.GpsSettings.BaudRate);
            Assert.True(config.GpsSettings.Disabled);
            Assert.Equal(10000, config.GpsSettings.CellTowerPollInterval);
            Assert.Equal("secret", ((OAuthAuthenticationInfo)Service("Tracker OAuth").AuthenticationInfo).Secret);
            Assert.Equal("evvador", ((OAuthAuthenticationInfo)Service("Tracker OAuth").AuthenticationInfo).Consumerkey);
            command = Service("Tracker").Commands[2];
            Assert.False(command.IsEnabled);
            Assert.Equal("http://api.tracker-app.example/tags?near={lat},{lon}", command.Uri.OriginalString);
            Assert.Equal(TimeSpan.FromMinutes(5), command.ScheduleInterval);
            Assert.True(Service("Tracker").Commands[3].IsEnabled);
            Assert.Equal(12, config.MapSettings.StartupZoomLevel);
            Assert.Equal(2, config.MapProviders.Count);
            Assert.Equal(5222, config.ChatServiceSettings.Port);
        }

        [Fact]
        public void GpsSettingsOfferThePortsAndBaudsAndShowTheLibrarysRefusal()
        {
            FakeGps gps = View<IGpsConfigScreen>(typeof(GpsConfigScreenPresenter), typeof(FakeGps)) as FakeGps;
            Assert.Equal(GpsMode.ManualConfig, gps.Mode);
            Assert.Equal(33, gps.ComPorts.Count);
            Assert.Equal("COM32", gps.ComPorts["COM32"]);
            Assert.Equal(new[] { "", "4800", "9600", "14400", "19200", "28800", "38400", "57600", "115200" }, gps.BaudRates.Keys);

            gps.ComPort = "COM3";
            gps.BaudRate = "4800";
            ((IGpsConfigScreenObserver)gps.Presenter).Save();

            Assert.StartsWith("Could not connect to GPS - ", gps.Error.Message);
            Assert.False(gps.Closed);
            Assert.False(m_config.Config.GpsSettings.IsConfigured);
        }

        [Theory]
        [InlineData("", "", "You must select a COM Port|You must select a Baud rate")]
        [InlineData("COM3", "", "You must select a Baud rate")]
        [InlineData("", "4800", "You must select a COM Port")]
        public void GpsSettingsNameEachMissingChoice(string port, string baud, string errors)
        {
            FakeGps gps = View<IGpsConfigScreen>(typeof(GpsConfigScreenPresenter), typeof(FakeGps)) as FakeGps;
            gps.ComPort = port;
            gps.BaudRate = baud;
            ((IGpsConfigScreenObserver)gps.Presenter).Save();
            Assert.Equal(errors.Split('|'), gps.ValidationErrors);
            Assert.Null(gps.Error);
        }

        [Fact]
        public void ServiceSettingsSaveCredentialsEnabledAndCommandTicksAndCancelDiscards()
        {
            IWebService basic = Service("Tracker Basic");
            Form form = (Form)View<IServiceConfigScreen>(typeof(ServiceConfigScreenPresenter), typeof(ServiceConfigScreen));
            IServiceConfigScreenObserver presenter = (IServiceConfigScreenObserver)((IView)form).Presenter;
            presenter.WebService = basic;
            ListView actions = Find<ListView>(form, "lstActions");
            Assert.True(actions.CheckBoxes);
            Assert.True(actions.Items[0].Checked);
            Assert.Equal("5 mins", actions.Items[0].SubItems[1].Text);

            // The presenter's check reads the typed values; Cancel then leaves the service as it was.
            Find<TextBox>(form, "txtUsername").Text = "bob";
            Assert.Equal("bob", ((StandardAuthenticationInfo)((IServiceConfigScreen)form).AuthenticationInfo).Username);
            presenter.Cancel();
            Assert.Equal(string.Empty, ((StandardAuthenticationInfo)basic.AuthenticationInfo).Username);

            form = (Form)m_chooser.GetView<IServiceConfigScreen>();
            presenter = (IServiceConfigScreenObserver)((IView)form).Presenter;
            presenter.WebService = basic;
            Find<CheckBox>(form, "chkEnabled").Checked = true;
            Find<TextBox>(form, "txtUsername").Text = "bob";
            Find<TextBox>(form, "txtPassword").Text = "builder";
            actions = Find<ListView>(form, "lstActions");
            Assert.NotEqual(IntPtr.Zero, actions.Handle);
            actions.Items[0].Checked = false;
            presenter.Save();

            Assert.True(basic.IsEnabled);
            Assert.Equal("builder", ((StandardAuthenticationInfo)basic.AuthenticationInfo).Password);
            Assert.False(basic.Commands[0].IsEnabled);
        }

        [Theory]
        [InlineData("Tracker", "", "", "Please enter a username|Please enter a password")]
        [InlineData("Tracker Basic", "bob", "", "Please enter a password")]
        [InlineData("Tracker OAuth", "", "", "")]
        public void ServiceSettingsNeedUsernameAndPasswordOnlyForPasswordServices(string name, string username, string password, string errors)
        {
            FakeService view = View<IServiceConfigScreen>(typeof(ServiceConfigScreenPresenter), typeof(FakeService)) as FakeService;
            IServiceConfigScreenObserver presenter = (IServiceConfigScreenObserver)view.Presenter;
            presenter.WebService = Service(name);
            if (errors.Length > 0)
                view.AuthenticationInfo = Credentials(username, password);
            view.IsEnabled = true;
            presenter.Save();

            Assert.Equal(errors.Length == 0, view.Closed);
            Assert.Equal(errors.Length == 0 || name == "Tracker", Service(name).IsEnabled);
            if (errors.Length > 0)
                Assert.Equal(errors.Split('|'), view.ValidationErrors);
        }

        [Fact]
        public void CommandSettingsShowTitleUriAndIntervalAndOkWritesThem()
        {
            IWebServiceCommandInfo command = Service("Tracker").Commands[3];
            Form form = (Form)View<ICommandConfigScreen>(typeof(CommandConfigScreenPresenter), typeof(CommandConfigScreen));
            ICommandConfigScreen screen = (ICommandConfigScreen)form;
            ((ICommandConfigScreenObserver)screen.Presenter).CommandInfo = command;
            Assert.Equal("Tracker - VersionChecker", Find<Label>(form, "lblCommandName").Text);
            Assert.Equal(TimeSpan.FromHours(1), screen.ScheduleInterval);
            Assert.Equal("http://api.tracker-app.example/version", screen.Uri);

            Find<ComboBox>(form, "FrequencyIncrement").SelectedItem = "Secs";
            screen.Uri = "http://api.tracker-app.example/v2/version";
            ((ICommandConfigScreenObserver)screen.Presenter).Save();

            Assert.Equal(TimeSpan.FromSeconds(60), command.ScheduleInterval);
            Assert.Equal("http://api.tracker-app.example/v2/version", command.Uri.OriginalString);
        }

        [Fact]
        public void CommandSettingsRefuseAMalformedUriAndStayOpen()
        {
            IWebServiceCommandInfo command = Service("Tracker").Commands[0];
            Uri before = command.Uri;
            FakeCommand view = View<ICommandConfigScreen>(typeof(CommandConfigScreenPresenter), typeof(FakeCommand)) as FakeCommand;
            ((ICommandConfigScreenObserver)view.Presenter).CommandInfo = command;
            Assert.Equal("Tracker - Post", view.CommandTitle);
            view.Uri = "not a uri";
            ((ICommandConfigScreenObserver)view.Presenter).Save();

            Assert.IsType<UriFormatException>(view.Error);
            Assert.False(view.Closed);
            Assert.Same(before, command.Uri);
        }
    }
}
