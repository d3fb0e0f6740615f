/*
 * Feeds literal response texts through the deserializers and checks the addresses, persons,
 * version info, pictures, events and coordinates they produce. Text wraps a string as a UTF-8
 * stream. InCommaCulture runs a parse under de-DE, so "47.6" must still read as 47.6 where the
 * culture's decimal separator is a comma. Most inputs also carry extra, foreign or malformed
 * entries to pin down what the readers skip or leave empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Evvador.Ask;
using Evvador.Interfaces;
using Evvador.MeldaZa;
using Evvador.Yahoo;
using Xunit;

namespace Evvador.Tests
{
    public class ParserTests
    {
        private static Stream Text(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>Parses as on a device whose culture writes decimals with a comma.</summary>
        private static T InCommaCulture<T>(Func<T> parse)
        {
            // The previous culture is restored in finally, so a failing parse cannot leave de-DE
            // on the thread for later tests.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                return parse();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AskReverseGeocoderReadsTheStreetOfTheFirstMatch()
        {
            // Only the Addr of the first Match becomes an address. The second Match is ignored, as
            // Single below requires exactly one result.
            IList<IAddress> found = (IList<IAddress>)new AskReverseGeocoderDeserializer().Deserialize(Text(
                "<RLook><Match><Name>Pike Place Market</Name><Addr>85 Pike Street</Addr><City>Seattle</City></Match>" +
                "<Match><Addr>400 Broad Street</Addr></Match></RLook>"));
            // An RLook without any Match gives an empty list, not null.
            IList<IAddress> none = (IList<IAddress>)new AskReverseGeocoderDeserializer().Deserialize(Text("<RLook/>"));

            Assert.Equal("85 Pike Street", found.Single().FullAddress);
            Assert.Empty(none);
        }

        [Fact]
        public void MeldaZaFriendListKeepsPersonsAndTheirPositions()
        {
            // The first line is the status marker, and each following line is a quoted,
            // comma-separated record. Only records whose second field is "person" are kept, so the
            // "location" row is dropped while bob, dave and erin keep their order.
            IList<IPerson> friends = (IList<IPerson>)new MeldaZaFriendListDeserializer().Deserialize(Text(
                "|\"success\"|\n" +
                "\"bob\", \"person\", \"-122.3493\", \"47.6205\", \"90061\", \"Bob Baker\", \"1970-01-02T01:01:01Z\"\n" +
                "\"dave\", \"person\", \"999\", \"999\", \"\", \"Dave Dunn\", \"\"\n" +
                "\"x\", \"location\", \"1\", \"2\", \"3\", \"4\"\n" +
                "\"erin\", \"person\", \"-122.3\", \"47.6\", \"90061\", \"Erin Evans\"\n"));

            Assert.Equal(new[] { "bob", "dave", "erin" }, friends.Select(f => f.ID));
            Assert.Equal("Bob Baker", friends[0].Name);
            Assert.Equal("Erin Evans", friends[2].Name);
            // The third field is longitude and the fourth latitude, so bob's latitude 47.6205
            // comes from the fourth field.
            Assert.Equal(47.6205, friends[0].LastKnownLocation.Coordinate.Latitude);
            // The Z timestamp must yield these same clock values; DateTime equality compares ticks
            // only.
            Assert.Equal(new DateTime(1970, 1, 2, 1, 1, 1), friends[0].LastKnownLocation.Date);
            // dave's 999 coordinates and empty date give a null location instead of an error.
            // erin's record lacks the date field entirely and is still read.
            Assert.True(friends[1].LastKnownLocation.IsNull);
        }

        [Fact]
        public void MeldaZaVersionAndPictureReadTheirLines()
        {
            // Both readers skip the status line. The picture reader also skips the blank line,
            // leaving two pairs.
            IVersionInfo version = (IVersionInfo)new MeldaZaVersionInfoDeserializer().Deserialize(Text("|\"success\"|\n\"1.2.3.4\", \"http://h.example/Evvador.cab\"\n"));
            IList<KeyValuePair<string, string>> pictures = new MeldaZaPictureXmlDeserializer().Deserialize(new StreamReader(Text("|\"success\"|\n\"6\", \"a.gif\"\n\n\"7\", \"b.gif\"\n")));

            Assert.Equal("1.2.3.4", version.Version);
            Assert.Equal("http://h.example/Evvador.cab", version.Url);
            Assert.Equal(2, pictures.Count);
        }

        [Fact]
        public void YahooEventsKeepTheirDatesAndAPositionOnlyWhenBothCoordinatesParse()
        {
            // In Fair, start_date is unparsable and latitude is empty. The event is still listed,
            // its start falls back to DateTime.MinValue, and it gets no point shape because only
            // one coordinate parses.
            IList<IEventEntity> events = InCommaCulture(() => (IList<IEventEntity>)new YahooEventsDeserializer().Deserialize(Text(
                "<rsp><event name='Concert' start_date='2009-05-01' start_time='20:00:00' end_date='2009-05-01' end_time='23:00:00' latitude='47.6' longitude='-122.3'/>" +
                "<event name='Fair' start_date='bad' start_time='' end_date='2009-05-03' end_time='18:00:00' latitude='' longitude='-122.3'/></rsp>")));

            Assert.Equal(new[] { "Concert", "Fair" }, events.Select(e => e.Name));
            // Duration is end minus start: 23:00 minus 20:00 on the same date gives three hours.
            Assert.Equal(TimeSpan.FromHours(3), events[0].Duration);
            Assert.Equal(47.6, ((ICoordinatePoint)events[0].Shape).Coordinate.Latitude);
            Assert.Equal(DateTime.MinValue, events[1].StartDate);
            Assert.False(events[1].Shape is ICoordinatePoint);
        }

        [Fact]
        public void YahooGeocoderAndLocalSearchReadTheirResults()
        {
            // The results carry an XML namespace. The geocoder joins address, city, state, zip and
            // country with ", " into FullAddress.
            IList<Address> geocoded = InCommaCulture(() => new YahooGeoCoderDeserializer().Deserialize(new StreamReader(Text(
                "<ResultSet xmlns='urn:yahoo:maps'><Result><Latitude>47.6097</Latitude><Longitude>-122.3422</Longitude>" +
                "<Address>85 Pike Street</Address><City>Seattle</City><State>WA</State><Zip>98101</Zip><Country>US</Country></Result></ResultSet>"))));
            IList<Address> places = InCommaCulture(() => new YahooLocalSearchDeserializer().Deserialize(new StreamReader(Text(
                "<ResultSet xmlns='urn:yahoo:lcl'><Result><Title>Pike Place Market</Title><Latitude>47.6097</Latitude><Longitude>-122.3422</Longitude></Result>" +
                "<Result><Title>Space Needle</Title><Latitude>47.6205</Latitude><Longitude>-122.3493</Longitude></Result></ResultSet>"))));

            Assert.Equal("85 Pike Street, Seattle, WA, 98101, US", geocoded.Single().FullAddress);
            Assert.Equal(-122.3422, ((ICoordinatePoint)geocoded[0].Shape).Coordinate.Longitude);
            Assert.Equal(new[] { "Pike Place Market", "Space Needle" }, places.Select(p => p.Name));
            Assert.Equal(47.6205, ((ICoordinatePoint)places[1].Shape).Coordinate.Latitude);
            // FromString splits latitude and longitude at the comma, so under de-DE that comma
            // must not be read as a decimal separator.
            Assert.Equal(-122.3422, InCommaCulture(() => Coordinate.FromString("47.6097,-122.3422")).Longitude);
        }
    }
}
