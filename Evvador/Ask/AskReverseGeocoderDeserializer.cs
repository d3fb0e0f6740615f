/*
 * Turns an XML reverse-geocoding response read from a stream into a list of addresses.
 */
using System.IO;
using System.Collections.Generic;
using System.Xml;
using Evvador.Interfaces;

namespace Evvador.Ask
{
    public class AskReverseGeocoderDeserializer : IStreamDeserializer
    {
        #region IStreamDeserializer Members
        public object Deserialize(Stream stream)
        {
            StreamReader reader = new StreamReader(stream);

            XmlDocument doc = new XmlDocument();
            // A null resolver stops the loader from fetching external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(reader);
            reader.Close();

            IList<IAddress> result = new List<IAddress>();

            // Only the first Match anywhere in the document is used, so the list holds zero or one
            // address.
            XmlNode match = doc.SelectSingleNode("//Match");
            if (match != null)
            {
                IAddress address = new Address();

                // Only Street is set, from the text of the Match's child Addr.
                address.Street = match.SelectSingleNode("Addr").InnerText;

                result.Add(address);
            }

            return result;
        }
        #endregion
    }
}
