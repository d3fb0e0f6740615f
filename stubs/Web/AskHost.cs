// The web stand-in for the Ask reverse geocoder (city.ask.com): GET /rlook?ll={lat},{lon}&r=m50
// answers the nearest place of Data/places.txt within the radius r (m = miles, k = kilometres,
// a bare number is miles; default 50 miles) as XML:
//   <RLook ll="lat,lon" r="m50"><Match distance="metres"><Name/><Addr/><City/><State/><Country/>
//   <Zip/><Lat/><Lon/></Match></RLook>
// AskReverseGeocoderDeserializer reads //Match/Addr (the street); no place in range gives no Match.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace Evvador.Web
{
    /// <summary>A named place of Data/places.txt: name|street|city|state|country|zip|lat|lon.</summary>
    public class Place
    {
        public string Name, Street, City, State, Country, Zip;
        public double Latitude, Longitude;

        public static IList<Place> Load(string dataDirectory)
        {
            List<Place> places = new List<Place>();
            foreach (string[] f in DataFile.Read(dataDirectory, "places.txt"))
            {
                if (f.Length < 8)
                    continue;
                Place place = new Place();
                place.Name = f[0];
                place.Street = f[1];
                place.City = f[2];
                place.State = f[3];
                place.Country = f[4];
                place.Zip = f[5];
                place.Latitude = DataFile.Number(f[6]);
                place.Longitude = DataFile.Number(f[7]);
                places.Add(place);
            }
            return places;
        }
    }

    public class AskHost : WebHost
    {
        private IList<Place> m_places;

        public AskHost(string dataDirectory)
        {
            m_places = Place.Load(dataDirectory);
        }

        public override bool Serves(string host)
        {
            return host == "city.ask.com";
        }

        public override void Handle(WebExchange exchange)
        {
            if (exchange.Path != "/rlook")
            {
                exchange.SendText(404, "Expected /rlook?ll={lat},{lon}&r=m50");
                return;
            }
            string ll = exchange.Param("ll") ?? string.Empty;
            string[] parts = ll.Split(',');
            double lat, lon;
            if (parts.Length != 2 || !DataFile.TryNumber(parts[0], out lat) || !DataFile.TryNumber(parts[1], out lon))
            {
                exchange.SendText(400, "ll must be lat,lon");
                return;
            }
            string r = exchange.Param("r") ?? "m50";
            double radiusKm = RadiusKm(r);

            Place nearest = null;
            double nearestKm = double.MaxValue;
            foreach (Place place in m_places)
            {
                double km = DataFile.DistanceKm(lat, lon, place.Latitude, place.Longitude);
                if (km < nearestKm)
                {
                    nearest = place;
                    nearestKm = km;
                }
            }

            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter w = XmlWriter.Create(new StringWriterUtf8(sb), settings))
            {
                w.WriteStartElement("RLook");
                w.WriteAttributeString("ll", DataFile.Format(lat) + "," + DataFile.Format(lon));
                w.WriteAttributeString("r", r);
                if (nearest != null && nearestKm <= radiusKm)
                {
                    w.WriteStartElement("Match");
                    w.WriteAttributeString("distance", ((int)Math.Round(nearestKm * 1000)).ToString(CultureInfo.InvariantCulture));
                    w.WriteElementString("Name", nearest.Name);
                    w.WriteElementString("Addr", nearest.Street);
                    w.WriteElementString("City", nearest.City);
                    w.WriteElementString("State", nearest.State);
                    w.WriteElementString("Country", nearest.Country);
                    w.WriteElementString("Zip", nearest.Zip);
                    w.WriteElementString("Lat", DataFile.Format(nearest.Latitude));
                    w.WriteElementString("Lon", DataFile.Format(nearest.Longitude));
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            exchange.SendXml(sb.ToString());
        }

        private static double RadiusKm(string r)
        {
            double value;
            string unit = r.Length > 0 && char.IsLetter(r[0]) ? r.Substring(0, 1).ToLowerInvariant() : "m";
            string number = r.Length > 0 && char.IsLetter(r[0]) ? r.Substring(1) : r;
            if (!DataFile.TryNumber(number, out value))
                value = 50;
            return unit == "k" ? value : value * 1.609344;
        }

        private class StringWriterUtf8 : StringWriter
        {
            public StringWriterUtf8(StringBuilder sb) : base(sb, CultureInfo.InvariantCulture) { }

            public override Encoding Encoding
            {
                get { return new UTF8Encoding(false); }
            }
        }
    }
}
