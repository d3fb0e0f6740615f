// The web stand-in for every outside web server: reads its small data files (one record a line,
// fields separated by '|', blank lines and lines starting with '#' skipped) and does the little
// geography the hosts share.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Evvador.Web
{
    public static class DataFile
    {
        public static IList<string[]> Read(string dataDirectory, string name)
        {
            List<string[]> records = new List<string[]>();
            string path = System.IO.Path.Combine(dataDirectory, name);
            if (!File.Exists(path))
                return records;
            foreach (string line in File.ReadAllLines(path))
            {
                string trimmed = line.Trim();
                if (trimmed.Length == 0 || trimmed.StartsWith("#"))
                    continue;
                string[] fields = trimmed.Split('|');
                for (int i = 0; i < fields.Length; i++)
                    fields[i] = fields[i].Trim();
                records.Add(fields);
            }
            return records;
        }

        public static double Number(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static bool TryNumber(string text, out double value)
        {
            value = 0;
            return text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        public static string Format(double value)
        {
            return value.ToString("0.0#####", CultureInfo.InvariantCulture);
        }

        public static string Field(string[] fields, int index)
        {
            return index < fields.Length ? fields[index] : string.Empty;
        }

        /// <summary>Great-circle distance in kilometres.</summary>
        public static double DistanceKm(double lat1, double lon1, double lat2, double lon2)
        {
            double rad = Math.PI / 180;
            double dLat = (lat2 - lat1) * rad;
            double dLon = (lon2 - lon1) * rad;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                       Math.Cos(lat1 * rad) * Math.Cos(lat2 * rad) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 6371.0 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        public static long UnixSeconds(DateTime utc)
        {
            return (long)(utc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
    }
}
