/*
 * Pairs a GpsDeviceState with a message string for IGpsProvider.DeviceStateChanged. Both come from
 * the single constructor and both have setters. The message is stored as given, so it may be null
 * or empty.
 */
namespace Evvador.Interfaces
{
    using System;

    public class StateEventArgs : System.EventArgs
    {
        private GpsDeviceState m_state;
        private string m_message;

        #region Constructor
        public StateEventArgs(GpsDeviceState state, string message)
        {
            m_state = state;
            this.Message = message;
        }
        #endregion

        #region Properties
        public GpsDeviceState State
        {
            get { return m_state; }
            set { m_state = value; }
        }

        public string Message
        {
            get { return m_message; }
            set { m_message = value; }
        } 
        #endregion

    }
}
