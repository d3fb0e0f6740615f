/*
 * Configures one web service through an enable checkbox and one of three panels, chosen by the
 * kind of authentication info or by the Actions menu item. The panels sit side by side to the
 * right in the designer layout, and ShowPanel moves the chosen one to the left edge and brings it
 * to the front. The actions list shows the service's commands with check boxes. Checking a row or
 * pressing Enter on it is reported to the presenter, which reads SelectedCommand and
 * CheckedCommands back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Evvador.AppShell;
using Evvador.Interfaces;
using Evvador.Presenters;
using Evvador.Presenters.Interfaces;
using Evvador.WindowsMobile;

namespace Evvador.WindowsMobile6.Standard
{
    public partial class ServiceConfigScreen : BaseForm<IServiceConfigScreenObserver>, IServiceConfigScreen
    {
        /// <summary>
        /// Holds the object given by the presenter; the getter leaves it untouched, so Cancel
        /// discards the typed username and password.
        /// </summary>
        IAuthenticationInfo m_authenticationInfo;

        public ServiceConfigScreen()
        {
            InitializeComponent();
        }

        public override void InitializePresenter()
        {
            base.InitializePresenter();

            // Focus is set after the base call; the checkbox is first in tab order.
            chkEnabled.Focus();
        }

        public bool IsEnabled
        {
            get { return chkEnabled.Checked; }
            set { chkEnabled.Checked = value; }
        }

        public bool IsMandatory
        {
            // Mandatory services hide the checkbox, so the user cannot change IsEnabled.
            set { chkEnabled.Visible = !value; }
        }

        public IAuthenticationInfo AuthenticationInfo
        {
            get
            {
                // Returns the text box values in a new object; the presenter's Save copies them
                // into the service's own. OAuth info is returned unchanged.
                if (m_authenticationInfo is StandardAuthenticationInfo)
                {
                    StandardAuthenticationInfo AuthInfo = new StandardAuthenticationInfo();
                    AuthInfo.Username = txtUsername.Text;
                    AuthInfo.Password = txtPassword.Text;
                    return AuthInfo;
                }

                return m_authenticationInfo;
            }
            set
            {
                m_authenticationInfo = value;
                // Each assignment refills the credential text boxes from the new info and picks
                // the panel again.
                SetControlVisibility();
            }

        }

        private void SetControlVisibility()
        {
            // All three panels are hidden first. OAuth info then shows the authorize panel,
            // standard info (including subclasses, via IsAssignableFrom) fills and shows the
            // credentials panel, and any other type leaves every panel hidden.
            panelAuthentication.Visible = false;
            panelAuthorize.Visible = false;
            panelActions.Visible = false;

            if (m_authenticationInfo is OAuthAuthenticationInfo)
            {
                ShowPanel(panelAuthorize);
            }
            else if (typeof(StandardAuthenticationInfo).IsAssignableFrom(m_authenticationInfo.GetType()))
            {
                SetAuthenticationInfo(m_authenticationInfo as StandardAuthenticationInfo);
                ShowPanel(panelAuthentication);
            }
        }

        private void SetAuthenticationInfo(StandardAuthenticationInfo authInfo)
        {
            txtUsername.Text = authInfo.Username;
            txtPassword.Text = authInfo.Password;
        }

        private void ShowPanel(Panel pnl)
        {
            // Keeps the panel's designer Top but moves it to x = 0 (for example, the actions panel
            // from 364) and stretches it to the form's width. BringToFront lets it cover a panel
            // that is still visible.
            pnl.Location = new Point(0, pnl.Top);
            pnl.Width = this.Width;
            pnl.Visible = true;
            pnl.BringToFront();
        }

        public void SetAuthorizationStatus(bool authorized, string message)
        {
            if (this.InvokeRequired)
            {
                // Unlike the GPS screen's BeginInvoke, Invoke makes a background caller wait until
                // the label has been updated.
                this.Invoke(new MethodInvoker<bool, string>(this.SetAuthorizationStatus), new object[] { authorized, message });
                return;
            }

            AuthorizationStatus.Text = message;
            // Green marks an authorized service and red any other state, with the message shown as
            // given.
            AuthorizationStatus.ForeColor = authorized ? Color.Green : Color.Red;
        }

        public IEnumerable<IWebServiceCommandInfo> Commands
        {
            set
            {
                // The ItemCheck handler is detached while rows are added, so setting each row's
                // initial Checked state does not notify the presenter; it is reattached once the
                // loop ends.
                lstActions.Items.Clear();
                lstActions.ItemCheck -= new ItemCheckEventHandler(lstActions_ItemCheck);
                foreach (IWebServiceCommandInfo command in value)
                {
                    string[] displayItems = { command.TypeDescription, command.Frequency };
                    var listItem = new System.Windows.Forms.ListViewItem(displayItems);
                    listItem.Checked = command.IsEnabled;
                    // The row keeps its command in Tag, which CheckedCommands and SelectedCommand
                    // read back.
                    listItem.Tag = command;
                    lstActions.Items.Add(listItem);
                }
                lstActions.ItemCheck += new ItemCheckEventHandler(lstActions_ItemCheck);
            }
        }

        public IList<IWebServiceCommandInfo> CheckedCommands
        {
            get
            {
                // Collects the Tag of every checked row in list order into a new list, so changing
                // the result does not change the screen.
                var checkedItems = new List<IWebServiceCommandInfo>();
                foreach (ListViewItem item in lstActions.Items)
                {
                    if (item.Checked)
                    { checkedItems.Add(item.Tag as IWebServiceCommandInfo); }
                }

                return checkedItems;
            }
        }

        public IWebServiceCommandInfo SelectedCommand
        {
            get
            {
                // Returns null unless exactly one row is selected; because the list disallows
                // multi-select, that means null when nothing is selected.
                if (lstActions.SelectedIndices.Count != 1)
                { return null; }

                return (IWebServiceCommandInfo)lstActions.Items[lstActions.SelectedIndices[0]].Tag;
            }
        }

        public List<string> ValidationErrors
        {
            set { this.ShowErrors(value); }
        }

        private void lstActions_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Selects the toggled row first so that the presenter's SelectedCommand reads that
            // row. ItemCheck fires before the new check state is applied.
            lstActions.Items[e.Index].Selected = true;
            m_presenter.CommandEnabledStateBeforeChange();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Save your changes
            m_presenter.Save();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            m_presenter.Cancel();
        }

        private void ServiceConfigScreen_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                if (this.SelectedCommand != null)
                {
                    m_presenter.ConfigureCommand();
                    // Handled here (the form previews keys), so the list's own KeyDown does not
                    // configure the command a second time.
                    e.Handled = true;
                }
            }
        }

        private void AuthorizeLink_Click(object sender, EventArgs e)
        {
            this.m_presenter.AuthorizeService();
        }

        private void lstActions_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                if (this.SelectedCommand != null)
                {
                    m_presenter.ConfigureCommand();
                }
            }
        }

        private void btnActions_Click(object sender, EventArgs e)
        {
            // Shows the command list above whichever panel is visible and gives it focus so keys
            // go to the list.
            this.ShowPanel(panelActions);
            lstActions.Focus();
        }
    }
}
