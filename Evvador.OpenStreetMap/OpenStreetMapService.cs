/*
 * Fills a tile URI template, using a zoom that runs opposite to the caller's: the template gets 17
 * minus the zoom, and the scale from DegreePixels doubles with each lower zoom.
 */
namespace Evvador.OpenStreetMap {
    using System;

    using Evvador.Mapping;

    /// <summary>
    /// Summary description for OpenStreetMapService.
    /// </summary>
    public class OpenStreetMapService : MercatorMapService {
        public override int DegreePixels(int zoom) {
            // Zoom 17 gives 1; zoom 15 gives 4.
            return (int) Math.Pow(2, 17 - zoom);
        }

        public OpenStreetMapService(string uri, int tileSize) : base(uri, tileSize) {}

        protected override String GetTileUri(int tileX, int tileY, int zoom) {
            // For example, caller zoom 5 puts 12 into the template.
            string tileUri = m_uri.Replace("{z}", (17 - zoom).ToString());
            tileUri = tileUri.Replace("{x}", tileX.ToString());
            return tileUri.Replace("{y}", tileY.ToString());
        }
    }
}
