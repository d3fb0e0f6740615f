/*
 * Drives the main map screen. It opens the startup wizard when the config asks for it, then
 * subscribes itself to the location engine, the web service scheduler and the config publisher,
 * and turns their events into map updates and timed notifications. User actions open the contacts,
 * preferences and about dialogs, switch GPS on or off, and start or end tracking. Dispose undoes
 * the subscriptions that Initialize makes, so Initialize must run first. A contact picked in the
 * friend finder passes through OnFriendFinderCommand into Track.
 */
namespace Evvador.Presenters
{
    using System;
    using System.Diagnostics;

    using Evvador.Interfaces;
    using Evvador.Presenters.Interfaces;

    public class MapScreenPresenter :
        PresenterBase<IMapScreen>, IMapScreenObserver, ILocationObserver, IDisposable, IChatObserver, IWebServiceScheduleObserver, IConfigObserver
    {
        public MapScreenPresenter(IMapScreen screen)
            : base(screen)
        {
        }

        public void Dispose()
        {
            DetachPublishers();
        }

        /// <summary>
        /// Subscriptions are made last in Initialize, after the screen's GPS settings are set, so
        /// no publisher event reaches the presenter before the screen is prepared.
        /// </summary>
        private void AttachPublishers()
        {
            m_locationEngine.AddObserver(this);
            m_webServicePublisher.AddObserver(this);
            m_configPublisher.AddObserver(this);
            // The main map hands each new view to the scheduler for its map-aware commands.
            m_screen.MapPresenter.MapChanged += new MapChangedEventHandler(IoC.Resolve<IMapObserver>().MapChanged);
        }

        private void DetachPublishers()
        {
            m_locationEngine.RemoveObserver(this);
            m_webServicePublisher.RemoveObserver(this);
            m_configPublisher.RemoveObserver(this);
            // The handler is removed only if IoC.Resolve returns the same observer instance as in
            // AttachPublishers, because delegates are matched by target and method.
            m_screen.MapPresenter.MapChanged -= new MapChangedEventHandler(IoC.Resolve<IMapObserver>().MapChanged);
        }

        public override void Initialize()
        {
            base.Initialize();

            // A first run opens the wizard before anything else. The wizard clears
            // RunStartupWizard when it finishes, so later starts skip this step.
            if (m_configPublisher.Config.RunStartupWizard)
            {
                ShowWizard();
            }

            // The inset map starts hidden and is shown only between Track and EndTracking.
            m_screen.MapInMapVisible = false;
            // The config was loaded before this presenter observed it, so the GPS switch is set
            // from it here.
            m_screen.GpsSettings = m_configPublisher.Config.GpsSettings;

            AttachPublishers();
        }

        private void ShowWizard()
        {
            var view = m_presentationChooser.GetView<IWizardScreen>();
            view.ShowDialog();
        }

        public void EndTracking()
        {
            m_screen.MapInMapVisible = false;
            m_screen.MapPresenter.EndTracking();
        }

        /// <summary>
        /// Tracking starts on the map presenter before the inset is shown, in the reverse order of
        /// EndTracking, which hides the inset first.
        /// </summary>
        public void Track(ITrackable trackable)
        {
            m_screen.MapPresenter.Track(trackable, 1);

            m_screen.MapInMapVisible = true;
        }

        public void EnableGps(bool value)
        {
            // True starts the location engine's GPS and false stops it.
            if (value)
            {
                m_locationEngine.StartGps();
            }
            else
            {
                m_locationEngine.StopGps();
            }
        }

        public void ShowContacts()
        {
            var view = m_presentationChooser.GetView<IFriendFinderScreen>();
            var presenter = view.Presenter as IFriendFinderScreenObserver;

            // The handler captures view so that a command raised inside the friend finder can
            // close its own dialog after it has been handled.
            presenter.OnCommand += delegate(FriendFinderCommands cmd, IPerson person)
            {
                OnFriendFinderCommand(cmd, person);
                view.Close();
            };

            view.ShowDialog();

            // Overlays and map controls are ensured again once the dialog has returned.
            m_screen.MapPresenter.EnsureOverlays();
            m_screen.EnsureMapControls();
        }

        private void OnFriendFinderCommand(FriendFinderCommands cmd, IPerson person)
        {
            // Only Track is handled. Any other command does nothing here beyond the dialog closing
            // in the handler.
            switch (cmd)
            {
                case FriendFinderCommands.Track:
                    // For a person whose Name is X, the text reads "Tracking X..." and is posted
                    // with TimeSpan.Zero as its duration.
                    var message = string.Format("Tracking {0}...", person.Name);

                    m_screen.AddNotification(message, TimeSpan.Zero);

                    Track(person);
                    break;
            }
        }

        public void ShowPreferences()
        {
            // Preferences reuse the startup wizard rather than opening a separate screen.
            ShowWizard();
        }

        public void ShowAbout()
        {
            var view = m_presentationChooser.GetView<IAboutScreen>();
            view.ShowDialog();
        }

        public void Exit()
        {
            m_screen.Close();
        }


        /// <summary>
        /// Dispatches on e.Target. Location moves the map position, State and Fix post short
        /// notifications, and a lost fix clears the position.
        /// </summary>
        public void LocationChanged(object sender, LocationChangedEventArgs e)
        {
            if (e.Target == LocationChangedItem.Location)
            {
                Debug.WriteLine(string.Format("New location: {0}, {1}", e.Location.Coordinate.Longitude, e.Location.Coordinate.Latitude));

                m_screen.SetLocation(e.Location);
            }

            else if (e.Target == LocationChangedItem.Bearing)
            {
            }

            else if (e.Target == LocationChangedItem.Bearing)
            {
            }

            else if (e.Target == LocationChangedItem.State)
            {
                // The device state's enum name is lowercased into the text and shown for 5
                // seconds.
                var message = string.Format("GPS {0}", e.DeviceState.ToString().ToLower());
                m_screen.AddNotification(message, TimeSpan.FromSeconds(5));
            }

            else if (e.Target == LocationChangedItem.Fix)
            {
                // Fix notifications last 2 seconds, shorter than the 5 seconds used for device
                // state.
                var message = string.Format("GPS fix {0}", e.FixState.ToString().ToLower());
                m_screen.AddNotification(message, TimeSpan.FromSeconds(2));

                if (e.FixState == GpsFixState.Lost)
                {
                    // A lost fix clears the position so the map stops showing the last one.
                    m_screen.SetLocation(Location.Empty);
                }
            }
        }

        #region IChatObserver Members

        public void MessageReceived(object sender, ChatEventArgs e)
        {
        }

        public void PresenceChanged(object sender, ChatEventArgs e)
        {
            // Presence and roster changes stay on screen for 30 seconds.
            m_screen.AddNotification(e.Presence.ToString(), TimeSpan.FromSeconds(30));
        }

        public void RosterItemChanged(object sender, ChatEventArgs e)
        {
            m_screen.AddNotification(e.RosterInfo.User, TimeSpan.FromSeconds(30));
        }

        #endregion

        #region IWebServiceScheduleObserver Members

        public void WebServiceInvoked(object sender, WebServiceEventArgs e)
        {
            // Invocations that carry no message post nothing.
            if (!string.IsNullOrEmpty(e.Message))
            {
                m_screen.AddNotification(e.Message, TimeSpan.FromSeconds(2));
            }
        }

        public void WebServiceException(object sender, WebServiceEventArgs e)
        {
            // The exception is logged before its message is shown for 2 seconds.
            m_logger.Log(e.Exception);
            m_screen.AddNotification(e.Message, TimeSpan.FromSeconds(2));
        }

        #endregion

        #region IConfigObserver Members

        public void ConfigChanged(object sender, ConfigEventArgs e)
        {
            // Keeps the screen's GPS switch in step with later config changes, such as the one the
            // wizard saves.
            m_screen.GpsSettings = e.Config.GpsSettings;
        }

        #endregion

    }
}
