/*
 * Carries one bearing value in decimal degrees for IGpsProvider.BearingChanged. The value can be
 * set after construction, so a handler that changes it changes what any later handler sharing the
 * instance sees.
 */
namespace Evvador.Interfaces
{
    using System;

    public class BearingEventArgs : System.EventArgs
    {
        private double m_decimalDegrees;

        #region Constructor
        public BearingEventArgs(double decimalDegrees)
        {
            m_decimalDegrees = decimalDegrees;
        }
        #endregion

        #region Properties
        public double DecimalDegrees
        {
            get { return m_decimalDegrees; }
            set { m_decimalDegrees = value; }
        } 
        #endregion

    }
}
