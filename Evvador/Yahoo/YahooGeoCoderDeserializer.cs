using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Evvador.Interfaces;
namespace Evvador.Yahoo
{
    public class YahooGeoCoderDeserializer : ICollectionDeserializer<Address>
    {
        public IList<Address> Deserialize(StreamReader streamReader)
        {
            List<Address> addresses = new List<Address>();
            XmlDocument doc = new XmlDocument();
            // External DTDs and entities are not fetched.
            doc.XmlResolver = null;
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            // Same prefix as local search, bound to a different namespace URI; the URI is what
            // must match.
            nsmgr.AddNamespace("lcl", "urn:yahoo:maps");

            doc.Load(streamReader);
            XmlNodeList nodes = doc.SelectNodes("//lcl:Result", nsmgr);
            // Every Result needs all seven child elements; a missing one throws a
            // NullReferenceException.
            foreach (XmlNode node in nodes)
            {
                Address a = new Address();

                string streetString = node.SelectSingleNode("lcl:Address", nsmgr).InnerText;
                a.Street = streetString;

                string cityString = node.SelectSingleNode("lcl:City", nsmgr).InnerText;
                a.City = cityString;


                string stateString = node.SelectSingleNode("lcl:State", nsmgr).InnerText;
                a.State = stateString;

                string countryString = node.SelectSingleNode("lcl:Country", nsmgr).InnerText;
                a.Country = countryString;

                string zipString = node.SelectSingleNode("lcl:Zip", nsmgr).InnerText;
                a.Zip = zipString;


                string latitude = node.SelectSingleNode("lcl:Latitude", nsmgr).InnerText;
                string longitude = node.SelectSingleNode("lcl:Longitude", nsmgr).InnerText;
                // Coordinates are dotted decimals whatever the device's culture; bad text throws
                // and ends the whole read.
                a.Shape = new CoordinatePoint(Convert.ToDouble(latitude, CultureInfo.InvariantCulture), Convert.ToDouble(longitude, CultureInfo.InvariantCulture));

                addresses.Add(a);
            }
            return addresses;
        }
    }
}
