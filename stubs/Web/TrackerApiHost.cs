// The web stand-in for the tracker's own location service (api.tracker-app.example). Paths (GET or
// POST; parameters from the query string or an x-www-form-urlencoded body; answers are text lines
// in the MeldaZa style: a |"success"| line, then one line of quoted fields per record):
//   /location/post?lat=&lon=&mcc=&mnc=&lac=&cellid=&address=   stores the user's position
//       -> |"success"| and  "user", "location", "lon", "lat", "unix seconds", "address"
//   /friends      -> |"success"| and per friend  "id", "person", "lon", "lat", "unix seconds",
//       "name", "ISO time"  (MeldaZaFriendListDeserializer; a friend with no position has lon/lat
//       999 and an empty time)
//   /tags?lat=&lon=[&radius=km, default 10]  (or &north=&south=&east=&west= for a box)
//       -> |"success"| and per tag, nearest first  "id", "tag", "lon", "lat",
//       "expiry unix seconds", "title", "text"  (MeldaZaTagListDeserializer)
//   /version      -> "1.1.0.0", "http://localhost:PORT/api.tracker-app.example/download/Evvador.cab"
//       (MeldaZaVersionInfoDeserializer; the newest line of Data/versions.txt; the download URL
//       names this stand-in directly on the port the request came in on, because the program
//       downloads through StandardHttpHandler.GetResponseStream, which bypasses any proxy)
//   /download/{file}  -> the bytes of Data/download/{file}
// /location/post and /friends need credentials (see Accounts.Authenticate) or answer 401;
// /tags, /version and /download need none.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Evvador.Web
{
    public class TrackerApiHost : WebHost
    {
        private string m_dataDirectory;
        private Accounts m_accounts;
        private IList<string[]> m_tags;
        private DateTime m_started = DateTime.UtcNow;

        public TrackerApiHost(string dataDirectory, Accounts accounts)
        {
            m_dataDirectory = dataDirectory;
            m_accounts = accounts;
            m_tags = DataFile.Read(dataDirectory, "tags.txt");
        }

        public override bool Serves(string host)
        {
            return host == "api.tracker-app.example";
        }

        public override void Handle(WebExchange exchange)
        {
            string path = exchange.Path.TrimEnd('/');
            if (path == "/location/post")
                PostLocation(exchange);
            else if (path == "/friends")
                Friends(exchange);
            else if (path == "/tags")
                Tags(exchange);
            else if (path == "/version")
                Version(exchange);
            else if (path.StartsWith("/download/"))
                Download(exchange, path.Substring("/download/".Length));
            else
                exchange.SendText(404, "Paths: /location/post /friends /tags /version /download/{file}");
        }

        private string Authenticate(WebExchange exchange)
        {
            string user = m_accounts.Authenticate(exchange);
            if (user == null)
            {
                exchange.AddHeader("WWW-Authenticate", "Basic realm=\"" + exchange.Host + "\"");
                exchange.SendText(401, "Unknown user or wrong password");
            }
            return user;
        }

        private void PostLocation(WebExchange exchange)
        {
            string user = Authenticate(exchange);
            if (user == null)
                return;
            double lat, lon;
            if (!DataFile.TryNumber(exchange.Param("lat"), out lat) || !DataFile.TryNumber(exchange.Param("lon"), out lon) ||
                Math.Abs(lat) > 90 || Math.Abs(lon) > 180)
            {
                exchange.SendText(400, "lat and lon are required");
                return;
            }
            Position position = new Position();
            position.Latitude = lat;
            position.Longitude = lon;
            position.Time = DateTime.UtcNow;
            position.Address = exchange.Param("address") ?? string.Empty;
            if (exchange.Param("cellid") != null)
            {
                position.Address += string.Format(" [cell {0}/{1}/{2}/{3}]", exchange.Param("mcc"), exchange.Param("mnc"),
                                                  exchange.Param("lac"), exchange.Param("cellid"));
                position.Address = position.Address.Trim();
            }
            m_accounts.SetPosition(user, position);

            StringBuilder sb = Success();
            Line(sb, user, "location", DataFile.Format(lon), DataFile.Format(lat),
                 DataFile.UnixSeconds(position.Time).ToString(CultureInfo.InvariantCulture), position.Address);
            exchange.SendText(200, sb.ToString().TrimEnd());
        }

        private void Friends(WebExchange exchange)
        {
            string user = Authenticate(exchange);
            if (user == null)
                return;
            StringBuilder sb = Success();
            foreach (string friend in m_accounts.Friends(user))
            {
                Position position = m_accounts.GetPosition(friend);
                if (position == null)
                    Line(sb, friend, "person", "999", "999", string.Empty, m_accounts.DisplayName(friend), string.Empty);
                else
                    Line(sb, friend, "person", DataFile.Format(position.Longitude), DataFile.Format(position.Latitude),
                         DataFile.UnixSeconds(position.Time).ToString(CultureInfo.InvariantCulture),
                         m_accounts.DisplayName(friend), position.Time.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
            }
            exchange.SendText(200, sb.ToString().TrimEnd());
        }

        private void Tags(WebExchange exchange)
        {
            double lat, lon, radius, north, south, east, west;
            bool box = DataFile.TryNumber(exchange.Param("north"), out north) & DataFile.TryNumber(exchange.Param("south"), out south) &
                       DataFile.TryNumber(exchange.Param("east"), out east) & DataFile.TryNumber(exchange.Param("west"), out west);
            bool centre = DataFile.TryNumber(exchange.Param("lat"), out lat) & DataFile.TryNumber(exchange.Param("lon"), out lon);
            if (!box && !centre)
            {
                exchange.SendText(400, "lat and lon (or north, south, east, west) are required");
                return;
            }
            if (!centre)
            {
                lat = (north + south) / 2;
                lon = (east + west) / 2;
            }
            if (!DataFile.TryNumber(exchange.Param("radius"), out radius))
                radius = 10;

            List<KeyValuePair<double, string[]>> near = new List<KeyValuePair<double, string[]>>();
            foreach (string[] tag in m_tags)
            {
                if (tag.Length < 6)
                    continue;
                double tagLat = DataFile.Number(tag[1]), tagLon = DataFile.Number(tag[2]);
                DateTime expires = m_started.AddDays(DataFile.Number(tag[5]));
                if (expires < DateTime.UtcNow)
                    continue;
                double km = DataFile.DistanceKm(lat, lon, tagLat, tagLon);
                bool inside = box ? (tagLat <= Math.Max(north, south) && tagLat >= Math.Min(north, south) &&
                                     tagLon <= Math.Max(east, west) && tagLon >= Math.Min(east, west))
                                  : km <= radius;
                if (inside)
                    near.Add(new KeyValuePair<double, string[]>(km, tag));
            }
            near.Sort(delegate(KeyValuePair<double, string[]> a, KeyValuePair<double, string[]> b) { return a.Key.CompareTo(b.Key); });

            StringBuilder sb = Success();
            foreach (KeyValuePair<double, string[]> pair in near)
            {
                string[] tag = pair.Value;
                Line(sb, tag[0], "tag", DataFile.Format(DataFile.Number(tag[2])), DataFile.Format(DataFile.Number(tag[1])),
                     DataFile.UnixSeconds(m_started.AddDays(DataFile.Number(tag[5]))).ToString(CultureInfo.InvariantCulture),
                     tag[3], tag[4]);
            }
            exchange.SendText(200, sb.ToString().TrimEnd());
        }

        /// <summary>versions.txt: version|file in Data/download.</summary>
        private void Version(WebExchange exchange)
        {
            System.Version newest = null;
            string file = null;
            foreach (string[] line in DataFile.Read(m_dataDirectory, "versions.txt"))
            {
                System.Version version = new System.Version(line[0]);
                if (newest == null || version > newest)
                {
                    newest = version;
                    file = DataFile.Field(line, 1);
                }
            }
            StringBuilder sb = new StringBuilder();
            if (newest != null)
                Line(sb, newest.ToString(), "http://localhost:" + exchange.LocalPort + "/" + exchange.Host + "/download/" + file);
            exchange.SendText(200, sb.ToString().TrimEnd());
        }

        private void Download(WebExchange exchange, string name)
        {
            string path = Path.Combine(Path.Combine(m_dataDirectory, "download"), name);
            if (name.Length == 0 || name.IndexOfAny(new char[] { '/', '\\' }) >= 0 || name.StartsWith(".") || !File.Exists(path))
            {
                exchange.SendText(404, "No file " + name);
                return;
            }
            exchange.Send(200, "application/vnd.ms-cab-compressed", File.ReadAllBytes(path));
        }

        private static StringBuilder Success()
        {
            return new StringBuilder("|\"success\"|\n");
        }

        /// <summary>One record: fields in double quotes joined by ", " (quotes inside become ').</summary>
        private static void Line(StringBuilder sb, params string[] fields)
        {
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0)
                    sb.Append(", ");
                sb.Append('"').Append((fields[i] ?? string.Empty).Replace('"', '\'').Replace('\n', ' ')).Append('"');
            }
            sb.Append('\n');
        }
    }
}
