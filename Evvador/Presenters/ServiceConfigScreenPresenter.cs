/*
 * Edits one web service's settings in a dialog. Assigning WebService fills the screen, including
 * the authorization status when the service uses OAuth. AuthorizeService gets a request token,
 * opens the provider's authorize page in the system browser and starts a timer that keeps asking
 * for an access token. When one arrives, its token and secret are stored on the service's
 * authentication info and the timer is disposed. Save validates standard credentials, copies them
 * and the enabled flag to the service, and closes the dialog.
 */
namespace Evvador.Presenters
{
    using System;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Threading;

    using Evvador.Core;
    using Evvador.Interfaces;
    using Evvador.Presenters.Interfaces;

    public class ServiceConfigScreenPresenter : ValidationPresenter<IServiceConfigScreen>, IServiceConfigScreenObserver
    {
        private IWebService m_service;
        /// <summary>
        /// One OAuth helper serves both the request token call and the access token call.
        /// </summary>
        private OAuth m_OAuth = new OAuth();
        /// <summary>
        /// Kept from AuthorizeService so that each timer tick can exchange it for an access token.
        /// </summary>
        private OAuthToken m_requestToken;
        /// <summary>
        /// Polling timer. It is disposed on success, when a new authorization starts, or in
        /// Dispose.
        /// </summary>
        private Timer m_timer;

        public ServiceConfigScreenPresenter(IServiceConfigScreen screen)
            : base(screen)
        {
        }

        public IWebService WebService
        {
            get { return m_service; }
            // Assigning the service is what fills the screen, so it has to happen before the
            // dialog is shown, as WizardScreenPresenter.ConfigureService does.
            set
            {
                m_service = value;
                InitializeScreen();
            }
        }

        private void InitializeScreen()
        {
            m_screen.Title = string.Format("{0} Settings", m_service.Name);
            m_screen.Commands = GetCommandList();
            m_screen.AuthenticationInfo = m_service.AuthenticationInfo;
            m_screen.IsMandatory = m_service.IsMandatory;
            m_screen.IsEnabled = m_service.IsEnabled;

            if(m_service.AuthenticationInfo is OAuthAuthenticationInfo)
            {
                InitializeOAuthScreen();
            }
        }

        private void InitializeOAuthScreen()
        {
            var info = m_service.AuthenticationInfo as OAuthAuthenticationInfo;

            // Both a token and a secret must be present to count as authorized. If either is
            // empty, the not-authorized message is shown.
            if(!string.IsNullOrEmpty(info.Token) && !string.IsNullOrEmpty(info.Secret))
            {
                m_screen.SetAuthorizationStatus(true, string.Format("You authorized your {0} account", WebService.Name));
            }
            else
            {
                m_screen.SetAuthorizationStatus(false, string.Format("You have not authorized {0}", WebService.Name));
            }
        }

        public void AuthorizeService()
        {
            var info = WebService.AuthenticationInfo as OAuthAuthenticationInfo;

            m_requestToken = m_OAuth.GetRequestToken(info);
            
            // An IsNull request token means nothing is opened and no polling starts.
            if(!m_requestToken.IsNull)
            {
                // The request token is appended as the oauth_token query parameter of the
                // authorize URL, which is the OAuth 1.0 step where the user grants access in the
                // browser.
                string uri = string.Format("{0}?oauth_token={1}", info.AuthorizeUrl, m_requestToken.Token);
                // Mono 6 on Linux no longer hands a URL to xdg-open itself (mono/mono#19836).
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    Process.Start("xdg-open", uri);
                }
                else
                {
                    Process.Start(uri, null);
                }

                TimerCallback cb = new TimerCallback(ProcessOAuthTimer);
                // A new authorization replaces the polling of an earlier one.
                if (m_timer != null)
                    m_timer.Dispose();
                // The first check comes after 1 second, then every 4 seconds.
                // System.Threading.Timer runs these callbacks on thread-pool threads, not on the
                // thread that opened the dialog.
                m_timer = new Timer(cb, null, TimeSpan.FromSeconds(1), TimeSpan.FromMilliseconds(4000));
            }
        }

