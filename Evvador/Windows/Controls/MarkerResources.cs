/*
 * Shares one set of GDI drawing objects among all marker drawing code. A static constructor
 * creates the single instance. The instance's field initialisers then build the fonts, pens,
 * brushes and the person icon once, so every getter returns the same object each time. Callers
 * borrow these objects and must not dispose or change them, because the same instance reaches
 * every other caller.
 */
using System.Drawing;
using Evvador.Resources;
using Evvador.Resources.Interfaces;
using Evvador.Interfaces;
using Evvador.Core;

namespace Evvador.Windows.Controls
{
    /// <summary>
    /// Manages unmanaged graphical resources for drawing markers
    /// </summary>
    public class MarkerResources
    {
        /// <summary>
        /// Assigned only in the static constructor, so Instance never returns null once the type is
        /// initialised.
        /// </summary>
        private static MarkerResources m_instance;
        public static MarkerResources Instance
        {
            get
            {
                return m_instance;
            }
        }

        /// <summary>
        /// The runtime runs this before Instance is first read, so the resources exist before any
        /// marker asks for them.
        /// </summary>
        static MarkerResources()
        {
            m_instance = new MarkerResources();
        }
            
        /// <summary>
        /// The normal bubble font is bold at 8 points; the small one is regular at 7 points.
        /// </summary>
        private readonly Font m_bubbleFontNormal = new Font("Tahoma", 8, FontStyle.Bold);
        private readonly Font m_bubbleFontSmall = new Font("Tahoma", 7, FontStyle.Regular);

        private readonly Brush m_bubbleTextBrush = new SolidBrush(System.Drawing.Color.Black);

        private readonly Pen m_redBubbleBorderPen = new Pen(System.Drawing.Color.Red, 2);
        private readonly Pen m_blueBubbleBorderPen = new Pen(System.Drawing.Color.Blue, 2);
        private readonly Brush m_bubbleFillBrush = new SolidBrush(System.Drawing.Color.White);

        /// <summary>
        /// Fetched from IconManager when the instance is built, so IconManager must be usable by
        /// the time MarkerResources is first touched.
        /// </summary>
        private readonly Icon m_personPin = IconManager.Instance.GetIcon(IconNames.WatchPerson);

        private readonly Pen m_ringInnerPen = new Pen(System.Drawing.Color.Black, 1);
        private readonly Pen m_ringOuterPen = new Pen(System.Drawing.Color.DodgerBlue, 1);

        /// <summary>
        /// The constructor is private, so the static instance is the only one that can exist.
        /// </summary>
        private MarkerResources()
        {
        }
     
        #region Server Graphics Resources

        //-------------------------------------------------------
        // Unmanaged Resources
        //-------------------------------------------------------

        public Font BubbleFontNormal
        {
            get
            {
                return m_bubbleFontNormal;
            }
        }

        public Font BubbleFontSmall
        {
            get
            {
                return m_bubbleFontSmall;
            }
        }

        public Icon PersonPin
        {
            get
            {
                return m_personPin;
            }
        }


        public Brush BubbleTextBrush
        {
            get
            {
                return m_bubbleTextBrush;
            }
        }

        public Pen RedBubbleBorderPen
        {
            get
            {
                return m_redBubbleBorderPen;
            }
        }


        public Pen BlueBubbleBorderPen
        {
            get
            {
                return m_blueBubbleBorderPen;
            }
        }

        public Brush BubbleFillBrush
        {
            get
            {
                return m_bubbleFillBrush;
            }
        }
     


        public Pen RingInnerPen
        {
            get
            {
                return m_ringInnerPen;
            }
        }

        public Pen RingOuterPen
        {
            get
            {
                return m_ringOuterPen;
            }
        }

    
        #endregion

     }
}
