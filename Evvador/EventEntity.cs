/*
 * Adds a start and end time to a spatial entity and derives its length and the time left until it
 * starts.
 */
using System;
using Evvador.Interfaces;

namespace Evvador
{
    public class EventEntity : SpatialEntity, IEventEntity
    {
        DateTime m_startDate;
        DateTime m_endDate;

        public DateTime StartDate
        {
            get
            {
                return m_startDate;
            }
            set
            {
                m_startDate = value;
            }
        }

        public DateTime EndDate
        {
            get
            {
                return m_endDate;
            }
            set
            {
                m_endDate = value;
            }
        }

        /// <summary>
        /// For example, a start of 10:00 and an end of 12:30 give 2:30, and an end before the start
        /// gives a negative span.
        /// </summary>
        public TimeSpan Duration { get { return m_endDate.Subtract(m_startDate); } }
        /// <summary>
        /// Uses local DateTime.Now, so the span turns negative once the start has passed.
        /// </summary>
        public TimeSpan Countdown { get { return m_startDate.Subtract(DateTime.Now); } }
    }
}
