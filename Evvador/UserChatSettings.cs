/*
 * Holds a chat server and user name with a null-object form. Empty returns
 * NullUserChatSettings.Instance, and IsNull is a type test that is true only for
 * NullUserChatSettings instances.
 */
using Evvador.Interfaces;
using Evvador.Nullables;

namespace Evvador
{
    public class UserChatSettings : IUserChatSettings, INullable
    {
        string m_server;
        string m_username;

        /// <summary>
        /// Both values are stored as given; null and empty strings are accepted.
        /// </summary>
        public UserChatSettings(string server, string username)
        {
            m_server = server;
            m_username = username;
        }
        
        #region IUserChatSettings Members

        public string Server
        {
            get { return m_server; }
            set { m_server = value; }
        }

        public string Username
        {
            get { return m_username; }
            set { m_username = value; }
        }

        #endregion

        #region IFriendlyEmpty Members

        public static IUserChatSettings Empty 
        {
            get { return NullUserChatSettings.Instance; }
        }

        #endregion

        #region INullable Members

        public bool IsNull
        {
            get { return this is NullUserChatSettings; }
        }

        #endregion
    }
}
