// Stand-in for the GeoFramework GPS library: GPS device detection. Detect scans the serial ports
// COM0..MaximumSerialPortToScan on a background thread for one sending NMEA data, raises
// DeviceDetected for each one found and DeviceDetectionCompleted at the end.
using System;
using System.Threading;
using GeoFramework.IO.Serial;

namespace GeoFramework.IO
{
    public static class Devices
    {
        private static readonly object m_sync = new object();
        private static int m_maximumSerialPortToScan = (int)CommunicationPort.COM20;
        private static Thread m_thread;
        private static DetectionRun m_run;

        public static event DeviceEventHandler DeviceDetected;
        public static event EventHandler DeviceDetectionCompleted;

        /// <summary>
        /// The highest port number Detect tries (0 to 20).
        /// </summary>
        public static int MaximumSerialPortToScan
        {
            get { lock (m_sync) { return m_maximumSerialPortToScan; } }
            set
            {
                if (value < 0 || value > (int)CommunicationPort.COM20)
                    throw new ArgumentOutOfRangeException("value", "The highest serial port is COM20.");
                lock (m_sync)
                {
                    m_maximumSerialPortToScan = value;
                }
            }
        }

        public static bool IsDetectionInProgress
        {
            get { lock (m_sync) { return m_run != null; } }
        }

        /// <summary>
        /// Starts detection on a background thread and returns at once. Does nothing while a
        /// detection is already in progress.
        /// </summary>
        public static void Detect()
        {
            lock (m_sync)
            {
                if (m_run != null)
                    return;
                m_run = new DetectionRun(m_maximumSerialPortToScan);
                m_thread = new Thread(DetectLoop);
                m_thread.IsBackground = true;
                m_thread.Name = "GPS device detection";
                m_thread.Start(m_run);
            }
        }

        /// <summary>
        /// Stops the detection in progress and waits for it to end. A cancelled detection does
        /// not raise DeviceDetectionCompleted.
        /// </summary>
        public static void CancelDetection()
        {
            Thread thread;
            lock (m_sync)
            {
                if (m_run == null)
                    return;
                m_run.Cancelled = true;
                m_run = null;
                thread = m_thread;
                m_thread = null;
            }
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
        }

        private class DetectionRun
        {
            public readonly int MaximumPort;
            public volatile bool Cancelled;

            public DetectionRun(int maximumPort)
            {
                MaximumPort = maximumPort;
            }
        }

        private static void DetectLoop(object state)
        {
            DetectionRun run = (DetectionRun)state;
            for (int port = 0; port <= run.MaximumPort && !run.Cancelled; port++)
            {
                SerialDevice device = SerialDevice.Probe((CommunicationPort)port, delegate { return run.Cancelled; });
                if (device != null && !run.Cancelled)
                {
                    DeviceEventHandler detected = DeviceDetected;
                    if (detected != null)
                        detected(null, new DeviceEventArgs(device));
                }
            }

            lock (m_sync)
            {
                if (run.Cancelled)
                    return;
                // Cleared before the event, so a handler may start another detection.
                m_run = null;
                m_thread = null;
            }
            EventHandler completed = DeviceDetectionCompleted;
            if (completed != null)
                completed(null, EventArgs.Empty);
        }
    }
}
