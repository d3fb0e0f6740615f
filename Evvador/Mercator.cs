/*
 * Converts between geographic coordinates and pixel positions on a tiled Mercator map whose world
 * is tileSize*degreePixels pixels across. GetNormalisedPixelCoords produces global pixel
 * coordinates. GetTileXY and GetPixelCoords split those into a tile index and an offset inside the
 * tile, which GetPosition recombines for GetPixelVector. Shift and Move work in the other
 * direction, turning a pixel offset into a new coordinate by a great-circle step from the origin.
 */
using System;
using Evvador.Interfaces;

namespace Evvador
{
    public class Mercator
    {
		/// <summary>
		/// Earth radius in km, used by Shift; its distance is converted to km to match.
		/// </summary>
		const double c_earthRadiusKm = 6376.5;

    	public static int[] GetPixelVector(ICoordinate coord1, ICoordinate coord2, int tileSize, int degreePixels)
		{
			int[] position1 = GetPosition(coord1, tileSize, degreePixels );
			int[] position2 = GetPosition(coord2, tileSize, degreePixels );

			// Gives coord1 minus coord2 in pixels, with x growing east and y growing south. For
			// example, coord1 one tile east of coord2 with tileSize 256 gives {256, 0}.
			int x = position1[0]  - position2[0];
			int y = position1[1] - position2[1];

			return new int[] {x, y};
		}

		private static int[] GetPosition(ICoordinate coord, int tileSize, int degreePixels)
		{
			int[] tileXY = GetTileXY(coord, tileSize, degreePixels);
			int[] pixelXY = GetPixelCoords(coord, tileSize, degreePixels);

			// The tile and in-tile pixel rebuild the truncated global value: 600 with tileSize 256
			// is tile 2 and pixel 88, and 256*2+88 gives 600. Negative values give tile 0 with the
			// pixel passed through, so the sum still matches.
			int x = tileSize * tileXY[0] + pixelXY[0];
			int y = tileSize * tileXY[1] + pixelXY[1];

			return new int[] { x, y};
		}
		
		public static ICoordinate Shift(ICoordinate origin, int brng, int pixels, int degreePixels)
		{
			// calculates the latitude for a given pixel shift on a given map and latitude.
			double dist = ((double)pixels * MetresPerPixel(degreePixels, origin.Latitude)) / 1000;

			double lat1 = (origin.Latitude * (Math.PI / 180));
			double lon1 = (origin.Longitude * (Math.PI / 180));
            
			// Spherical destination-point formula: the angular distance dist/R and a bearing in
			// degrees clockwise from north give lat2 and lon2 in radians.
			double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(dist / c_earthRadiusKm) + Math.Cos(lat1) * Math.Sin(dist / c_earthRadiusKm) * Math.Cos(brng * (Math.PI / 180)));
			double lon2 = lon1 + Math.Atan2(Math.Sin(brng * (Math.PI / 180)) * Math.Sin(dist / c_earthRadiusKm) * Math.Cos(lat1),
   				         Math.Cos(dist / c_earthRadiusKm) - Math.Sin(lat1) * Math.Sin(lat2));

			// Longitude is not wrapped, so a step across the antimeridian can return a value
			// beyond 180.
			return new Coordinate( lat2 * (180 / Math.PI) , lon2 * (180 / Math.PI) );
		}
		
		public static ICoordinate Move(ICoordinate origin, int x, int y, int degreePixels)
		{
			// this is the new hypotenuse value
			double hyp = Math.Sqrt( Math.Pow(x, 2) + Math.Pow(y, 2) );

			// Degrees clockwise from north. Pixel y grows southward, so (0, 10) is 180 and (10, 0) 90.
			int brng = (int)Math.Round(Math.Atan2(x, -y) * (180 / Math.PI));

			// The bearing is rounded to whole degrees and the distance truncated to an int. An
			// offset of (3, 4) moves exactly 5 pixels, but (1, 1) moves 1 instead of 1.414.
			return Shift(origin, brng, (int)hyp, degreePixels);
		}

