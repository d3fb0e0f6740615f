/*
 * Carries one kind of web service result to IWebServiceScheduleObserver: contacts, events,
 * geotags, a boolean result with a message, an exception with a message, or version info. Each
 * constructor sets only the field or pair of fields it takes.
 */
namespace Evvador.Interfaces
{
    using System;
    using System.Collections.Generic;

    public class WebServiceEventArgs : System.EventArgs
    {
        /// <summary>
        /// The three lists start empty, and field initializers run before any constructor body, so
        /// lists a constructor does not replace are empty rather than null. For example, new
        /// WebServiceEventArgs(true, "ok") leaves Contacts, Tags and Events empty, while Exception
        /// and VersionInfo are null.
        /// </summary>
        private IList<IPerson> m_contacts = new List<IPerson>();
        private IList<IGeoTag> m_tags = new List<IGeoTag>();
        private IList<IEventEntity> m_events = new List<IEventEntity>();
        private bool m_boolResult;
        private Exception m_exception;
        private string m_message;
        private IVersionInfo m_versionInfo;

        /// <summary>
        /// A bare null argument matches several of the list and IVersionInfo overloads and does not
        /// compile without a cast. A cast null replaces the empty list with null.
        /// </summary>
        public WebServiceEventArgs(IList<IPerson> contacts)
        {
            m_contacts = contacts;
        }

        public WebServiceEventArgs(IList<IEventEntity> events)
        {
            m_events = events;
        }

        public WebServiceEventArgs(IList<IGeoTag> tags)
        {
            m_tags = tags;
        }

        public WebServiceEventArgs(bool boolResult, string message)
        {
            m_boolResult = boolResult;
            m_message = message;
        }

        public WebServiceEventArgs(Exception ex, string message)
        {
            m_exception = ex;
            m_message = message;
        }

        public WebServiceEventArgs(IVersionInfo versionInfo)
        {
            m_versionInfo = versionInfo;
        }

        #region Properties
        public IList<IPerson> Contacts
        {
            get { return m_contacts; }
            set { m_contacts = value; }
        }

        public bool BoolResult
        {
            get { return m_boolResult; }
            set { m_boolResult = value; }
        }

        public Exception Exception
        {
            get { return m_exception; }
            set { m_exception = value; }
        }

        public string Message
        {
            get { return m_message; }
            set { m_message = value; }
        }

        public IList<IEventEntity> Events
        {
            get { return m_events; }
            set { m_events = value; }
        }

        public IList<IGeoTag> Tags
        {
            get { return m_tags; }
            set { m_tags = value; }
        }

        public IVersionInfo VersionInfo
        {
            get { return m_versionInfo; }
            set { m_versionInfo = value; }
        } 
        #endregion
    }
}
