/*
 * Carries an IConfig and a ConfigEventType of Load or Save to IConfigObserver.ConfigChanged.
 * EventType has no setter, so it stays as constructed, while Config can be replaced.
 */
namespace Evvador.Interfaces
{
    using System;

    public class ConfigEventArgs : System.EventArgs
    {
        private IConfig m_config;
        private ConfigEventType m_type;

        public ConfigEventType EventType
        {
            get { return m_type; }
        }

        public IConfig Config
        {
            get { return m_config; }
            set { m_config = value; }
        }

        public ConfigEventArgs(IConfig config, ConfigEventType type)
        {
            this.Config = config;
            m_type = type;
        }
    }
}
