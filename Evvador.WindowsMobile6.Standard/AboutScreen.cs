/*
 * Shows a bold version line docked above a read-only, word-wrapped text box that fills the rest of
 * the form. The two write-only properties only push text into those controls, and the single Done
 * menu item closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Evvador.AppShell;
using Evvador.Presenters.Interfaces;

namespace Evvador.WindowsMobile6.Standard
{
    /// <summary>
    /// Shows the program's version and the about text; Done closes it.
    /// </summary>
    public class AboutScreen : BaseForm<IAboutScreenObserver>, IAboutScreen
    {
        private Label lblVersion = new Label();
        private TextBox txtAbout = new TextBox();
        private MainMenu mainMenu = new MainMenu();
        private MenuItem menuDone = new MenuItem();

        public AboutScreen()
        {
            Title = "About";
            lblVersion.Dock = DockStyle.Top;
            lblVersion.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            txtAbout.Dock = DockStyle.Fill;
            txtAbout.Multiline = true;
            txtAbout.ReadOnly = true;
            txtAbout.WordWrap = true;
            // The fill box is added before the top label because docking lays out the last-added
            // control first. In the other order the box would take the whole area and the label
            // would sit over it.
            Controls.Add(txtAbout);
            Controls.Add(lblVersion);

            menuDone.Text = "Done";
            menuDone.Click += new EventHandler(menuDone_Click);
            mainMenu.MenuItems.Add(menuDone);
            Menu = mainMenu;
            ClientSize = new Size(240, 268);
        }

        public string Version
        {
            set { lblVersion.Text = value; }
        }

        public string About
        {
            set { txtAbout.Text = value; }
        }

        private void menuDone_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
