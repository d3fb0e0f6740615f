// The web stand-in for the map tile servers (OpenStreetMap, Virtual Earth): draws a 256 pixel PNG
// for tile z/x/y of the usual Web Mercator grid (2^z tiles a side, tile 0/0 at 85N 180W), showing
// its own numbers, the latitude/longitude of its corners and the places of Data/places.txt that
// fall on it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;

namespace Evvador.Web
{
    public class TileDrawer
    {
        public const int TileSize = 256;
        private static object s_gdiLock = new object();   // libgdiplus is happier drawing one tile at a time
        private IList<Place> m_places;

        public TileDrawer(string dataDirectory)
        {
            m_places = Place.Load(dataDirectory);
        }

        public static bool IsValid(int z, int x, int y)
        {
            if (z < 0 || z > 24)
                return false;
            long n = 1L << z;
            return x >= 0 && y >= 0 && x < n && y < n;
        }

        public static double Longitude(int z, double x)
        {
            return x / (1L << z) * 360.0 - 180.0;
        }

        public static double Latitude(int z, double y)
        {
            double n = Math.PI * (1 - 2 * y / (1L << z));
            return Math.Atan(Math.Sinh(n)) * 180.0 / Math.PI;
        }

        /// <summary>Pixel of a coordinate within the whole map at zoom z (world is 256 * 2^z wide).</summary>
        private static PointF WorldPixel(int z, double lat, double lon)
        {
            double size = TileSize * (double)(1L << z);
            double rad = lat * Math.PI / 180;
            double x = (lon + 180) / 360 * size;
            double y = (1 - Math.Log(Math.Tan(rad) + 1 / Math.Cos(rad)) / Math.PI) / 2 * size;
            return new PointF((float)x, (float)y);
        }

        /// <summary>Draws tile z/x/y with a title (provider and numbers) and extra lines of text.</summary>
        public byte[] Draw(int z, int x, int y, Color background, string title, string subtitle)
        {
            double north = Latitude(z, y), south = Latitude(z, y + 1);
            double west = Longitude(z, x), east = Longitude(z, x + 1);
            lock (s_gdiLock)
            {
                using (Bitmap bitmap = new Bitmap(TileSize, TileSize, PixelFormat.Format24bppRgb))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        Paint(g, z, x, y, background, title, subtitle, north, south, west, east);
                    }
                    using (MemoryStream memory = new MemoryStream())
                    {
                        bitmap.Save(memory, ImageFormat.Png);
                        return memory.ToArray();
                    }
                }
            }
        }

        private void Paint(Graphics g, int z, int x, int y, Color background, string title, string subtitle,
                           double north, double south, double west, double east)
        {
            double centreLat = Latitude(z, y + 0.5), centreLon = Longitude(z, x + 0.5);
            Color line = Color.FromArgb(Math.Max(0, background.R - 25), Math.Max(0, background.G - 25), Math.Max(0, background.B - 25));
            using (Font big = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold, GraphicsUnit.Pixel))
            using (Font small = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Regular, GraphicsUnit.Pixel))
            using (Pen border = new Pen(Color.FromArgb(90, 90, 90), 1))
            using (Pen grid = new Pen(line, 1))
            using (Brush ink = new SolidBrush(Color.FromArgb(40, 40, 40)))
            using (Brush placeInk = new SolidBrush(Color.FromArgb(180, 30, 30)))
            {
                g.Clear(background);
                for (int i = 32; i < TileSize; i += 32)
                {
                    g.DrawLine(grid, i, 0, i, TileSize);
                    g.DrawLine(grid, 0, i, TileSize, i);
                }
                g.DrawRectangle(border, 0, 0, TileSize - 1, TileSize - 1);

                g.DrawString(title, big, ink, 6, 6);
                g.DrawString(subtitle, small, ink, 6, 26);
                g.DrawString(string.Format(CultureInfo.InvariantCulture, "NW {0:0.0000}, {1:0.0000}", north, west), small, ink, 6, 40);
                g.DrawString(string.Format(CultureInfo.InvariantCulture, "centre {0:0.0000}, {1:0.0000}", centreLat, centreLon), small, ink, 70, 122);
                g.DrawString(string.Format(CultureInfo.InvariantCulture, "SE {0:0.0000}, {1:0.0000}", south, east), small, ink, 120, 240);

                PointF origin = new PointF(x * (float)TileSize, y * (float)TileSize);
                List<PointF> labelled = new List<PointF>();
                foreach (Place place in m_places)
                {
                    // Places just off the tile are drawn too, so a label runs on across the tile edge.
                    PointF p = WorldPixel(z, place.Latitude, place.Longitude);
                    float px = p.X - origin.X, py = p.Y - origin.Y;
                    if (px < -160 || px > TileSize + 6 || py < -12 || py > TileSize + 12)
                        continue;
                    g.FillEllipse(placeInk, px - 4, py - 4, 8, 8);
                    // At low zoom many places share a spot: label only the first of each cluster.
                    bool crowded = false;
                    foreach (PointF other in labelled)
                        crowded |= Math.Abs(other.X - px) < 60 && Math.Abs(other.Y - py) < 12;
                    if (crowded)
                        continue;
                    labelled.Add(new PointF(px, py));
                    g.DrawString(place.Name, small, placeInk, px + 5, py - 6);
                }
            }
        }
    }
}
