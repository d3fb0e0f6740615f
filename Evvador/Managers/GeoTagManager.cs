using System;
using System.Collections.Generic;
using Evvador.Interfaces;

namespace Evvador.Managers
{
    /// <summary>
    /// Keeps the geotags that the web services return, one per ID, as ContactManager keeps
    /// contacts.
    /// </summary>
    public class GeoTagManager : IWebServiceScheduleObserver, IDisposable
    {
        ThreadSafeDictionary<string, IGeoTag> m_tags = new ThreadSafeDictionary<string, IGeoTag>();
        IPublisher<IWebServiceScheduleObserver> m_webServicePublisher;

        public GeoTagManager() : this(IoC.Resolve<IPublisher<IWebServiceScheduleObserver>>())
        {
        }

        public GeoTagManager(IPublisher<IWebServiceScheduleObserver> webServicePublisher)
        {
            m_webServicePublisher = webServicePublisher;
            m_webServicePublisher.AddObserver(this);
        }

        public void Dispose()
        {
            m_webServicePublisher.RemoveObserver(this);
        }

        public void WebServiceInvoked(object sender, WebServiceEventArgs e)
        {
            // A tag served again replaces the one kept under its ID.
            foreach (IGeoTag tag in e.Tags)
                m_tags[tag.ID] = tag;
        }

        public void WebServiceException(object sender, WebServiceEventArgs e)
        {
        }

        /// <summary>
        /// The tags whose title starts with the finder's NameStartsWith and that have not expired.
        /// </summary>
        public IEnumerable<IGeoTag> FindTags(GeoTagFinder finder)
        {
            // A copy, because the web services add tags on other threads while the map draws.
            List<IGeoTag> tags;
            lock (m_tags.SyncRoot)
                tags = new List<IGeoTag>(m_tags.Values);
            foreach (IGeoTag tag in tags)
            {
                if (tag.Expires > DateTime.MinValue && tag.Expires < DateTime.Now)
                    continue;
                if (tag.Title.StartsWith(finder.NameStartsWith))
                    yield return tag;
            }
        }
    }
}
