/*
 * Draws a list of IPerson items itself. Each row shows the person's name in bold, then a dash with
 * the distance to their last known location and how old that fix is, with a black separator line
 * at the bottom. The constructor gets the location engine from the IoC container and sets the row
 * height from the font. GetLocationInfo uses that engine's current position for the distance part.
 * A row whose index is past the item count gets only its background.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Evvador.Interfaces;
using Evvador.Core;
using Evvador.Controls;

namespace Evvador.WindowsMobile.Controls
{
    /// <summary>
    /// Owner-drawn list of contacts showing each person's name
    /// together with the distance to and age of their last known location.
    /// </summary>
    public class ContactList : OwnerDrawnList
    {
        #region Constants

        /// <summary>
        /// Inset in pixels before the name, and again as the gap between the name and the location
        /// text.
        /// </summary>
        private const int DRAW_OFFSET = 4;

        #endregion

        #region Member Variables

        private ImageList imageList;
        private bool wrapText;

        /// <summary>
        /// Supplies this device's own position. Without it GetLocationInfo can give only the age of
        /// a fix.
        /// </summary>
        private ILocationEngine m_locationEngine;

        /// <summary>
        /// Get/Set Wraped or normal text
        /// </summary>
        public bool WrapText
        {
            get
            {
                return wrapText;
            }
            set
            {
                wrapText = value;
            }
        }

        #endregion

        private Color m_selectedBackColor = Color.DimGray;
        private Color m_selectedForeColor = Color.White;

        /// <summary>
        /// Constructor
        /// </summary>
        public ContactList()
        {
            // Resolved once here, so a location engine must already be registered in the container
            // when the list is built.
            m_locationEngine = IoC.Resolve<ILocationEngine>();

            this.ShowScrollbar = true;
            this.BackColor = Color.White;

            this.ForeColor = Color.Black;

            // item height is based on the height of the text, doubled when wrapping

            Graphics g = CreateGraphics();
            if (this.wrapText)
            {
                // Example: the letter "A" measures 13 px high and ItemHeight is 10. A wrapped row
                // is then 2 × 13 + 2 = 28 px.
                this.ItemHeight = 2 * Math.Max((int)g.MeasureString("A", this.Font).Height, this.ItemHeight) + 2;
            }
            else
            {
                // Example: the same 13 px text gives an unwrapped row of 13 + 4 = 17 px. A larger
                // existing ItemHeight wins in the Max.
                this.ItemHeight = Math.Max((int)g.MeasureString("A", this.Font).Height, this.ItemHeight) + 4;
            }

            g.Dispose();
        }

        /// <summary>
        /// Get/Set ImageList
        /// </summary>
        public ImageList ImageList
        {
            get
            {
                return imageList;
            }
            set
            {
                imageList = value;
            }
        }

        #region Owner-Draw functions
        /// <summary>
        /// Draws one contact: the name in bold, followed by the
        /// location information, and a separator line below.
        /// </summary>
        /// <param name="e">event properties</param>
        protected override void OnDrawItem(object sender, DrawItemEventArgs e)
        {
            Brush foreBrush;
            // Selection is tested as a flag, so a state that includes Selected plus Focus also
            // gets the dim grey background.
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                e.DrawBackground(m_selectedBackColor);
                foreBrush = new SolidBrush(m_selectedForeColor);
            }
            else
            {
                e.DrawBackground(this.BackColor);
                foreBrush = new SolidBrush(this.ForeColor);
            }

            Rectangle rc = e.Bounds;
            rc.X += DRAW_OFFSET;

            // Drawing and the base call happen only for a real item. foreBrush is still disposed
            // on every path below.
            if (e.Index < this.Items.Count)
            {
                // The cast requires every item to be an IPerson. Any other item type throws here.
                IPerson person = (IPerson)this.Items[e.Index];

                Font boldFont = new Font(e.Font.Name, e.Font.Size, FontStyle.Bold);

                e.Graphics.DrawString(person.Name, boldFont, foreBrush, rc);
                Size size = e.Graphics.MeasureString(person.Name, boldFont).ToSize();
                boldFont.Dispose();

                // Moves past the measured name. Example: a name 60 px wide drawn from x = 4 puts
                // the location text at 4 + 60 + 4 = 68.
                rc.X += size.Width + DRAW_OFFSET;

                string locationText = string.Format("- {0}", GetLocationInfo(person.LastKnownLocation));

                e.Graphics.DrawString(locationText, e.Font, foreBrush, rc);

                using (Pen pen = new Pen(Color.Black))
                    e.Graphics.DrawLine(pen, 0, e.Bounds.Bottom, e.Bounds.Width, e.Bounds.Bottom);

                base.OnDrawItem(sender, e);
            }
            foreBrush.Dispose();
        }

        /// <summary>
        /// Builds text such as "1.5km 12mi ago". The location passed in must not be null, because
        /// its coordinate and date are read without a check.
        /// </summary>
        public string GetLocationInfo(ILocation location)
        {
            StringBuilder info = new StringBuilder();

            // The distance part is left out while the engine has no position of its own.
            if (!m_locationEngine.Location.IsNull)
            {
                double distance = GeoMath.Distance(location.Coordinate, m_locationEngine.Location.Coordinate, DistanceUnits.Meters);
                // Under 1000 m, metres are shown with at most one decimal, so 999.96 rounds to
                // "1000m". Otherwise kilometres are used, so 1534.2 m becomes "1.5km ".
                if (distance < 1000)
                {
                    // InvariantCulture fixes the decimal point as "." whatever the device culture
                    // is.
                    info.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#}m ", distance);
                }
                else
                {
                    info.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#}km ", distance / 1000);
                }
            }

            // The fix date is subtracted from local DateTime.Now. A fix dated in the future gives
            // a negative span, which falls into the minutes case.
            TimeSpan ts = DateTime.Now.Subtract(location.Date);

            // Each value is rounded to a whole number, so 59.6 minutes prints "60mi ago" and 23.7
            // hours prints "24hr ago".
            if (ts.TotalMinutes < 60)
            {
                info.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:0}mi ago", ts.TotalMinutes);
            }
            else if (ts.TotalHours < 24)
            {
                info.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:0}hr ago", ts.TotalHours);
            }
            else if (ts.TotalDays < 30)
            {
                info.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:0}days ago", ts.TotalDays);
            }
            else
            {
                // From 30 days on, the date itself is shown, in the current culture's short date
                // format.
                info.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "on {0}", location.Date.ToShortDateString());
            }

            return info.ToString();
        }

        /// <summary>
        /// Builds a new Bitmap from the image and returns the colour of its top-left pixel.
        /// </summary>
        private Color BackgroundImageColor(Image image)
        {
            Bitmap bitmap = new System.Drawing.Bitmap(image);
            return bitmap.GetPixel(0, 0);
        }



        #endregion
    }
}
