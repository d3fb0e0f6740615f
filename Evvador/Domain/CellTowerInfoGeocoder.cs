/*
 * Base class for turning cell tower codes into a coordinate. Geocode returns Coordinate.Empty
 * unless a subclass overrides it. Empty gives the NullCellTowerInfoGeocoder singleton, for which
 * IsNull is true.
 */
using Evvador.Interfaces;
using Evvador.Nullables;

namespace Evvador.Domain
{
	public abstract class CellTowerInfoGeocoder : ICellTowerInfoGeocoder
	{
        public static ICellTowerInfoGeocoder Empty
        {
            get { return NullCellTowerInfoGeocoder.Instance; }
        }

        public virtual ICoordinate Geocode(ICellTowerInfo cellTowerInfo)
        {
            return Coordinate.Empty;
        }

        public bool IsNull
        {
            get
            {
                if (this is NullCellTowerInfoGeocoder)
                    return true;
                return false;
            }
        }
    }
}
