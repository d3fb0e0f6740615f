/*
 * Converts between the XML settings file and an IConfig. The reader loads the whole document and
 * walks the known elements through small null-tolerant helpers, so absent parts keep their
 * defaults while malformed values throw. The writer edits the current file's document instead of
 * building a new one: it loads the existing text, overwrites only the attributes the program can
 * change, and writes the whole tree out. Web service commands are matched to file elements by
 * position, which relies on the reader adding them in file order.
 */
using System;
using System.Globalization;
using System.Xml;
using Evvador.Interfaces;

namespace Evvador
{
    /// <summary>
    /// Reads the settings file into an IConfig. The file's root is
    /// &lt;configuration version="N"&gt; holding startupWizard, map, mapProviders, webServices,
    /// gps, sms and chat elements, whose values are attributes (see default.config). A missing
    /// element or attribute leaves the setting at its default.
    /// </summary>
    public class ConfigDeserializer : IDeserializer<XmlTextReader, IConfig>
    {
        public IConfig Deserialize(XmlTextReader input)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(input);
            XmlElement root = doc.DocumentElement;

            Config config = new Config();
            // Child returns null for a missing element and every getter maps a null element to its
            // default, so a file with no startupWizard element simply yields false.
            config.Version = GetInt(root, "version", 0);
            config.RunStartupWizard = GetBool(Child(root, "startupWizard"), "run", false);

            XmlElement map = Child(root, "map");
            config.MapSettings.MappingProvider = Get(map, "provider");
            config.MapSettings.StartupZoomLevel = GetInt(map, "zoom", 1);
            // A coordinate is built only when a latitude is given. The longitude must then also be
            // present and numeric, because GetDouble has no default.
            if (Get(map, "latitude").Length > 0)
                config.MapSettings.StartupCoordinate = new Coordinate(GetDouble(map, "latitude"), GetDouble(map, "longitude"));
            config.MapSettings.CacheMaxKBytes = GetInt(map, "cacheKBytes", 0);
            config.MapSettings.MarkerRadiusKm = GetInt(map, "markerRadiusKm", 0);

            foreach (XmlElement p in root.SelectNodes("mapProviders/provider"))
            {
                IMappingProvider provider = new MappingProvider(Get(p, "id"), Get(p, "name"), Get(p, "url"), Get(p, "type"), Get(p, "assembly"), GetInt(p, "tileSize", 256));
                // Indexer assignment means a duplicate id replaces the earlier provider, where Add
                // would throw. Services below behave the same way by name.
                config.MapProviders[provider.ID] = provider;
            }

            foreach (XmlElement s in root.SelectNodes("webServices/service"))
            {
                IWebService service = ReadWebService(s);
                config.WebServices[service.Name] = service;
            }

            XmlElement gps = Child(root, "gps");
            // A fresh GpsSettings replaces the config's object. Its own CellTowerPollInterval
            // serves as the default on the next lines, and GPS starts disabled when the attribute
            // is absent.
            Gps.GpsSettings gpsSettings = new Gps.GpsSettings();
            gpsSettings.DeviceName = Get(gps, "device");
            gpsSettings.ComPort = Get(gps, "comPort");
            gpsSettings.BaudRate = Get(gps, "baudRate");
            gpsSettings.Disabled = GetBool(gps, "disabled", true);
            gpsSettings.CellTowerPollInterval = GetInt(gps, "cellTowerPollInterval", gpsSettings.CellTowerPollInterval);
            config.GpsSettings = gpsSettings;

            XmlElement sms = Child(root, "sms");
            config.SmsSettings.IsInterceptorEnabled = GetBool(sms, "interceptor", false);
            config.SmsSettings.Passphrase = Get(sms, "passphrase");

            XmlElement chat = Child(root, "chat");
            config.ChatServiceSettings.Server = Get(chat, "server");
            config.ChatServiceSettings.ConnectServer = Get(chat, "connectServer");
            config.ChatServiceSettings.Port = GetInt(chat, "port", 0);
            config.ChatServiceSettings.UserInfo = new UserInfo(Get(chat, "username"), Get(chat, "password"));

            return config;
        }

