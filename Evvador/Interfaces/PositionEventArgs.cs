/*
 * Carries one ILocation for IGpsProvider.PositionChanged. Location holds the reference passed in,
 * and the setter lets a handler replace it.
 */
namespace Evvador.Interfaces
{
    using System;

    public class PositionEventArgs : System.EventArgs
    {
        private ILocation m_location;

        public PositionEventArgs(ILocation location)
        {
            m_location = location;
        }

        #region Properties

        public ILocation Location
        {
            get { return m_location; }
            set { m_location = value; }
        } 
        #endregion

    }
}
