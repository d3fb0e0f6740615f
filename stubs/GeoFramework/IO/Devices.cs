// Stand-in for the GeoFramework GPS library: GPS device detection. There are no GPS devices here,
// so Detect finds none: it raises DeviceDetectionCompleted at once, on a pool thread as the
// library's background detection does, and never raises DeviceDetected.
using System;
using System.Threading;

namespace GeoFramework.IO
{
    public static class Devices
    {
#pragma warning disable 67
        public static event DeviceEventHandler DeviceDetected;
#pragma warning restore 67
        public static event EventHandler DeviceDetectionCompleted;

        public static int MaximumSerialPortToScan { get; set; }

        public static bool IsDetectionInProgress
        {
            get { return false; }
        }

        public static void Detect()
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                EventHandler completed = DeviceDetectionCompleted;
                if (completed != null)
                    completed(null, EventArgs.Empty);
            });
        }

        public static void CancelDetection()
        {
        }
    }
}
