/*
 * Holds the program's settings as plain objects that start at usable defaults: an empty chat
 * server and user, empty service and provider tables, version 0 and no startup wizard.
 * ConfigDeserializer fills these objects from the file, screens change them, and ConfigSerializer
 * writes the changed values back. WebServiceCommandInfo also turns a command's type name and
 * schedule into short display text.
 */
using System;
using System.Collections.Generic;
using Evvador.Interfaces;

namespace Evvador
{
    /// <summary>
    /// The program's settings, as ConfigDeserializer reads them from the settings file.
    /// </summary>
    public class Config : IConfig
    {
        private IChatServiceSettings m_chatServiceSettings = new ChatServiceSettings();
        private IMapSettings m_mapSettings = new MapSettings();
        /// <summary>
        /// The two tables have no setter. The deserializer fills these same instances in place,
        /// keyed by service name and by provider ID.
        /// </summary>
        private IDictionary<string, IWebService> m_webServices = new Dictionary<string, IWebService>();
        private IDictionary<string, IMappingProvider> m_mapProviders = new Dictionary<string, IMappingProvider>();
        private IGpsSettings m_gpsSettings = new Gps.GpsSettings();
        private ISmsSettings m_smsSettings = new SmsSettings();
        private bool m_runStartupWizard;
        /// <summary>
        /// Read from the root's version attribute, 0 when that attribute is absent, and written
        /// back by the serializer.
        /// </summary>
        private int m_version;

        public IChatServiceSettings ChatServiceSettings
        {
            get { return m_chatServiceSettings; }
            set { m_chatServiceSettings = value; }
        }

        public IMapSettings MapSettings
        {
            get { return m_mapSettings; }
            set { m_mapSettings = value; }
        }

        public IDictionary<string, IWebService> WebServices
        {
            get { return m_webServices; }
        }

        public IDictionary<string, IMappingProvider> MapProviders
        {
            get { return m_mapProviders; }
        }

        public IGpsSettings GpsSettings
        {
            get { return m_gpsSettings; }
            set { m_gpsSettings = value; }
        }

        public ISmsSettings SmsSettings
        {
            get { return m_smsSettings; }
            set { m_smsSettings = value; }
        }

        public bool RunStartupWizard
        {
            get { return m_runStartupWizard; }
            set { m_runStartupWizard = value; }
        }

        public int Version
        {
            get { return m_version; }
            set { m_version = value; }
        }
    }

    public class ChatServiceSettings : IChatServiceSettings
    {
        private string m_server = string.Empty;
        private string m_connectServer = string.Empty;
        private int m_port;
        /// <summary>
        /// The user starts with an empty name and password, so UserInfo is non-null before any file
        /// is read.
        /// </summary>
        private IUserInfo m_userInfo = new UserInfo(string.Empty, string.Empty);

        public string Server
        {
            get { return m_server; }
            set { m_server = value; }
        }

        public string ConnectServer
        {
            get { return m_connectServer; }
            set { m_connectServer = value; }
        }

        public int Port
        {
            get { return m_port; }
            set { m_port = value; }
        }

        public IUserInfo UserInfo
        {
            get { return m_userInfo; }
            set { m_userInfo = value; }
        }
    }

    /// <summary>
    /// One command of a web service: which command class runs (CommandType), where, how often and
    /// with which reply reader.
    /// </summary>
    public class WebServiceCommandInfo : IWebServiceCommandInfo
    {
        private IWebService m_webService;
        private bool m_isEnabled;
        private Uri m_uri;
        /// <summary>
        /// Get is kept when the file's command gives no method.
        /// </summary>
        private HttpMethod m_httpMethod = HttpMethod.Get;
        private string m_commandType = string.Empty;
        /// <summary>
        /// Read from the file as whole seconds, and zero when the interval attribute is absent.
        /// </summary>
        private TimeSpan m_scheduleInterval;
        private int m_radius;
        /// <summary>
        /// Stays null unless the command in the file names a deserializer type.
        /// </summary>
        private IStreamDeserializer m_streamDeserializer;

        public IWebService WebService
        {
            get { return m_webService; }
            set { m_webService = value; }
        }

        public bool IsEnabled
        {
            get { return m_isEnabled; }
            set { m_isEnabled = value; }
        }

        public Uri Uri
        {
            get { return m_uri; }
            set { m_uri = value; }
        }

        public HttpMethod HttpMethod
        {
            get { return m_httpMethod; }
            set { m_httpMethod = value; }
        }

        public string CommandType
        {
            get { return m_commandType; }
            set { m_commandType = value; }
        }

        /// <summary>
        /// The command type without its "WebService" and "Command" parts, e.g. "Post".
        /// </summary>
        public string TypeDescription
        {
            get
            {
                // Trace: "WebServicePostCommand" loses its 10-character prefix to become
                // "PostCommand", then its 7-character suffix to become "Post". A name with neither
                // part comes back unchanged, and an empty type gives "".
                string description = m_commandType;
                if (description.StartsWith("WebService"))
                    description = description.Substring("WebService".Length);
                if (description.EndsWith("Command"))
                    description = description.Substring(0, description.Length - "Command".Length);
                return description;
            }
        }

        public TimeSpan ScheduleInterval
        {
            get { return m_scheduleInterval; }
            set { m_scheduleInterval = value; }
        }

        /// <summary>
        /// The interval in its largest whole unit, e.g. "30 secs", "5 mins" or "2 hrs".
        /// </summary>
        public string Frequency
        {
            get
            {
                // Drops to a smaller unit whenever the larger one would not be whole. 90 s: 90 %
                // 60 = 30, so "90 secs". 300 s gives "5 mins". 5400 s is 90 minutes and 90 % 60 ≠
                // 0, so "90 mins". 7200 s gives "2 hrs". Zero gives "0 secs", and the int cast
                // cuts fractions, so 30.5 s shows "30 secs".
                if (m_scheduleInterval.TotalSeconds < 60 || m_scheduleInterval.TotalSeconds % 60 != 0)
                    return string.Format("{0} secs", (int)m_scheduleInterval.TotalSeconds);
                if (m_scheduleInterval.TotalMinutes < 60 || m_scheduleInterval.TotalMinutes % 60 != 0)
                    return string.Format("{0} mins", (int)m_scheduleInterval.TotalMinutes);
                return string.Format("{0} hrs", (int)m_scheduleInterval.TotalHours);
            }
        }

        public int Radius
        {
            get { return m_radius; }
            set { m_radius = value; }
        }

        public IStreamDeserializer StreamDeserializer
        {
            get { return m_streamDeserializer; }
            set { m_streamDeserializer = value; }
        }
    }
}
