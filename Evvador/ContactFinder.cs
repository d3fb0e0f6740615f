/*
 * Holds three contact search settings as plain read-write properties with no checks: a time span,
 * a coordinate rectangle and a name prefix.
 */
using System;
using Evvador.Interfaces;

namespace Evvador
{
    public class ContactFinder
    {
        /// <summary>
        /// Defaults are a zero span, no rectangle (null) and an empty prefix, so the prefix starts
        /// as an empty string rather than null.
        /// </summary>
        TimeSpan m_observedDateAge = TimeSpan.Zero;
        ICoordinateRectangle m_boundaryBox;
        string m_nameStartsWith = string.Empty;

        public TimeSpan ObservedDateAge
        {
            get
            {
                return m_observedDateAge;
            }
            set
            {
                m_observedDateAge = value;
            }
        }

        public ICoordinateRectangle BoundaryBox
        {
            get
            {
                return m_boundaryBox;
            }
            set
            {
                m_boundaryBox = value;
            }
        }

        public string NameStartsWith
        {
            get
            {
                return m_nameStartsWith;
            }
            set
            {
                m_nameStartsWith = value;
            }
        }
    }
}
