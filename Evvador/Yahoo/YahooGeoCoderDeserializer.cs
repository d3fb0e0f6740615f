/*
 * Reads a geocoding response into Address objects, one per Result element in the urn:yahoo:maps
 * namespace. Each result's address parts and coordinates are copied from child element text, and
 * the reader is left open for the caller.
 */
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
            doc.XmlResolver = null;
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            // The response's elements sit in this namespace, so every XPath query must use the lcl
            // prefix through nsmgr.
            nsmgr.AddNamespace("lcl", "urn:yahoo:maps");

            doc.Load(streamReader);
            XmlNodeList nodes = doc.SelectNodes("//lcl:Result", nsmgr);
            foreach (XmlNode node in nodes)
            {
                Address address = new Address();

                // Any missing child element makes SelectSingleNode return null and throws, ending
                // the whole read.
                address.Street = node.SelectSingleNode("lcl:Address", nsmgr).InnerText;

                address.City = node.SelectSingleNode("lcl:City", nsmgr).InnerText;


                address.State = node.SelectSingleNode("lcl:State", nsmgr).InnerText;

                address.Country = node.SelectSingleNode("lcl:Country", nsmgr).InnerText;

                address.Zip = node.SelectSingleNode("lcl:Zip", nsmgr).InnerText;


                string latitude = node.SelectSingleNode("lcl:Latitude", nsmgr).InnerText;
                string longitude = node.SelectSingleNode("lcl:Longitude", nsmgr).InnerText;
                // Coordinates are dotted decimals whatever the device's culture; bad text throws
                // and ends the whole read.
                address.Shape = new CoordinatePoint(Convert.ToDouble(latitude, CultureInfo.InvariantCulture), Convert.ToDouble(longitude, CultureInfo.InvariantCulture));

                addresses.Add(address);
            }
            // A response with no Result elements yields an empty list.
            return addresses;
        }
    }
}
