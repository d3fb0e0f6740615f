using System;
using Evvador.Interfaces;

namespace Evvador
{
    /// <summary>
    /// OAuth 1.0 consumer: request and access tokens, and signed URLs.
    /// </summary>
    public class OAuth
    {
        public OAuth()
        {
        }

        public OAuthToken GetRequestToken(OAuthAuthenticationInfo info)
        {
            throw new NotImplementedException();
        }

        public OAuthToken GetAccessToken(OAuthAuthenticationInfo info, OAuthToken requestToken)
        {
            throw new NotImplementedException();
        }

        public string GetUrl(string url, string consumerKey, string consumerSecret, string httpMethod, string token, string tokenSecret, SignatureTypes signatureType)
        {
            throw new NotImplementedException();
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
