/*
 * Runs the setup wizard through five steps in a fixed order: Welcome, Gps, Maps, Services and Sms.
 * Initialize loads every page from Config and then shows Welcome. MoveNext validates only the
 * current step before advancing, while MovePrevious steps back without validating. Finishing on
 * Sms stops a running GPS that the user turned off, writes the choices into Config, clears the
 * first-run flag and saves through the config publisher. GPS and web service settings are edited
 * in their own dialogs opened from here.
 */
namespace Evvador.Presenters
{
    using System;
    using System.Collections.Generic;

    using Evvador.Interfaces;
    using Evvador.Presenters.Interfaces;
    using Evvador.Resources;

    public class WizardScreenPresenter : ValidationPresenter<IWizardScreen>, IWizardScreenObserver
    {
        /// <summary>
        /// The page currently shown. Validate, MoveNext and MovePrevious all branch on it, and only
        /// ShowStep sets it.
        /// </summary>
        private WizardSteps m_currentStep;

        public WizardScreenPresenter(IWizardScreen screen)
            : base(screen)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            this.InitializeTerms();
            this.InitializeMapSettings();
            this.InitializeServiceSettings();
            this.InitializeGpsSettings();
            this.InitializeSmsSettings();

            this.ShowStep(WizardSteps.Welcome);
        }

        private void InitializeTerms()
        {
            m_screen.Terms = ResourceManager.Instance.Terms;
            // Terms start out accepted only when this is not a first run, so a first-time user has
            // to accept them on Welcome.
            m_screen.AcceptTerms = !Config.RunStartupWizard;
        }

        private void InitializeMapSettings()
        {
            var providers = new Dictionary<string, string>();
            providers.Add(string.Empty, "-select one-");

            foreach (var provider in Config.MapProviders.Values)
            {
                providers.Add(provider.ID, provider.Name);
            }

            m_screen.MappingProviders = providers;

            // A configured provider is preselected. When MappingProvider is empty, "openstreetmap"
            // is preselected instead.
            if (Config.MapSettings.MappingProvider != string.Empty)
            {
                m_screen.SelectedMappingProvider = Config.MapSettings.MappingProvider;
            }
            else
            {
                m_screen.SelectedMappingProvider = "openstreetmap";
            }
        }

        private void InitializeServiceSettings()
        {
            m_screen.Services = GetServiceList();
        }

        private void InitializeGpsSettings()
        {
            // The settings text is cleared first, so an unconfigured or disabled GPS shows
            // nothing.
            m_screen.GpsSettings = string.Empty;

            if (Config.GpsSettings.IsConfigured && !Config.GpsSettings.Disabled)
            {
                m_screen.GpsEnabled = true;
                m_screen.GpsSettings = Config.GpsSettings.ToString();
            }
            else
            {
                m_screen.GpsEnabled = false;
            }
        }

        private void InitializeSmsSettings()
        {
            m_screen.EnableSmsInterceptor = Config.SmsSettings.IsInterceptorEnabled;
            m_screen.SmsInterceptorPassphase = Config.SmsSettings.Passphrase;
        }

        protected override List<string> Validate()
        {
            var errors = new List<string>();


            // Each step checks only its own page, so problems on other pages never block moving
            // on.
            if (m_currentStep == WizardSteps.Welcome)
            {
                if (!m_screen.AcceptTerms)
                {
                    errors.Add("Please read and accept the terms of service.");
                }
            }
            else if (m_currentStep == WizardSteps.Gps)
            {
                // Switching GPS on is rejected until Config reports the GPS settings as
                // configured.
                if (m_screen.GpsEnabled && !Config.GpsSettings.IsConfigured)
                {
                    errors.Add("Please configure your GPS device");
                }
            }
            else if (m_currentStep == WizardSteps.Maps)
            {
                if (string.IsNullOrEmpty(m_screen.SelectedMappingProvider))
                {
                    errors.Add("Please select a mapping provider");
                }
            }
            else if (m_currentStep == WizardSteps.Services)
            {
                // Config's services are checked, not the screen's check boxes. Each mandatory
                // service that is still disabled adds its own message, so two such services give
                // two errors.
                foreach (var webService in Config.WebServices.Values)
                {
                    if (webService.IsMandatory && !webService.IsEnabled)
                    {
                        errors.Add(string.Format("Please configure {0}", webService.Name));
                    }
                }
            }
            else if (m_currentStep == WizardSteps.Sms)
            {
                // An enabled interceptor needs a non-empty passphrase.
                if (m_screen.EnableSmsInterceptor && (m_screen.SmsInterceptorPassphase == string.Empty))
                {
                    errors.Add("Please enter a passphase");
                }
            }
            return errors;
        }

