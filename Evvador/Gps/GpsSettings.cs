/*
 * Holds GPS connection settings and a shared null object. GpsSettings carries the device name, COM
 * port, baud rate, disabled flag and cell tower poll interval. NullGpsSettings is a single
 * private-constructor instance returned by Empty and recognised through IsNull.
 */
using Evvador.Nullables;
using Evvador.Interfaces;

namespace Evvador.Gps
{
	public class GpsSettings : IGpsSettings, INullable
	{
		private int m_cellTowerPollInterval = 60000;

		private string m_deviceName;
		public string DeviceName
		{
			get { return m_deviceName; }
			set { m_deviceName = value; }
		}

		private string m_comPort;
		public string ComPort
		{
			get { return m_comPort; }
			set { m_comPort = value; }
		}

		private string m_baudRate;
		public string BaudRate
		{
			get { return m_baudRate; }
			set { m_baudRate = value; }
		}

		private bool m_disabled;
		public bool Disabled
		{
			get { return m_disabled; }
			set { m_disabled = value; }
		}

		public bool IsConfigured
		{
			// Either a device name or a COM port counts as configured; a baud rate on its own does
			// not.
			get { return !string.IsNullOrEmpty(m_deviceName) || !string.IsNullOrEmpty(m_comPort); }
		}

		public int CellTowerPollInterval
		{
			get { return m_cellTowerPollInterval; }
			set { m_cellTowerPollInterval = value; }
		}

		public static IGpsSettings Empty { get { return NullGpsSettings.Instance; } }
		
		public override string ToString()
		{
			// A device name takes precedence. Otherwise COM3 at 4800 prints "com port: COM3, baud
			// rate: 4800", and unset values print as empty.
			if (!string.IsNullOrEmpty(DeviceName))
				return DeviceName;

			return string.Format("com port: {0}, baud rate: {1}", ComPort, BaudRate);
		}
        #region INullable Members

        public bool IsNull
        {
            // IsNull is a type test, not a flag, so only the NullGpsSettings singleton reports
            // true, while its fields keep the ordinary defaults.
            get { return this is NullGpsSettings; }
        }

        #endregion
    }

    internal class NullGpsSettings : GpsSettings
    {
        static NullGpsSettings m_instance;

        public static IGpsSettings Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// The static constructor creates the singleton before Instance is first read, so Instance
        /// never returns null.
        /// </summary>
        static NullGpsSettings()
        {
            m_instance = new NullGpsSettings();
        }

        private NullGpsSettings()
        {
        }
    }
}
