using Evvador.Interfaces;

namespace Evvador
{
    /// <summary>
    /// Username and password sign-in. Empty is the shared instance of a service that needs none.
    /// </summary>
    public class StandardAuthenticationInfo : IAuthenticationInfo
    {
        private string m_username = string.Empty;
        private string m_password = string.Empty;
        private SignatureTypes m_signatureType;

        private static readonly StandardAuthenticationInfo m_empty = new StandardAuthenticationInfo();

        public static StandardAuthenticationInfo Empty
        {
            get { return m_empty; }
        }

        public string Username
        {
            get { return m_username; }
            set { m_username = value; }
        }

        public string Password
        {
            get { return m_password; }
            set { m_password = value; }
        }

        public SignatureTypes SignatureType
        {
            get { return m_signatureType; }
            set { m_signatureType = value; }
        }
    }

    /// <summary>
    /// Sends username and password in the query string; SignatureType SHA1 hashes the password.
    /// </summary>
    public class QueryStringAuthentication : StandardAuthenticationInfo
    {
    }

    /// <summary>
    /// Sends username and password in a Basic Authorization header.
    /// </summary>
    public class ChallengeResponseAuthentication : StandardAuthenticationInfo
    {
    }

    public class UserInfo : IUserInfo
    {
        private string m_username;
        private string m_password;

        public UserInfo(string username, string password)
        {
            m_username = username;
            m_password = password;
        }

        public string Username
        {
            get { return m_username; }
            set { m_username = value; }
        }

        public string Password
        {
            get { return m_password; }
            set { m_password = value; }
        }
    }
}
