// Stand-in for the GeoFramework GPS library: the measurement types its events carry (latitude,
// longitude, position, speed, azimuth), with only the members Evvador reads.
using System;
using System.Globalization;

namespace GeoFramework
{
    /// <summary>
    /// Degrees north (positive) or south (negative) of the equator.
    /// </summary>
    public struct Latitude
    {
        private double m_decimalDegrees;

        public Latitude(double decimalDegrees)
        {
            if (decimalDegrees < -90 || decimalDegrees > 90)
                throw new ArgumentOutOfRangeException("decimalDegrees");
            m_decimalDegrees = decimalDegrees;
        }
        public double DecimalDegrees { get { return m_decimalDegrees; } }
        public static explicit operator double(Latitude latitude)
        {
            return latitude.m_decimalDegrees;
        }
        public override string ToString()
        {
            return m_decimalDegrees.ToString("0.000000", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Degrees east (positive) or west (negative) of the prime meridian.
    /// </summary>
    public struct Longitude
    {
        private double m_decimalDegrees;

        public Longitude(double decimalDegrees)
        {
            if (decimalDegrees < -180 || decimalDegrees > 180)
                throw new ArgumentOutOfRangeException("decimalDegrees");
            m_decimalDegrees = decimalDegrees;
        }
        public double DecimalDegrees { get { return m_decimalDegrees; } }
        public static explicit operator double(Longitude longitude)
        {
            return longitude.m_decimalDegrees;
        }
        public override string ToString()
        {
            return m_decimalDegrees.ToString("0.000000", CultureInfo.InvariantCulture);
        }
    }

    public struct Position
    {
        private Latitude m_latitude;
        private Longitude m_longitude;

        public Position(Latitude latitude, Longitude longitude)
        {
            m_latitude = latitude;
            m_longitude = longitude;
        }
        public Latitude Latitude { get { return m_latitude; } }
        public Longitude Longitude { get { return m_longitude; } }
        public override string ToString()
        {
            return m_latitude + ", " + m_longitude;
        }
    }

    /// <summary>
    /// A speed over ground; Value is in kilometres per hour.
    /// </summary>
    public struct Speed
    {
        private double m_value;

        public Speed(double kilometersPerHour)
        {
            m_value = kilometersPerHour;
        }
        public double Value { get { return m_value; } }
        public override string ToString()
        {
            return m_value.ToString("0.0", CultureInfo.InvariantCulture) + " km/h";
        }
    }

    /// <summary>
    /// A direction in degrees clockwise from true north, kept within [0, 360).
    /// </summary>
    public struct Azimuth
    {
        private double m_decimalDegrees;

        public Azimuth(double decimalDegrees)
        {
            double degrees = decimalDegrees % 360.0;
            if (degrees < 0)
                degrees += 360.0;
            m_decimalDegrees = degrees;
        }
        public double DecimalDegrees { get { return m_decimalDegrees; } }
        public override string ToString()
        {
            return m_decimalDegrees.ToString("0.0", CultureInfo.InvariantCulture) + "\u00B0";
        }
    }
}
