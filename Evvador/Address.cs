/*
 * Holds a postal address on top of SpatialEntity and formats it. FullAddress joins the non-empty
 * parts in a fixed order, and IsNull treats an address with no parts at all as absent.
 */
using System.Text;
using Evvador.Interfaces;

namespace Evvador
{
    public class Address : SpatialEntity, IAddress
    {
        /// <summary>
        /// Each part starts empty rather than null. The setters accept null, and FullAddress skips
        /// null and empty parts alike.
        /// </summary>
        private string m_street = string.Empty;
        private string m_city = string.Empty;
        private string m_state = string.Empty;
        private string m_country = string.Empty;
        private string m_zip = string.Empty;

        public Address()
        {
        }

        public string Street
        {
            get { return m_street; }
            set { m_street = value; }
        }

        public string City
        {
            get { return m_city; }
            set { m_city = value; }
        }

        public string State
        {
            get { return m_state; }
            set { m_state = value; }
        }

        public string Country
        {
            get { return m_country; }
            set { m_country = value; }
        }

        public string Zip
        {
            get { return m_zip; }
            set { m_zip = value; }
        }

        /// <summary>
        /// The parts that are set, joined by ", ": street, city, state, zip, country.
        /// </summary>
        public string FullAddress
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // The parts are joined in the order street, city, state, zip, country, not the
                // field order. Example: Street "", City "Paris", State "", Zip "75001", Country
                // "France". The first kept part is appended bare and later ones after ", ", giving
                // "Paris, 75001, France".
                foreach (string part in new string[] { m_street, m_city, m_state, m_zip, m_country })
                {
                    if (string.IsNullOrEmpty(part))
                        continue;
                    if (sb.Length > 0)
                        sb.Append(", ");
                    sb.Append(part);
                }
                return sb.ToString();
            }
        }

        public bool IsNull
        {
            // True only when every part is null or empty, whatever the base class holds.
            get { return FullAddress.Length == 0; }
        }
    }
}
