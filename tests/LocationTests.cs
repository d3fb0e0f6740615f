/*
 * Checks how the location engine follows the serving cell, skips repeat lookups, handles empty or
 * failed answers, pauses, and refuses a GPS start; it also checks the GMM geocoder's reading of
 * the answers. Each engine test writes the cell to cell.txt in the EVVADOR_PHONE folder and starts
 * a LocationEngine whose settings arrive through FakePublisher with a 100 ms cell poll. Recorder
 * is both the engine's observer and its logger, so location events and logged exceptions land in
 * one place. Its WaitFor polls for about ten seconds and then asserts, so a slow or missing update
 * fails the test instead of hanging it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Evvador.Google;
using Evvador.Gps;
using Evvador.Interfaces;
using Evvador.Web;
using Xunit;

namespace Evvador.Tests
{
    // Shares the phone stand-in's folder (EVVADOR_PHONE) with SmsTests.
    [Collection("IoC")]
    public class LocationTests : IDisposable
    {
        /// <summary>
        /// Points at the local server on port 8103, which answers this path from files in the
        /// output's Data folder, so the GMM lookups here stay on 127.0.0.1.
        /// </summary>
        private const string GmmUrl = "http://127.0.0.1:8103/www.google.com/glm/mmap";
        /// <summary>
        /// Set only by tests that call StartWeb; Dispose stops it only when it was started.
        /// </summary>
        private WebServer m_web;
        private Recorder m_recorder = new Recorder();
        private FakePublisher m_publisher = new FakePublisher();

        public LocationTests()
        {
            // xUnit builds a new instance for each test, but the folder is created once per
            // process, so every test sees the same cell.txt.
            Phone.UseTemporaryFolder();
        }

        public void Dispose()
        {
            if (m_web != null)
                m_web.Stop();
        }

        private void StartWeb()
        {
            m_web = WebServer.Start(8103, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"));
        }

        /// <summary>
        /// The recorder is passed both as logger and as observer. The poll interval must be set
        /// before Publish, because Publish hands the settings to the config observers in a Load
        /// event.
        /// </summary>
        private LocationEngine StartEngine(ICellTowerInfoGeocoder geocoder, GpsSettings gps)
        {
            LocationEngine engine = new LocationEngine(m_publisher, geocoder, m_recorder, new GeoFrameworksGpsProvider());
            engine.AddObserver(m_recorder);
            gps.CellTowerPollInterval = 100;
            m_publisher.Publish(gps);
            return engine;
        }

        /// <summary>
        /// The whole file is replaced on each call, so the next poll sees only the newest cell;
        /// WriteCell(234, 15, 120, 4001) writes country=234, network=15, area=120 and cell=4001 on
        /// four lines.
        /// </summary>
        internal static void WriteCell(uint country, uint network, uint area, uint cell)
        {
            File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("EVVADOR_PHONE"), "cell.txt"),
                string.Format("country={0}\nnetwork={1}\narea={2}\ncell={3}\n", country, network, area, cell));
        }

        [Fact]
        public void ServingCellIsLookedUpAndTheLocationFollowsItsChanges()
        {
            StartWeb();
            // The first answer must place the cell at 47.6205, -122.3493; the rewrite below must
            // move the location to 51.5080, -0.1281 while the same engine keeps running.
            WriteCell(310, 410, 7033, 10102);
            using (LocationEngine engine = StartEngine(new GMMCellTowerInfoGeocoder(GmmUrl), new GpsSettings()))
            {
                // The cast confirms that the location came from a cell lookup and that it carries
                // the cell id that was written.
                CellTowerLocation first = (CellTowerLocation)m_recorder.WaitForLocation(47.6205);
                Assert.Equal(-122.3493, first.Coordinate.Longitude, 4);
                Assert.Equal(10102u, first.CellTowerInfo.CellID);

                WriteCell(234, 15, 120, 4001);
                Assert.Equal(-0.1281, m_recorder.WaitForLocation(51.5080).Coordinate.Longitude, 4);
            }
        }

        [Fact]
        public void SameCellIsRepublishedWithoutALookupAndAnUnknownOrFailedLookupKeepsTheLocation()
        {
            // Answers every lookup with 47.0, -122.0 unless Result or Fail is changed, and counts
            // each call.
            FakeGeocoder geocoder = new FakeGeocoder();
            WriteCell(310, 410, 7033, 10101);
            using (LocationEngine engine = StartEngine(geocoder, new GpsSettings()))
            {
                ILocation first = m_recorder.WaitForLocation(47.0);
                DateTime firstDate = first.Date;
                // Three events with still only one geocoder call show that an unchanged cell is
                // republished from the earlier answer, with a later date each time.
                m_recorder.WaitFor(delegate { return m_recorder.Events.Count >= 3; });
                Assert.Equal(1, geocoder.Calls);
                Assert.True(engine.Location.Date > firstDate);

                // An empty coordinate and then a thrown exception must both leave the first
                // location in place. The exception reaches the recorder's Errors list, which the
                // second wait looks for.
                geocoder.Result = Coordinate.Empty;
                WriteCell(999, 1, 1, 1);
                m_recorder.WaitFor(delegate { return geocoder.Calls == 2; });
                geocoder.Fail = true;
                WriteCell(999, 1, 1, 2);
                m_recorder.WaitFor(delegate { return m_recorder.Errors.Count > 0; });
                Assert.Same(first, engine.Location);
                Assert.Equal(47.0, engine.Location.Coordinate.Latitude);
            }
        }

        /// <summary>
        /// The first row must decode to latitude 47.4502; NaN in the other rows means the geocoder
        /// must return a coordinate whose IsNull is set.
        /// </summary>
        [Theory]
        [InlineData(310u, 260u, 11501u, 1234567u, 47.4502)]
        [InlineData(999u, 1u, 1u, 1u, double.NaN)]
        [InlineData(0u, 0u, 0u, 0u, double.NaN)]
        public void GmmGeocoderReadsTheCellServicesAnswer(uint country, uint network, uint area, uint cell, double latitude)
        {
            StartWeb();
            ICoordinate coordinate = new GMMCellTowerInfoGeocoder(GmmUrl).Geocode(new CellTowerInfo(country, network, area, cell));
            if (double.IsNaN(latitude))
                Assert.True(coordinate.IsNull);
            else
                Assert.Equal(latitude, coordinate.Latitude, 4);
        }

        [Fact]
        public void PausedEngineKeepsTheLocationButPublishesNothing()
        {
            WriteCell(310, 410, 7033, 10101);
            using (LocationEngine engine = StartEngine(new FakeGeocoder(), new GpsSettings()))
            {
                // Paused is set straight after start. The lookup still updates Location to -122.0,
                // but no event reaches the recorder until the pause is lifted.
                engine.Paused = true;
                m_recorder.WaitFor(delegate { return !engine.Location.IsNull; });
                Assert.Equal(-122.0, engine.Location.Coordinate.Longitude);
                Assert.Empty(m_recorder.Events);
                engine.Paused = false;
                m_recorder.WaitFor(delegate { return m_recorder.Events.Count > 0; });
            }
        }

        [Fact]
        public void GpsStartIsRefusedByTheLicenceCheck()
        {
            // No cell file or web server is needed. Assigning settings that name a COM port starts
            // the GPS; the refusal must come back as a GpsDeviceException and must leave the
            // engine stopped.
            LocationEngine engine = new LocationEngine(m_publisher, new FakeGeocoder(), m_recorder, new GeoFrameworksGpsProvider());
            GpsSettings gps = new GpsSettings();
            gps.ComPort = "COM1";
            gps.BaudRate = "4800";
            GpsDeviceException refusal = Assert.Throws<GpsDeviceException>(delegate { engine.GpsSettings = gps; });
            Assert.StartsWith("Could not connect to GPS - ", refusal.Message);
            Assert.False(engine.IsRunning);
            engine.Dispose();
        }
    }

    internal static class Phone
    {
        private static string m_folder;

        /// <summary>
        /// Creates a random temp folder with inbox and outbox subfolders and publishes its path as
        /// EVVADOR_PHONE. The null check makes later calls return without doing anything.
        /// </summary>
        public static void UseTemporaryFolder()
        {
            if (m_folder == null)
            {
                m_folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(Path.Combine(m_folder, "inbox"));
                Directory.CreateDirectory(Path.Combine(m_folder, "outbox"));
                Environment.SetEnvironmentVariable("EVVADOR_PHONE", m_folder);
            }
        }
    }

    /// <summary>
    /// Events are appended under a lock, and the Events getter returns a copy, so a test can
    /// enumerate the list while more events arrive. Only logged exceptions are kept; logged
    /// messages are dropped.
    /// </summary>
    internal class Recorder : ILocationObserver, ILogger
    {
        private List<LocationChangedEventArgs> m_events = new List<LocationChangedEventArgs>();
        public List<Exception> Errors = new List<Exception>();

        public List<LocationChangedEventArgs> Events
        {
            get { lock (m_events) { return new List<LocationChangedEventArgs>(m_events); } }
        }

        public void LocationChanged(object sender, LocationChangedEventArgs e)
        {
            lock (m_events) { m_events.Add(e); }
        }

        public void WaitFor(Func<bool> condition)
        {
            // At most 200 checks 50 ms apart, about ten seconds. The last assertion re-checks, so
            // a condition that never holds fails the test.
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        public ILocation WaitForLocation(double latitude)
        {
            ILocation found = null;
            // Only the newest event is checked. It matches within 0.0001, so asking for 47.6205
            // accepts a reported 47.62054. The location found is returned once the wait succeeds.
            WaitFor(delegate
            {
                List<LocationChangedEventArgs> events = Events;
                found = events.Count == 0 ? null : events[events.Count - 1].Location;
                return found != null && Math.Abs(found.Coordinate.Latitude - latitude) < 0.0001;
            });
            return found;
        }

        public void Log(string message) { }
        public void Log(Exception ex) { lock (Errors) { Errors.Add(ex); } }
        public void LogFormat(string format, params object[] args) { }
        public void LogFormat(IFormatProvider provider, string format, params object[] args) { }
    }

    /// <summary>
    /// Calls is incremented with Interlocked so that every call is counted even when Geocode runs
    /// on a thread other than the test's. When Fail is set, the call is counted and then throws
    /// IOException instead of returning Result.
    /// </summary>
    internal class FakeGeocoder : ICellTowerInfoGeocoder
    {
        public int Calls;
        public bool Fail;
        public ICoordinate Result = new Coordinate(47.0, -122.0);

        public ICoordinate Geocode(ICellTowerInfo cellTowerInfo)
        {
            Interlocked.Increment(ref Calls);
            if (Fail)
                throw new IOException("lookup failed");
            return Result;
        }
    }

    internal class FakePublisher : IConfigEventPublisher
    {
        private List<IConfigObserver> m_observers = new List<IConfigObserver>();
        private Config m_config = new Config();

        public IConfig Config { get { return m_config; } }
        public void AddObserver(IConfigObserver observer) { m_observers.Add(observer); }
        public void RemoveObserver(IConfigObserver observer) { m_observers.Remove(observer); }
        public void CheckForUpdates() { }
        public void Load() { }
        public void Save() { }

        /// <summary>
        /// Stores the settings in the config and raises a Load event to each observer. The loop
        /// runs over a copy, so an observer that adds or removes itself during the event does not
        /// break it.
        /// </summary>
        public void Publish(IGpsSettings gps)
        {
            m_config.GpsSettings = gps;
            foreach (IConfigObserver observer in m_observers.ToArray())
                observer.ConfigChanged(this, new ConfigEventArgs(m_config, ConfigEventType.Load));
        }
    }
}
