/*
 * Carries a single status string to IWebServiceObserver.StatusChanged. The text is stored as
 * given, with no checks, and can be replaced through the Status setter.
 */
namespace Evvador.Interfaces
{
    using System;

    public class WebServiceStatusEventArgs : System.EventArgs
    {
        private string m_status;

        #region Constructor
        public WebServiceStatusEventArgs(string status)
        {
            m_status = status;
        } 
        #endregion

        #region Properties

        public string Status
        {
            get { return m_status; }
            set { m_status = value; }
        } 
        #endregion

    }
}
