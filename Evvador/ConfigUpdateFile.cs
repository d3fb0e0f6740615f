/*
 * Plain data record for a configuration update file, holding a filename, a configuration version
 * number and an application version.
 */
using Evvador.Interfaces;

namespace Evvador
{
    public class ConfigUpdateFile
    {
        string m_filename = string.Empty;
        /// <summary>
        /// Starts as VersionInfo.Empty rather than null; Filename starts as an empty string and
        /// ConfigVersion as zero.
        /// </summary>
        IVersionInfo m_appVersion = VersionInfo.Empty;
        
		int m_configVersion;

        public string Filename
        {
            get { return m_filename; }
            set { m_filename = value; }
        }

        public int ConfigVersion
        {
            get { return m_configVersion; }
            set { m_configVersion = value; }
        }

        public IVersionInfo AppVersion
        {
            get { return m_appVersion; }
            set { m_appVersion = value; }
        }
    }
}
