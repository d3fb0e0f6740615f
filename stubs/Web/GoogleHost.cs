// The web stand-in for Google's mobile-maps cell lookup (www.google.com): POST /glm/mmap with the
// binary cell request answers the position of the cell from Data/cells.txt
// (mcc|mnc|lac|cellid|lat|lon|name). An exact match on the four codes wins; otherwise the cell of
// the same mcc/mnc/lac whose cell id is nearest; otherwise status 1 (not found).
//
// Wire format (all integers big-endian), as Evvador.Google.GMMCellTowerInfoGeocoder writes it:
//   request, 55 bytes:
//     0 short 0x000E        header
//     2 long  0             session
//    10 short 0, 12 short 0, 14 short 0   (empty client language, platform, version strings)
//    16 byte  0x1B          request type: cell lookup
//    17 int   mnc, 21 int mcc
//    25 int   3 for a GSM cell, 5 for a UMTS cell (cell id above 65535)
//    29 short 0
//    31 int   cell id, 35 int lac, 39 int mnc, 43 int mcc
//    47 int   -1, 51 int 0
//   response, 200 OK, application/binary:
//     0 short 0x0000, 2 byte 0x1B, 3 int status (0 found, 1 not found)
//     when found: 7 int latitude, 11 int longitude (micro-degrees), 15 int accuracy (metres),
//                 19 int 0, 23 short 0
//   A request that is not 55 bytes or has the wrong header/type gets 400.
using System;
using System.Collections.Generic;
using System.IO;

namespace Evvador.Web
{
    public class GoogleHost : WebHost
    {
        public const int RequestLength = 55;
        public const byte CellLookup = 0x1B;
        private IList<string[]> m_cells;

        public GoogleHost(string dataDirectory)
        {
            m_cells = DataFile.Read(dataDirectory, "cells.txt");
        }

        public override bool Serves(string host)
        {
            return host == "www.google.com" || host == "google.com";
        }

        public override void Handle(WebExchange exchange)
        {
            if (exchange.Path != "/glm/mmap")
            {
                exchange.SendText(404, "Only /glm/mmap is served");
                return;
            }
            if (exchange.Method != "POST")
            {
                exchange.SendText(405, "POST the binary cell request");
                return;
            }
            byte[] body = exchange.Body;
            if (body.Length != RequestLength || ReadInt16(body, 0) != 0x0E || body[16] != CellLookup)
            {
                exchange.SendText(400, "Expected the 55-byte cell request");
                return;
            }
            long cellId = (uint)ReadInt32(body, 31);
            long lac = (uint)ReadInt32(body, 35);
            long mnc = (uint)ReadInt32(body, 39);
            long mcc = (uint)ReadInt32(body, 43);

            string[] found = null;
            int accuracy = 0;
            long nearestGap = long.MaxValue;
            foreach (string[] cell in m_cells)
            {
                if (cell.Length < 6 || long.Parse(cell[0]) != mcc || long.Parse(cell[1]) != mnc || long.Parse(cell[2]) != lac)
                    continue;
                long gap = Math.Abs(long.Parse(cell[3]) - cellId);
                if (gap < nearestGap)
                {
                    nearestGap = gap;
                    found = cell;
                }
            }
            if (found != null)
                accuracy = nearestGap == 0 ? 500 : 3000;

            MemoryStream reply = new MemoryStream();
            WriteInt16(reply, 0);
            reply.WriteByte(CellLookup);
            WriteInt32(reply, found == null ? 1 : 0);
            if (found != null)
            {
                WriteInt32(reply, (int)Math.Round(DataFile.Number(found[4]) * 1000000));
                WriteInt32(reply, (int)Math.Round(DataFile.Number(found[5]) * 1000000));
                WriteInt32(reply, accuracy);
                WriteInt32(reply, 0);
                WriteInt16(reply, 0);
            }
            exchange.Send(200, "application/binary", reply.ToArray());
        }

        private static int ReadInt32(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        private static int ReadInt16(byte[] data, int offset)
        {
            return (data[offset] << 8) | data[offset + 1];
        }

        private static void WriteInt32(Stream stream, int value)
        {
            stream.WriteByte((byte)(value >> 24));
            stream.WriteByte((byte)(value >> 16));
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        private static void WriteInt16(Stream stream, int value)
        {
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }
    }
}
