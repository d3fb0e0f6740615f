/*
 * Lets the user pick a mapping provider. On initialize, the screen's choice list is filled from
 * the configured map providers. Save writes the selection into the map settings and closes the
 * screen, while Cancel only closes it.
 */
namespace Evvador.Presenters
{
    using System.Collections.Generic;

    using Evvador.Interfaces;
    using Evvador.Presenters.Interfaces;

    public class PreferencesScreenPresenter :
        PresenterBase<IPreferencesScreen>, IPreferencesScreenObserver
    {
        public PreferencesScreenPresenter(IPreferencesScreen screen)
            : base(screen)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            InitializeScreenControls();
        }

        private void InitializeScreenControls()
        {
            var providers = new Dictionary<string, string>();
            // The empty key is the placeholder entry. A provider whose ID is also empty would make
            // Add throw on the duplicate key.
            providers.Add(string.Empty, "-select one-");
            foreach (var provider in Config.MapProviders.Values)
            {
                providers.Add(provider.ID, provider.Name);
            }

            m_screen.MappingProviders = providers;
        }

        public void Save()
        {
            // The screen's selection is stored as it is, so choosing the placeholder stores an
            // empty provider ID.
            Config.MapSettings.MappingProvider = m_screen.SelectedMappingProvider;

            m_screen.Close();
        }

        public void Cancel()
        {
            m_screen.Close();
        }
    }
}
