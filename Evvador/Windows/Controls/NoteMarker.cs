using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;
using Evvador.Interfaces;

namespace Evvador.Windows.Controls
{
    /// <summary>
    /// Map marker drawn as a note bubble with a pin. When the location is off the owner control,
    /// the bubble is clamped to the nearest edge or corner, and a tail points toward the location.
    /// </summary>
    public class NoteMarker:Marker
    {
        private const int m_bubbleGap = 8;
        private const int m_bubbleTail = 10; //height of bubble tail (distance between pin and bubbleRect)
        /// <summary>
        /// A 1x1 bitmap gives GetBubbleTextSize an image to create Graphics from on the first read
        /// of Width or Height, which the Tag setter triggers inside the constructor.
        /// </summary>
        private Bitmap m_backBuffer = new Bitmap(1, 1);
        /// <summary>
        /// Static and shared by all instances. Each NoteMarker constructor disposes the timer it
        /// replaces, so only the newest note's timer runs.
        /// </summary>
        public static AutoResetEvent m_autoResetEvent = new AutoResetEvent(false);
        public static System.Threading.Timer m_timer = null;
        /// <summary>
        /// Redraw disposes m_timer once the TimerState count reaches this value.
        /// </summary>
        public const int iterations=100;

        private Icon m_pin=MarkerResources.Instance.PersonPin;
        private Font m_fontNormal = MarkerResources.Instance.BubbleFontNormal;
        private Font m_fontSmall = MarkerResources.Instance.BubbleFontSmall;

        private Brush m_textBrush=MarkerResources.Instance.BubbleTextBrush;
        private Brush m_rectBrush=MarkerResources.Instance.BubbleFillBrush;
        private Pen m_redRectBorderPen = MarkerResources.Instance.RedBubbleBorderPen;
        private Pen m_blueRectBorderPen = MarkerResources.Instance.BlueBubbleBorderPen;
        private Pen m_whitePen=new Pen(Color.White, 3);
        
        //horizontal padding for text inside the bubble
        private int m_textHorizontalPadding = 5;
        //vertical padding for text inside the bubble
        private int m_textVerticalPadding = 2;
        public event EventHandler<EventArgs> Click;
        private Control m_owner;
        private int m_ownerWidth;
        private int m_ownerHeight;
        private IGeoTag m_tag;
        private ILocationEngine m_locationEngine;
        private ImageAttributes m_imgAttr = new ImageAttributes();

        public NoteMarker(Control owner, IGeoTag tag)
        {
            m_owner = owner;
            this.Tag = tag;
            m_ownerWidth = owner.Width;
            m_ownerHeight = owner.Height;
            // Pixels of TransparentColor in the back buffer are skipped when painted, so only the
            // pin and bubble cover the map.
            m_imgAttr.SetColorKey(TransparentColor, TransparentColor);
            m_locationEngine = IoC.Resolve<ILocationEngine>();
            TimerCallback callback = new TimerCallback(Redraw);
            if (m_timer != null)
                m_timer.Dispose();
            // Redraw runs on a thread-pool thread every 5 seconds, first after 5 seconds. The new
            // TimerState carries the count that Redraw raises on each tick.
            m_timer = new System.Threading.Timer(callback, new TimerState(), TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5));
        }

        #region Properties
        public IGeoTag Tag
        {
            get
            {
                return m_tag;
            }
            set
            {
                // Width and Height may depend on the tag, so the buffer is resized on every set.
                m_tag = value;
                this.InitializeBackBuffer();
            }
        }

        /// <summary>
        /// Timer state passed to Redraw. Its count of ticks is compared against iterations.
        /// </summary>
        internal class TimerState {
            public int count = 0;
        }
        #endregion
        
        #region Methods
        /// <summary>
        /// Rebuilds the buffer at the current size and invalidates only the marker's rectangle. The
        /// call that disposes the timer still does both.
        /// </summary>
        private void Redraw(object stateObject)
        {
            TimerState state = (TimerState)stateObject;
            if (++state.count >= iterations)
            {
                m_timer.Dispose();
            }
            // The timer runs on a pool thread; the buffer and the owner are touched on the owner's
            // thread. A tick after the owner is gone is dropped.
            try
            {
                m_owner.BeginInvoke(new MethodInvoker(Refresh));
            }
            catch (InvalidOperationException)
            {
            }
        }

        private void Refresh()
        {
            InitializeBackBuffer();
            m_owner.Invalidate(this.Position);
        }

