using System;
using System.Globalization;

namespace Evvador.Yahoo
{
    class Double
    {
        /// <summary>
        /// Any failure returns false with result 0. Dotted decimals are read whatever the device's
        /// culture.
        /// </summary>
        public static bool TryParse(String value, out double result)
        {
            result = 0;
            try
            {
                result = double.Parse(value, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
