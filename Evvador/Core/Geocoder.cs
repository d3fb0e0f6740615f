using System.Collections.Generic;
using System.Globalization;
using Evvador.Interfaces;

namespace Evvador.Core
{
    /// <summary>
    /// Reverse geocodes through a web service: {lat} and {lon} in the URL template are replaced by
    /// the coordinate, and the deserializer reads the reply into a list of addresses.
    /// </summary>
    public class Geocoder : IGeocoder
    {
        private string m_urlTemplate;
        private IStreamDeserializer m_deserializer;

        public Geocoder(string urlTemplate, IStreamDeserializer deserializer)
        {
            m_urlTemplate = urlTemplate;
            m_deserializer = deserializer;
        }

        /// <summary>
        /// The first address found, or an empty Address when there is none.
        /// </summary>
        public IAddress CoordinateToAddress(ICoordinate coord)
        {
            string url = m_urlTemplate
                .Replace("{lat}", coord.Latitude.ToString(CultureInfo.InvariantCulture))
                .Replace("{lon}", coord.Longitude.ToString(CultureInfo.InvariantCulture));

            IHttpHandler handler = new StandardHttpHandler();
            IList<IAddress> addresses = handler.GetResponse<IList<IAddress>>(new HttpRequestInfo(url), m_deserializer);
            if (addresses == null || addresses.Count == 0)
                return new Address();
            return addresses[0];
        }
    }
}
