// Stand-in for the GeoFramework GPS library: a detected GPS device and the event that reports one.
using System;
using System.IO;

namespace GeoFramework.IO
{
    public abstract class Device
    {
        protected Device()
        {
        }

        /// <summary>
        /// A new stream to the device's hardware. It is opened when first used.
        /// </summary>
        public abstract Stream GetHardwareStream();

        /// <summary>
        /// The device's name, unique among the devices one detection finds.
        /// </summary>
        public abstract override string ToString();
    }

    public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);

    public class DeviceEventArgs : EventArgs
    {
        private Device m_device;

        public DeviceEventArgs(Device device)
        {
            m_device = device;
        }
        public Device Device { get { return m_device; } }
    }
}
