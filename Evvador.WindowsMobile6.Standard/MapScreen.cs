using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Evvador.AppShell;
using Evvador.Interfaces;
using Evvador.Presenters;
using Evvador.Presenters.Interfaces;
using Evvador.Windows.Controls;

namespace Evvador.WindowsMobile6.Standard
{
	/// <summary>
	/// Evvador main map view.
	/// </summary>
	public class MapScreen : BaseForm<IMapScreenObserver>, IMapScreen
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuContacts;
		private MenuItem menuItem2;
		private MenuItem menuZoom;
		private MenuItem menuZoomIn;
		private MenuItem menuZoomOut;
		private MenuItem menuQuit;
		private MenuItem menuItem1;
		private NotificationArea notificationArea;
		private NotificationArea notificationAreaPosition;
		private MenuItem menuAbout;
		private MenuItem menuPreferences;
		private MenuItem menuItem3;
		private MenuItem menuItem5;
		private MenuItem menuItem6;
		private MapControl mainMapControl;
		private MapControl miniMapControl;
		private MenuItem menuItem4;
		private MenuItem GpsOnMenu;

		/// <summary>
		/// Initializes the class.
		/// </summary>
		public MapScreen()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			InitializeZoomMenu();

			//
			// Initialize the main map control.
			//
			mainMapControl.ScrollSize = 10;
			mainMapControl.ShowMaximize = false;
			mainMapControl.ShowMinimize = false;
			mainMapControl.Location = new Point(0, 0);
			mainMapControl.ZoomChanged += new ZoomChangedHandler(ZoomChanged);

			miniMapControl.ScrollSize = 0;
			miniMapControl.ShowMaximize = true;
			miniMapControl.ShowMinimize = false;
			miniMapControl.MarkerStyle = MarkerStyle.Small;
			miniMapControl.ShowCopyright = false;

