/*
 * Configures the GPS location engine through a validating screen. The constructor registers with
 * the location engine and Dispose unregisters. Initialize fills the COM port and baud rate lists,
 * presets the screen from the engine's current settings, and starts device detection; each device
 * name found later arrives through LocationChanged and is added to the screen. Save checks the
 * fields required by the chosen mode, builds new settings, and applies them to both the engine and
 * the published config before closing.
 */
using System;
using System.Collections.Generic;
using Evvador.Interfaces;
using Evvador.Gps;
using Evvador.Presenters.Interfaces;

namespace Evvador.Presenters
{
	public class GpsConfigScreenPresenter : ValidationPresenter<IGpsConfigScreen>, IGpsConfigScreenObserver, ILocationObserver, IDisposable
	{
		#region Constructors
		public GpsConfigScreenPresenter( IGpsConfigScreen screen ) : base( screen )
		{
			// Registered here so that device names detected later reach LocationChanged; Dispose
			// must be called to remove the registration.
			m_locationEngine.AddObserver( this );
		}
		#endregion

		#region Destructors
		public new void Dispose()
		{
			m_locationEngine.RemoveObserver( this );
		}
		#endregion

		#region Public methods
        /// <summary>
        /// Finalizes intializing the view for binding.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            InitializeScreenControls();
            DetectGpsDevices();
        }

        private void InitializeScreenControls()
        {
            Dictionary<string, string> comports = new Dictionary<string, string>();
            // The empty key stands for no choice, which Validate rejects in manual mode.
            comports.Add( string.Empty, "-select-" );
            // Adds COM1 through COM32, each with the same key and display text.
            for( int index = 1, count = 32; index <= count; index++ )
            {
                string port = string.Format( "COM{0}", index );
                comports.Add( port, port );
            }
            m_screen.ComPorts = comports;

            Dictionary<string, string> bauds = new Dictionary<string, string>();
            bauds.Add( string.Empty, "-select-" );
            bauds.Add( "4800", "4800" );
            bauds.Add( "9600", "9600" );
            bauds.Add( "14400", "14400" );
            bauds.Add( "19200", "19200" );
            bauds.Add( "28800", "28800" );
            bauds.Add( "38400", "38400" );
            bauds.Add( "57600", "57600" );
            bauds.Add( "115200", "115200" );

            m_screen.BaudRates = bauds;

            // When the engine is not running, its settings are not read and the screen starts in
            // manual mode.
            if ( m_locationEngine.IsRunning )
            {
                //get some settings
                IGpsSettings settings = m_locationEngine.GpsSettings;
                // With a stored device name only the device is preselected; otherwise the stored
                // port and baud rate are shown.
                if( !string.IsNullOrEmpty( settings.DeviceName ) )
                {
                    m_screen.SelectedDevice = settings.DeviceName;
                }
                else
                {
                    m_screen.ComPort = settings.ComPort;
                    m_screen.BaudRate = settings.BaudRate;
                }

                //change the mode
                m_screen.Mode = string.IsNullOrEmpty( settings.DeviceName ) ? GpsMode.ManualConfig : GpsMode.AutoConfig;
            }
            else //manual
            {
                m_screen.Mode = GpsMode.ManualConfig;
            }
        }

        /// <summary>
        /// Detects all gsp devices and populates the view.  Must be called after initialization.
        /// </summary>
        public void DetectGpsDevices()
        {
            // Cleared first so that repeated detection does not keep names from earlier runs.
            m_screen.ClearDevices();
            m_locationEngine.Detect();
        }

        public void ConfigModeChanged()
        {
            m_screen.ChangeConfigMode( m_screen.Mode );
        }
        #endregion

        #region validation methods
        protected override List<string> Validate()
        {
            List<string> errors = new List<string>();
            // Each failing check adds one message, so manual mode with neither a port nor a rate
            // yields two messages.
            if ( m_screen.Mode == GpsMode.AutoConfig && m_screen.SelectedDevice.Equals( string.Empty ) )
            {
                errors.Add( "You must select a device from the list" );
            }
            if ( m_screen.Mode == GpsMode.ManualConfig )
            {
                if ( m_screen.ComPort.Equals( string.Empty ) )
                    errors.Add( "You must select a COM Port" );

                if ( m_screen.BaudRate.Equals( string.Empty ) )
                    errors.Add( "You must select a Baud rate" );
            }

            return errors;
        }

        public void Save()
        {
            if ( !IsValid() )
                return;

            // Built fresh, so fields the current mode does not set keep the defaults of a new
            // GpsSettings.
            IGpsSettings settings = new GpsSettings();
            if ( m_screen.Mode == GpsMode.AutoConfig )
            {
                settings.DeviceName = m_screen.SelectedDevice;
            }
            else if ( m_screen.Mode == GpsMode.ManualConfig )
            {
                settings.DeviceName = string.Empty;
                settings.BaudRate = m_screen.BaudRate;
                settings.ComPort = m_screen.ComPort;
            }
            else
            {
                // Any mode other than auto or manual turns GPS off.
                settings.Disabled = true;
            }

            try
            {
                // The engine is updated first; if it throws GpsDeviceException, the config is left
                // unchanged and the screen stays open showing the error.
                m_locationEngine.GpsSettings = settings;
                m_configPublisher.Config.GpsSettings = settings;
                m_screen.Close();
            }
            catch ( GpsDeviceException ex )
            {
                m_screen.ExceptionThrown( ex );
            }
        }

        public void Cancel()
        {
            m_screen.Close();
        }
        #endregion

        #region Location observer methods
        public void LocationChanged( object sender, LocationChangedEventArgs e )
        {
            // Only device-name notifications matter here; location updates are ignored.
            if( e.Target == LocationChangedItem.DeviceName )
            {
                m_screen.AddDevice( e.DeviceName );
            }
        }
        #endregion
    }
}