        public void MoveNext()
        {
            // Invalid input keeps the wizard on the current page. On Sms a valid page finishes the
            // wizard instead of advancing.
            if (!IsValid())
            {
                return;
            }

            switch (m_currentStep)
            {
                case WizardSteps.Welcome:
                    ShowStep(WizardSteps.Gps);
                    break;
                case WizardSteps.Gps:
                    ShowStep(WizardSteps.Maps);
                    break;
                case WizardSteps.Maps:
                    ShowStep(WizardSteps.Services);
                    break;
                case WizardSteps.Services:
                    ShowStep(WizardSteps.Sms);
                    break;
                case WizardSteps.Sms:
                    this.Finish();
                    break;
                default:
                    // Any other step value restarts the wizard at Welcome.
                    ShowStep(WizardSteps.Welcome);
                    break;
            }
        }

        private void ShowStep(WizardSteps step)
        {
            m_screen.ShowStep(step);
            m_currentStep = step;
        }

        private void Finish()
        {
            // Switching GPS off in the wizard stops a running engine. Switching it on does not
            // start it here.
            if (!m_screen.GpsEnabled && m_locationEngine.IsRunning)
            {
                m_locationEngine.StopGps();
            }

            this.UpdateConfig();
            m_screen.Close();
        }

        private void UpdateConfig()
        {
            // Clearing this flag stops the map screen from opening the wizard at the next start.
            // Services need no copying here because the service dialogs edit Config's own service
            // objects directly.
            Config.RunStartupWizard = false;
            Config.MapSettings.MappingProvider = m_screen.SelectedMappingProvider;

            Config.SmsSettings.IsInterceptorEnabled = m_screen.EnableSmsInterceptor;
            Config.SmsSettings.Passphrase = m_screen.SmsInterceptorPassphase;

            // The GPS switch is stored inverted as Disabled.
            Config.GpsSettings.Disabled = !m_screen.GpsEnabled;

            m_configPublisher.Save();
        }

        public void MovePrevious()
        {
            // Going back never validates, so a half-filled page can be left.
            switch (m_currentStep)
            {
                case WizardSteps.Gps:
                    ShowStep(WizardSteps.Welcome);
                    break;
                case WizardSteps.Maps:
                    ShowStep(WizardSteps.Gps);
                    break;
                case WizardSteps.Services:
                    ShowStep(WizardSteps.Maps);
                    break;
                case WizardSteps.Sms:
                    ShowStep(WizardSteps.Services);
                    break;
                default:
                    ShowStep(WizardSteps.Welcome);
                    break;
            }
        }

        public void ConfigureGps()
        {
            var view = m_presentationChooser.GetView<IGpsConfigScreen>();
            view.ShowDialog();

            // A running engine after the dialog closes is taken as a configured GPS: its settings
            // text is shown and the switch is turned on.
            if(m_locationEngine.IsRunning)
            {
                m_screen.GpsSettings = m_locationEngine.GpsSettings.ToString();
                m_screen.GpsEnabled = true;
            }
        }

        public void ConfigureService()
        {
            var view = m_presentationChooser.GetView<IServiceConfigScreen>();

            var presenter = view.Presenter as IServiceConfigScreenObserver;
            // The selected service must be assigned before ShowDialog, because that setter is what
            // fills the dialog.
            presenter.WebService = m_screen.SelectedService;

            view.ShowDialog();
        }

        /// <summary>
        /// Runs before the check box flips. Ticking an unchecked service opens its settings dialog,
        /// whose Save sets IsEnabled, while unticking a checked service disables it at once.
        /// </summary>
        public void ServiceEnabledStateBeforeChange()
        {
            var service = m_screen.SelectedService;

            if(service == null)
            {
                return;
            }

            if(!m_screen.CheckedServices.Contains(service))
            {
                ConfigureService();
            }
            else
            {
                service.IsEnabled = false;
            }
        }

        /// <summary>
        /// Lazy sequence over Config's service objects, so edits made to them show up the next time
        /// the screen enumerates it.
        /// </summary>
        private IEnumerable<IWebService> GetServiceList()
        {
            foreach (var ws in Config.WebServices.Values)
            {
                yield return ws;
            }
        }
    }
}
