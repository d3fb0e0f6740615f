// The web stand-in for the Virtual Earth tile servers (any host under virtualearth.net, e.g.
// r0.ortho.tiles.virtualearth.net): GET /tiles/r{quadkey}.png[?g=..] answers a drawn road tile for
// the quadkey. The settings' provider Url template is
// http://r0.ortho.tiles.virtualearth.net/tiles/r{0}.png?g=45 (VirtualEarthMapService puts the
// quadkey in {0}).
using System.Drawing;
using System.Text.RegularExpressions;

namespace Evvador.Web
{
    public class VirtualEarthHost : WebHost
    {
        private static readonly Regex s_path = new Regex(@"^/tiles/r([0-3]{0,24})\.png$");
        private TileDrawer m_drawer;

        public VirtualEarthHost(TileDrawer drawer)
        {
            m_drawer = drawer;
        }

        public override bool Serves(string host)
        {
            return host == "virtualearth.net" || host.EndsWith(".virtualearth.net");
        }

        public override void Handle(WebExchange exchange)
        {
            Match m = s_path.Match(exchange.Path);
            if (!m.Success)
            {
                exchange.SendText(404, "Expected /tiles/r{quadkey}.png");
                return;
            }
            string quadkey = m.Groups[1].Value;

            // One digit per level, most significant first: bit 1 is x, bit 2 is y.
            int z = quadkey.Length, x = 0, y = 0;
            foreach (char digit in quadkey)
            {
                int d = digit - '0';
                x = (x << 1) | (d & 1);
                y = (y << 1) | ((d >> 1) & 1);
            }

            byte[] png = m_drawer.Draw(z, x, y, Color.FromArgb(224, 234, 246),
                                       "VE " + (quadkey.Length > 0 ? quadkey : "(root)"),
                                       string.Format("z/x/y {0}/{1}/{2}", z, x, y));
            exchange.Send(200, "image/png", png);
        }
    }
}
