using System;

namespace Evvador.Yahoo
{
    class Double
    {
        /// <summary>
        /// Any failure returns false with result 0. Parsing follows the current culture.
        /// </summary>
        public static bool TryParse(String value, out double result)
        {
            result = 0;
            try
            {
                result = double.Parse(value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
