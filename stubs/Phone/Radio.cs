// Stand-in for the Windows Mobile radio interface layer (RIL): the serving cell is read from
// cell.txt in the phone's folder on every call, so a tester can move the phone by editing it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Phone
{
    public static class Radio
    {
        /// <summary>
        /// Reads cell.txt ("country=310", "network=410", "area=1234", "cell=5678"; blank lines and
        /// lines starting with # are ignored). False when the file is missing, unreadable or lacks
        /// one of the four numbers.
        /// </summary>
        public static bool GetServingCell(out uint country, out uint network, out uint area, out uint cellId)
        {
            country = 0;
            network = 0;
            area = 0;
            cellId = 0;

            string[] lines;
            try
            {
                lines = File.ReadAllLines(Path.Combine(PhoneFiles.Directory, PhoneFiles.CellFileName));
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }

            Dictionary<string, uint> values = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase);
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                    continue;
                int equals = line.IndexOf('=');
                if (equals <= 0)
                    continue;
                uint value;
                if (uint.TryParse(line.Substring(equals + 1).Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out value))
                    values[line.Substring(0, equals).Trim()] = value;
            }

            if (!values.TryGetValue("country", out country)
                || !values.TryGetValue("network", out network)
                || !values.TryGetValue("area", out area)
                || !values.TryGetValue("cell", out cellId))
            {
                country = 0;
                network = 0;
                area = 0;
                cellId = 0;
                return false;
            }
            return true;
        }
    }
}
