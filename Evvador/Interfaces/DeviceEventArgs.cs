/*
 * Carries a device name string for IGpsProvider.DeviceDetected. The constructor stores whatever it
 * is given, including null or an empty string.
 */
namespace Evvador.Interfaces
{
    using System;

    public class DeviceEventArgs : System.EventArgs
    {
        private string m_deviceName;

        public DeviceEventArgs(string deviceName)
        {
            m_deviceName = deviceName;
        }

        #region Properties
        public string DeviceName
        {
            get { return m_deviceName; }
            set { m_deviceName = value; }
        }
        #endregion
        
    }
}
