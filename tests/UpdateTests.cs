using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Evvador.Interfaces;
using Evvador.Services;
using Xunit;

namespace Evvador.Tests
{
    [Collection("IoC")]
    public class UpdateTests : IClassFixture<ServicesTests.StandIn>
    {
        private static readonly VersionInfo App = new VersionInfo(1, 0, 0, 0);
        private const string Patch = "<updates><add type='add'><xpath>/configuration</xpath><value><notice status='added'/><scratch/></value></add>" +
                                     "<add type='update'><xpath>/configuration/notice/@status</xpath><value>updated</value></add>" +
                                     "<add type='delete'><xpath>/configuration/scratch</xpath><value/></add></updates>";
        private ServicesTests.Recorder m_recorder = new ServicesTests.Recorder();
        private string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public UpdateTests(ServicesTests.StandIn standIn)
        {
            Directory.CreateDirectory(m_dir);
        }

        private string Settings(string xml)
        {
            // A declaration straight before the root, as some editors save it.
            File.WriteAllText(Path.Combine(m_dir, "plain.config"), "<?xml version='1.0'?>" + xml);
            string path = Path.Combine(m_dir, "settings.config");
            new ConfigManager(null, null, new WindowsMobile.CryptoProvider()).Encrypt(Path.Combine(m_dir, "plain.config"), path);
            return path;
        }

        private static XmlDocument Decrypt(string path)
        {
            XmlDocument doc = new XmlDocument();
            using (Stream file = File.OpenRead(path))
                doc.Load(new System.Security.Cryptography.CryptoStream(file, new WindowsMobile.CryptoProvider().CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Read));
            return doc;
        }

        [Fact]
        public void VersionServiceReportsANewerVersionWhoseDownloadIsSaved()
        {
            IWebService service = ServicesTests.Service("<command type='WebServiceVersionCheckerCommand' enabled='true' " +
                                                         "uri='http://api.tracker-app.example/version' deserializer='Evvador.MeldaZa.MeldaZaVersionInfoDeserializer'/>");
            new WebServiceInvoker(service).Invoke(new WebServiceCommandArgs(), m_recorder.WebServiceInvoked, m_recorder.WebServiceException);
            m_recorder.WaitFor(() => m_recorder.Invoked.Count > 0);
            VersionInfo newest = (VersionInfo)m_recorder.Invoked.Single().VersionInfo;
            Assert.True(newest > App);

            // As ApplicationShell.Update downloads it, with no proxy.
            HttpRequestInfo request = new HttpRequestInfo(newest.Url);
            request.IsBinary = true;
            MemoryStream saved = new MemoryStream();
            StreamUtility.ReadWriteStream(new StandardHttpHandler().GetResponseStream(request), saved);
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data/download/Evvador.cab")), saved.ToArray());
        }

        [Fact]
        public void ConfigUpdateAtStartAppliesTheServedPatchOnce()
        {
            string path = Settings("<configuration version='1'><startupWizard run='false'/></configuration>");
            Assert.DoesNotContain("configuration", Encoding.ASCII.GetString(File.ReadAllBytes(path)));
            ConfigUpdater updater = new ConfigHttpUpdater(App, "http://config.tracker-app.example/professional/config/");

            new ConfigManager(path, updater, new WindowsMobile.CryptoProvider()).CheckForUpdates();
            new ConfigManager(path, updater, new WindowsMobile.CryptoProvider()).CheckForUpdates();

            XmlDocument doc = Decrypt(path);
            Assert.Equal("updated", doc.SelectSingleNode("/configuration/notice/@status").Value);
            Assert.Equal(1, doc.SelectNodes("/configuration/notice").Count);
            Assert.Null(doc.SelectSingleNode("/configuration/scratch"));
            ConfigManager manager = new ConfigManager(path, updater, new WindowsMobile.CryptoProvider());
            manager.Load();
            Assert.Equal(2, manager.Config.Version);
            Assert.False(manager.Config.RunStartupWizard);
        }

        [Fact]
        public void ConfigIOUpdaterAppliesOnlyNewerCompatiblePatches()
        {
            File.WriteAllText(Path.Combine(m_dir, "index.xml"), "<updates><version num='1' compatible='1.0.0.0' file='patch2.xml'/>" +
                              "<version num='2' compatible='1.0.0.0' file='patch2.xml'/><version num='3' compatible='2.0.0.0' file='patch3.xml'/></updates>");
            File.WriteAllText(Path.Combine(m_dir, "patch2.xml"), Patch);
            StringWriter output = new StringWriter();
            using (XmlTextWriter writer = new XmlTextWriter(output))
                new ConfigIOUpdater(App, m_dir).Update(new XmlTextReader(new StringReader("<configuration version='1'><a/></configuration>")), writer);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(output.ToString());
            Assert.Equal("2", doc.SelectSingleNode("/configuration/@version").Value);
            Assert.Equal("updated", doc.SelectSingleNode("/configuration/notice/@status").Value);
            Assert.Equal(1, doc.SelectNodes("/configuration/notice").Count);
            Assert.Null(doc.SelectSingleNode("/configuration/scratch"));
            Assert.NotNull(doc.SelectSingleNode("/configuration/a"));

            // Settings without a version take every compatible patch and then carry the last one's.
            output = new StringWriter();
            using (XmlTextWriter writer = new XmlTextWriter(output))
                new ConfigIOUpdater(App, m_dir).Update(new XmlTextReader(new StringReader("<configuration><a/></configuration>")), writer);
            doc.LoadXml(output.ToString());
            Assert.Equal("2", doc.SelectSingleNode("/configuration/@version").Value);
        }

        [Fact]
        public void AFailingUpdateLeavesTheSettingsAsTheyWere()
        {
            string path = Settings("<configuration version='1'><a/></configuration>");
            File.WriteAllText(Path.Combine(m_dir, "index.xml"), "<updates><version num='2' compatible='1.0.0.0' file='patch2.xml'/></updates>");
            File.WriteAllText(Path.Combine(m_dir, "patch2.xml"), "<updates><add type='update'><xpath>/configuration/a</xpath><value>x</value></add></updates>");
            byte[] before = File.ReadAllBytes(path);
            ConfigManager manager = new ConfigManager(path, new ConfigIOUpdater(App, m_dir), new WindowsMobile.CryptoProvider());

            Assert.ThrowsAny<Exception>(() => manager.CheckForUpdates());

            Assert.Equal(before, File.ReadAllBytes(path));
            manager.Load();
            Assert.Equal(1, manager.Config.Version);
        }
    }
}
