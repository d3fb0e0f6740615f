/*
 * Holds two SMS settings, whether the interceptor is enabled and a passphrase, as plain read-write
 * properties that default to false and null.
 */
using Evvador.Interfaces;

namespace Evvador
{
	public class SmsSettings : ISmsSettings
	{        
        private bool m_isInterceptorEnabled;
        private string m_passphrase;

        public bool IsInterceptorEnabled
        {
            get
            {
                return m_isInterceptorEnabled;
            }
            set
            {
                m_isInterceptorEnabled = value;
            }
        }

        public string Passphrase
        {
            get
            {
                return m_passphrase;
            }
            set
            {
                m_passphrase = value;
            }
        }
	}
}
