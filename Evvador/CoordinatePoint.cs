/*
 * Wraps a single coordinate built from latitude and longitude, with a shared empty point and an
 * IsNull check by type.
 */
using Evvador.Interfaces;
using Evvador.Nullables;

namespace Evvador
{
	public class CoordinatePoint : ICoordinatePoint
	{
        private ICoordinate m_coordinate = NullCoordinate.Instance;
        public ICoordinate Coordinate
        {
            get { return m_coordinate; }
            set { m_coordinate = value; }
        }

        public CoordinatePoint(double latitude, double longitude)
		{
            m_coordinate = new Coordinate(latitude, longitude);
		}

        public static ICoordinatePoint Empty
        {
            get { return NullCoordinatePoint.Instance; }
        }

        #region INullable Members

        /// <summary>
        /// True only for NullCoordinatePoint instances; a point at 0, 0 is still not null.
        /// </summary>
        public bool IsNull
        {
            get
            {
                if (this is NullCoordinatePoint)
                    return true;
                return false;
            }
        }

        #endregion
    }
}
