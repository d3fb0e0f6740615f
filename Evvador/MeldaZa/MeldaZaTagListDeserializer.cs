using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Evvador.Core;
using Evvador.Interfaces;

namespace Evvador.MeldaZa
{
    /// <summary>
    /// Reads a geotag list: a |"success"| line, then one line per tag with the quoted fields id,
    /// "tag", longitude, latitude, expiry in Unix seconds, title and text.
    /// </summary>
    public class MeldaZaTagListDeserializer : IStreamDeserializer
    {
        public object Deserialize(Stream stream)
        {
            NumberFormatInfo nfi = CultureInfo.InvariantCulture.NumberFormat;
            StreamReader sr = new StreamReader(stream);
            IList<IGeoTag> ret = new List<IGeoTag>();

            try
            {
                while (!sr.EndOfStream)
                {
                    string[] split = Regex.Split(sr.ReadLine().Trim(), "\\\",\\s*\\\"");
                    if (split.Length > 6 && split[1].Equals("tag"))
                    {
                        GeoTag tag = new GeoTag();
                        tag.ID = split[0].Trim('"');
                        tag.Coordinate = new Coordinate(double.Parse(split[3], nfi), double.Parse(split[2], nfi));
                        tag.Expires = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(double.Parse(split[4], nfi)).ToLocalTime();
                        tag.Title = split[5];
                        tag.Text = split[6].Trim('"');
                        ret.Add(tag);
                    }
                }
            }
            finally
            {
                sr.Close();
            }
            return ret;
        }
    }
}
