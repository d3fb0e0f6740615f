/*
 * Draws a person's map marker on an owner control: a text bubble with a tail and, while its point
 * lies inside the owner, a pin icon. Assigning Location measures the bubble text, chooses which
 * edge the tail sits on, and replaces the off-screen bitmap with one sized by Width and Height.
 * Paint clears that bitmap to TransparentColor, draws the pin and then the bubble into it, and
 * copies it onto the owner's graphics at Position. The color key set in the constructor makes the
 * cleared pixels see-through. The bubble text joins the person's name, the distance from the
 * location engine's current fix, and how long ago the person was last seen.
 */
using System;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;

using Evvador.Core;
using Evvador.Interfaces;

namespace Evvador.Windows.Controls
{
    public class PersonMarker : Marker
    {
        const Int32 m_bubbleGap = 8;
        /// <summary>
        /// Tail length in pixels. It is added to Width when the tail points sideways and to Height
        /// when it points up or down, and it is the distance from the tail tip to the tail base.
        /// </summary>
        const Int32 m_bubbleTail = 10;

        public const int iterations = 100;
        Icon m_pin = MarkerResources.Instance.PersonPin;
        Font m_fontNormal = MarkerResources.Instance.BubbleFontNormal;
        Font m_fontSmall = MarkerResources.Instance.BubbleFontSmall;
        Brush m_textBrush = MarkerResources.Instance.BubbleTextBrush;
        Brush m_rectBrush = MarkerResources.Instance.BubbleFillBrush;
        Pen m_redRectBorderPen = MarkerResources.Instance.RedBubbleBorderPen;
        Pen m_blueRectBorderPen = MarkerResources.Instance.BlueBubbleBorderPen;
        /// <summary>
        /// Three pixels wide and used only to paint over the border line where the tail joins the
        /// bubble.
        /// </summary>
        Pen m_whitePen = new Pen(Color.White, 3.0F);

        Control m_owner;
        /// <summary>
        /// Taken from the owner in the constructor. Placement, clamping and pin visibility all test
        /// against this stored size, not the owner's current size.
        /// </summary>
        Size m_ownerSize;
        /// <summary>
        /// Measured text plus padding and border on both sides, without the tail or the pin.
        /// </summary>
        Size m_rectSize;
        /// <summary>
        /// Recomputed from m_rectSize on every rebuild, and read by Width, Height, Position and all
        /// of the drawing code.
        /// </summary>
        PointerPosition m_pointerPosition;
        Bitmap m_backBuffer = new Bitmap(1, 1);
        IPerson m_person;
        int m_textHorizontalPadding = 5;
        int m_textVerticalPadding = 2;
        ILocationEngine m_locationEngine;

        public event EventHandler<MarkerEventArgs> Click;

        ImageAttributes m_imgAttr = new ImageAttributes();

        public PersonMarker(Control owner, IPerson person)
        {
            // Provides the viewer's own position, which DistanceInfo measures against.
            m_locationEngine = IoC.Resolve<ILocationEngine>();

            m_owner = owner;
            m_ownerSize = owner.Size;
            Person = person;

            // Equal low and high keys make exactly TransparentColor see-through when the back
            // buffer is drawn. For this reason Paint clears the buffer to that color first.
            m_imgAttr.SetColorKey(TransparentColor, TransparentColor);
        }

        public IPerson Person
        {
            get { return m_person; }
            set { m_person = value; }
        }

        /// <summary>
        /// Order matters: the pointer side needs m_rectSize, and Width/Height need both. The text
        /// is measured on the previous buffer, which is why a 1x1 bitmap exists before the first
        /// call; it is disposed once the new buffer replaces it.
        /// </summary>
        void InitializeBackBuffer()
        {
            m_rectSize = this.GetRectangleSize();
            m_pointerPosition = GetPointerPosition();

            Bitmap buffer = new Bitmap(this.Width, this.Height);
            m_backBuffer.Dispose();
            m_backBuffer = buffer;
        }