		public static double MetresPerPixel(int degreePixels, double lat)
		{
			// Scale falls with cos(latitude): at 60 degrees with degreePixels 1 it is 78271.52,
			// half the equator value.
			return 156543.04 * Math.Cos(lat * (Math.PI/180)) / degreePixels;
		}
       
        public static ICoordinateRectangle GetBoundingBox(ICoordinate coord, int width, int height, int degreePixels)
        {
           	// Uses a linear step of 1/degreePixels degree per pixel on both axes. A width of 200
           	// with degreePixels 100 spans 2 degrees of longitude centred on coord.
           	double posInc = 1.0 / degreePixels;
			ICoordinate nwPoint = new Coordinate(coord.Latitude - posInc * height / 2, coord.Longitude - posInc * width / 2);
			ICoordinate sePoint = new Coordinate(coord.Latitude + posInc * height / 2, coord.Longitude + posInc * width / 2);
			return new CoordinateRectangle(nwPoint, sePoint);
        }

        public static int[] GetTileXY(ICoordinate coordinate, int tileSize, int degreePixels)
        {
			double[] vals = GetNormalisedPixelCoords(coordinate, tileSize, degreePixels);
			return new int[] { ConvertToTile(vals[0], tileSize), ConvertToTile(vals[1], tileSize) };
        }

        public static int[] GetPixelCoords(ICoordinate coordinate, int tileSize, int degreePixels)
        {
			double[] vals = GetNormalisedPixelCoords(coordinate, tileSize, degreePixels);
			return new int[] { ConvertToPixel(vals[0], tileSize), ConvertToPixel(vals[1], tileSize) };
        }

        static double[] GetNormalisedPixelCoords(ICoordinate coordinate, int tileSize, int degreePixels)
        {
            // Gives the world size in pixels, the same on both axes: tileSize 256 and degreePixels
            // 4 give 1024.
            int degreeLonPixels = tileSize * degreePixels;
            int degreeLatPixels = degreeLonPixels;
            
	        double lat = coordinate.Latitude;
	        double lon = coordinate.Longitude;

	        double pi = Math.PI;
	        double latrads = lat * pi / 180;
	        double fromtan = Math.Tan(latrads / 2.0 + pi / 4.0);
	        // Mercator y is ln(tan(pi/4 + lat/2)); it is 0 at the equator and grows sharply toward
	        // the poles.
	        double mercatorY = Math.Log(fromtan);
	        double yOffset = degreeLonPixels / 2.0;
	        double scaledMercatorY = mercatorY * degreeLonPixels;
	        double oneOverTwoPi = 1 / (2 * pi);
	        double pixelsNorthOfEquator = scaledMercatorY * oneOverTwoPi;
	        // Pixel y grows southward from the equator at the centre row, so in a 1024-pixel world
	        // latitude 0 maps to 512 and northern points get smaller y.
	        double y = yOffset - pixelsNorthOfEquator;
	        double lonoff = lon * (pi / 180);
	        double xOffset = degreeLatPixels / 2.0;
	        double xdeg = degreeLatPixels / (2 * pi);
	        double radsx = lonoff * xdeg;
	        // x is linear in longitude, from 0 at -180 to the full width at 180; longitude 90 in a
	        // 1024-pixel world gives 768.
	        double x = xOffset + radsx;
	        return new double[] {x, y};
        }

        private static int ConvertToTile(double pixelCoord, int tileSize)
        {
	        // Truncation is toward zero; values below tileSize, negatives included, stay in tile
	        // 0.
	        int pixel = (int) pixelCoord;
	        int tile = 0;
	        if (pixel >= tileSize)
	        {
		        tile = pixel / tileSize;
	        }
	        return tile;
        }

        private static int ConvertToPixel(double pixelCoord, int tileSize)
        {
	        // Values below tileSize, negatives included, are returned unchanged, so only values of
	        // tileSize or more wrap.
	        int res = (int) pixelCoord;
	        if (res >= tileSize)
	        {
		        res = res % tileSize;
	        }
	        return res;
        }
    }
}
