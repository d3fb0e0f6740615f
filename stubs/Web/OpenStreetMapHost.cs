// The web stand-in for the OpenStreetMap tile server (tile.openstreetmap.org and its a/b/c
// mirrors): GET /{z}/{x}/{y}.png answers a drawn tile. The settings' provider Url template is
// http://tile.openstreetmap.org/{z}/{x}/{y}.png (OpenStreetMapService fills {z} with 17 - zoom).
using System.Drawing;
using System.Text.RegularExpressions;

namespace Evvador.Web
{
    public class OpenStreetMapHost : WebHost
    {
        private static readonly Regex s_path = new Regex(@"^/(\d{1,2})/(\d{1,8})/(\d{1,8})\.png$");
        private TileDrawer m_drawer;

        public OpenStreetMapHost(TileDrawer drawer)
        {
            m_drawer = drawer;
        }

        public override bool Serves(string host)
        {
            return host == "tile.openstreetmap.org" || host.EndsWith(".tile.openstreetmap.org");
        }

        public override void Handle(WebExchange exchange)
        {
            Match m = s_path.Match(exchange.Path);
            if (!m.Success)
            {
                exchange.SendText(404, "Expected /{z}/{x}/{y}.png");
                return;
            }
            int z = int.Parse(m.Groups[1].Value), x = int.Parse(m.Groups[2].Value), y = int.Parse(m.Groups[3].Value);
            if (!TileDrawer.IsValid(z, x, y))
            {
                exchange.SendText(404, string.Format("No tile {0}/{1}/{2}", z, x, y));
                return;
            }
            byte[] png = m_drawer.Draw(z, x, y, Color.FromArgb(242, 239, 233),
                                       string.Format("OSM {0}/{1}/{2}", z, x, y), "tile.openstreetmap.org");
            exchange.Send(200, "image/png", png);
        }
    }
}