        private void AttachEvents(Control owner)
        {
            owner.MouseDown += new MouseEventHandler(owner_MouseDown);
        }

        void owner_MouseDown(object sender, MouseEventArgs e)
        {
            if (HitTest(e.X, e.Y) && Click != null)
                Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// x and y are in owner client coordinates, like Position. Rectangle.Contains includes the
        /// left and top edges and excludes the right and bottom.
        /// </summary>
        public bool HitTest(int x, int y)
        {
            if (this.Position.Contains(x, y))
            {
                return true;
            }
            return false;
        }

        #region Marker members
        /// <summary>
        /// get bounding rectangle for the bubble plus any tail it might have
        /// </summary>
        public override Rectangle Position
        {
            get
            {
                // Each axis is handled on its own. Below 0 clamps to 0, above the owner size
                // clamps to the far edge, and inside follows the location.
                int x = m_location.X;
                int y = m_location.Y;

                //left of bubble outside
                if (m_location.X < 0)
                {
                    x = 0;
                }
                    //left of bubble inside
                else if (m_location.X >= 0 && m_location.X <= m_ownerWidth)
                {
                    // Centres the bubble on the location. With X 100 and Width 60, x is 70.
                    x = m_location.X - Width / 2;
                }
                else if (m_location.X > m_ownerWidth)
                {
                    // Right edge of the bubble sits flush with the right edge of the owner.
                    x = m_ownerWidth - Width;
                }

                //top of the bubble outside
                if (m_location.Y < 0)
                {
                    y = 0;
                }
                    //top of the bubble inside
                else if (m_location.Y >= 0 && m_location.Y <= m_ownerHeight)
                {
                    // In bounds, the location lands at the pin's vertical middle. With Y 80,
                    // Height 50 and pin height 16, y is 38, and the pin spans 72 to 88. When
                    // clamped to a side, the bubble is centred on Y instead.
                    if (m_location.X >= 0 && m_location.X <= m_ownerWidth)
                        y = m_location.Y - Height + m_pin.Height / 2;
                    else
                        y = m_location.Y - Height / 2;
                }
                else if (m_location.Y > m_ownerHeight)
                {
                    y = m_ownerHeight - Height;
                }

                return new Rectangle(x, y, Width, Height);
            }
        }

        /// <summary>
        /// Bounds are inclusive. A location exactly on the right or bottom edge counts as inside.
        /// </summary>
        private bool IsMarkerWithinBounds()
        {
            return IsMarkerWithinHorizontalBounds() && IsMarkerWithinVerticalBounds();
        }

        /// <summary>
        /// Gets whether the location is between the and/or equal to left and right sides of the host/form
        /// </summary>
        /// <value>bool</value>
        private bool IsMarkerWithinHorizontalBounds()
        {
            if (m_location.X >= 0 && m_location.X <= m_ownerWidth)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Gets whether the location is between the and/or equal to top and bottom sides of the host/form
        /// </summary>
        /// <value>bool</value>
        private bool IsMarkerWithinVerticalBounds()
        {
            if (m_location.Y >= 0 && m_location.Y <= m_ownerHeight)
                return true;
            else
                return false;
        }

        /// <summary>
        /// get the with of the calloutPanel
        /// </summary>
        public int Width
        {
            get
            {
                // When clamped to the left or right side the tail points sideways and adds
                // m_bubbleTail to the width. The border pen width is added once in both cases.
                if (IsMarkerWithinVerticalBounds() && !IsMarkerWithinHorizontalBounds())//extend if stuck in top or bottom
                {
                    return (GetBubbleWidth() + (int)m_redRectBorderPen.Width + m_bubbleTail);
                }
                else
                {
                    return (GetBubbleWidth() + (int)m_redRectBorderPen.Width);
                }
            }
        }

        private int GetBubbleWidth()
        {
            Size textSize = GetBubbleTextSize();
            // Text width plus padding on both sides. Text 40 wide gives 50.
            return textSize.Width + 2 * m_textHorizontalPadding;
        }

        private Size GetBubbleTextSize()
        {
            using (Graphics g = Graphics.FromImage(m_backBuffer))
            {
                // The title line in the normal font above the text line in the small font.
                Size title = g.MeasureString(m_tag.Title, m_fontNormal).ToSize();
                Size text = g.MeasureString(m_tag.Text, m_fontSmall).ToSize();
                return new Size(Math.Max(title.Width, text.Width), title.Height + text.Height);
            }
        }

        /// <summary>
        /// get the height of the calloutPanel includes the pin height (if within the height of the owner)
        /// </summary>
        public int Height
        {
            get
            {
                // In bounds: bubble, tail, border and pin. Clamped to a side: the tail is
                // horizontal, so no height is added for it. Top, bottom and corners: the tail is
                // vertical.
                if (IsMarkerWithinBounds())
                    return GetBubbleHeight() + m_bubbleTail + (int)m_redRectBorderPen.Width + m_pin.Height;
                else if (IsMarkerWithinVerticalBounds() && !IsMarkerWithinHorizontalBounds())//extend if stuck in top or bottom
                    return GetBubbleHeight() + (int)m_redRectBorderPen.Width;
                else
                    return GetBubbleHeight() + m_bubbleTail + (int)m_redRectBorderPen.Width;
            }
        }

        /// <summary>
        /// get the height of the pin when within the bounds of the host (otherwise 0)
        /// </summary>
        public int GetPinHeight()
        {
            if (!IsMarkerWithinBounds())
                return 0;
            else
                return m_pin.Height;
        }

        public int GetBubbleHeight()
        {
            Size textSize = GetBubbleTextSize();
            // Text height plus padding above and below. Text 12 high gives 16.
            return 2 * m_textVerticalPadding + textSize.Height;
        }

        private void InitializeBackBuffer()
        {
            // Width and Height change with the bounds state and the text, so Paint's source
            // rectangle only fits after this runs.
            Bitmap buffer = new Bitmap(Width, Height);
            m_backBuffer.Dispose();
            m_backBuffer = buffer;
        }

        public override void Paint(Graphics gx)
        {
            using (Graphics g = Graphics.FromImage(m_backBuffer))
            {
                // Clearing to the key colour stops the previous frame showing through.
                g.Clear(TransparentColor);
                this.DrawBubble(g);
                this.DrawPin(g);
                // The source rectangle is the current Width and Height, so it assumes the buffer
                // was rebuilt at that size.
                gx.DrawImage(m_backBuffer, this.Position, 0, 0, Width, Height, GraphicsUnit.Pixel, m_imgAttr);
            }
        }

        //draws the pin
        private void DrawPin(Graphics g)
        {
            // The pin is drawn only in bounds, centred at the bottom of the buffer. With Width 60
            // and a 16-wide pin, pinX is 22.
            if (IsMarkerWithinBounds())
            {
                int pinX = Width / 2 - m_pin.Width / 2;
                int pinY = Height - m_pin.Height;
                g.DrawIcon(m_pin, pinX, pinY);
            }
        }

        private void DrawBubble(Graphics g)
        {
            Point[] triangle;
            Rectangle rect;
            GetBubbleShapes(out triangle, out rect);

            g.FillRectangle(m_rectBrush, rect);
            g.FillPolygon(m_rectBrush, triangle);
            g.DrawRectangle(m_redRectBorderPen, rect);
            // The white line hides the border where the tail joins the bubble.
            g.DrawLine(m_whitePen, triangle[1].X, triangle[1].Y, triangle[2].X, triangle[2].Y);
            g.DrawLine(m_redRectBorderPen, triangle[0].X, triangle[0].Y, triangle[1].X, triangle[1].Y);
            g.DrawLine(m_redRectBorderPen, triangle[0].X, triangle[0].Y, triangle[2].X, triangle[2].Y);

            int x = rect.Left + m_textHorizontalPadding;
            int y = rect.Top + m_textVerticalPadding;
            g.DrawString(m_tag.Title, m_fontNormal, m_textBrush, x, y);
            g.DrawString(m_tag.Text, m_fontSmall, m_textBrush, x, y + g.MeasureString(m_tag.Title, m_fontNormal).ToSize().Height);
        }

        /// <summary>
        /// Gives the tail triangle and bubble rectangle in buffer coordinates. triangle[0] is the
        /// tip pointing toward the location. On edges the tail base is 8 wide, and in corners it is
        /// a right-angled tail flush with the edge. The nine cases cover every in-bounds, edge and
        /// corner combination.
        /// </summary>
        private void GetBubbleShapes(out Point[] triangle, out Rectangle rect)
        {
            //upper vertex of triangle
            Point vertexUC = Point.Empty;
            //left vertex of triangle
            Point vertexBL = Point.Empty;
            //right vertex of triangle
            Point vertexBC = Point.Empty;
            //upperleft corner of rect
            Point bubbleOrigin = Point.Empty;

            int bubbleWidth = GetBubbleWidth();
            int bubbleHeight = GetBubbleHeight();
            
            if (this.IsMarkerWithinBounds())
            {
                // In bounds, the tip sits on top of the pin.
                vertexUC = new Point(Width / 2, Height - m_pin.Height);
                vertexBL = new Point(vertexUC.X - 4, vertexUC.Y - m_bubbleTail);
                vertexBC = new Point(vertexUC.X + 4, vertexUC.Y - m_bubbleTail);
                bubbleOrigin = new Point(Width / 2 - bubbleWidth / 2, Height - m_pin.Height - m_bubbleTail - bubbleHeight);
            }
                //stuck on the left side
            else if (m_location.X < 0 && this.IsMarkerWithinVerticalBounds())
            {
                vertexUC = new Point(0, Height / 2);
                vertexBL = new Point(m_bubbleTail, vertexUC.Y - 4);
                vertexBC = new Point(m_bubbleTail, vertexUC.Y + 4);
                bubbleOrigin = new Point(vertexBL.X, 0);
            }
                //stuck on the top
            else if (this.IsMarkerWithinHorizontalBounds() && m_location.Y < 0)
            {
                vertexUC = new Point(Width / 2, 0);
                vertexBL = new Point(vertexUC.X - 4, vertexUC.Y + m_bubbleTail);
                vertexBC = new Point(vertexUC.X + 4, vertexUC.Y + m_bubbleTail);
                bubbleOrigin = new Point(0, vertexBL.Y);
            }
                //top left corner
            else if (m_location.X < 0 && m_location.Y < 0)
            {
                vertexUC = new Point(0, 0);
                vertexBL = new Point(0, vertexUC.Y + m_bubbleTail);
                vertexBC = new Point(vertexUC.X + 8, vertexUC.Y + m_bubbleTail);
                bubbleOrigin = new Point(vertexBL.X, vertexBL.Y);
            }
                //top right corner
            else if (m_location.X > m_ownerWidth && m_location.Y < 0)
            {
                vertexUC = new Point(Width, 0);
                vertexBL = new Point(vertexUC.X - 8, vertexUC.Y + m_bubbleTail);
                vertexBC = new Point(vertexUC.X, vertexBL.Y);
                bubbleOrigin = new Point(0, vertexBL.Y);
            }
                //stuck on the right side
            else if (m_location.X > m_ownerWidth && this.IsMarkerWithinVerticalBounds())
            {
                vertexUC = new Point(Width, Height / 2);
                vertexBL = new Point(vertexUC.X - m_bubbleTail, vertexUC.Y - 4);
                vertexBC = new Point(vertexBL.X, vertexUC.Y + 4);
                bubbleOrigin = new Point(0, 0);
            }
                //bottom left corner
            else if (m_location.X < 0 && m_location.Y > m_ownerHeight)
            {
                vertexUC = new Point(0, Height);
                vertexBL = new Point(0, vertexUC.Y - m_bubbleTail);
                vertexBC = new Point(vertexBL.X + 8, vertexBL.Y);
                bubbleOrigin = new Point(0, 0);
            }
                //stuck on the bottom
            else if (this.IsMarkerWithinHorizontalBounds() && m_location.Y > m_ownerHeight)
            {
                vertexUC = new Point(Width / 2, Height);
                vertexBL = new Point(vertexUC.X - 4, vertexUC.Y - m_bubbleTail);
                vertexBC = new Point(vertexUC.X + 4, vertexBL.Y);
                bubbleOrigin = new Point(vertexUC.X - bubbleWidth / 2, vertexBL.Y - bubbleHeight);
            }
                //bottom right corner
            else if (m_location.X > m_ownerWidth && m_location.Y > m_ownerHeight)
            {
                vertexUC = new Point(Width, Height);
                vertexBL = new Point(vertexUC.X - 8, vertexUC.Y - m_bubbleTail);
                vertexBC = new Point(vertexUC.X, vertexBL.Y);
                bubbleOrigin = new Point(vertexUC.X - bubbleWidth, vertexBL.Y - bubbleHeight);
            }

            // Order is tip first, then the two base points.
            triangle = new Point[3];
            triangle[0] = vertexUC;
            triangle[1] = vertexBL;
            triangle[2] = vertexBC;

            rect = new Rectangle(bubbleOrigin.X, bubbleOrigin.Y, bubbleWidth, bubbleHeight);
        }

        private Font GetBubbleTextFont()
        {
            if (this.IsMarkerWithinBounds())
                return m_fontNormal;
            else
                return m_fontSmall;
        }
        #endregion
        #endregion
    }
}
