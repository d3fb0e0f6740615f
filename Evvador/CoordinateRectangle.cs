/*
 * Stores a rectangle as two corner coordinates. The constructor and setters take the values as
 * given, with no check that the lower corner lies below the upper one.
 */
using Evvador.Interfaces;
using Evvador.Nullables;

namespace Evvador
{
	public class CoordinateRectangle : ICoordinateRectangle
	{
        /// <summary>
        /// The constructor always overwrites these defaults.
        /// </summary>
        private ICoordinate m_lowerCorner = NullCoordinate.Instance;
        private ICoordinate m_upperCorner = NullCoordinate.Instance;

        public CoordinateRectangle(ICoordinate lowerCorner, ICoordinate upperCorner)
		{
            m_lowerCorner = lowerCorner;
            m_upperCorner = upperCorner;
		}

        #region ICoordinateRectangle Members

        public ICoordinate LowerCorner
        {
            get { return m_lowerCorner; }
            set { m_lowerCorner = value; }
        }

        public ICoordinate UpperCorner
        {
            get { return m_upperCorner; }
            set { m_upperCorner = value; }
        }

        #endregion
	}
}