        private void ProcessOAuthTimer(object state)
        {
            CheckServiceIsAuthorized();
        }

        public override void Dispose()
        {
            if(m_timer != null)
            {
                m_timer.Dispose();
            }
        }

        /// <summary>
        /// Each tick exchanges the stored request token. An IsNull access token means the user has
        /// not approved yet, so polling continues.
        /// </summary>
        private void CheckServiceIsAuthorized()
        {
            var info = WebService.AuthenticationInfo as OAuthAuthenticationInfo;
            var accessToken = m_OAuth.GetAccessToken(info, m_requestToken);

            if(!accessToken.IsNull)
            {
                // The new credentials go straight onto the service's own authentication info, and
                // the status text is refreshed before the timer stops.
                info.Token = accessToken.Token;
                info.Secret = accessToken.Secret;
                InitializeOAuthScreen();
                m_timer.Dispose();
            }
        }

        public void ConfigureCommand()
        {
            var view = m_presentationChooser.GetView<ICommandConfigScreen>();

            var presenter = view.Presenter as ICommandConfigScreenObserver;
            // The selected command is handed over before the dialog opens. The list is rebuilt on
            // Closing so that edits made in the dialog show.
            presenter.CommandInfo = m_screen.SelectedCommand;

            view.Closing += delegate()
            {
                m_screen.Commands = GetCommandList();
            };

            view.ShowDialog();
        }

        /// <summary>
        /// Runs before the check box flips. A command that is checked now is set to disabled and an
        /// unchecked one to enabled, so IsEnabled ends up matching the new check state.
        /// </summary>
        public void CommandEnabledStateBeforeChange()
        {
            var selectedCommand = m_screen.SelectedCommand;

            if (selectedCommand != null)
            {
                selectedCommand.IsEnabled = !m_screen.CheckedCommands.Contains(selectedCommand);
            }
        }

        protected override List<string> Validate()
        {
            var errors = new List<string>();

            // Credentials are required only for standard authentication that is not the shared
            // Empty instance. For OAuth or Empty the list stays empty and the form counts as
            // valid.
            if (m_service.AuthenticationInfo is StandardAuthenticationInfo &&
                m_service.AuthenticationInfo != StandardAuthenticationInfo.Empty)
            {
                // The values typed on the screen are checked, not the service's stored ones; Save
                // copies them over only after this passes.
                var auth = m_screen.AuthenticationInfo as StandardAuthenticationInfo;

                if (string.IsNullOrEmpty(auth.Username))
                {
                    errors.Add("Please enter a username");
                }
                if (string.IsNullOrEmpty(auth.Password))
                {
                    errors.Add("Please enter a password");
                }
            }

            return errors;
        }

        public void Save()
        {
            if (!IsValid())
            {
                return;
            }

            if (m_service.AuthenticationInfo is StandardAuthenticationInfo)
            {
                var auth = m_service.AuthenticationInfo as StandardAuthenticationInfo;
                var screenAuth = m_screen.AuthenticationInfo as StandardAuthenticationInfo;

                auth.Password = screenAuth.Password;
                auth.Username = screenAuth.Username;
            }

            // A mandatory service stays enabled whatever the check box says.
            m_service.IsEnabled = m_service.IsMandatory ? true : m_screen.IsEnabled;

            m_screen.Close();
        }

        public void Cancel()
        {
            m_screen.Close();
        }

        public void Register()
        {
        }

        /// <summary>
        /// Returns a lazy sequence, so the service's commands are read again each time the screen
        /// enumerates it.
        /// </summary>
        private IEnumerable<IWebServiceCommandInfo> GetCommandList()
        {
            foreach (var c in m_service.Commands)
            {
                yield return c;
            }
        }
    }
}
