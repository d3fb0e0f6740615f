/*
 * Carries one speed value for IGpsProvider.SpeedChanged. The class adds no range checks, so any
 * double, including negatives or NaN, passes through.
 */
namespace Evvador.Interfaces
{
    using System;

    public class SpeedEventArgs : System.EventArgs
    {
        private double m_speed;

        #region Constructor
        public SpeedEventArgs(double speed)
        {
            m_speed = speed;
        }
        #endregion

        #region Properties
        public double Speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        } 
        #endregion

    }
}
