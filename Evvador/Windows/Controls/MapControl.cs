using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Evvador.Interfaces;
using Evvador.Resources.Interfaces;
using Evvador.Resources;
using Evvador.Presenters;
using Evvador.Presenters.Interfaces;

namespace Evvador.Windows.Controls
{
	public class MapControl : BaseControl<IMapControlObserver>, IMapControl
	{
		#region Stuff
		private System.ComponentModel.IContainer components;

        const int m_copyrightBorder = 5;
        private Font m_copyrightFont =new Font("Tahoma", 8, FontStyle.Regular);
        private Brush m_copyrightBrush = new SolidBrush(Color.Black);
        private Bitmap m_pinLayer = new Bitmap(1, 1) ;
        private Bitmap m_mapLayer = new Bitmap(1, 1);
        private Bitmap m_copyrightLayer = new Bitmap(1, 1);
        private bool m_showCopyright = true;
        
        /// <summary>
        /// Set to the tile size by Initialize; OnPaint and the tile methods offset map-layer
        /// coordinates by it, so only the middle of the map layer is ever visible.
        /// </summary>
        private int m_layersUnseenBorderWidth;

        private bool m_dragging;
        private Point m_draggingStartPoint;
        private int m_mouseX;
        private int m_mouseY;
       
        private ImageAttributes m_imgAttr;

        private Pen m_borderPen;

        private MarkerStyle m_markerStyle;

        /// <summary>
        /// Tiles the loading image over the slot of a tile that has been requested but not yet
        /// drawn.
        /// </summary>
        private TextureBrush m_loadingBrush;

        /// <summary>
        /// Copied to the presenter only in InitializePresenter; setting ScrollSize later only
        /// updates this field.
        /// </summary>
        private int m_scrollSize;

        public MarkerStyle MarkerStyle
        {
            get { return m_markerStyle; }
            set { m_markerStyle = value; }
        }

        private PictureBox maximizeButton;
        private PictureBox minimizeButton;

        public event ZoomChangedHandler ZoomChanged;
        public event EventHandler Maximized;
        public event EventHandler Minimized;

		// Constructor
		public MapControl()
		{
		    InitializeComponent();
            InitializeGraphics();
		}

        private void InitializeGraphics()
        {
            m_imgAttr = new ImageAttributes();
            m_imgAttr.SetColorKey(Marker.TransparentColor, Marker.TransparentColor);
            Image img = IconManager.Instance.GetImage(ImageNames.LOADING);
            m_loadingBrush = new TextureBrush(img);        
        }

        /// <summary>
        /// m_presenter is read right after the base call, so the scroll size must be set before
        /// this method runs for the presenter to receive it.
        /// </summary>
        public override void InitializePresenter()
        {
            base.InitializePresenter();
            m_presenter.ScrollSize = m_scrollSize;
        }

