using System;
using System.IO;
using System.Net;
using Evvador.Domain;
using Evvador.Interfaces;

namespace Evvador.Google
{
    /// <summary>
    /// Looks a cell tower up with the mobile-maps cell service (POST http://www.google.com/glm/mmap).
    /// The request is 55 bytes, every integer big-endian: short 0x000E, long 0, three shorts 0 (empty
    /// language, platform and version strings), byte 0x1B (cell lookup), int mnc, int mcc, int 3 for
    /// a GSM cell or 5 for a UMTS cell (cell id above 65535), short 0, int cell id, int lac, int mnc,
    /// int mcc, int -1, int 0. The reply starts short 0, byte 0x1B, int status; status 0 is followed
    /// by int latitude and int longitude in micro-degrees (then accuracy and padding, unused here).
    /// A cell the service does not know (non-zero status), or the empty cell, gives Coordinate.Empty;
    /// a failed request throws, and the location engine logs it.
    /// </summary>
    public class GMMCellTowerInfoGeocoder : CellTowerInfoGeocoder
    {
        private const int c_requestLength = 55;
        private const byte c_cellLookup = 0x1B;

        private string m_url;

        public GMMCellTowerInfoGeocoder() : this("http://www.google.com/glm/mmap")
        {
        }

        public GMMCellTowerInfoGeocoder(string url)
        {
            m_url = url;
        }

        public override ICoordinate Geocode(ICellTowerInfo cellTowerInfo)
        {
            if (CellTowerInfo.Empty.Equals(cellTowerInfo))
            {
                return Coordinate.Empty;
            }

            byte[] request = CreateRequest(cellTowerInfo);

            HttpWebRequest http = (HttpWebRequest)WebRequest.Create(new Uri(m_url, UriKind.Absolute));
            http.Method = "POST";
            http.ContentType = "application/binary";
            http.ContentLength = request.Length;
            http.KeepAlive = false;
            http.Timeout = 30000;
            http.ServicePoint.Expect100Continue = false;

            using (Stream body = http.GetRequestStream())
            {
                body.Write(request, 0, request.Length);
            }

            using (HttpWebResponse response = (HttpWebResponse)http.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                return ParseResponse(StreamUtility.CopyToMemoryStream(stream).ToArray());
            }
        }

        /// <summary>The 55-byte request for one cell.</summary>
        private static byte[] CreateRequest(ICellTowerInfo cellTowerInfo)
        {
            byte[] data = new byte[c_requestLength];
            WriteInt16(data, 0, 0x0E);
            // Bytes 2-15: session id and the three empty strings, all zero.
            data[16] = c_cellLookup;
            WriteInt32(data, 17, cellTowerInfo.MobileNetworkCode);
            WriteInt32(data, 21, cellTowerInfo.MobileCountryCode);
            WriteInt32(data, 25, cellTowerInfo.CellID > 65535 ? 5u : 3u);
            // Bytes 29-30: zero.
            WriteInt32(data, 31, cellTowerInfo.CellID);
            WriteInt32(data, 35, cellTowerInfo.LocationAreaCode);
            WriteInt32(data, 39, cellTowerInfo.MobileNetworkCode);
            WriteInt32(data, 43, cellTowerInfo.MobileCountryCode);
            WriteInt32(data, 47, 0xFFFFFFFF);
            // Bytes 51-54: zero.
            return data;
        }

        /// <summary>The coordinate in a reply, or Coordinate.Empty for a non-zero status or a short reply.</summary>
        private static ICoordinate ParseResponse(byte[] data)
        {
            if (data == null || data.Length < 7 || data[2] != c_cellLookup)
                return Coordinate.Empty;
            if (ReadInt32(data, 3) != 0 || data.Length < 15)
                return Coordinate.Empty;

            double latitude = ReadInt32(data, 7) / 1000000.0;
            double longitude = ReadInt32(data, 11) / 1000000.0;
            if (Math.Abs(latitude) > 90 || Math.Abs(longitude) > 180)
                return Coordinate.Empty;
            return new Coordinate(latitude, longitude);
        }

        private static void WriteInt16(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 8);
            data[offset + 1] = (byte)value;
        }

        private static void WriteInt32(byte[] data, int offset, uint value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        private static int ReadInt32(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }
    }
}
