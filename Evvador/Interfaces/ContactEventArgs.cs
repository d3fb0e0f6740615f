/*
 * Carries one IPerson to IContactObserver.ContactUpdated and ITrackingObserver.TrackingStarted.
 * Person is settable, so a handler may swap the carried contact.
 */
namespace Evvador.Interfaces
{
    using System;

    public class ContactEventArgs : System.EventArgs
    {
        private IPerson m_person;

        public ContactEventArgs(IPerson person)
        {
            m_person = person;
        }

        #region Properties

        public IPerson Person
        {
            get { return m_person; }
            set { m_person = value; }
        } 
        #endregion
    }
}
