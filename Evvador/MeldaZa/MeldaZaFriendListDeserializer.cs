/*
 * Parses a line-based text response into a list of IPerson, one for each line tagged "person" in
 * its second field. Each line is split into positional quoted fields: ID, tag, longitude,
 * latitude, Unix seconds and name. A location is attached only when a timestamp is present. The
 * reader is closed at the end, which also closes the caller's stream.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using Evvador.Interfaces;
using System.Globalization;

namespace Evvador.MeldaZa
{
    public class MeldaZaFriendListDeserializer : IStreamDeserializer
    {
        #region IDeserializer Members

        public object Deserialize(Stream stream)
        {
            // Invariant format, so "12.5" parses the same under any current culture.
            NumberFormatInfo nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.GetFormat(typeof(NumberFormatInfo));

            StreamReader sr = new StreamReader(stream);

            IList<IPerson> ret = new List<IPerson>();
            

            string line = "";
            try
            {

                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine().Trim();

                    if (line.Length > 0 && !line.Equals("|\"success\"|"))
                    {
                        // Splits on closing quote, comma, optional whitespace, opening quote; the
                        // outer quotes stay on the first and last fields and are stripped below.
                        string[] split = Regex.Split(line, "\\\",\\s*\\\"");

                        if (split.Length > 1 && split[1].Equals("person"))
                        {
                            IPerson person = new Person();

                            person.ID = split[0].Replace("\"", "").Trim();
                            // A person line needs at least six fields, or this index throws.
                            person.Name = split[5].Replace("\"", "").Trim();

                            double lat = double.Parse(split[3].Trim(), nfi);
                            double lon = double.Parse(split[2].Trim(), nfi);
                            ICoordinate coord = Coordinate.Empty;

                            // Out-of-range values keep Coordinate.Empty, but the timestamp is
                            // still recorded.
                            if (Math.Abs(lat) <= 90 && Math.Abs(lon) <= 180)
                            {
                                coord = new Coordinate(lat, lon);
                            }

                            if (split[4].Trim().Length > 0)
                            {
                                double seconds = double.Parse(split[4].Trim(), nfi);
                                // Seconds since 1970-01-01; for example 86400 gives 1970-01-02
                                // 00:00.
                                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(seconds);

                                person.LastKnownLocation = new GpsLocation(coord, dt);
                            }

                            ret.Add(person);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                sr.Close();
            }
            return ret;
        }

        #endregion
    }
}
