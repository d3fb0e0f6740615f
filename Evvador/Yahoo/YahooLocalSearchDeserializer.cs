/*
 * Turns a local-search XML reply into a list of addresses, one per Result element in the
 * urn:yahoo:lcl namespace at any depth, each holding a coordinate point and the result's title as
 * its name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Evvador.Interfaces;

namespace Evvador.Yahoo
{
    public class YahooLocalSearchDeserializer : ICollectionDeserializer<Address>
    {

        public IList<Address> Deserialize(StreamReader streamReader)
        {
            IList<Address> addresses = new List<Address>();
              XmlDocument doc = new XmlDocument();
              // With no resolver, loading never fetches external DTDs or entities the reply refers
              // to.
              doc.XmlResolver = null;
            // The prefix is local to this query; only the namespace URI must match the reply.
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("lcl", "urn:yahoo:lcl");
              
              doc.Load(streamReader);
              XmlNodeList nodes = doc.SelectNodes("//lcl:Result", nsmgr);
              foreach (XmlNode node in nodes)
              {
                  // Latitude, Longitude and Title are required; a missing one throws.
                  string latitude = node.SelectSingleNode("lcl:Latitude", nsmgr).InnerText;
                  string longitude = node.SelectSingleNode("lcl:Longitude", nsmgr).InnerText;
                  Address address = new Address();
                  // Coordinates are read as dotted decimals in any device culture; non-numeric
                  // text throws and abandons the whole list.
                  address.Shape = new CoordinatePoint(Convert.ToDouble(latitude, CultureInfo.InvariantCulture), Convert.ToDouble(longitude, CultureInfo.InvariantCulture));

                  address.Name = node.SelectSingleNode("lcl:Title", nsmgr).InnerText;

                  addresses.Add(address);
              }

              // A reply with no Result elements gives an empty list, and the reader is left open
              // for the caller.
              return addresses;
        }
    }
}
