/*
 * Checks that choosing About on the map screen shows a dialog with "Version: " followed by the
 * version given to AppVersion.Initialize, and with the about text from the resources.
 * ContactsTests.Initialize maps AboutScreenPresenter to FakeAboutScreen. That fake keeps the
 * values the presenter sets and stores itself in the static Last when ShowDialog runs, so the test
 * can inspect it after ShowAbout returns.
 */
using Evvador.Presenters.Interfaces;
using Evvador.Resources;
using Xunit;

namespace Evvador.Tests
{
    /// <summary>
    /// xUnit never runs tests of the same collection in parallel, so these tests cannot overlap
    /// with the others that share the static IoC resolver and the static Last fields.
    /// </summary>
    [Collection("IoC")]
    public class AboutTests
    {
        [Fact]
        public void AboutFromTheMapScreenShowsTheVersionAndTheAboutText()
        {
            ContactsTests.Initialize();
            AppVersion.Initialize(new VersionInfo(1, 2, 3, 4));
            IMapScreen screen = IoC.Resolve<IPresentationChooser>().GetView<IMapScreen>();

            ((IMapScreenObserver)screen.Presenter).ShowAbout();

            FakeAboutScreen about = FakeAboutScreen.Last;
            Assert.True(about.Shown);
            Assert.Equal("Version: 1.2.3.4", about.Version);
            Assert.Equal(ResourceManager.Instance.About, about.About);
            Assert.Contains("Evvador", about.About);
        }

        public class FakeAboutScreen : ContactsTests.FakeView, IAboutScreen
        {
            /// <summary>
            /// Last is static, so it can still hold a dialog from an earlier test until ShowDialog
            /// runs in this one.
            /// </summary>
            public static FakeAboutScreen Last;

            public string Version;
            public string About;

            /// <summary>
            /// The presenter writes only through these explicit interface setters, and the public
            /// fields let the test read those values back.
            /// </summary>
            string IAboutScreen.Version { set { Version = value; } }
            string IAboutScreen.About { set { About = value; } }

            public override void ShowDialog()
            {
                Last = this;
                base.ShowDialog();
            }
        }
    }
}
