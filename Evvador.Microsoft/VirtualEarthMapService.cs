/*
 * Fills the "{0}" slot of the URI template with a base-four code built from the tile coordinates.
 */
using System;
using System.Text;


namespace Evvador.Microsoft
{
	public class VirtualEarthMapService : Evvador.Mapping.MercatorMapService
	{
		public VirtualEarthMapService(string uri, int tileSize)
			: base(uri, tileSize)
		{
		}

		protected override string GetTileUri(int tileX, int tileY, int zoom)
		{
			StringBuilder code = new StringBuilder();
			// Emits 17 - zoom digits, highest bit first, so zoom 17 or above gives an empty code.
			for (int i = 17 - zoom; i > 0; i--)
			{
				// Each digit is the X bit plus twice the Y bit, so zoom 15, tileX 1, tileY 2 gives
				// "21".
				char digit = '0';
				int mask = 1 << (i - 1);
				if ((tileX & mask) != 0)
					digit++;
				if ((tileY & mask) != 0)
				{
					digit++;
					digit++;
				}

				code.Append(digit);
			}

			return m_uri.Replace("{0}", code.ToString());
		}

		public override int DegreePixels(int zoom)
		{
			return (int)Math.Pow(2, 17 - zoom);
		}
	}
}
