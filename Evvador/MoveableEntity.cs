/*
 * A spatial entity built from a shape and optionally the time it was last seen, reporting how long
 * ago that was.
 */
using System;
using Evvador.Interfaces;

namespace Evvador
{
    public class MoveableEntity : SpatialEntity, IMoveableEntity
    {
        DateTime m_lastObserved;

        /// <summary>
        /// Leaves LastObserved at DateTime.MinValue, so TimeSinceLastObserved is very large until
        /// it is set.
        /// </summary>
        public MoveableEntity(ICoordinateShape shape)
        {
            Shape = shape;
        }

        public MoveableEntity(ICoordinateShape shape, DateTime lastObserved)
        {
            Shape = shape;
            m_lastObserved = lastObserved;
        }

        public DateTime LastObserved
        {
            get
            {
                return m_lastObserved;
            }
            set
            {
                m_lastObserved = value;
            }
        }

        /// <summary>
        /// Recomputed against local DateTime.Now on every read.
        /// </summary>
        public TimeSpan TimeSinceLastObserved { get { return DateTime.Now.Subtract(m_lastObserved); } }
    }
}