			miniMapControl.SetBorderColor(Color.DarkGray);
			// Touching the mini map in any way ends tracking and clears the notifications.
			miniMapControl.Maximized += (sender, e) => { EndTracking(); };
			miniMapControl.Click += (sender, e) => { EndTracking(); };
			// Under Mono a hidden control has no handle and so never asks for Invoke: the mini map's
			// handle is made here, inside the form's, so that its tiles and markers are drawn on
			// this thread.
			IntPtr formHandle = Handle;
			IntPtr miniMapHandle = miniMapControl.Handle;
			InitMapControl(mainMapControl);
			InitMapControl(miniMapControl);
		}

		private void InitMapControl(MapControl ctl)
		{
			MapControlPresenter presenter = new MapControlPresenter(ctl);
			presenter.Initialize();
		}
		private void InitializeZoomMenu()
		{
			// Adds items 1 to 12 after the designer's Zoom In, Zoom Out and separator, so it must
			// run after InitializeComponent. Each item's text is its zoom level and is parsed back
			// as a number.
			for (int ii = 1; ii <= 12; ii++)
			{
				MenuItem zoomitem = new MenuItem();
				zoomitem.Text = ii.ToString();
				zoomitem.Click += (sender, e) =>
				{
					MenuItem item = sender as MenuItem;
					CurrentZoom = int.Parse(item.Text);
				};
				menuZoom.MenuItems.Add(zoomitem);
			}
		}

		/// <summary>
		/// Displays the current location in the user interface.
		/// </summary>
		/// <param name="location">The <see cref="ILocation"/> to display.</param>
		public void SetLocation(ILocation location)
		{
			// Location updates can arrive off the UI thread, so the call is re-run on the form's
			// thread.
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker<ILocation>(SetLocation), location);
				return;
			}
			
			ICoordinate coordinate = location.Coordinate;
			// A null coordinate empties the position area instead of showing a stale value.
			if (coordinate.IsNull)
			{
				notificationAreaPosition.Clear();
				return;
			}
			
			// Shows at most two decimals, e.g. 51.5074, -0.1278 gives "51.51,-0.13".
			string message = string.Format("{0:0.##},{1:0.##}", coordinate.Latitude, coordinate.Longitude);
			notificationAreaPosition.AddMessage(message, TimeSpan.Zero);
		}

		/// <summary>
		/// Clears all currently displayed notification messages.
		/// </summary>
		public void ClearNotification()
		{
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker(ClearNotification));
				return;
			}
			notificationArea.Clear();
		}
		/// <summary>
		/// Displays a notification message in the notification area of the physical user interface.
		/// </summary>
		/// <param name="message">The message to display.</param>
		/// <param name="duration">How long the message should be displayed.</param>
		public void AddNotification(string message, TimeSpan duration)
		{
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker<string, TimeSpan>(AddNotification), message, duration);
				return;
			}
			notificationArea.AddMessage(message, duration);
		}

		private void Form_Resize(object sender, EventArgs e)
		{
			ResizeControls();
		}

		private void ResizeControls()
		{
			mainMapControl.Size = this.ClientSize;
			// Square of a third of the width, pinned bottom-left. A 176x180 client gives 58x58 at
			// (0, 122).
			miniMapControl.Size = new Size(this.ClientSize.Width / 3, this.ClientSize.Width / 3);
			miniMapControl.Location = new Point(0, this.ClientSize.Height - miniMapControl.Height);
		}

		private void menuZoomOut_Click(object sender, EventArgs e)
		{
			// A higher number is further out. Zoom In lowers it and is disabled at level 1; Zoom Out is
			// disabled at level 12.
			CurrentZoom++;
		}

		private void menuZoomIn_Click(object sender, EventArgs e)
		{
			CurrentZoom--;
		}

		/// <summary>
		/// Gets and sets the current zoom level.
		/// </summary>
		public int CurrentZoom
		{
			get
			{
				// Only number items are ever checked, because ZoomChanged unchecks every item
				// whose text differs from the level. Returns 0 until the first ZoomChanged.
				foreach (MenuItem item in menuZoom.MenuItems)
				{
					if (item.Checked)
						return int.Parse(item.Text);
				}
				return 0;
			}
			set
			{
				// The menu check marks are not set here. They follow only when the control raises
				// ZoomChanged.
				mainMapControl.SetZoom(value);
			}
		}

		private void ZoomChanged(object sender, ZoomChangedEventArgs e)
		{
			foreach (MenuItem item in menuZoom.MenuItems)
			{
				item.Checked = item.Text == e.Zoom.ToString();
			}
			menuZoomIn.Enabled = (e.Zoom != 1);
			menuZoomOut.Enabled = (e.Zoom != 12);
		}

		private void menuQuit_Click(object sender, EventArgs e)
		{
			// The map controls are disposed before the presenter is told to exit.
			this.mainMapControl.Dispose();
			this.miniMapControl.Dispose();

			m_presenter.Exit();
		}

		private void menuContacts_Click(object sender, EventArgs e)
		{
			m_presenter.ShowContacts();
		}

		private void menuPreferences_Click(object sender, EventArgs e)
		{
			m_presenter.ShowPreferences();
		}

		private void menuAbout_Click(object sender, EventArgs e)
		{
			m_presenter.ShowAbout();
		}

		/// <summary>
		/// Gets the presenter for the main map control.
		/// </summary>
		public IMapControlObserver MapPresenter
		{
			get
			{
				return mainMapControl.Presenter as IMapControlObserver;
			}
		}
		
		/// <summary>
		/// Gets or sets whether the map in map control is visible.
		/// </summary>
		public bool MapInMapVisible
		{
			get { return miniMapControl.Visible; }
			set
			{
				miniMapControl.Visible = value;
				if(value)
				{
					// find a nice zoom level to use for the mini-control...
					miniMapControl.SetZoom(4);
				}
			}
		}

		private void EndTracking()
		{
			// The touched mini map took the focus. The main map takes it back, or the form scrolls to
			// the hidden mini map whenever a wide notification brings up a scroll bar.
			ActiveControl = mainMapControl;
			ClearNotification();
			m_presenter.EndTracking();
		}

		/// <summary>
		/// Demands all child controls to repaint itself.
		/// </summary>
		public void EnsureMapControls()
		{
			mainMapControl.Invalidate();
			miniMapControl.Invalidate();
		}

		public IGpsSettings GpsSettings
		{
			set
			{
				// The switch can only be used once GPS is configured, and its check shows that GPS
				// is not disabled.
				GpsOnMenu.Enabled = value.IsConfigured;
				GpsOnMenu.Checked = !value.Disabled;
			}
		}

		private void GpsOnMenu_Click(object sender, EventArgs e)
		{
			// Flips the check first, so the presenter gets the new state.
			GpsOnMenu.Checked = !GpsOnMenu.Checked;
			m_presenter.EnableGps(GpsOnMenu.Checked);

		}

		private void MapScreen_KeyDown(object sender, KeyEventArgs e)
		{
		}
		#region Windows Form Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// This method is used by the Windows Forms designer. Do not modify it
		/// using any other editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuContacts = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuAbout = new System.Windows.Forms.MenuItem();
			this.menuPreferences = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuZoom = new System.Windows.Forms.MenuItem();
			this.menuZoomIn = new System.Windows.Forms.MenuItem();
			this.menuZoomOut = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuQuit = new System.Windows.Forms.MenuItem();
			this.notificationArea = new Evvador.Windows.Controls.NotificationArea();
			this.notificationAreaPosition = new Evvador.Windows.Controls.NotificationArea();
			this.mainMapControl = new Evvador.Windows.Controls.MapControl();
			this.miniMapControl = new Evvador.Windows.Controls.MapControl();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.GpsOnMenu = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuContacts);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuContacts
			// 
			this.menuContacts.Text = "Contacts";
			this.menuContacts.Click += new System.EventHandler(this.menuContacts_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.MenuItems.Add(this.menuAbout);
			this.menuItem2.MenuItems.Add(this.menuPreferences);
			this.menuItem2.MenuItems.Add(this.menuItem3);
			this.menuItem2.MenuItems.Add(this.menuItem4);
			this.menuItem2.MenuItems.Add(this.menuItem5);
			this.menuItem2.MenuItems.Add(this.menuZoom);
			this.menuItem2.MenuItems.Add(this.menuItem6);
			this.menuItem2.MenuItems.Add(this.menuQuit);
			this.menuItem2.Text = "Menu";
			// 
			// menuAbout
			// 
			this.menuAbout.Text = "About";
			this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
			// 
			// menuPreferences
			// 
			this.menuPreferences.Text = "Preferences";
			this.menuPreferences.Click += new System.EventHandler(this.menuPreferences_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "-";
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "-";
			// 
			// menuZoom
			// 
			this.menuZoom.MenuItems.Add(this.menuZoomIn);
			this.menuZoom.MenuItems.Add(this.menuZoomOut);
			this.menuZoom.MenuItems.Add(this.menuItem1);
			this.menuZoom.Text = "Zoom";
			// 
			// menuZoomIn
			// 
			this.menuZoomIn.Text = "Zoom In";
			this.menuZoomIn.Click += new System.EventHandler(this.menuZoomIn_Click);
			// 
			// menuZoomOut
			// 
			this.menuZoomOut.Text = "Zoom Out";
			this.menuZoomOut.Click += new System.EventHandler(this.menuZoomOut_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "-";
			// 
			// menuItem6
			// 
			this.menuItem6.Text = "-";
			// 
			// menuQuit
			// 
			this.menuQuit.Text = "Quit";
			this.menuQuit.Click += new System.EventHandler(this.menuQuit_Click);
			// 
			// notificationArea
			// 
			this.notificationArea.Font = new System.Drawing.Font("Segoe Condensed", 8F, System.Drawing.FontStyle.Bold);
			this.notificationArea.Location = new System.Drawing.Point(0, 0);
			this.notificationArea.Name = "notificationArea";
			this.notificationArea.PermanentBackColor = System.Drawing.Color.GreenYellow;
			this.notificationArea.QueuedMessageBackColor = System.Drawing.Color.Silver;
			this.notificationArea.Size = new System.Drawing.Size(100, 16);
			this.notificationArea.Text = "notificationArea1";
			// 
			// notificationAreaPosition
			// 
			this.notificationAreaPosition.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.notificationAreaPosition.BackColor = System.Drawing.Color.NavajoWhite;
			this.notificationAreaPosition.Font = new System.Drawing.Font("Segoe Condensed", 8F, System.Drawing.FontStyle.Bold);
			this.notificationAreaPosition.Location = new System.Drawing.Point(0, 165);
			this.notificationAreaPosition.Name = "notificationAreaPosition";
			this.notificationAreaPosition.Size = new System.Drawing.Size(42, 15);
			this.notificationAreaPosition.Visible = false;
			// 
			// mainMapControl
			// 
			this.mainMapControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mainMapControl.Location = new System.Drawing.Point(0, 0);
			this.mainMapControl.Name = "mainMapControl";
			this.mainMapControl.Size = new System.Drawing.Size(176, 180);
			this.mainMapControl.TabIndex = 2;
			// 
			// miniMapControl
			// 
			this.miniMapControl.Location = new System.Drawing.Point(0, 114);
			this.miniMapControl.Name = "miniMapControl";
			this.miniMapControl.Size = new System.Drawing.Size(62, 66);
			this.miniMapControl.TabIndex = 3;
			// 
			// menuItem4
			// 
			this.menuItem4.MenuItems.Add(this.GpsOnMenu);
			this.menuItem4.Text = "Options";
			// 
			// GpsOnMenu
			// 
			this.GpsOnMenu.Checked = true;
			this.GpsOnMenu.Text = "GPS On";
			this.GpsOnMenu.Click += new System.EventHandler(this.GpsOnMenu_Click);
			// 
			// MapScreen
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(176, 180);
			this.Controls.Add(this.notificationAreaPosition);
			this.Controls.Add(this.notificationArea);
			this.Controls.Add(this.miniMapControl);
			this.Controls.Add(this.mainMapControl);
			this.KeyPreview = true;
			this.Menu = this.mainMenu1;
			this.Name = "MapScreen";
			this.Text = "Evvador";
			this.Resize += new System.EventHandler(this.Form_Resize);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MapScreen_KeyDown);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
