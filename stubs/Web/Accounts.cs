// The web stand-in for the tracker's own location service and its OAuth provider: its users
// (Data/users.txt), friendships (Data/friends.txt), each user's last posted position and the
// access tokens the OAuth provider has issued, kept in memory.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Evvador.Web
{
    public class Position
    {
        public double Latitude;
        public double Longitude;
        public DateTime Time;        // UTC
        public string Address = string.Empty;
    }

    public class Accounts
    {
        private Dictionary<string, string[]> m_users = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, List<string>> m_friends = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, Position> m_positions = new Dictionary<string, Position>(StringComparer.OrdinalIgnoreCase);
        private Dictionary<string, string> m_accessTokens = new Dictionary<string, string>();
        private Predicate<WebExchange> m_signatureCheck;
        private object m_lock = new object();

        /// <summary>
        /// users.txt: username|password|display name[|lat|lon|minutes ago], the optional part being
        /// a position the user "posted" that many minutes before the server started.
        /// friends.txt: username|username (each line makes both friends of each other).
        /// </summary>
        public Accounts(string dataDirectory)
        {
            DateTime now = DateTime.UtcNow;
            foreach (string[] user in DataFile.Read(dataDirectory, "users.txt"))
            {
                m_users[user[0]] = user;
                m_friends[user[0]] = new List<string>();
                double lat, lon, minutes;
                if (DataFile.TryNumber(DataFile.Field(user, 3), out lat) &&
                    DataFile.TryNumber(DataFile.Field(user, 4), out lon))
                {
                    DataFile.TryNumber(DataFile.Field(user, 5), out minutes);
                    Position position = new Position();
                    position.Latitude = lat;
                    position.Longitude = lon;
                    position.Time = now.AddMinutes(-minutes);
                    m_positions[user[0]] = position;
                }
            }
            foreach (string[] pair in DataFile.Read(dataDirectory, "friends.txt"))
            {
                if (pair.Length < 2 || !m_users.ContainsKey(pair[0]) || !m_users.ContainsKey(pair[1]))
                    continue;
                m_friends[pair[0]].Add(m_users[pair[1]][0]);
                m_friends[pair[1]].Add(m_users[pair[0]][0]);
            }
        }

        /// <summary>
        /// The user a request speaks for, or null. Accepted: query/form username and password (the
        /// password plain or as the lowercase SHA1 hex of the ASCII password, as
        /// Evvador.Security.Cryptography.SHA1Hash makes it), a Basic Authorization header, or an
        /// oauth_token registered by an OAuth provider host on a request that its SignatureCheck
        /// finds signed with that token.
        /// </summary>
        public string Authenticate(WebExchange exchange)
        {
            string username = exchange.Param("username");
            string password = exchange.Param("password");
            string authorization = exchange.Header("Authorization");
            if (username == null && authorization != null && authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    string decoded = Encoding.ASCII.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                    int colon = decoded.IndexOf(':');
                    if (colon > 0)
                    {
                        username = decoded.Substring(0, colon);
                        password = decoded.Substring(colon + 1);
                    }
                }
                catch (FormatException)
                {
                    return null;
                }
            }
            if (username != null)
                return CheckPassword(username, password);

            string token = exchange.Param("oauth_token");
            if (token != null)
            {
                string owner;
                lock (m_lock)
                {
                    if (!m_accessTokens.TryGetValue(token, out owner))
                        return null;
                }
                if (m_signatureCheck != null && m_signatureCheck(exchange))
                    return owner;
            }
            return null;
        }

        private string CheckPassword(string username, string password)
        {
            string[] user;
            if (password == null || !m_users.TryGetValue(username, out user))
                return null;
            if (password == user[1] || password.ToLowerInvariant() == Sha1Hex(user[1]))
                return user[0];
            return null;
        }

        public static string Sha1Hex(string text)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                StringBuilder sb = new StringBuilder();
                foreach (byte b in sha1.ComputeHash(Encoding.ASCII.GetBytes(text)))
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>For an OAuth provider host: make an authorized access token speak for a user.</summary>
        public void RegisterAccessToken(string token, string username)
        {
            lock (m_lock)
                m_accessTokens[token] = username;
        }

        /// <summary>For an OAuth provider host: true when a request is signed with its access token.</summary>
        public Predicate<WebExchange> SignatureCheck
        {
            set { m_signatureCheck = value; }
        }

        public string DisplayName(string username)
        {
            string[] user;
            return m_users.TryGetValue(username, out user) ? DataFile.Field(user, 2) : username;
        }

        public IList<string> Friends(string username)
        {
            List<string> friends;
            return m_friends.TryGetValue(username, out friends) ? friends : new List<string>();
        }

        public void SetPosition(string username, Position position)
        {
            lock (m_lock)
                m_positions[username] = position;
        }

        /// <summary>The last posted position, or null.</summary>
        public Position GetPosition(string username)
        {
            lock (m_lock)
            {
                Position position;
                return m_positions.TryGetValue(username, out position) ? position : null;
            }
        }
    }
}
