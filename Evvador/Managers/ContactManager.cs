/*
 * Sits on the web service scheduler: it subscribes in its constructor, receives contact lists on
 * each invocation and keeps a cache keyed by name. ContactUpdated fires only for new names or for
 * contacts that differ from the cached entry. Observers join through AddObserver. FindContacts
 * filters the cache by bounding box, observation age and name prefix. Dispose drops all observers
 * and unsubscribes from the scheduler.
 */
using System;
using System.Collections.Generic;
using Evvador.Interfaces;

namespace Evvador.Managers
{
    /// <summary>
    /// This class sits between the WebService (csv) and the user of the ContactObserver,
    /// ensuring duplicates are not emitted via ContactEventHandler
    /// </summary>
	public class ContactManager : IPublisher<IContactObserver>, IWebServiceScheduleObserver, IDisposable
    {
        #region public members
        public event ContactEventHandler ContactUpdated;
        #endregion

        #region private members
		ThreadSafeDictionary<string, IPerson> m_contacts = new ThreadSafeDictionary<string, IPerson>();
        IPublisher<IWebServiceScheduleObserver> m_webServicePublisher;
        #endregion

		#region ctor
        public ContactManager():this(IoC.Resolve<IPublisher<IWebServiceScheduleObserver>>())
		{
		}

		public ContactManager(IPublisher<IWebServiceScheduleObserver> webServicePublisher)
		{
			m_webServicePublisher = webServicePublisher;
            // Registering here means results start arriving as soon as the manager is constructed,
            // and they keep arriving until Dispose is called.
            m_webServicePublisher.AddObserver(this);
		}
		#endregion


		#region IDisposable Members
		public void Dispose()
		{
			ContactUpdated = null;
			m_webServicePublisher.RemoveObserver(this);
		}
		#endregion

		#region IPublisher<IContactObserver> Members

		public void AddObserver(IContactObserver observer)
		{
			ContactUpdated +=new ContactEventHandler(observer.ContactUpdated);
		}

		public void RemoveObserver(IContactObserver observer)
		{
			// Removing works with a freshly built delegate because delegates on the same target
			// and method compare equal.
			ContactUpdated -= new ContactEventHandler(observer.ContactUpdated);
		}

		protected virtual void OnContactUpdated(ContactEventArgs e)
		{
			if (ContactUpdated != null)
				ContactUpdated(this, e);
		}

		#endregion

		#region IWebServiceScheduleObserver Members

		public void WebServiceInvoked(object sender, WebServiceEventArgs e)
		{
			// An empty list does nothing; e.Contacts must not be null, or Count throws.
			if (e.Contacts.Count > 0)
				EnsureContacts(e.Contacts);
		}

		public void WebServiceException(object sender, WebServiceEventArgs e)
		{
		}

		#endregion

		private void EnsureContacts(IList<IPerson> contacts)
		{
			foreach (IPerson p in contacts)
			{
				// Name is the key, so two people with the same name share one entry.
				if (!m_contacts.ContainsKey(p.Name))
				{
					m_contacts.Add(p.Name, p);
					OnContactUpdated(new ContactEventArgs(p));
				}
				else
				{
					IPerson foundContact = m_contacts[p.Name];
					// A known name raises an event only when Equals reports a difference. Then
					// only LastKnownLocation is copied onto the cached object, and observers
					// receive that cached instance, not the incoming one.
					if (!foundContact.Equals(p))
					{
						foundContact.LastKnownLocation = p.LastKnownLocation;
						OnContactUpdated(new ContactEventArgs(foundContact));
					}
				}
			}
		}

		/// <summary>
		/// Runs lazily as an iterator: nothing is filtered until the caller enumerates the result.
		/// </summary>
		public IEnumerable<IPerson> FindContacts(ContactFinder finder)
		{
			foreach (var pair in m_contacts)
			{
				// Each active criterion narrows the result with AND. With no box, a zero age and
				// an empty prefix, every cached contact is returned.
				bool isWithinFilter = true;

				if (finder.BoundaryBox != null)
					isWithinFilter &= GeoPositionCalculator.IsCoordinateWithinBoundingBox(pair.Value.LastKnownLocation.Coordinate, finder.BoundaryBox);

				// With an ObservedDateAge of 10 minutes, this keeps contacts last seen less than
				// 10 minutes ago by the local clock.
				if (finder.ObservedDateAge != TimeSpan.Zero)
                    isWithinFilter &= (DateTime.Now.Subtract(pair.Value.LastKnownLocation.Date) < finder.ObservedDateAge);

                // The prefix match uses string.StartsWith, which is case-sensitive and
                // culture-aware.
                if (finder.NameStartsWith != string.Empty)
					isWithinFilter &= pair.Value.Name.StartsWith(finder.NameStartsWith);

                if (isWithinFilter) 
					yield return pair.Value;
			}
		}

	} // ContactManager
} // namespace