        Size GetRectangleSize()
        {
            Size size = GetBubbleTextSize();
            float borderThickness = m_redRectBorderPen.Width;

            // Example with a 1-pixel border pen: text of 100x30 gives a width of 100+10+2 = 112
            // and a height of 30+4+2 = 36.
            return new Size(
                (size.Width + (2 * m_textHorizontalPadding) + (2 * (int)borderThickness)),
                (size.Height + (2 * m_textVerticalPadding) + (2 * (int)borderThickness)));
        }

        /// <summary>
        /// Top/Bottom only when the centred bubble fits horizontally. Example: bubble 120 wide,
        /// owner 240 wide gives X in 60..180. Bottom needs room above the point for the whole
        /// marker: bubble, tail and, when visible, the pin.
        /// </summary>
        PointerPosition GetPointerPosition()
        {
            // Both bounds are inclusive and use half the bubble width, so the centred bubble never
            // crosses either side of the owner.
            if (m_location.X >= (m_rectSize.Width / 2) && m_location.X <= (m_ownerSize.Width - (m_rectSize.Width / 2)))
            {
                // Example with a 36-pixel bubble and a 16-pixel visible pin: Y of 62 or more gives
                // Bottom, which places the marker above the point; a smaller Y gives Top.
                if (m_location.Y >= m_rectSize.Height + m_bubbleTail + (IsPinVisible() ? m_pin.Height : 0))
                    return PointerPosition.Bottom;
                else
                    return PointerPosition.Top;
            }
            else if (m_location.X < (m_rectSize.Width / 2))
            {
                // Near the left edge the marker extends to the right of the point, whatever its Y.
                return PointerPosition.Left;
            }
            else if (m_location.X > (m_ownerSize.Width - (m_rectSize.Width / 2)))
            {
                return PointerPosition.Right;
            }

            //if the location was not one of the above.. then it's an exception
            throw new Exception("Cannot determine position for pointer");
        }

        Size GetBubbleTextSize()
        {
            Size size;
            using (Graphics g = Graphics.FromImage(m_backBuffer))
            {
                // The font depends on pin visibility, so the measured size changes when the point
                // leaves the owner. ToSize truncates fractional pixels.
                size = g.MeasureString(GetBubbleText(), GetBubbleTextFont()).ToSize();
            }

            return size;
        }

        [SuppressMessage("Microsoft.Design", "CA1801:ReviewUnusedParameters", MessageId = "stateObject")]
        void Redraw(object stateObject)
        {
            TimerState state = (TimerState)stateObject;

            // The buffer is rebuilt before invalidating, so Position already reflects the new size
            // and pointer side.
            InitializeBackBuffer();
            m_owner.Invalidate(Position);
        }

        void AttachEvents(Control owner)
        {
            owner.MouseDown += new MouseEventHandler(owner_MouseDown);
        }

        void owner_MouseDown(object sender, MouseEventArgs e)
        {
            HitTest(e.X, e.Y);
        }

        public bool HitTest(int x, int y)
        {
            // x and y are in the owner's client coordinates, the same space Position uses.
            return Position.Contains(x, y);
        }

