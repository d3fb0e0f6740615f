/*
 * Plain holder for OAuth credentials and endpoints: access token and secret, consumer key and
 * secret, API and authorize URLs, and the signature type. It implements IAuthenticationInfo with
 * no logic of its own.
 */
using Evvador.Interfaces;

namespace Evvador
{
    public class OAuthAuthenticationInfo : IAuthenticationInfo
    {
        /// <summary>
        /// Every string starts empty rather than null, though any setter will store a null it is
        /// given.
        /// </summary>
        string m_token = string.Empty;
        string m_secret = string.Empty;
        string m_consumerkey = string.Empty;
        string m_consumersecret = string.Empty;
        string m_apiUrl = string.Empty;
        string m_authorizeUrl = string.Empty;
        /// <summary>
        /// Not initialised, so it holds the SignatureTypes value backed by zero until set.
        /// </summary>
        SignatureTypes m_signatureType;

        public string Token
        {
            get
            {
                return m_token;
            }
            set
            {
                m_token = value;
            }
        }

        public string Secret
        {
            get
            {
                return m_secret;
            }
            set
            {
                m_secret = value;
            }
        }

        /// <summary>
        /// Consumerkey and Consumersecret are the OAuth consumer pair, kept apart from the Token
        /// and Secret pair above.
        /// </summary>
        public string Consumerkey
        {
            get
            {
                return m_consumerkey;
            }
            set
            {
                m_consumerkey = value;
            }
        }

        public string Consumersecret
        {
            get
            {
                return m_consumersecret;
            }
            set
            {
                m_consumersecret = value;
            }
        }

        public string ApiUrl
        {
            get
            {
                return m_apiUrl;
            }
            set
            {
                m_apiUrl = value;
            }
        }

        public string AuthorizeUrl
        {
            get
            {
                return m_authorizeUrl;
            }
            set
            {
                m_authorizeUrl = value;
            }
        }

        public SignatureTypes SignatureType
        {
            get
            {
                return m_signatureType;
            }
            set
            {
                m_signatureType = value;
            }
        }
    }
}
