/*
 * Fills the about screen on initialize with a version line built from AppVersion and the about
 * text from the resource manager.
 */
namespace Evvador.Presenters
{
    using System;
    using Evvador.Presenters.Interfaces;
    using Evvador.Resources;

    public class AboutScreenPresenter :
        PresenterBase<IAboutScreen>, IAboutScreenObserver
    {
        public AboutScreenPresenter(IAboutScreen screen)
            : base(screen)
        {
        }

        public override void Initialize()
        {
            base.Initialize();

            m_screen.Version = string.Format("Version: {0}", AppVersion.Get().Version);
            m_screen.About = ResourceManager.Instance.About;
        }
    }
}
