/*
 * Carries one change from a location source to ILocationObserver.LocationChanged. Each constructor
 * fills exactly one data field and sets Target to the matching LocationChangedItem. Target has no
 * setter, so handlers switch on it to know which property holds real data. The other properties
 * keep defaults such as null, 0, Stopped or Unknown.
 */
namespace Evvador.Interfaces
{
    using System;

    public class LocationChangedEventArgs : System.EventArgs
    {
        private ILocation m_location;
        private double m_speed;
        private double m_bearing;
        private string m_deviceName;
        private GpsDeviceState m_deviceState;
        private LocationChangedItem m_changeTarget;
        private GpsFixState m_fixState;

        #region Constructors
        /// <summary>
        /// Passing a bare null literal does not compile, since it fits both this overload and the
        /// string one. Cast it to ILocation or string.
        /// </summary>
        public LocationChangedEventArgs(ILocation location)
        {
            m_location = location;
            m_changeTarget = LocationChangedItem.Location;
        }

        /// <summary>
        /// Sets Target to Speed; the two-argument overload gives the same result when it is passed
        /// LocationChangedItem.Speed.
        /// </summary>
        public LocationChangedEventArgs(double speed)
        {
            m_speed = speed;
            m_changeTarget = LocationChangedItem.Speed;
        }

        /// <summary>
        /// Bearing is a double like Speed, so this constructor is told which of the two it carries.
        /// </summary>
        public LocationChangedEventArgs(LocationChangedItem target, double value)
        {
            // Any target other than Bearing stores the value in Speed, yet Target keeps the value
            // passed. For example, (Bearing, 270.0) gives Bearing 270, Speed 0 and Target Bearing.
            if (target == LocationChangedItem.Bearing)
                m_bearing = value;
            else
                m_speed = value;
            m_changeTarget = target;
        }

        public LocationChangedEventArgs(string deviceName)
        {
            m_deviceName = deviceName;
            m_changeTarget = LocationChangedItem.DeviceName;
        }

        public LocationChangedEventArgs(GpsDeviceState state)
        {
            m_deviceState = state;
            m_changeTarget = LocationChangedItem.State;
        }

        public LocationChangedEventArgs(GpsFixState fix)
        {
            m_fixState = fix;
            m_changeTarget = LocationChangedItem.Fix;
        }
        #endregion

        #region Properties
        public LocationChangedItem Target
        {
            get { return m_changeTarget; }
        }

        public ILocation Location
        {
            get { return m_location; }
            set { m_location = value; }
        }

        public double Speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }

        public double Bearing
        {
            get { return m_bearing; }
            set { m_bearing = value; }
        }

        public string DeviceName
        {
            get { return m_deviceName; }
            set { m_deviceName = value; }
        }

        public GpsDeviceState DeviceState
        {
            get { return m_deviceState; }
            set { m_deviceState = value; }
        }

        public GpsFixState FixState
        {
            get { return m_fixState; }
            set { m_fixState = value; }
        } 
        #endregion      
    }
}
