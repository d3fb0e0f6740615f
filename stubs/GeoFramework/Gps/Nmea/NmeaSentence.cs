// Stand-in for the GeoFramework GPS library: checks and splits one NMEA 0183 sentence
// ("$GPRMC,...*hh"). Used by the interpreter and by serial device detection.
using System;
using System.Globalization;

namespace GeoFramework.Gps.Nmea
{
    internal class NmeaSentence
    {
        private string[] m_fields;

        private NmeaSentence(string[] fields)
        {
            m_fields = fields;
        }

        /// <summary>
        /// The sentence type without its talker id: "GGA" for "$GPGGA" or "$GNGGA".
        /// </summary>
        public string Type
        {
            get { return m_fields[0].Length > 3 ? m_fields[0].Substring(m_fields[0].Length - 3) : m_fields[0]; }
        }
        /// <summary>
        /// Field n after the sentence name (1-based), or "" when the sentence is shorter.
        /// </summary>
        public string this[int index]
        {
            get { return index < m_fields.Length ? m_fields[index] : string.Empty; }
        }

        /// <summary>
        /// Returns null unless the line is "$" + comma-separated fields, with a "*hh" checksum
        /// matching the XOR of the characters between "$" and "*" when a checksum is present.
        /// </summary>
        public static NmeaSentence Parse(string line)
        {
            if (line == null)
                return null;
            line = line.Trim();
            if (line.Length < 7 || line[0] != '$')
                return null;

            string body = line.Substring(1);
            int star = body.IndexOf('*');
            if (star >= 0)
            {
                int expected;
                if (body.Length != star + 3
                    || !int.TryParse(body.Substring(star + 1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out expected))
                    return null;
                body = body.Substring(0, star);
                int sum = 0;
                foreach (char c in body)
                    sum ^= c;
                if (sum != expected)
                    return null;
            }
            string[] fields = body.Split(',');
            if (fields[0].Length != 5)
                return null;
            return new NmeaSentence(fields);
        }

        /// <summary>
        /// Reads an NMEA angle "dddmm.mmmm" with its hemisphere letter into signed decimal degrees.
        /// </summary>
        public static bool TryParseAngle(string value, string hemisphere, out double degrees)
        {
            degrees = 0;
            double raw;
            if (string.IsNullOrEmpty(value)
                || !double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out raw))
                return false;
            double whole = Math.Floor(raw / 100.0);
            degrees = whole + (raw - whole * 100.0) / 60.0;
            if (hemisphere == "S" || hemisphere == "W")
                degrees = -degrees;
            else if (hemisphere != "N" && hemisphere != "E")
                return false;
            return true;
        }

        public static bool TryParseNumber(string value, out double number)
        {
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }
    }
}