        public override Rectangle Position
        {
            get
            {
                Rectangle rect = new Rectangle();

                if (m_pointerPosition == PointerPosition.Left)
                {
                    // The tail tip sits on the point. X is clamped to 0 when the point lies off
                    // the left edge, and Y is centred, so a point at (20,100) with a height of 36
                    // gives (20,82).
                    rect.X = m_location.X < 0 ? 0 : m_location.X;

                    if (m_location.Y < 0)
                        rect.Y = 0;
                    else if (m_location.Y > m_ownerSize.Height)
                        rect.Y = m_ownerSize.Height - this.Height;
                    else
                        rect.Y = m_location.Y - (m_rectSize.Height / 2);
                }
                else if (m_pointerPosition == PointerPosition.Right)
                {
                    // The right edge meets the point, or meets the owner's right edge when the
                    // point lies beyond it.
                    rect.X = m_location.X > m_ownerSize.Width ? m_ownerSize.Width - this.Width : m_location.X - this.Width;

                    if (m_location.Y < 0)
                        rect.Y = 0;
                    else if (m_location.Y > m_ownerSize.Height)
                        rect.Y = m_ownerSize.Height - this.Height;
                    else
                        rect.Y = m_location.Y - (m_rectSize.Height / 2);
                }
                else if (m_pointerPosition == PointerPosition.Top)
                {
                    // The marker hangs below the point, with its top clamped to 0 when the point
                    // is above the owner.
                    rect.X = m_location.X > m_ownerSize.Width ? m_ownerSize.Width - this.Width : m_location.X - (this.Width / 2);
                    rect.Y = m_location.Y < 0 ? 0 : m_location.Y;
                }
                else if (m_pointerPosition == PointerPosition.Bottom)
                {
                    rect.X = m_location.X < 0 ? 0 : m_location.X - (this.Width / 2);
                    // The bottom edge sits on the point, or on the owner's bottom edge when the
                    // point lies below it.
                    rect.Y = m_location.Y > m_ownerSize.Height ? m_ownerSize.Height - this.Height : m_location.Y - this.Height;
                }

                // Always the full marker size, including the tail and the pin, so the bitmap copy
                // in Paint is not scaled.
                rect.Width = this.Width;
                rect.Height = this.Height;
                return rect;
            }
        }

        public int Width
        {
            get
            {
                int width = m_rectSize.Width;
                if (m_pointerPosition == PointerPosition.Left || m_pointerPosition == PointerPosition.Right)
                {
                    // Example: a 112-wide bubble plus a 10-pixel tail plus a 16-pixel pin gives
                    // 138 for Left or Right; Top and Bottom keep 112.
                    width += m_bubbleTail;
                    if (IsPinVisible())
                        width += m_pin.Width;
                }
                return width;
            }
        }

        public int Height
        {
            get
            {
                int height = m_rectSize.Height;
                if (m_pointerPosition == PointerPosition.Top || m_pointerPosition == PointerPosition.Bottom)
                {
                    height += m_bubbleTail;
                    if (IsPinVisible())
                        height += m_pin.Height;
                }

                return height;
            }
        }

        bool IsPinVisible()
        {
            // The bounds are inclusive, so a point exactly on the owner's edge still shows the
            // pin.
            return (m_location.X >= 0 && m_location.X <= m_ownerSize.Width && m_location.Y >= 0 && m_location.Y <= m_ownerSize.Height);
        }

        bool IsLocationPrecise()
        {
            // Only a GpsLocation counts as precise. This choice selects the border pen and adds
            // the "(estimated)" marker to the text.
            return m_person.LastKnownLocation is GpsLocation;
        }

        string GetBubbleText()
        {
            StringBuilder text = new StringBuilder();
            text.Append(m_person.Name);
            // DistanceInfo is empty or starts with a space. In the estimated case the marker
            // follows it directly, for example "Name 250m(estimated)", with "@ 5mi ago" on the
            // next line.
            text.Append(DistanceInfo);

            if (IsLocationPrecise())
            {
                text.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "\n{0}", LastObservedInfo);
            }
            else
            {
                text.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "(estimated)\n{0}", LastObservedInfo);
            }

