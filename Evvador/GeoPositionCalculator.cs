using System;
using Evvador.Interfaces;

namespace Evvador
{
    public static class GeoPositionCalculator
    {
        /// <summary>
        /// True when the coordinate lies inside the box, edges included. Either corner may be the
        /// lower one.
        /// </summary>
        public static bool IsCoordinateWithinBoundingBox(ICoordinate coordinate, ICoordinateRectangle box)
        {
            double minLat = Math.Min(box.LowerCorner.Latitude, box.UpperCorner.Latitude);
            double maxLat = Math.Max(box.LowerCorner.Latitude, box.UpperCorner.Latitude);
            double minLon = Math.Min(box.LowerCorner.Longitude, box.UpperCorner.Longitude);
            double maxLon = Math.Max(box.LowerCorner.Longitude, box.UpperCorner.Longitude);
            return coordinate.Latitude >= minLat && coordinate.Latitude <= maxLat &&
                   coordinate.Longitude >= minLon && coordinate.Longitude <= maxLon;
        }
    }
}
