/*
 * Parses text with System.DateTime.Parse under the current culture, turning any exception into a
 * false return with result MinValue.
 */
using System;

namespace Evvador.Yahoo
{
    class DateTime
    {
        public static bool TryParse(String value, out System.DateTime result)
        {
            result = System.DateTime.MinValue;
            try
            {
                result = System.DateTime.Parse(value);
                return true;
            }
            catch (Exception)
            {
                return false;

            }
        }
        }
}
