/*
 * Lists contacts under a search box and reports each user action to the presenter held in
 * m_presenter: edits to the search text, changes of selection, and Track on the selected contact.
 * Assigning Contacts replaces the whole list and selects its first row. Every selection change
 * also raises FriendSelected with the chosen contact's ID for any other listener. Back closes the
 * form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Evvador.AppShell;
using Evvador.Interfaces;
using Evvador.Presenters.Interfaces;
using Evvador.WindowsMobile.Controls;

namespace Evvador.WindowsMobile6.Standard
{
    /// <summary>
    /// The contacts: a name search box over the list of contacts; Track follows the selected one.
    /// </summary>
    public class FriendFinderScreen : BaseForm<IFriendFinderScreenObserver>, IFriendFinderScreen
    {
        private TextBox txtNameSearch = new TextBox();
        private ContactList lstContacts = new ContactList();
        private MainMenu mainMenu = new MainMenu();
        private MenuItem menuTrack = new MenuItem();
        private MenuItem menuBack = new MenuItem();

        public event FriendSelectedHandler FriendSelected;

        public FriendFinderScreen()
        {
            Title = "Contacts";
            txtNameSearch.Dock = DockStyle.Top;
            txtNameSearch.TextChanged += new EventHandler(txtNameSearch_TextChanged);
            lstContacts.Dock = DockStyle.Fill;
            lstContacts.SelectedIndexChanged += new EventHandler(lstContacts_SelectedIndexChanged);
            Controls.Add(lstContacts);
            // Same docking order as the about screen: the list is added first so the search box,
            // added last, is laid out at the top before the list fills what remains.
            Controls.Add(txtNameSearch);

            menuTrack.Text = "Track";
            menuTrack.Click += new EventHandler(menuTrack_Click);
            menuBack.Text = "Back";
            menuBack.Click += new EventHandler(menuBack_Click);
            mainMenu.MenuItems.Add(menuTrack);
            mainMenu.MenuItems.Add(menuBack);
            Menu = mainMenu;
            ClientSize = new Size(240, 268);
        }

        public IEnumerable<IPerson> Contacts
        {
            set
            {
                lstContacts.Items.Clear();
                foreach (IPerson person in value)
                {
                    lstContacts.Items.Add(person);
                }
                // Selects row 0, or -1 when the new list is empty, and then redraws through
                // RefreshItems.
                lstContacts.SelectedIndex = lstContacts.Items.Count > 0 ? 0 : -1;
                lstContacts.RefreshItems();
            }
        }

        public IPerson SelectedContact
        {
            // This is null when nothing is selected, or when the selected item is not an IPerson.
            get { return lstContacts.SelectedItem as IPerson; }
        }

        public string NameSearchText
        {
            get { return txtNameSearch.Text; }
            set { txtNameSearch.Text = value; }
        }

        /// <summary>
        /// This also fires when NameSearchText is assigned in code, since a TextBox raises
        /// TextChanged on any change of its Text.
        /// </summary>
        private void txtNameSearch_TextChanged(object sender, EventArgs e)
        {
            m_presenter.NameSearchChanged();
        }

        private void lstContacts_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_presenter.SelectedContactChanged();
            // The presenter is told first. The event is raised only when someone has subscribed
            // and a contact is actually selected, so clearing the selection sends no ID.
            if (FriendSelected != null && SelectedContact != null)
                FriendSelected(SelectedContact.ID);
        }

        private void menuTrack_Click(object sender, EventArgs e)
        {
            // Track does nothing without a selection, so the presenter never receives a Track
            // command with no contact.
            if (SelectedContact != null)
                m_presenter.Execute(FriendFinderCommands.Track);
        }

        private void menuBack_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
