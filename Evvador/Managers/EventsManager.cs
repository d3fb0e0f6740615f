/*
 * Collects event entities returned by web service calls and tells observers about them. The
 * constructor subscribes this manager to the web service publisher. WebServiceInvoked stores
 * events by name in a dictionary and raises EventUpdated for each one, and FindEvents filters the
 * stored set. Observers join or leave through AddObserver and RemoveObserver.
 */
using System.Collections.Generic;

using Evvador.Interfaces;

namespace Evvador.Managers
{
	public class EventsManager : IPublisher<IEventsObserver>, IWebServiceScheduleObserver
	{
        private IDictionary<string, IEventEntity> m_events = new Dictionary<string, IEventEntity>();
        private IPublisher<IWebServiceScheduleObserver> m_webServicePublisher;

        public event EventsEventHandler EventUpdated;

        public EventsManager(IPublisher<IWebServiceScheduleObserver> webServicePublisher)
        {
            m_webServicePublisher = webServicePublisher;
            m_webServicePublisher.AddObserver(this);
        }
		
        #region IPublisher<IEventsObserver> Members

        public void AddObserver(IEventsObserver observer)
        {
            EventUpdated += new EventsEventHandler(observer.EventUpdated);
        }

        public void RemoveObserver(IEventsObserver observer)
        {
            // Removal works because delegates built from the same object and method compare equal.
            EventUpdated -= new EventsEventHandler(observer.EventUpdated);
        }

        #endregion

        protected virtual void OnEventUpdated(EventsEventArgs e)
        {
            if (EventUpdated != null)
                this.EventUpdated(this, e);
        }

        #region IWebServiceScheduleObserver Members

        public void WebServiceInvoked(object sender, WebServiceEventArgs e)
        {
            if (e.Events.Count > 0)
                AddOrUpdateEvents(e.Events);
        }

        public void WebServiceException(object sender, WebServiceEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// The first event with a given name is stored and announced. Later events with that name
        /// leave the stored entity in place, and the stored entity is announced again.
        /// </summary>
        private void AddOrUpdateEvents(IList<IEventEntity> events)
        {
            foreach (IEventEntity evt in events)
            {
                if (!m_events.ContainsKey(evt.Name))
                {
                    m_events.Add(evt.Name, evt);
                    OnEventUpdated(new EventsEventArgs(evt));
                }
                else
                {
                    IEventEntity storedEvent = m_events[evt.Name];
                    OnEventUpdated(new EventsEventArgs(storedEvent));
                }
            }
        }

        /// <summary>
        /// The filter runs lazily, as the result is enumerated. Adding events during enumeration
        /// makes the dictionary enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerable<IEventEntity> FindEvents(EventFinder finder)
        {
            foreach (KeyValuePair<string, IEventEntity> entry in m_events)
            {
                if (finder(entry.Value))
                    yield return entry.Value;
            }
        }
    }
}
