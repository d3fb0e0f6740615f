/*
 * Carries a list of IPerson contacts to IWebServiceObserver.ContactsLoaded. The list is kept by
 * reference, so later edits to that list show through Contacts.
 */
namespace Evvador.Interfaces
{
    using System;
    using System.Collections.Generic;

    public class WebServiceContactsEventArgs : System.EventArgs
    {
        private IList<IPerson> m_contacts;

        #region Constructor

        public WebServiceContactsEventArgs(IList<IPerson> contacts)
        {
            this.Contacts = contacts;
        } 
        #endregion

        #region Properties
        public IList<IPerson> Contacts
        {
            get { return m_contacts; }
            set { m_contacts = value; }
        } 
        #endregion


    }
}
