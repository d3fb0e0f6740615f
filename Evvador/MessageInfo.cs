/*
 * Holds a mutable message (body, subject, sender and a recipient list), and either constructor
 * seeds that list with exactly one recipient.
 */
using System.Collections.Generic;
using Evvador.Interfaces;

namespace Evvador
{
    public class MessageInfo : IMessageInfo
    {
        /// <summary>
        /// Chains to the three-argument constructor with an empty subject, so both forms fill the
        /// fields the same way and add the recipient.
        /// </summary>
        public MessageInfo(string body, string recipient) : this(body, string.Empty, recipient) { }

        private string m_body = string.Empty;
        private string m_subject = string.Empty;
        /// <summary>
        /// The initializer creates the list before either constructor body runs, so the
        /// constructor's Add has a list to work on; the Recipients setter can later swap in another
        /// list.
        /// </summary>
        private IList<string> m_recipients = new List<string>();
        private string m_from = string.Empty;

        public MessageInfo(string body, string subject, string recipient)
        {
            m_body = body;
            m_subject = subject;
            m_recipients.Add(recipient);
        }
        #region IMessageInfo Members

        public string Body
        {
            get
            {
                return m_body;
            }
            set
            {
                m_body = value;
            }
        }

        public string Subject
        {
            get
            {
                return m_subject;
            }
            set
            {
                m_subject = value;
            }
        }

        public IList<string> Recipients
        {
            get
            {
                return m_recipients;
            }
            set
            {
                m_recipients = value;
            }
        }

        public string From
        {
            get
            {
                return m_from;
            }
            set
            {
                m_from = value;
            }
        }

        #endregion
    }
}
