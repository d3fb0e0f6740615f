/*
 * Holds a latitude and longitude as two mutable doubles and compares them by value. Empty returns
 * the shared NullCoordinate instance, and callers elsewhere test for it by reference. The string
 * overload taking "lat,lon" splits on commas and passes both parts to the two-string overload,
 * which parses them with invariant culture.
 */
using System;
using System.Globalization;
using Evvador.Interfaces;
using Evvador.Nullables;

namespace Evvador
{
	public class Coordinate : ICoordinate
	{
        private double m_latitude;
        public double Latitude
        {
            get { return m_latitude; }
            set { m_latitude = value; }
        }

        private double m_longitude;
        public double Longitude
        {
            get { return m_longitude; }
            set { m_longitude = value; }
        }        

        public Coordinate(double latitude, double longitude)
        {
            m_latitude = latitude;
            m_longitude = longitude;
        }

        /// <summary>
        /// "0.0###" gives one to four decimals: 47.606209 prints as "47.6062" and 10 as "10.0".
        /// </summary>
        public override string ToString()
        {
            return String.Format("Latitude: {0}; Longitude {1}",
                m_latitude.ToString("0.0###"), m_longitude.ToString("0.0###"));
        }

        public static ICoordinate Empty
        {
            get { return NullCoordinate.Instance; }
        }

        /// <summary>
        /// Reads dotted decimals, such as "47.6", whatever the device's culture.
        /// </summary>
        public static ICoordinate FromString(string lat, string lon)
        {
            return new Coordinate(Convert.ToDouble(lat, CultureInfo.InvariantCulture), Convert.ToDouble(lon, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Expects "lat,lon", such as "47.6,-122.3". Parts after the second comma are ignored.
        /// </summary>
        public static ICoordinate FromString(string input)
        {
            // Input with no comma leaves coords with one element, so coords[1] throws
            // IndexOutOfRangeException.
            string[] coords = input.Split(',');
            return FromString(coords[0], coords[1]);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            Coordinate other = obj as Coordinate;
            if (other == null) return false;
            // Static Equals uses Double.Equals on the boxed values, so two NaN latitudes count as
            // equal, unlike with ==. Any object that is not a Coordinate returns false.
            return (Equals(this.m_latitude, other.Latitude) && Equals(this.m_longitude, other.Longitude));
        }

        public override int GetHashCode()
        {
            // XOR makes swapped pairs such as 1,2 and 2,1 hash alike, but equal coordinates still
            // hash equally.
            return m_latitude.GetHashCode() ^ m_longitude.GetHashCode();
        }

        public bool IsNull
        {
            get
            {
                if (this is NullCoordinate)
                    return true;
                return false;
            }
        }
    }
}
