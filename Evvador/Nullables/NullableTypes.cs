/*
 * Provides null-object singletons for coordinate types. Each class has a private constructor and a
 * static constructor that creates its one instance, exposed through Instance, so callers can hold
 * a placeholder instead of null. NullCoordinate and NullCoordinatePoint pass 0,0 to their base
 * constructors, and NullCoordinateShape implements ICoordinateShape directly.
 */
using Evvador.Interfaces;

namespace Evvador.Nullables
{
    #region NullCoordinate

    internal class NullCoordinate:Coordinate
    {
        static NullCoordinate m_instance;

        public static ICoordinate Instance
        {
            get { return m_instance; }
        }

        static NullCoordinate()
        {
            m_instance = new NullCoordinate();
        }

        /// <summary>
        /// Its values equal a real 0,0 coordinate, so only a type test tells it apart from a
        /// genuine point at 0,0.
        /// </summary>
        private NullCoordinate():base(0,0)
        {
        }
    }
    #endregion

    #region NullCoordinatePoint

    internal class NullCoordinatePoint:CoordinatePoint
    {
        static NullCoordinatePoint m_instance;

        public static ICoordinatePoint Instance
        {
            get { return m_instance; }
        }

        static NullCoordinatePoint()
        {
            m_instance = new NullCoordinatePoint();
        }

        private NullCoordinatePoint() : base(0, 0)
        {
        }
    }
    #endregion

    #region NullCoordinateShape
    internal class NullCoordinateShape:ICoordinateShape
    {
        static NullCoordinateShape m_instance;

        public static ICoordinateShape Instance
        {
            get { return m_instance; }
        }

        static NullCoordinateShape()
        {
            m_instance = new NullCoordinateShape();
        }

        private NullCoordinateShape()
        {
        }
    }
    #endregion
}