        private static IWebService ReadWebService(XmlElement s)
        {
            WebService service = new WebService(Get(s, "name"));
            service.IsEnabled = GetBool(s, "enabled", false);
            service.IsMandatory = GetBool(s, "mandatory", false);

            XmlElement auth = Child(s, "authentication");
            if (auth != null)
            {
                service.AuthenticationInfo = ReadAuthentication(auth);
            }

            // Commands are added in file order. WriteWebService later pairs them with the file's
            // command elements by this position.
            foreach (XmlElement c in s.SelectNodes("command"))
            {
                WebServiceCommandInfo cmdInfo = new WebServiceCommandInfo();
                cmdInfo.CommandType = Get(c, "type");
                cmdInfo.IsEnabled = GetBool(c, "enabled", false);
                // The uri attribute is required and must be an absolute URI, since constructing a
                // Uri from empty or relative text throws UriFormatException.
                cmdInfo.Uri = new Uri(Get(c, "uri"));
                if (Get(c, "method").Length > 0)
                    cmdInfo.HttpMethod = (HttpMethod)Enum.Parse(typeof(HttpMethod), Get(c, "method"), true);
                cmdInfo.ScheduleInterval = TimeSpan.FromSeconds(GetInt(c, "interval", 0));
                cmdInfo.Radius = GetInt(c, "radius", 0);
                string deserializer = Get(c, "deserializer");
                if (deserializer.Length > 0)
                    cmdInfo.StreamDeserializer = (IStreamDeserializer)Activator.CreateInstance(typeof(ConfigDeserializer).Assembly.GetType(deserializer, true));
                service.AddCommandInfo(cmdInfo);
            }
            return service;
        }

        private static IAuthenticationInfo ReadAuthentication(XmlElement auth)
        {
            string mode = Get(auth, "mode");
            // The signature is read before branching because both kinds of info carry it, and it
            // is Plaintext when not given.
            SignatureTypes signature = Get(auth, "signature").Length > 0
                ? (SignatureTypes)Enum.Parse(typeof(SignatureTypes), Get(auth, "signature"), true)
                : SignatureTypes.Plaintext;

            if (mode == AuthenticationModes.OAuth)
            {
                OAuthAuthenticationInfo oauth = new OAuthAuthenticationInfo();
                oauth.Consumerkey = Get(auth, "consumerKey");
                oauth.Consumersecret = Get(auth, "consumerSecret");
                oauth.ApiUrl = Get(auth, "apiUrl");
                oauth.AuthorizeUrl = Get(auth, "authorizeUrl");
                oauth.Token = Get(auth, "token");
                oauth.Secret = Get(auth, "secret");
                oauth.SignatureType = signature;
                return oauth;
            }

            StandardAuthenticationInfo info;
            if (mode == AuthenticationModes.QueryString)
                info = new QueryStringAuthentication();
            else if (mode == AuthenticationModes.Windows)
                info = new ChallengeResponseAuthentication();
            else
                throw new XmlException(string.Format("Unknown authentication mode '{0}'", mode));
            info.Username = Get(auth, "username");
            info.Password = Get(auth, "password");
            info.SignatureType = signature;
            return info;
        }

        internal static XmlElement Child(XmlElement parent, string name)
        {
            // The name is used as an XPath relative to the parent, and only the first match is
            // taken. It is internal so ConfigSerializer finds elements exactly as the reader does.
            return parent == null ? null : parent.SelectSingleNode(name) as XmlElement;
        }

        private static string Get(XmlElement element, string name)
        {
            // GetAttribute returns an empty string for a missing attribute, so Get never returns
            // null and treats a missing attribute like an empty one.
            return element == null ? string.Empty : element.GetAttribute(name);
        }

        private static int GetInt(XmlElement element, string name, int defaultValue)
        {
            string value = Get(element, name);
            // Uses the invariant culture, so "51" or "256" parse the same on any device locale.
            // Non-numeric text throws FormatException, and out-of-range text throws
            // OverflowException.
            return value.Length == 0 ? defaultValue : Int32.Parse(value, CultureInfo.InvariantCulture);
        }

        private static double GetDouble(XmlElement element, string name)
        {
            return Double.Parse(Get(element, name), CultureInfo.InvariantCulture);
        }

