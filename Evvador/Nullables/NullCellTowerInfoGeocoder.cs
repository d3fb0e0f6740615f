/*
 * Single shared empty geocoder created by the static constructor. It inherits Geocode, which
 * returns Coordinate.Empty, and its IsNull is true.
 */
using Evvador.Domain;
using Evvador.Interfaces;

namespace Evvador.Nullables
{
	class NullCellTowerInfoGeocoder : CellTowerInfoGeocoder
	{
        private static NullCellTowerInfoGeocoder m_instance;
        public static ICellTowerInfoGeocoder Instance
        {
            get { return m_instance; }
        }

        static NullCellTowerInfoGeocoder()
        {
            m_instance = new NullCellTowerInfoGeocoder();
        }

        private NullCellTowerInfoGeocoder() { }
    }
}