		#endregion


#region Dispose
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
			    if (components != null)
			    {
			        components.Dispose();
			    }
			}
            base.Dispose(disposing);  
		}
		#endregion

		#region Properties
	    public int ScrollSize
	    {
	        get { return m_scrollSize;  }
            set { m_scrollSize = value; }
	    }
        

        public String Copyright
        {
            set 
            {
                DrawCopyrightBuffered(value);        
            }
        }

        public bool ShowCopyright
        {
            get { return m_showCopyright; }
            set { m_showCopyright = value; }
        }

        /// <summary>
        /// The previous pen is disposed before it is replaced, so repeated calls release the old
        /// GDI pen; a null pen means OnPaint draws no border.
        /// </summary>
        public void SetBorderColor(Color color)
        {
            if (m_borderPen != null)
                m_borderPen.Dispose();
            m_borderPen = new Pen(color, 1);
        }

        /// <summary>
        /// From another thread this is queued with BeginInvoke and returns at once, so the layer
        /// may still be the old one when the setter returns. Measuring uses the current layer only
        /// to obtain a Graphics; the replacement is the text size plus m_copyrightBorder, e.g.
        /// 120x14 text gives a 125x19 bitmap. It is cleared to the transparent key colour, so only
        /// the glyphs survive the colour key in OnPaint.
        /// </summary>
        private void DrawCopyrightBuffered(String text)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker<String>(DrawCopyrightBuffered), new object[] { text });
                return;
            }

            Size size = Size.Empty;

            using (Graphics gfx = Graphics.FromImage(m_copyrightLayer))
            {
                size = gfx.MeasureString(text, m_copyrightFont).ToSize();       
            }

            Bitmap old = m_copyrightLayer;
            m_copyrightLayer = CreateBitmap(size.Width + m_copyrightBorder, size.Height + m_copyrightBorder);
            old.Dispose();

            using (Graphics gfx = Graphics.FromImage(m_copyrightLayer))
            {
                gfx.Clear(Marker.TransparentColor);
                Rectangle rect = new Rectangle(2, 2, size.Width, size.Height);
                gfx.DrawString(text, m_copyrightFont, m_copyrightBrush, rect);
            }
        }

        /// <summary>
        /// A left press records the start of a drag: the negated pointer position and the start
        /// point in client coordinates.
        /// </summary>
        private void Control_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_dragging = true;
                m_mouseX = -e.X;
                m_mouseY = -e.Y;
                m_draggingStartPoint = PointToClient(Control.MousePosition);
            }
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void Control_MouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// The map layer is the control plus one tile on each side, e.g. a 400x300 control with
        /// 256-pixel tiles gives 912x812, while the pin layer matches the control exactly so
        /// overlay coordinates are client coordinates. Any exception, including a second
        /// OutOfMemoryException from CreateBitmap, is swallowed, leaving the layers not yet
        /// replaced as they were.
        /// </summary>
        public void Initialize(int tileSize)
        {
            try
            {
                m_layersUnseenBorderWidth = tileSize;
                m_mapLayer = CreateBitmap(Width  + 2 * m_layersUnseenBorderWidth, Height  + 2 * m_layersUnseenBorderWidth);
                m_pinLayer = CreateBitmap(Width , Height );
                ClearLayer(m_mapLayer, BackColor);
                ClearLayer(m_pinLayer, Marker.TransparentColor);
                Invalidate();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The retry collects garbage and runs pending finalizers first, so unreachable bitmaps can
        /// release their native memory. A second OutOfMemoryException propagates to the caller.
        /// </summary>
        private Bitmap CreateBitmap(int width, int height)
        {
            try
            {
                return new Bitmap(width, height);
            }
            catch (OutOfMemoryException )
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                return new Bitmap(width, height);
            } 
        }

        /// <summary>
        /// Ignored until a presenter exists; the layers themselves keep their size here.
        /// </summary>
        private void Control_Resize(object sender, EventArgs e)
        {
            if (m_presenter != null)
            {
                m_presenter.Resize();
                Invalidate();
            }
        }

        /// <summary>
        /// A BeginInvoke that fails because the control is disposed is ignored. No repaint is
        /// requested; the cleared layer shows after OverlaysFinished invalidates.
        /// </summary>
        public void OverlaysStarted()
        {
            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(new MethodInvoker(OverlaysStarted));
                }
                catch (ObjectDisposedException)
                {
                }
                return;
            }
     
            ClearLayer(m_pinLayer, Marker.TransparentColor);

        }

        /// <summary>
        /// Marks the end of a marker batch: the markers AddOverlay painted become visible only
        /// through this repaint.
        /// </summary>
        public void OverlaysFinished()
        {
            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(new MethodInvoker(OverlaysFinished));
                }
                catch (ObjectDisposedException)
                {
                }
                return;
            }
            Invalidate( );
        }

        private static void ClearLayer(Bitmap bmp, Color color)
        {
            using (Graphics gfx = Graphics.FromImage(bmp))
            {
                gfx.Clear(color);
            }
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle areaToPaint;
            if (!e.ClipRectangle.IsEmpty)
                areaToPaint = e.ClipRectangle;
            else
                areaToPaint = new Rectangle(0, 0, Width, Height);

            // An empty clip rectangle is treated as a request to repaint the whole control. The
            // Graphics belongs to the paint event, so it is not disposed here.
            Graphics gfx = e.Graphics;
            {
                Rectangle src = new Rectangle();
                src.X = m_layersUnseenBorderWidth + areaToPaint.X;
                src.Y = m_layersUnseenBorderWidth + areaToPaint.Y;
                src.Width = areaToPaint.Width ;
                src.Height = areaToPaint.Height ;

                gfx.DrawImage(m_mapLayer, areaToPaint, src, GraphicsUnit.Pixel);
                gfx.DrawImage(m_pinLayer, areaToPaint,
                    areaToPaint.X,
                    areaToPaint.Y,
                    areaToPaint.Width,
                    areaToPaint.Height, GraphicsUnit.Pixel,
                    m_imgAttr);

                if (m_showCopyright)
                {
                    Rectangle rect = new Rectangle(Width - m_copyrightLayer.Width, Height - m_copyrightLayer.Height,
                        m_copyrightLayer.Width, m_copyrightLayer.Height);

                    if (Rectangle.Intersect(areaToPaint, rect) != Rectangle.Empty)
                    {
                        gfx.DrawImage(m_copyrightLayer,
                                      rect,
                                      0, 0,
                                      m_copyrightLayer.Width, m_copyrightLayer.Height, GraphicsUnit.Pixel,
                                      m_imgAttr);
                    }
                }

                // Subtracting the pen width keeps the right and bottom edges inside the control;
                // with a 1-pixel pen the rectangle ends at Width - 1, the last visible column.
                if (m_borderPen != null)
                    gfx.DrawRectangle(m_borderPen, 0, 0, Width - (int)m_borderPen.Width, Height - (int)m_borderPen.Width);
            }
        }

        /// <summary>
        /// Uses the blocking Invoke, so a background caller waits until the placeholder is drawn.
        /// Position.Empty from the presenter means the tile has no slot and nothing is drawn. The
        /// fill goes to margin-shifted map-layer coordinates, but the invalidated rectangle uses
        /// the unshifted client coordinates the presenter returned.
        /// </summary>
        public void PrepareTile(int[] tileXY)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker<int[]>(PrepareTile), new object[] { tileXY });
                return;    
            }
            try
            {
                IPosition xy = m_presenter.GetPositionOfCoordinateOnTile(tileXY);

                if (xy != Position.Empty)
                {
                    int x = m_layersUnseenBorderWidth + xy.X;
                    int y = m_layersUnseenBorderWidth + xy.Y;

                    using (Graphics gfx = Graphics.FromImage(m_mapLayer))
                    {
                        gfx.FillRectangle(m_loadingBrush, x, y, xy.Width, xy.Height);
                    }
                    Invalidate(new Rectangle(xy.X, xy.Y, xy.Width, xy.Height));

                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Like PrepareTile, but the decoded tile is drawn at its natural size over the loading
        /// texture in the same slot; the repainted area uses the width and height from the
        /// presenter, not the image's.
        /// </summary>
        public void AddTile(System.IO.MemoryStream imageStream, int[] tileXY)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker<System.IO.MemoryStream, int[]>(AddTile), new object[] { imageStream, tileXY });
                return;
            }

            if (imageStream != System.IO.Stream.Null)
            {
                try
                {
                    IPosition xy = m_presenter.GetPositionOfCoordinateOnTile(tileXY);

                    if (xy != Position.Empty)
                    {
                        int x = m_layersUnseenBorderWidth + xy.X;
                        int y = m_layersUnseenBorderWidth + xy.Y;

                        // The decoded bitmap is only needed until it has been copied into the map
                        // layer, after which it is disposed.
                        Bitmap tile = new Bitmap(imageStream);
                        using (Graphics gfx = Graphics.FromImage(m_mapLayer))
                        {
                            gfx.DrawImage(tile, x, y);
                        }
                        tile.Dispose();

                        Invalidate(new Rectangle(xy.X, xy.Y, xy.Width, xy.Height));
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// The marker is painted straight into the pin layer at (x, y), which are client
        /// coordinates because the pin layer matches the control's size; it appears on screen only
        /// after a repaint such as the one OverlaysFinished requests.
        /// </summary>
        public void AddOverlay(IOverlay overlay, int x, int y)
        {
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke(new MethodInvoker<IOverlay, int, int>(AddOverlay),
                        new object[] { overlay, x, y });
                }
                catch (ObjectDisposedException)
                {
                }
                return;
            }

            IMarker marker = CreateMarker(overlay);
            marker.Location = new Point(x, y);
            
            using (Graphics gfx = Graphics.FromImage(m_pinLayer))
            {
                marker.Paint(gfx);
            }
        }
        
        /// <summary>
        /// A person gets a pin with a bubble, or a dot on a small map; a geotag gets a note.
        /// </summary>
        private IMarker CreateMarker(IOverlay overlay)
        {
            if (overlay is IPerson)
            {
                if (m_markerStyle == MarkerStyle.Small)
                    return new CircleMarker(this, (IPerson)overlay);
                return new PersonMarker(this, (IPerson)overlay);
            }
            if (overlay is IGeoTag)
                return new NoteMarker(this, (IGeoTag)overlay);
            // Any other overlay type falls back to the marker it carries itself.
            return overlay.Marker;
        }

        /// <summary>
        /// Delegates to the presenter, which is expected to call back into ZoomChanging and the
        /// tile methods.
        /// </summary>
        public void SetZoom(int level)
        {
            m_presenter.SetZoom(level);
        }


        /// <summary>
        /// Invoke blocks a background caller until the preview is drawn. A factor of 0.5, for
        /// example, shrinks the current layer to half size and centres it.
        /// </summary>
        public void ZoomChanging(int zoom, double factor)
		{
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker<int, double>(ZoomChanging), new object[] { zoom, factor });
                return;
            }
            try
            {
                // Factors from 1/16 to 2 rescale the current map layer as a preview. Outside that
                // range the layer is cleared and waits for new tiles. ZoomChanged is raised in
                // both cases, and also when drawing the preview throws.
                if (factor >= 0.0625 && factor <= 2)
                {
                    ZoomGraphics(factor);
                }
                else
                {
                    ClearLayer(m_mapLayer, BackColor);
                    Invalidate();
                }

            }
            catch (Exception)
            {
            }
            // Raised on the UI thread after the map layer has been updated or cleared.
            OnZoomChanged(zoom);
        }

        private void OnZoomChanged(int zoom)
        {
            if (ZoomChanged != null)
            {
                ZoomChanged(this, new ZoomChangedEventArgs(zoom));
            }
        }

        /// <summary>
        /// The whole layer, margin included, is scaled into a temporary bitmap and drawn back
        /// centred. With a 912x812 layer and factor 2 the copy is 1824x1624 placed at (-456,-406),
        /// enlarging the middle; with 0.5 it is 456x406 at (228,203) framed by BackColor. The pin
        /// layer is left as it is.
        /// </summary>
        private void ZoomGraphics(double factor)
        {
            int w = (int)(m_mapLayer.Width * factor);
            int h = (int)(m_mapLayer.Height * factor);


            Bitmap bmp = CreateBitmap(w, h);

            using (Graphics gfx = Graphics.FromImage(bmp))
            {
                Rectangle rect = new Rectangle(0, 0, w, h);
                Rectangle src = new Rectangle(0, 0, m_mapLayer.Width, m_mapLayer.Height);


                gfx.Clear(BackColor);
                gfx.DrawImage(m_mapLayer, rect, src, GraphicsUnit.Pixel);
            }

            using (Graphics gfx = Graphics.FromImage(m_mapLayer))
            {
                gfx.Clear(BackColor);
                gfx.DrawImage(bmp, m_mapLayer.Width / 2 - bmp.Width / 2, m_mapLayer.Height / 2 - bmp.Height / 2);
            }

            bmp.Dispose();
            bmp = null;
            Invalidate();
        }

        /// <summary>
        /// (x, y) is where the old content's new top-left is read from, so a positive x moves the
        /// picture left. Moves of half the layer or more clear both layers instead, and no repaint
        /// is requested in that branch.
        /// </summary>
        public void MapMoving(int x, int y)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker<int, int>(MapMoving), new object[] { x, y } );
                return;
            }

            try
            {

                if (CanMoveLayers(x, y))
                {
                    MoveLayer(m_mapLayer, x, y, BackColor);
                    Invalidate();
                }
                else
                {
                    ClearLayer(m_mapLayer, BackColor);
                    ClearLayer(m_pinLayer, Marker.TransparentColor);
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Both offsets must be below half the layer size, e.g. at most 455 pixels horizontally for
        /// a 912-pixel-wide layer.
        /// </summary>
        private bool CanMoveLayers(int x, int y)
        {
            return Math.Abs(x) < m_mapLayer.Width / 2 &&
                Math.Abs(y) < m_mapLayer.Height / 2;
        }

        /// <summary>
        /// Copies the region starting at (x, y) into a temporary bitmap at its origin, then back
        /// over the cleared original. With x = 100, old column 100 becomes column 0 and the
        /// rightmost 100 columns take the fill colour; with x = -100, old column 0 moves to column
        /// 100.
        /// </summary>
        private void MoveLayer(Image img, int x, int y, Color fillColor)
        {
            Bitmap bmp = CreateBitmap(img.Width, img.Height);
            using (Graphics gfx = Graphics.FromImage(bmp))
            {
                Rectangle rect = new Rectangle(0, 0, img.Width, img.Height);
                Rectangle src = new Rectangle(x, y, img.Width, img.Height);

                gfx.Clear(fillColor);
                gfx.DrawImage(img, rect, src, GraphicsUnit.Pixel);

                using (Graphics gfx2 = Graphics.FromImage(img))
                {
                    gfx2.Clear(fillColor);
                    gfx2.DrawImage(bmp, 0, 0);
                }

                gfx.Clear(fillColor);
            }
            bmp.Dispose();
            bmp = null;
        }


        /// <summary>
        /// The arrow keys pan the map, so they reach KeyDown instead of moving the focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Each arrow shifts the map by a quarter of the control width in both directions, e.g. 100
        /// pixels for a 400-pixel-wide control; the angles passed are 0 for Up, 90 for Right, 180
        /// for Down and 270 for Left.
        /// </summary>
        private void Control_KeyDown(object sender, KeyEventArgs e)
        {
            int jump = Width / 4;
            switch (e.KeyCode)
            {
                case Keys.Up:
                    m_presenter.Shift(0, jump);
                    break;
                case Keys.Down:
                    m_presenter.Shift(180, jump);
                    break;
                
                case Keys.Left:
                    m_presenter.Shift(270, jump);
                    break;
                case Keys.Right:

                    m_presenter.Shift(90, jump);
                    break;


                
            }


        }



        /// <summary>
        /// Simply forward to the visibility of the two corner buttons created in
        /// InitializeComponent.
        /// </summary>
        public bool ShowMinimize
        {
            get
            {
                return minimizeButton.Visible;
            }
            set
            {
                minimizeButton.Visible = value;
            }
        }

        public bool ShowMaximize
        {
            get
            {
                return maximizeButton.Visible;
            }
            set
            {
                maximizeButton.Visible = value;
            }
        }

        #endregion

        #region InitializeComponent

        /// <summary>
        /// Both 16x16 buttons are anchored top-right and placed at nearly the same position; the
        /// mouse, resize and key handlers of this class are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MapControl));
            this.maximizeButton = new System.Windows.Forms.PictureBox();
            this.minimizeButton = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // maximizeButton
            // 
            this.maximizeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.maximizeButton.Image = ((System.Drawing.Image)(resources.GetObject("maximizeButton.Image")));
            this.maximizeButton.Location = new System.Drawing.Point(135, 0);
            this.maximizeButton.Name = "maximizeButton";
            this.maximizeButton.Size = new System.Drawing.Size(16, 16);
            this.maximizeButton.Click += new System.EventHandler(this.maximizeButton_Click);
            // 
            // minimizeButton
            // 
            this.minimizeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.minimizeButton.Image = ((System.Drawing.Image)(resources.GetObject("minimizeButton.Image")));
            this.minimizeButton.Location = new System.Drawing.Point(134, 0);
            this.minimizeButton.Name = "minimizeButton";
            this.minimizeButton.Size = new System.Drawing.Size(16, 16);
            this.minimizeButton.Click += new System.EventHandler(this.minimizeButton_Click);
            // 
            // MapControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.minimizeButton);
            this.Controls.Add(this.maximizeButton);
            this.Name = "MapControl";
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Control_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Control_MouseDown);
            this.Resize += new System.EventHandler(this.Control_Resize);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Control_MouseUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Control_KeyDown);
            this.ResumeLayout(false);

        }
        #endregion

      #region Interface
        /// <summary>
        /// Explicit interface members forward to the control's own size and visibility, so the
        /// presenter can resize or hide the view through its interfaces.
        /// </summary>
        int IMapControl.Width
        {
            set { Width = value; }
            get { return Width; }
        }

        int IMapControl.Height
        {
            set { Height = value; }
            get { return Height; }
        }
        bool IView.Visible
        {
            set { Visible = value; }
            get { return Visible; }
        }
        #endregion

        /// <summary>
        /// Raises Maximized only when there are subscribers; otherwise the click does nothing.
        /// </summary>
        private void maximizeButton_Click(object sender, EventArgs e)
        {
            if (Maximized != null)
            {
                Maximized(this, EventArgs.Empty);
            }
        }

        private void minimizeButton_Click(object sender, EventArgs e)
        {
            if(Minimized != null)
            {
                Minimized(this, EventArgs.Empty);    
            }
        }
    }

    /// <summary>
    /// Carries the zoom level that was passed to ZoomChanging when the ZoomChanged event is raised.
    /// </summary>
    public class ZoomChangedEventArgs : EventArgs
    {
        private int m_zoom;

        public ZoomChangedEventArgs(int zoom)
        {
            m_zoom = zoom;
        }

        public int Zoom
        {
            get { return m_zoom; }
            set { m_zoom = value; }
        }


    }


}
