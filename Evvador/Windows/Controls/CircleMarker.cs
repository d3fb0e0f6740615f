/*
 * Draws a person as a small filled circle centred on the marker's location: red when the person's
 * last known location is a GpsLocation, blue otherwise. The constructor subscribes to the owner's
 * MouseDown and allocates a back buffer the marker's size. Paint redraws the circle into that
 * buffer each call, then copies it onto the caller's Graphics at Position, skipping
 * TransparentColor pixels.
 */
using System.Drawing;
using System.Windows.Forms;
using Evvador.Interfaces;
namespace Evvador.Windows.Controls
{
    public class CircleMarker : Marker
    {
        /// <summary>
        /// Width and Height both return this, so the marker is a 10 by 10 square.
        /// </summary>
        private const int m_circleDiameter = 10;
        private Control m_owner;
        private Bitmap m_backBuffer;
        
        private Brush m_redBrush = new SolidBrush(Color.Red);
        private Brush m_blueBrush = new SolidBrush(Color.Blue);
        private IPerson m_person;

        public CircleMarker(Control owner, IPerson person)
        {
            m_owner = owner;
            this.Person = person;
            AttachEvents(m_owner);
            // Width and Height are constant, so this buffer is allocated once and reused by each
            // Paint.
            m_backBuffer = new Bitmap(this.Width, this.Height);
        }

        #region Properties

        public IPerson Person
        {
            get
            {
                return m_person;
            }
            set
            {
                m_person = value;
            }
        }
        #endregion

        #region Methods
        private void AttachEvents(Control owner)
        {
            owner.MouseDown += new MouseEventHandler(owner_MouseDown);
        }

        void owner_MouseDown(object sender, MouseEventArgs e)
        {
            HitTest(e.X, e.Y);
        }

        /// <summary>
        /// Rectangle.Contains excludes the right and bottom edges: with Position (95,45,10,10), x
        /// 95 to 104 hits and 105 misses.
        /// </summary>
        public bool HitTest(int x, int y)
        {
            if (this.Position.Contains(x, y))
            {
                return true;
            }
            return false;
        }

        #region Marker methods
        public override Rectangle Position
        {
            get
            {
                // A location of (100,50) gives (95,45,10,10).
                return new Rectangle(m_location.X - this.Width/2, m_location.Y - this.Height/2, this.Width, this.Height);
            }
        }

        /// <summary>
        /// get the with of the marker
        /// </summary>
        public int Width
        {
            get
            {
                return m_circleDiameter;
            }
        }

        /// <summary>
        /// get the height of the marker
        /// </summary>
        public int Height
        {
            get
            {
                return m_circleDiameter;
            }
        }

        public override void Paint(Graphics gx)
        {
            using (Graphics g = Graphics.FromImage(m_backBuffer))
            {
                g.Clear(TransparentColor);
                // Person must be non-null by the time Paint runs.
                if (m_person.LastKnownLocation is GpsLocation)
                {
                    // The 8-pixel circle leaves a two-pixel transparent strip on the right and
                    // bottom.
                    g.FillEllipse(m_redBrush, 0, 0, Width - 2, Height - 2);
                }
                else
                {
                    g.FillEllipse(m_blueBrush, 0, 0, Width - 2, Height - 2);
                }
                System.Drawing.Imaging.ImageAttributes attr = new System.Drawing.Imaging.ImageAttributes();
                attr.SetColorKey(TransparentColor, TransparentColor); //if the pixel has this color, don't draw it
                // Buffer and Position are both 10 by 10, so the copy is unscaled.
                gx.DrawImage(m_backBuffer, Position, 0, 0, m_backBuffer.Width, m_backBuffer.Height, GraphicsUnit.Pixel, attr);
                attr.Dispose();
            }
        }
        #endregion
        #endregion
    }
}
