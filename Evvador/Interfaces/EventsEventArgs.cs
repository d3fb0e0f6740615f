/*
 * Carries a single IEventEntity to IEventsObserver.EventUpdated. It is stored as given and can be
 * replaced through the EventEntity setter.
 */
namespace Evvador.Interfaces
{
    using System;

    public class EventsEventArgs : EventArgs
    {
        private IEventEntity m_event;

        public EventsEventArgs(IEventEntity evt)
        {
            m_event = evt;
        }

        #region Properties
        public IEventEntity EventEntity
        {
            get { return m_event; }
            set { m_event = value; }
        } 
        #endregion
    }
}
