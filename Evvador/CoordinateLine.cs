/*
 * Holds an ordered list of coordinates as a line. Both the constructor and the Points setter keep
 * the given list object itself, so later changes to that list show through.
 */
using System.Collections.Generic;
using Evvador.Interfaces;

namespace Evvador
{
	public class CoordinateLine : ICoordinateLine
	{
        private IList<ICoordinate> m_points = new List<ICoordinate>();

        public IList<ICoordinate> Points
        {
            get { return m_points; }
            set { m_points = value; }
        }

        public CoordinateLine(IList<ICoordinate> points)
        {
            m_points = points;
        }
    }
}
