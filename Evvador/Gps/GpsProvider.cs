using Evvador.Interfaces;
using Evvador.Nullables;

namespace Evvador.Gps
{
    public class GpsProvider
    {
        /// <summary>
        /// A shared provider that does nothing, for code that needs an IGpsProvider without
        /// hardware.
        /// </summary>
        public static IGpsProvider Empty { get { return NullGpsProvider.Instance; } }
    }
}
