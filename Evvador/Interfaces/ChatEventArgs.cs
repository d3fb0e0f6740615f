/*
 * Carries one piece of chat data to IChatObserver callbacks: a message, a presence value or a
 * roster item. Each constructor fills only its own field, and the other two keep their defaults:
 * null for the interface fields and NotSet for Presence. Handlers therefore tell the kind of data
 * by which field is set.
 */
namespace Evvador.Interfaces
{
    using System;

    public class ChatEventArgs : System.EventArgs
    {
        private IXmppMessageInfo m_messageInfo;
        private XmppPresenceShow m_presence;
        private IXmppRosterInfo m_rosterInfo;

        #region Constructors
        public ChatEventArgs(IXmppMessageInfo messageInfo)
        {
            this.MessageInfo = messageInfo;
        }

        public ChatEventArgs(XmppPresenceShow presence)
        {
            m_presence = presence;
        }

        public ChatEventArgs(IXmppRosterInfo rosterInfo)
        {
            m_rosterInfo = rosterInfo;
        }
        #endregion

        #region Properties
        public XmppPresenceShow Presence
        {
            get { return m_presence; }
            set { m_presence = value; }
        }

        public IXmppRosterInfo RosterInfo
        {
            get { return m_rosterInfo; }
            set { m_rosterInfo = value; }
        }

        public IXmppMessageInfo MessageInfo
        {
            get { return m_messageInfo; }
            set { m_messageInfo = value; }
        } 
        #endregion

    }
}
