namespace Evvador
{
    /// <summary>
    /// One change of a config patch file: what Type of change, at which XPath, with which Value.
    /// </summary>
    public class ConfigUpdateEntry
    {
        private string m_xpath = string.Empty;
        private string m_value = string.Empty;
        private ConfigUpdateType m_type;

        public string XPath
        {
            get { return m_xpath; }
            set { m_xpath = value; }
        }

        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public ConfigUpdateType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
    }
}
