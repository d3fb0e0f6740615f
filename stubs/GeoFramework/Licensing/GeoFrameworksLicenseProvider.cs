// Stand-in for the GeoFramework GPS library: its licence check. Keys are recorded, but this
// stand-in holds no vendor key list to verify them against, so every key is refused and
// NmeaInterpreter.Start fails with an IOException that says so.
using System;
using System.Collections.Generic;
using System.IO;

namespace GeoFramework.Licensing
{
    public static class GeoFrameworksLicenseProvider
    {
        private static readonly object m_sync = new object();
        private static readonly List<string> m_keys = new List<string>();

        /// <summary>
        /// Records a licence key. The key is checked when an interpreter starts.
        /// </summary>
        public static void AddLicense(string key)
        {
            lock (m_sync)
            {
                string trimmed = key == null ? string.Empty : key.Trim();
                if (!m_keys.Contains(trimmed))
                    m_keys.Add(trimmed);
            }
        }

        /// <summary>
        /// Throws an IOException unless a valid licence key has been added. No key can be verified
        /// here, so this always throws; the message names the keys that were refused.
        /// </summary>
        internal static void Validate()
        {
            lock (m_sync)
            {
                if (m_keys.Count == 0)
                    throw new IOException("No GeoFramework license key has been added.");

                string refused = "\"" + string.Join("\", \"", m_keys.ToArray()) + "\"";
                throw new IOException(string.Format("The GeoFramework license key {0} is not valid.", refused));
            }
        }
    }
}
