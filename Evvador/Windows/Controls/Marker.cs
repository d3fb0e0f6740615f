/*
 * Abstract base for a drawable marker. It holds a location, a size and a visibility flag, and
 * leaves each subclass to supply its bounding Position rectangle and its own Paint routine.
 */
using System.Drawing;
using System.Windows.Forms;
using Evvador.Interfaces;

namespace Evvador.Windows.Controls
{
    public abstract class Marker : IMarker
    {
        /// <summary>
        /// Returns the same fixed colour on every call, for any instance.
        /// </summary>
        public static Color TransparentColor
        {
            get { return Color.AliceBlue; }
     
         }

        protected Point m_location;
        private int m_width;
        private int m_height;
        private bool m_visible;

        #region Properties

        public int Width
        {
            get { return m_width; }
        }

        public int Height
        {
            get { return m_height; }
        }

        public bool Visible
        {
            set { m_visible = value; }
            get { return m_visible; }
        }

        /// <summary>
        /// Virtual, so a subclass can react when the marker moves; a subclass can also reach the
        /// protected field directly and skip any override.
        /// </summary>
        public virtual Point Location
        {
            set { m_location = value; }
            get { return m_location; }
        }

        public abstract Rectangle Position
        {
            get;
        }
        #endregion

        protected Marker()
        {
        }

        public abstract void Paint(Graphics g);
    }
}