            return text.ToString();
        }

        string DistanceInfo
        {
            get
            {
                string text = string.Empty;
                // With no current fix the bubble shows no distance at all.
                if (!m_locationEngine.Location.IsNull)
                {
                    double distance = GeoMath.Distance(m_person.LastKnownLocation.Coordinate, m_locationEngine.Location.Coordinate, DistanceUnits.Meters);
                    // A distance of exactly zero falls into neither branch and produces no text.
                    if (distance > 0 && distance < 1000)
                    {
                        // Uses the current culture. 250.04 gives " 250m" and 1534.2 gives "
                        // 1.5km".
                        text = String.Format(" {0:0.#}m", distance);
                    }
                    else if (distance >= 1000)
                    {
                        text = String.Format(" {0:0.#}km", (distance / 1000));
                    }
                }
                return text;
            }
        }

        public int GetBubbleHeight()
        {
            Size bubbleTextSize = GetBubbleTextSize();
            // Unlike GetRectangleSize, this height leaves out the border thickness.
            return 2 * m_textVerticalPadding + bubbleTextSize.Height;
        }

        string LastObservedInfo
        {
            get
            {
                string text;

                // A date in the future gives a negative span, which lands in the minutes branch.
                TimeSpan elapsedTime = DateTime.Now.Subtract(m_person.LastKnownLocation.Date);

                // The "0" format rounds. For example, 100 minutes fails this test and shows "@ 2hr
                // ago".
                if (elapsedTime.TotalMinutes < 60)
                    text = String.Format("@ {0:0}mi ago", elapsedTime.TotalMinutes);
                else if (elapsedTime.TotalHours < 24)
                    text = String.Format("@ {0:0}hr ago", elapsedTime.TotalHours);
                else if (elapsedTime.TotalDays < 30)
                    text = String.Format("@ {0:0}days ago", elapsedTime.TotalDays);
                else
                    text = String.Format("@ {0}", m_person.LastKnownLocation.Date.ToShortDateString());

                return text;
            }
        }



        public override Point Location
        {
            get { return m_location; }
            set 
            {
                m_location = value;
                // Each assignment allocates a new bitmap and disposes the old one.
                InitializeBackBuffer();
            }
        }

        public override void Paint(Graphics gx)
        {
            using (Graphics g = Graphics.FromImage(m_backBuffer))
            {
                // Clearing to the color-keyed value leaves everything except the pin and the
                // bubble transparent after the copy.
                g.Clear(TransparentColor);
                DrawPin(g);
                DrawBubble(g);

                // The source rectangle equals the buffer size and Position has the same size, so
                // the copy is pixel for pixel.
                gx.DrawImage(m_backBuffer, Position, 0, 0, this.Width, this.Height, GraphicsUnit.Pixel, m_imgAttr);
            }
        }

        void DrawPin(Graphics g)
        {
            if (!IsPinVisible())
                return;

            int xPos = 0;
            int yPos = 0;

            if (m_pointerPosition == PointerPosition.Bottom)
            {
                // The pin sits at the far end beyond the tail tip. Example: a width of 112 and a
                // 16-pixel pin gives x = 48.
                xPos = (this.Width / 2) - (m_pin.Width / 2);
                yPos = this.Height - m_pin.Height;
            }
            else if (m_pointerPosition == PointerPosition.Top)
            {
                xPos = (this.Width / 2) - (m_pin.Width / 2);
                yPos = 0;
            }
            else if (m_pointerPosition == PointerPosition.Left)
            {
                xPos = 0;
                yPos = (this.Height / 2) - (m_pin.Height / 2);
            }
            else if (m_pointerPosition == PointerPosition.Right)
            {
                xPos = this.Width - m_pin.Width;
                yPos = (this.Height / 2) - (m_pin.Height / 2);
            }

            g.DrawIcon(m_pin, xPos, yPos);
        }

        /// <summary>
        /// tip is the tail tip, baseStart and baseEnd form an 8-pixel base m_bubbleTail away, and
        /// bubbleOrigin is the bubble's top-left. For Left and Top, the bubble starts after the tail.
        /// </summary>
        void GetBubbleShapes(out Point[] triangle, out Rectangle rect)
        {
            Point tip = Point.Empty;
            Point baseStart = Point.Empty;
            Point baseEnd = Point.Empty;
            Point bubbleOrigin = Point.Empty;

            int rectWidth = m_rectSize.Width;
            int rectHeight = m_rectSize.Height;

            if (m_pointerPosition == PointerPosition.Bottom)
            {
                tip = new Point((this.Width / 2), this.Height);
                // The tip is pulled in by the pin's size, so the tail ends where the pin begins.
                if (IsPinVisible())
                    tip.Offset(0, - m_pin.Height);

                baseStart = new Point(tip.X - 4, tip.Y - m_bubbleTail);
                baseEnd = new Point(tip.X + 4, tip.Y - m_bubbleTail);
                bubbleOrigin = new Point(0, 0);
            }
            else if (m_pointerPosition == PointerPosition.Left)
            {
                tip = new Point(0, (this.Height / 2));
                if (IsPinVisible())
                    tip.Offset(m_pin.Width, 0);

                baseStart = new Point(tip.X + m_bubbleTail, tip.Y - 4);
                baseEnd = new Point(tip.X + m_bubbleTail, tip.Y + 4);
                bubbleOrigin = new Point(baseStart.X, 0);
            }
            else if (m_pointerPosition == PointerPosition.Top)
            {
                tip = new Point((this.Width / 2), 0);
                if (IsPinVisible())
                    tip.Offset(0, m_pin.Height);

                baseStart = new Point(tip.X - 4, tip.Y + m_bubbleTail);
                baseEnd = new Point(tip.X + 4, tip.Y + m_bubbleTail);
                bubbleOrigin = new Point(0, baseStart.Y);
            }
            else if (m_pointerPosition == PointerPosition.Right)
            {
                tip = new Point(this.Width, (this.Height / 2));
                if (IsPinVisible())
                    tip.Offset(-m_pin.Width, 0);

                baseStart = new Point(tip.X - m_bubbleTail, tip.Y - 4);
                baseEnd = new Point(baseStart.X, tip.Y + 4);
                bubbleOrigin = new Point(0, 0);
            }

            triangle = new Point[] { tip, baseStart, baseEnd };
            rect = new Rectangle(bubbleOrigin.X, bubbleOrigin.Y, rectWidth, rectHeight);
        }

        void DrawBubble(Graphics g)
        {
            Point[] triangle;
            Rectangle rect;

            GetBubbleShapes(out triangle, out rect);

            // The rectangle and the triangle are filled with the same brush, so they read as one
            // shape.
            g.FillRectangle(m_rectBrush, rect);
            g.FillPolygon(m_rectBrush, triangle);

            Pen rectBorderPen = IsLocationPrecise() ? m_redRectBorderPen : m_blueRectBorderPen;

            // The border is drawn as four separate lines, so the white line below can then cover
            // the part under the tail base.
            g.DrawLine(rectBorderPen, rect.X, rect.Y, rect.X + rect.Width, rect.Y);
            g.DrawLine(rectBorderPen, rect.X, rect.Y, rect.X, rect.Y + rect.Height);
            g.DrawLine(rectBorderPen, rect.X + rect.Width, rect.Y, rect.X + rect.Width, rect.Y + rect.Height);
            g.DrawLine(rectBorderPen, rect.X, rect.Y + rect.Height, rect.X + rect.Width, rect.Y + rect.Height);

            // Covers the rectangle border across the tail base, opening the bubble into the tail.
            // The two tail sides are then drawn in the border color.
            g.DrawLine(m_whitePen, triangle[1].X, triangle[1].Y, triangle[2].X, triangle[2].Y);
            g.DrawLine(rectBorderPen, triangle[0].X, triangle[0].Y, triangle[1].X, triangle[1].Y);
            g.DrawLine(rectBorderPen, triangle[0].X, triangle[0].Y, triangle[2].X, triangle[2].Y);

            // The text starts at the padding offset inside the bubble rectangle, matching how
            // GetRectangleSize added that padding.
            g.DrawString(GetBubbleText(), GetBubbleTextFont(), m_textBrush, rect.Left + m_textHorizontalPadding, rect.Top + m_textVerticalPadding);
        }

        Font GetBubbleTextFont()
        {
            // Off-owner markers use the smaller font. GetBubbleTextSize calls this same method, so
            // measurement and drawing stay consistent.
            if (IsPinVisible())
                return m_fontNormal;
            else
                return m_fontSmall;
        }

        internal class TimerState
        {
            public int count;
        }
    }

    public class MarkerEventArgs : EventArgs
    {
        IPerson m_person;

        public MarkerEventArgs(IPerson person)
        {
            m_person = person;
        }

        public IPerson Person { get { return m_person; } set { m_person = value; } }
    }

    public enum MarkerStyle
    { 
        Standard,
        Small
    }

    /// <summary>
    /// The edge of the marker where the tail and pin sit; Bottom places the marker above its point.
    /// </summary>
    enum PointerPosition
    {
        Bottom,
        Top,
        Left,
        Right
    }

}
