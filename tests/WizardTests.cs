using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
    // Presenters with fake or real views, the encrypted default.config and the real location engine.
    [Collection("IoC")]
    public class WizardTests : IDisposable
    {
        // ShowDialog runs Shown, which acts as the user while the dialog is open.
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
            public IList<IWebServiceCommandInfo> CheckedCommands { get; set; }
            public IWebServiceCommandInfo SelectedCommand { get; set; }
        }

        public class FakeCommand : FakeView, ICommandConfigScreen
        {
            public string CommandTitle { get; set; }
            public string Uri { get; set; }
            public TimeSpan ScheduleInterval { get; set; }
        }

        private class NoScheduler : IPublisher<IWebServiceScheduleObserver>, ICellTowerInfoGeocoder
        {
            public void AddObserver(IWebServiceScheduleObserver observer) { }
            public void RemoveObserver(IWebServiceScheduleObserver observer) { }
            public ICoordinate Geocode(ICellTowerInfo cellTowerInfo) { return Coordinate.Empty; }
        }

        private readonly string m_file = Path.GetTempFileName();
        private readonly ConfigManager m_config;
        private readonly LocationEngine m_engine;
        private readonly PresentationChooser m_chooser = new PresentationChooser();
        private int m_saves;

        public WizardTests()
        {
            m_config = new ConfigManager(m_file, null, new CryptoProvider());
            m_config.Encrypt(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../default.config"), m_file);

            SimpleDependencyResolver resolver = new SimpleDependencyResolver();
            IoC.Initialize(resolver);
            NoScheduler scheduler = new NoScheduler();
            resolver.Register<ILogger>(NullLogger.Instance);
            resolver.Register<IConfigEventPublisher>(m_config);
            resolver.Register<IPresentationChooser>(m_chooser);
            resolver.Register<IPublisher<IWebServiceScheduleObserver>>(scheduler);
            resolver.Register(new ContactManager(scheduler));
            resolver.Register(new GeoTagManager(scheduler));
            m_engine = new LocationEngine(m_config, scheduler, NullLogger.Instance, new GeoFrameworksGpsProvider());
            resolver.Register<ILocationEngine>(m_engine);
            m_config.Load();
            m_config.ConfigChanged += delegate { m_saves++; };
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
                ((FakeService)view).AuthenticationInfo = new StandardAuthenticationInfo { Username = "alice", Password = "wonderland" };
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
            Next(wizard, WizardSteps.Sms);

            Assert.True(wizard.Closed);
            Assert.Equal(1, m_saves);
            ConfigManager next = new ConfigManager(m_file, null, new CryptoProvider());
            next.Load();
            Assert.False(next.Config.RunStartupWizard);
            Assert.Equal("virtualearth", next.Config.MapSettings.MappingProvider);
            Assert.True(next.Config.SmsSettings.IsInterceptorEnabled);
            Assert.Equal("whereru", next.Config.SmsSettings.Passphrase);
            Assert.True(next.Config.WebServices["Tracker"].IsEnabled);
            Assert.Equal("wonderland", ((StandardAuthenticationInfo)next.Config.WebServices["Tracker"].AuthenticationInfo).Password);
        }

        [Theory]
        [InlineData("", "", "You must select a COM Port|You must select a Baud rate")]
        [InlineData("COM3", "", "You must select a Baud rate")]
        [InlineData("", "4800", "You must select a COM Port")]
        [InlineData("COM3", "4800", null)]
        public void GpsSettingsNameEachMissingChoiceAndShowTheLibrarysRefusal(string port, string baud, string errors)
        {
            FakeGps gps = View<IGpsConfigScreen>(typeof(GpsConfigScreenPresenter), typeof(FakeGps)) as FakeGps;
            Assert.Equal(33, gps.ComPorts.Count);
            Assert.Equal(new[] { "", "4800", "9600", "14400", "19200", "28800", "38400", "57600", "115200" }, gps.BaudRates.Keys);
            gps.ComPort = port;
            gps.BaudRate = baud;
            ((IGpsConfigScreenObserver)gps.Presenter).Save();

            Assert.Equal(errors == null ? null : errors.Split('|'), gps.ValidationErrors);
            Assert.Equal(errors == null, gps.Error != null && gps.Error.Message.StartsWith("Could not connect to GPS - "));
            Assert.False(gps.Closed);
            Assert.False(m_config.Config.GpsSettings.IsConfigured);
        }

        [Fact]
        public void GpsScreenSelectsTheSavedPortAndBaudRateInItsBoundLists()
        {
            IGpsConfigScreen screen = View<IGpsConfigScreen>(typeof(GpsConfigScreenPresenter), typeof(GpsConfigScreen));
            // As the presenter restores the settings of a running GPS.
            screen.ComPort = "COM3";
            screen.BaudRate = "9600";
            Assert.Equal("COM3", screen.ComPort);
            Assert.Equal("9600", screen.BaudRate);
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

            // Enter on a command opens its settings once, though the form previews the key too.
            int opened = 0;
            FakeView.Shown = delegate { opened++; };
            View<ICommandConfigScreen>(typeof(CommandConfigScreenPresenter), typeof(FakeCommand));
            actions.Items[0].Selected = true;
            Message enter = Message.Create(actions.Handle, 0x100, (IntPtr)Keys.Enter, IntPtr.Zero);
            typeof(Control).GetMethod("ProcessKeyMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(actions, new object[] { enter });
            Assert.Equal(1, opened);
            presenter.Save();

            Assert.True(basic.IsEnabled);
            Assert.Equal("builder", ((StandardAuthenticationInfo)basic.AuthenticationInfo).Password);
            Assert.False(basic.Commands[0].IsEnabled);
        }

        [Theory]
        [InlineData("Tracker", "", "", "Please enter a username|Please enter a password")]
        [InlineData("Tracker OAuth", "", "", null)]
        public void ServiceSettingsNeedUsernameAndPasswordOnlyForPasswordServices(string name, string username, string password, string errors)
        {
            FakeService view = View<IServiceConfigScreen>(typeof(ServiceConfigScreenPresenter), typeof(FakeService)) as FakeService;
            IServiceConfigScreenObserver presenter = (IServiceConfigScreenObserver)view.Presenter;
            presenter.WebService = Service(name);
            if (errors != null)
                view.AuthenticationInfo = new StandardAuthenticationInfo { Username = username, Password = password };
            presenter.Save();
            Assert.Equal(errors == null, view.Closed);
            Assert.Equal(errors == null ? null : errors.Split('|'), view.ValidationErrors);
        }

        [Fact]
        public void CommandSettingsShowTitleUriAndIntervalAndOkWritesThemToTheSettingsFile()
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

            m_config.Save();
            Assert.NotEqual((byte)'<', File.ReadAllBytes(m_file)[0]);
            m_config.Load();
            command = Service("Tracker").Commands[3];
            Assert.Equal(TimeSpan.FromSeconds(60), command.ScheduleInterval);
            Assert.Equal("http://api.tracker-app.example/v2/version", command.Uri.OriginalString);
            Assert.Equal(5222, m_config.Config.ChatServiceSettings.Port);
        }

        [Fact]
        public void CommandSettingsRefuseAMalformedUriAndStayOpen()
        {
            IWebServiceCommandInfo command = Service("Tracker").Commands[0];
            Uri before = command.Uri;
            FakeCommand view = View<ICommandConfigScreen>(typeof(CommandConfigScreenPresenter), typeof(FakeCommand)) as FakeCommand;
            ICommandConfigScreenObserver presenter = (ICommandConfigScreenObserver)view.Presenter;
            presenter.CommandInfo = command;
            TimeSpan interval = command.ScheduleInterval;
            view.Uri = "not a uri";
            view.ScheduleInterval = interval + TimeSpan.FromMinutes(5);
            presenter.Save();
            Assert.IsType<UriFormatException>(view.Error);
            Assert.False(view.Closed);
            Assert.Same(before, command.Uri);
            Assert.Equal(interval, command.ScheduleInterval);
        }
    }
}
