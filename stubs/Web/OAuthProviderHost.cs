// The web stand-in for the tracker's OAuth 1.0 provider (oauth.tracker-app.example, the "Tracker
// OAuth" service of default.config). Paths (GET or POST; OAuth parameters in the query string):
//   /oauth/request_token   signed with the consumer secret
//       -> oauth_token=...&oauth_token_secret=...   (a new request token)
//   /oauth/authorize?oauth_token=   the page the user's browser opens: the user signs in (HTTP
//       Basic, a user of Data/users.txt; without it the page answers 401 and asks) and the request
//       token is approved for that user
//   /oauth/access_token    signed with the consumer secret and the approved request token's secret
//       -> oauth_token=...&oauth_token_secret=...   (a new access token; the request token is used
//       up). The access token then speaks for the user at the location service, for requests
//       signed with it (Accounts.Authenticate asks IsSignedWithAccessToken).
// Consumers: Data/consumers.txt (key|secret|name). Signature methods: PLAINTEXT (the key),
// HMAC-SHA1, and SHA1 (Base64 SHA1 of the base string, as Evvador's HashProvider makes it). The
// base string covers the request's own method and its query-string parameters only. An unknown
// consumer or token, a bad signature, or an access token asked for before the user approved
// answers 401.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Evvador.Web
{
    public class OAuthProviderHost : WebHost
    {
        private const string Unreserved = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~";

        private class Token
        {
            public string Secret;
            public string Consumer;
            public string User;         // null until the user approves a request token
        }

        private Accounts m_accounts;
        private Dictionary<string, string[]> m_consumers = new Dictionary<string, string[]>();
        private Dictionary<string, Token> m_requestTokens = new Dictionary<string, Token>();
        private Dictionary<string, Token> m_accessTokens = new Dictionary<string, Token>();
        private object m_lock = new object();

        public OAuthProviderHost(string dataDirectory, Accounts accounts)
        {
            m_accounts = accounts;
            foreach (string[] consumer in DataFile.Read(dataDirectory, "consumers.txt"))
                m_consumers[consumer[0]] = consumer;
            accounts.SignatureCheck = IsSignedWithAccessToken;
        }

        public override bool Serves(string host)
        {
            return host == "oauth.tracker-app.example";
        }

        public override void Handle(WebExchange exchange)
        {
            string path = exchange.Path.TrimEnd('/');
            if (path == "/oauth/request_token")
                RequestToken(exchange);
            else if (path == "/oauth/authorize")
                Authorize(exchange);
            else if (path == "/oauth/access_token")
                AccessToken(exchange);
            else
                exchange.SendText(404, "Paths: /oauth/request_token /oauth/authorize /oauth/access_token");
        }

        private void RequestToken(WebExchange exchange)
        {
            string[] consumer = Consumer(exchange);
            if (consumer == null || !IsSigned(exchange, consumer[1], string.Empty))
            {
                exchange.SendText(401, "Unknown consumer or bad signature");
                return;
            }
            Token token = new Token();
            token.Consumer = consumer[0];
            SendToken(exchange, m_requestTokens, token);
        }

        private void Authorize(WebExchange exchange)
        {
            Token token;
            lock (m_lock)
                m_requestTokens.TryGetValue(exchange.Param("oauth_token") ?? string.Empty, out token);
            if (token == null)
            {
                exchange.SendText(400, "Unknown or used request token");
                return;
            }
            string user = m_accounts.Authenticate(exchange);
            if (user == null)
            {
                exchange.AddHeader("WWW-Authenticate", "Basic realm=\"" + exchange.Host + "\"");
                exchange.SendText(401, "Sign in to authorize " + ConsumerName(token.Consumer));
                return;
            }
            lock (m_lock)
                token.User = user;
            exchange.SendText(200, string.Format("{0} may now use the account of {1}. You can close this page.",
                                                 ConsumerName(token.Consumer), m_accounts.DisplayName(user)));
        }

        private void AccessToken(WebExchange exchange)
        {
            string[] consumer = Consumer(exchange);
            string requestToken = exchange.Param("oauth_token") ?? string.Empty;
            Token token;
            lock (m_lock)
                m_requestTokens.TryGetValue(requestToken, out token);
            if (consumer == null || token == null || token.Consumer != consumer[0] || !IsSigned(exchange, consumer[1], token.Secret))
            {
                exchange.SendText(401, "Unknown consumer or token, or bad signature");
                return;
            }
            string user;
            lock (m_lock)
            {
                user = token.User;
                if (user != null)
                    m_requestTokens.Remove(requestToken);
            }
            if (user == null)
            {
                exchange.SendText(401, "The user has not authorized this request token yet");
                return;
            }
            Token access = new Token();
            access.Consumer = consumer[0];
            access.User = user;
            string issued = SendToken(exchange, m_accessTokens, access);
            m_accounts.RegisterAccessToken(issued, user);
        }

        /// <summary>Gives the token a new key and secret, stores it and answers with both.</summary>
        private string SendToken(WebExchange exchange, Dictionary<string, Token> tokens, Token token)
        {
            string key = Guid.NewGuid().ToString("N");
            token.Secret = Guid.NewGuid().ToString("N");
            lock (m_lock)
                tokens[key] = token;
            exchange.Send(200, "application/x-www-form-urlencoded",
                          Encoding.ASCII.GetBytes("oauth_token=" + key + "&oauth_token_secret=" + token.Secret));
            return key;
        }

        /// <summary>For Accounts: true when a request bearing an access token is signed with it.</summary>
        private bool IsSignedWithAccessToken(WebExchange exchange)
        {
            string[] consumer = Consumer(exchange);
            Token token;
            lock (m_lock)
                m_accessTokens.TryGetValue(exchange.Param("oauth_token") ?? string.Empty, out token);
            return consumer != null && token != null && token.Consumer == consumer[0] && IsSigned(exchange, consumer[1], token.Secret);
        }

        private string[] Consumer(WebExchange exchange)
        {
            string[] consumer;
            return m_consumers.TryGetValue(exchange.Param("oauth_consumer_key") ?? string.Empty, out consumer) ? consumer : null;
        }

        private string ConsumerName(string key)
        {
            return DataFile.Field(m_consumers[key], 2);
        }

        /// <summary>
        /// True when oauth_signature matches the request's query parameters signed by its
        /// oauth_signature_method with the key consumerSecret&amp;tokenSecret (both encoded).
        /// </summary>
        private static bool IsSigned(WebExchange exchange, string consumerSecret, string tokenSecret)
        {
            string url = exchange.Url;
            int question = url.IndexOf('?');
            string signature = null;
            string method = null;
            List<string[]> parameters = new List<string[]>();
            foreach (string pair in (question < 0 ? string.Empty : url.Substring(question + 1)).Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int equals = pair.IndexOf('=');
                string name = Decode(equals < 0 ? pair : pair.Substring(0, equals));
                string value = equals < 0 ? string.Empty : Decode(pair.Substring(equals + 1));
                if (name == "oauth_signature")
                    signature = value;
                else
                    parameters.Add(new string[] { Encode(name), Encode(value) });
                if (name == "oauth_signature_method")
                    method = value;
            }
            if (signature == null)
                return false;
            parameters.Sort(delegate(string[] a, string[] b)
            {
                int byName = string.CompareOrdinal(a[0], b[0]);
                return byName != 0 ? byName : string.CompareOrdinal(a[1], b[1]);
            });
            StringBuilder normalized = new StringBuilder();
            foreach (string[] parameter in parameters)
                normalized.Append(normalized.Length > 0 ? "&" : string.Empty).Append(parameter[0]).Append('=').Append(parameter[1]);

            string baseUrl = url.Substring(0, question < 0 ? url.Length : question);
            string baseString = exchange.Method + "&" + Encode(baseUrl) + "&" + Encode(normalized.ToString());
            string key = Encode(consumerSecret) + "&" + Encode(tokenSecret);
            byte[] data = Encoding.ASCII.GetBytes(baseString);
            string expected;
            if (method == "PLAINTEXT")
                expected = key;
            else if (method == "HMAC-SHA1")
                using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(key)))
                    expected = Convert.ToBase64String(hmac.ComputeHash(data));
            else if (method == "SHA1")
                using (SHA1 sha1 = SHA1.Create())
                    expected = Convert.ToBase64String(sha1.ComputeHash(data));
            else
                return false;
            return expected == signature;
        }

        private static string Encode(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                if (b < 128 && Unreserved.IndexOf((char)b) >= 0)
                    sb.Append((char)b);
                else
                    sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        private static string Decode(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }
    }
}
