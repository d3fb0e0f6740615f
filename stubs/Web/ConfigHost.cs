// The web stand-in for the config update folder (config.tracker-app.example): GET
// /professional/config/{file} (any edition name in place of "professional") answers
// Data/config/{file}: index.xml lists the patches
//   <updates><version num="2" compatible="1.0.0.0" file="patch2.xml"/></updates>
// (ConfigUpdater applies each version whose num is above the settings' /configuration/@version
// and whose compatible app version is not above the program's), and each patch file holds
//   <updates><add type="add|update|delete"><xpath>..</xpath><value>..</value></add></updates>.
using System.IO;
using System.Text.RegularExpressions;

namespace Evvador.Web
{
    public class ConfigHost : WebHost
    {
        private static readonly Regex s_path = new Regex(@"^/[A-Za-z0-9_-]+/config/([A-Za-z0-9_-][A-Za-z0-9_.-]*)$");
        private string m_folder;

        public ConfigHost(string dataDirectory)
        {
            m_folder = Path.Combine(dataDirectory, "config");
        }

        public override bool Serves(string host)
        {
            return host == "config.tracker-app.example";
        }

        public override void Handle(WebExchange exchange)
        {
            Match m = s_path.Match(exchange.Path);
            string file = m.Success ? Path.Combine(m_folder, m.Groups[1].Value) : null;
            if (file == null || !File.Exists(file))
            {
                exchange.SendText(404, "No config file " + exchange.Path);
                return;
            }
            exchange.Send(200, file.EndsWith(".xml") ? "text/xml" : "application/octet-stream", File.ReadAllBytes(file));
        }
    }
}
