using System.IO;
using System.Xml;
using Evvador;
using Xunit;

namespace Evvador.Tests
{
    public class ConfigUpdaterTests
    {
        private static string Update(string settings, string index, VersionInfo appVersion, params string[] patches)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "index.xml"), index);
            for (int i = 0; i < patches.Length; i++)
                File.WriteAllText(Path.Combine(dir, "patch" + (i + 2) + ".xml"), patches[i]);

            StringWriter output = new StringWriter();
            using (XmlTextWriter writer = new XmlTextWriter(output))
            {
                new ConfigIOUpdater(appVersion, dir).Update(new XmlTextReader(new StringReader(settings)), writer);
            }
            return output.ToString();
        }

        [Fact]
        public void AppliesNewerCompatiblePatchesInOrderAndAdvancesTheVersion()
        {
            string index = "<updates><version num='1' compatible='1.0.0.0' file='patch2.xml'/>" +
                           "<version num='2' compatible='1.0.0.0' file='patch2.xml'/>" +
                           "<version num='3' compatible='2.0.0.0' file='patch3.xml'/></updates>";
            string patch = "<updates><add type='add'><xpath>/configuration</xpath><value><notice status='added'/><scratch/></value></add>" +
                           "<add type='update'><xpath>/configuration/notice/@status</xpath><value>updated</value></add>" +
                           "<add type='delete'><xpath>/configuration/scratch</xpath><value/></add></updates>";

            string result = Update("<configuration version='1'><a/></configuration>", index, new VersionInfo(1, 0, 0, 0), patch, "<updates/>");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(result);
            Assert.Equal("2", doc.SelectSingleNode("/configuration/@version").Value);
            Assert.Equal("updated", doc.SelectSingleNode("/configuration/notice/@status").Value);
            Assert.Null(doc.SelectSingleNode("/configuration/scratch"));
            Assert.NotNull(doc.SelectSingleNode("/configuration/a"));
        }
    }
}