        private static bool GetBool(XmlElement element, string name, bool defaultValue)
        {
            string value = Get(element, name);
            // Boolean.Parse accepts "true" or "false" in any letter case. Values such as "1" or
            // "yes" throw FormatException.
            return value.Length == 0 ? defaultValue : Boolean.Parse(value);
        }
    }

    /// <summary>
    /// Writes the values the screens change back into the settings file, keeping everything else
    /// in it: wizard flag, map provider, GPS, SMS, and each service's enabled flag, credentials or
    /// OAuth tokens, and its commands' enabled flag, URI and interval (commands in file order).
    /// </summary>
    public class ConfigSerializer
    {
        public void Serialize(IConfig config, XmlTextReader current, XmlTextWriter output)
        {
            XmlDocument doc = new XmlDocument();
            // Because the current file is loaded and edited, anything not written below stays
            // exactly as it was.
            doc.Load(current);
            XmlElement root = doc.DocumentElement;

            root.SetAttribute("version", config.Version.ToString(CultureInfo.InvariantCulture));
            // Element creates a missing element, so a file without startupWizard gains one.
            Element(root, "startupWizard").SetAttribute("run", ToString(config.RunStartupWizard));
            Element(root, "map").SetAttribute("provider", config.MapSettings.MappingProvider);

            XmlElement gps = Element(root, "gps");
            // Null GPS strings are written as empty attributes, which the reader turns back into
            // empty strings.
            gps.SetAttribute("device", config.GpsSettings.DeviceName ?? string.Empty);
            gps.SetAttribute("comPort", config.GpsSettings.ComPort ?? string.Empty);
            gps.SetAttribute("baudRate", config.GpsSettings.BaudRate ?? string.Empty);
            gps.SetAttribute("disabled", ToString(config.GpsSettings.Disabled));

            XmlElement sms = Element(root, "sms");
            sms.SetAttribute("interceptor", ToString(config.SmsSettings.IsInterceptorEnabled));
            sms.SetAttribute("passphrase", config.SmsSettings.Passphrase ?? string.Empty);

            // Only services already present in the file are updated, matched by name. Config
            // services absent from the file are not added, and file services missing from the
            // config are left untouched.
            foreach (XmlElement s in root.SelectNodes("webServices/service"))
            {
                IWebService service;
                if (config.WebServices.TryGetValue(s.GetAttribute("name"), out service))
                    WriteWebService(service, s);
            }

            // Neither the reader nor the writer is closed here.
            output.Formatting = Formatting.Indented;
            doc.WriteTo(output);
        }

        private static void WriteWebService(IWebService service, XmlElement s)
        {
            s.SetAttribute("enabled", ToString(service.IsEnabled));

            XmlElement auth = ConfigDeserializer.Child(s, "authentication");
            OAuthAuthenticationInfo oauth = service.AuthenticationInfo as OAuthAuthenticationInfo;
            StandardAuthenticationInfo standard = service.AuthenticationInfo as StandardAuthenticationInfo;
            // Credentials are written only into an existing authentication element; none is ever
            // created. OAuth info writes only its token and secret, leaving the consumer key and
            // URLs as they were, while standard info writes the username and password.
            if (auth != null && oauth != null)
            {
                auth.SetAttribute("token", oauth.Token);
                auth.SetAttribute("secret", oauth.Secret);
            }
            else if (auth != null && standard != null)
            {
                auth.SetAttribute("username", standard.Username);
                auth.SetAttribute("password", standard.Password);
            }

            XmlNodeList commands = s.SelectNodes("command");
            // Pairs the i-th command element with the i-th command and stops at the shorter of the
            // two lists. A file with 3 commands and a service with 2 leaves the third element
            // unchanged.
            for (int i = 0; i < commands.Count && i < service.Commands.Count; i++)
            {
                XmlElement c = (XmlElement)commands[i];
                IWebServiceCommandInfo cmdInfo = service.Commands[i];
                c.SetAttribute("enabled", ToString(cmdInfo.IsEnabled));
                // OriginalString writes the URI text as it was given, not the Uri's normalized
                // form.
                c.SetAttribute("uri", cmdInfo.Uri.OriginalString);
                // The interval is truncated to whole seconds, the unit the reader expects, so 90.7
                // s is written as "90".
                c.SetAttribute("interval", ((int)cmdInfo.ScheduleInterval.TotalSeconds).ToString(CultureInfo.InvariantCulture));
            }
        }

        private static XmlElement Element(XmlElement parent, string name)
        {
            XmlElement element = ConfigDeserializer.Child(parent, name);
            if (element == null)
            {
                // A new element is appended as the parent's last child and carries only the
                // attributes the caller then sets.
                element = parent.OwnerDocument.CreateElement(name);
                parent.AppendChild(element);
            }
            return element;
        }

        private static string ToString(bool value)
        {
            // Lowercase is spelled out because bool.ToString gives "True" and "False".
            return value ? "true" : "false";
        }
    }
}
