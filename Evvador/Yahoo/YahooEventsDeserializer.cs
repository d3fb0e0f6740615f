/*
 * Turns an XML event feed into event entities, one per event element at any depth. Dates and
 * coordinates go through the local DateTime and Double helpers, so unreadable values are skipped
 * rather than fatal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Evvador.Interfaces;

namespace Evvador.Yahoo
{
    public class YahooEventsDeserializer : IStreamDeserializer
    {
        #region IStreamDeserializer Members

        public object Deserialize(System.IO.Stream stream)
        {
            StreamReader reader = new StreamReader(stream);
            IList<IEventEntity> events = new List<IEventEntity>();

            XmlDocument doc = new XmlDocument();
            // Clearing the resolver stops the parser fetching external DTDs or entities while
            // loading.
            doc.XmlResolver = null;
            doc.Load(reader);
            XmlNodeList eventNodes = doc.SelectNodes("//event");

            foreach (XmlNode node in eventNodes)
            {
                // A missing attribute makes SelectSingleNode return null, so Value throws and no
                // list is returned.
                string name = node.SelectSingleNode("@name").Value;
                EventEntity eventEntity = new EventEntity();
                eventEntity.Name = name;

                string startDate = node.SelectSingleNode("@start_date").Value + " " +
                    node.SelectSingleNode("@start_time").Value;
                string endDate = node.SelectSingleNode("@end_date").Value + " " +
                    node.SelectSingleNode("@end_time").Value;
                System.DateTime sDate, eDate;
                // Inside this namespace DateTime is the local helper, not System.DateTime; on
                // failure the entity keeps its default date.
                if (DateTime.TryParse(startDate, out sDate))
                {
                    eventEntity.StartDate = sDate;
                }
                
                if (DateTime.TryParse(endDate, out eDate))
                {
                    eventEntity.EndDate = eDate;
                }

                String latitude = node.SelectSingleNode("@latitude").Value;
                String longitude = node.SelectSingleNode("@longitude").Value;

                double lat, lon;
                // Shape is set only when both coordinates parse as dotted decimals.
                if (Double.TryParse(latitude, out lat) && Double.TryParse(longitude, out lon))
                {
                    eventEntity.Shape = new CoordinatePoint(lat, lon);
                }
                events.Add(eventEntity);
            }
            // Closing the reader also closes the caller's stream.
            reader.Close();
            return events;
        }

        #endregion
    }
}
