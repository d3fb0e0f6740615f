using System;
using System.IO;
using System.Threading;
using System.Xml;
using Evvador;
using Evvador.Interfaces;
using Evvador.Presenters.Interfaces;
using Evvador.WindowsMobile;
using Xunit;

namespace Evvador.Tests
{
    [Collection("IoC")]
    public class StartTests
    {
        private class TestShell : Evvador.WindowsMobile6.Standard.Shell
        {
            public void Quit()
            {
                Exit();
            }
        }

        [Fact]
        public void FirstStartLoadsTheEncryptedDefaultSettingsAndQuitTearsDownOnce()
        {
            string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
            Environment.SetEnvironmentVariable("EVVADOR_PHONE", Path.Combine(home, "Phone"));
            new ConfigManager(null, null, new CryptoProvider()).Encrypt(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../default.config"),
                Path.Combine(PathUtility.GetApplicationDirectory(), "default.config"));

            TestShell shell = new TestShell();

            string settings = Path.Combine(Path.Combine(PathUtility.GetApplicationDataDirectory(), "Evvador"), "settings.config");
            Assert.StartsWith(home, settings);
            Assert.NotEqual((byte)'<', File.ReadAllBytes(settings)[0]);
            IConfig config = IoC.Resolve<IConfigEventPublisher>().Config;
            Assert.True(config.RunStartupWizard);
            Assert.Equal("openstreetmap", config.MapSettings.MappingProvider);
            Assert.True(config.WebServices["Tracker"].IsMandatory);
            Assert.NotNull(IoC.Resolve<IPresentationChooser>());

            shell.Quit();
            shell.Quit();

            // The SMS listener stopped with the shell: a message dropped now stays in the inbox.
            string message = Path.Combine(Path.Combine(global::Phone.PhoneFiles.Directory, "inbox"), "1.txt");
            File.WriteAllText(message, "+15550100\nwhere are you");
            Thread.Sleep(1500);
            Assert.True(File.Exists(message));
        }

        [Fact]
        public void SettingsReaderMapsEachAuthenticationModeAndCommand()
        {
            string xml = "<configuration version='3'><startupWizard run='false'/><webServices>" +
                "<service name='Q' enabled='true'><authentication mode='querystring' username='u' password='p' signature='SHA1'/>" +
                "<command type='WebServiceFriendFinderCommand' enabled='true' interval='90' radius='2' method='post' uri='http://h/f' deserializer='Evvador.MeldaZa.MeldaZaFriendListDeserializer'/></service>" +
                "<service name='W'><authentication mode='windows' username='u' password='p'/></service>" +
                "<service name='O'><authentication mode='oauth' consumerKey='k' token='t'/></service>" +
                "<service name='N'/></webServices></configuration>";

            IConfig config = new ConfigDeserializer().Deserialize(new XmlTextReader(new StringReader(xml)));

            Assert.Equal(3, config.Version);
            Assert.False(config.RunStartupWizard);
            Assert.True(config.GpsSettings.Disabled);
            Assert.IsType<QueryStringAuthentication>(config.WebServices["Q"].AuthenticationInfo);
            Assert.Equal(SignatureTypes.SHA1, config.WebServices["Q"].AuthenticationInfo.SignatureType);
            Assert.IsType<ChallengeResponseAuthentication>(config.WebServices["W"].AuthenticationInfo);
            Assert.Equal("t", ((OAuthAuthenticationInfo)config.WebServices["O"].AuthenticationInfo).Token);
            Assert.Same(StandardAuthenticationInfo.Empty, config.WebServices["N"].AuthenticationInfo);

            IWebServiceCommandInfo command = config.WebServices["Q"].Commands[0];
            Assert.Same(config.WebServices["Q"], command.WebService);
            Assert.Equal(TimeSpan.FromSeconds(90), command.ScheduleInterval);
            Assert.Equal(HttpMethod.Post, command.HttpMethod);
            Assert.Equal("FriendFinder", command.TypeDescription);
            Assert.IsType<Evvador.MeldaZa.MeldaZaFriendListDeserializer>(command.StreamDeserializer);

            Assert.Throws<XmlException>(() => new ConfigDeserializer().Deserialize(new XmlTextReader(new StringReader(
                "<configuration><webServices><service name='X'><authentication mode='kerberos'/></service></webServices></configuration>"))));
        }
    }
}
