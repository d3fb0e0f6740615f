using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Evvador.Interfaces;

namespace Evvador
{
    /// <summary>
    /// OAuth 1.0 consumer: request and access tokens from the service's ApiUrl + "request_token" and
    /// + "access_token" (POST, signed in the query string; the answer is
    /// oauth_token=...&amp;oauth_token_secret=...), and URLs signed with the consumer and token
    /// secrets. A token request the service refuses gives a token whose IsNull is true.
    /// </summary>
    public class OAuth
    {
        private const string Unreserved = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-._~";

        public OAuth()
        {
        }

        public OAuthToken GetRequestToken(OAuthAuthenticationInfo info)
        {
            return GetToken(info, "request_token", string.Empty, string.Empty);
        }

        public OAuthToken GetAccessToken(OAuthAuthenticationInfo info, OAuthToken requestToken)
        {
            return GetToken(info, "access_token", requestToken.Token, requestToken.Secret);
        }

        private OAuthToken GetToken(OAuthAuthenticationInfo info, string endpoint, string token, string tokenSecret)
        {
            string url = GetUrl(info.ApiUrl + endpoint, info.Consumerkey, info.Consumersecret, "POST", token, tokenSecret, info.SignatureType);
            try
            {
                IHttpHandler handler = new StandardHttpHandler();
                return handler.GetResponse<OAuthToken>(new HttpRequestInfo(url, HttpMethod.Post), new TokenDeserializer());
            }
            catch (WebException)
            {
                return OAuthToken.Empty;
            }
        }

        /// <summary>
        /// The url with oauth_consumer_key, oauth_nonce, oauth_signature_method, oauth_timestamp,
        /// oauth_token (when there is one), oauth_version and oauth_signature added to its query.
        /// The signature covers the method, the url without its query and every query parameter,
        /// keyed with the encoded consumer secret and token secret joined by '&amp;'.
        /// </summary>
        public string GetUrl(string url, string consumerKey, string consumerSecret, string httpMethod, string token, string tokenSecret, SignatureTypes signatureType)
        {
            int question = url.IndexOf('?');
            List<KeyValuePair<string, string>> parameters = ParseQuery(question < 0 ? string.Empty : url.Substring(question + 1));

            List<KeyValuePair<string, string>> oauth = new List<KeyValuePair<string, string>>();
            oauth.Add(new KeyValuePair<string, string>("oauth_consumer_key", consumerKey));
            oauth.Add(new KeyValuePair<string, string>("oauth_nonce", Guid.NewGuid().ToString("N")));
            oauth.Add(new KeyValuePair<string, string>("oauth_signature_method", signatureType == SignatureTypes.HMACSHA1 ? "HMAC-SHA1" : signatureType.ToString().ToUpperInvariant()));
            oauth.Add(new KeyValuePair<string, string>("oauth_timestamp", ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds).ToString(CultureInfo.InvariantCulture)));
            if (!string.IsNullOrEmpty(token))
            {
                oauth.Add(new KeyValuePair<string, string>("oauth_token", token));
            }
            oauth.Add(new KeyValuePair<string, string>("oauth_version", "1.0"));
            parameters.AddRange(oauth);

            // Parameters are sorted by encoded name, then encoded value.
            List<KeyValuePair<string, string>> encoded = new List<KeyValuePair<string, string>>();
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                encoded.Add(new KeyValuePair<string, string>(Encode(parameter.Key), Encode(parameter.Value)));
            }
            encoded.Sort(delegate(KeyValuePair<string, string> a, KeyValuePair<string, string> b)
            {
                int byName = string.CompareOrdinal(a.Key, b.Key);
                return byName != 0 ? byName : string.CompareOrdinal(a.Value, b.Value);
            });
            StringBuilder normalized = new StringBuilder();
            foreach (KeyValuePair<string, string> parameter in encoded)
            {
                normalized.AppendFormat("{0}{1}={2}", normalized.Length > 0 ? "&" : string.Empty, parameter.Key, parameter.Value);
            }

            Uri uri = new Uri(question < 0 ? url : url.Substring(0, question));
            string baseUrl = string.Format("{0}://{1}{2}{3}", uri.Scheme, uri.Host, uri.IsDefaultPort ? string.Empty : ":" + uri.Port, uri.AbsolutePath);
            string baseString = string.Format("{0}&{1}&{2}", httpMethod.ToUpperInvariant(), Encode(baseUrl), Encode(normalized.ToString()));
            string key = Encode(consumerSecret) + "&" + Encode(tokenSecret);
            string signature = IoC.Resolve<IHashProvider>().ComputeHash(signatureType, Encoding.ASCII.GetBytes(key), baseString);

            StringBuilder signed = new StringBuilder(url);
            signed.Append(question < 0 ? "?" : "&");
            foreach (KeyValuePair<string, string> parameter in oauth)
            {
                signed.AppendFormat("{0}={1}&", parameter.Key, Encode(parameter.Value));
            }
            signed.Append("oauth_signature=").Append(Encode(signature));
            return signed.ToString();
        }

        /// <summary>
        /// RFC 3986 percent-encoding of the UTF-8 bytes: all but the unreserved characters.
        /// </summary>
        private static string Encode(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                if (b < 128 && Unreserved.IndexOf((char)b) >= 0)
                {
                    sb.Append((char)b);
                }
                else
                {
                    sb.Append('%').Append(b.ToString("X2"));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The name=value pairs of a query string or form, decoded ('+' is a space).
        /// </summary>
        private static List<KeyValuePair<string, string>> ParseQuery(string query)
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            foreach (string pair in query.Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                int equals = pair.IndexOf('=');
                string name = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                pairs.Add(new KeyValuePair<string, string>(Uri.UnescapeDataString(name.Replace('+', ' ')), Uri.UnescapeDataString(value.Replace('+', ' '))));
            }
            return pairs;
        }

        /// <summary>
        /// Reads the oauth_token and oauth_token_secret of a token answer.
        /// </summary>
        private class TokenDeserializer : IStreamDeserializer
        {
            public object Deserialize(Stream stream)
            {
                string token = string.Empty;
                string secret = string.Empty;
                foreach (KeyValuePair<string, string> pair in ParseQuery(new StreamReader(stream).ReadToEnd().Trim()))
                {
                    if (pair.Key == "oauth_token")
                    {
                        token = pair.Value;
                    }
                    else if (pair.Key == "oauth_token_secret")
                    {
                        secret = pair.Value;
                    }
                }
                return new OAuthToken(token, secret);
            }
        }
    }

    public class OAuthToken
    {
        private string m_token;
        private string m_secret;

        public OAuthToken(string token, string secret)
        {
            m_token = token;
            m_secret = secret;
        }

        public static OAuthToken Empty
        {
            get { return new OAuthToken(string.Empty, string.Empty); }
        }

        public string Token
        {
            get { return m_token; }
        }

        public string Secret
        {
            get { return m_secret; }
        }

        public bool IsNull
        {
            get { return string.IsNullOrEmpty(m_token); }
        }
    }
}
