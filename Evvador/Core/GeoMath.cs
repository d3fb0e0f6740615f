/*
 * Computes surface distances between coordinates on a spherical Earth. It converts degrees to
 * radians and scales the central angle by an Earth radius given in the requested unit.
 */
using System;
using Evvador.Interfaces;

namespace Evvador.Core
{
    public static class GeoMath
    {
        /// <summary>
        /// Great-circle distance between two coordinates (haversine), in the given unit.
        /// </summary>
        public static double Distance(ICoordinate from, ICoordinate to, DistanceUnits units)
        {
            double lat1 = ToRadians(from.Latitude);
            double lat2 = ToRadians(to.Latitude);
            double dLat = lat2 - lat1;
            double dLon = ToRadians(to.Longitude - from.Longitude);

            // a is the haversine of the central angle. Example: 1° of latitude on one meridian
            // gives dLat ≈ 0.017453, a ≈ 7.615e-5, c ≈ 0.017453, and times 6371 that is about
            // 111.2 km.
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(lat1) * Math.Cos(lat2) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return c * EarthRadius(units);
        }

        private static double EarthRadius(DistanceUnits units)
        {
            switch (units)
            {
                case DistanceUnits.StatuteMiles:
                    return 3958.756;
                case DistanceUnits.NauticalMiles:
                    return 3440.065;
                case DistanceUnits.Meters:
                    return 6371000.0;
                default:
                    // Kilometres, and any unit not listed above, use this radius.
                    return 6371.0;
            }
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
    }
}
