/*
 * Implements a scrolling, single-selection list control that leaves the drawing of each row to
 * subclasses. OnPaint walks the rows from TopIndex down the visible height and hands each row's
 * rectangle and selected state to OnDrawItem. The mouse, the arrow keys and the SelectedIndex
 * property all change the selection through one setter, which scrolls the row into view and raises
 * SelectedIndexChanged. RefreshItems clamps the selection and sizes the scroll bar, and a resize
 * runs it too.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DrawItemEventArgs = Evvador.WindowsMobile.Controls.DrawItemEventArgs;
using DrawItemState = Evvador.WindowsMobile.Controls.DrawItemState;

namespace Evvador.Controls
{
    /// <summary>
    /// A list whose rows are painted by the subclass in OnDrawItem. Up and Down move the
    /// selection, a click selects a row, and the scroll bar (when shown) scrolls by rows.
    /// </summary>
    public class OwnerDrawnList : Control
    {
        private ArrayList m_items = new ArrayList();
        private int m_itemHeight = 10;
        private int m_selectedIndex = -1;
        /// <summary>
        /// The scroll bar's Value is the index of the top visible row.
        /// </summary>
        private VScrollBar m_scrollBar = new VScrollBar();
        private bool m_showScrollbar;

        public event EventHandler SelectedIndexChanged;

        public OwnerDrawnList()
        {
            m_scrollBar.Dock = DockStyle.Right;
            m_scrollBar.Visible = false;
            // Any scroll, whether by the user or by EnsureVisible, repaints the list.
            m_scrollBar.ValueChanged += delegate { Invalidate(); };
            Controls.Add(m_scrollBar);
            // UserPaint with double buffering makes OnPaint do all the drawing into a buffer.
            // Selectable lets the control take focus for keys.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.Selectable, true);
        }

        public IList Items
        {
            get { return m_items; }
        }

        public int ItemHeight
        {
            get { return m_itemHeight; }
            set { m_itemHeight = value; RefreshItems(); }
        }

        public bool ShowScrollbar
        {
            set { m_showScrollbar = value; RefreshItems(); }
        }

        public int SelectedIndex
        {
            get { return m_selectedIndex; }
            set
            {
                // Out-of-range and unchanged values are ignored silently, so the event fires only
                // on a real change, and -1 clears the selection.
                if (value < -1 || value >= m_items.Count || value == m_selectedIndex)
                    return;
                m_selectedIndex = value;
                EnsureVisible(value);
                Invalidate();
                if (SelectedIndexChanged != null)
                    SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        public object SelectedItem
        {
            get { return m_selectedIndex < 0 ? null : m_items[m_selectedIndex]; }
        }

        /// <summary>
        /// Call after changing Items, so the scroll range and selection follow them.
        /// </summary>
        public void RefreshItems()
        {
            // Clamps the selection without raising SelectedIndexChanged. With 5 items and row 4
            // selected, cutting the list to 2 items selects row 1, and emptying it gives -1.
            if (m_selectedIndex >= m_items.Count)
                m_selectedIndex = m_items.Count - 1;
            // A height of 100 with an item height of 20 gives 5 rows. 8 items then show the scroll
            // bar (if enabled) with Maximum 7 and LargeChange 5, and the user can drag it to top
            // row 3, showing rows 3–7.
            int visibleRows = Math.Max(1, ClientSize.Height / Math.Max(1, m_itemHeight));
            m_scrollBar.Visible = m_showScrollbar && m_items.Count > visibleRows;
            m_scrollBar.Maximum = Math.Max(0, m_items.Count - 1);
            m_scrollBar.LargeChange = visibleRows;
            Invalidate();
        }

        private int TopIndex
        {
            // A hidden scroll bar means drawing always starts at row 0, even if its old Value was
            // not zero.
            get { return m_scrollBar.Visible ? m_scrollBar.Value : 0; }
        }

        private void EnsureVisible(int index)
        {
            if (!m_scrollBar.Visible || index < 0)
                return;
            int visibleRows = Math.Max(1, ClientSize.Height / m_itemHeight);
            // Scrolls as little as possible: a row above the top becomes the top row, and a row
            // below becomes the last visible one. With 5 rows and the top at 0, index 7 sets Value
            // to 3.
            if (index < m_scrollBar.Value)
                m_scrollBar.Value = index;
            else if (index >= m_scrollBar.Value + visibleRows)
                m_scrollBar.Value = Math.Min(m_scrollBar.Maximum, index - visibleRows + 1);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int width = ClientSize.Width - (m_scrollBar.Visible ? m_scrollBar.Width : 0);
            e.Graphics.Clear(BackColor);
            // The loop runs while y is inside the height, so the last row may be drawn only
            // partly.
            for (int index = TopIndex, y = 0; index < m_items.Count && y < ClientSize.Height; index++, y += m_itemHeight)
            {
                DrawItemState state = index == m_selectedIndex ? DrawItemState.Selected : DrawItemState.None;
                OnDrawItem(this, new DrawItemEventArgs(e.Graphics, Font, new Rectangle(0, y, width, m_itemHeight), index, state, ForeColor, BackColor));
            }
        }

        protected virtual void OnDrawItem(object sender, DrawItemEventArgs e)
        {
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Taking focus makes later Up and Down presses reach OnKeyDown.
            Focus();
            // Y = 45 with an item height of 20 and top row 3 gives row 5. Clicks below the last
            // row change nothing.
            int index = TopIndex + e.Y / m_itemHeight;
            if (index < m_items.Count)
                SelectedIndex = index;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Without this, Up and Down would be taken as dialog navigation and never reach
            // OnKeyDown.
            return keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // With no selection, Down picks row 0 and Up does nothing. At either end, nothing
            // changes.
            if (e.KeyCode == Keys.Down && m_selectedIndex < m_items.Count - 1)
                SelectedIndex = m_selectedIndex + 1;
            else if (e.KeyCode == Keys.Up && m_selectedIndex > 0)
                SelectedIndex = m_selectedIndex - 1;
            base.OnKeyDown(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            RefreshItems();
        }
    }
}
