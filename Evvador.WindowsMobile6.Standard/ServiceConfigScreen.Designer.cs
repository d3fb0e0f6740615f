namespace Evvador.WindowsMobile6.Standard
{
    partial class ServiceConfigScreen
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.btnOK = new System.Windows.Forms.MenuItem();
            this.btnMenu = new System.Windows.Forms.MenuItem();
            this.btnActions = new System.Windows.Forms.MenuItem();
            this.btnCancel = new System.Windows.Forms.MenuItem();
            this.panelAuthentication = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.txtUsername = new System.Windows.Forms.TextBox();
            this.panelAuthorize = new System.Windows.Forms.Panel();
            this.AuthorizeLink = new System.Windows.Forms.LinkLabel();
            this.AuthorizationStatus = new System.Windows.Forms.Label();
            this.chkEnabled = new System.Windows.Forms.CheckBox();
            this.panelActions = new System.Windows.Forms.Panel();
            this.lstActions = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.panelAuthentication.SuspendLayout();
            this.panelAuthorize.SuspendLayout();
            this.panelActions.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.btnOK);
            this.mainMenu1.MenuItems.Add(this.btnMenu);
            // 
            // btnOK
            // 
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnMenu
            // 
            this.btnMenu.MenuItems.Add(this.btnActions);
            this.btnMenu.MenuItems.Add(this.btnCancel);
            this.btnMenu.Text = "Menu";
            // 
            // btnActions
            // 
            this.btnActions.Text = "Actions";
            this.btnActions.Click += new System.EventHandler(this.btnActions_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // panelAuthentication
            // 
            this.panelAuthentication.Controls.Add(this.label2);
            this.panelAuthentication.Controls.Add(this.txtPassword);
            this.panelAuthentication.Controls.Add(this.label1);
            this.panelAuthentication.Controls.Add(this.txtUsername);
            this.panelAuthentication.Location = new System.Drawing.Point(0, 23);
            this.panelAuthentication.Name = "panelAuthentication";
            this.panelAuthentication.Size = new System.Drawing.Size(176, 136);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(18, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(136, 22);
            this.label2.Text = "Password";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(20, 72);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(136, 22);
            this.txtPassword.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(18, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(136, 19);
            this.label1.Text = "Username";
            // 
            // txtUsername
            // 
            this.txtUsername.Location = new System.Drawing.Point(20, 22);
            this.txtUsername.Name = "txtUsername";
            this.txtUsername.Size = new System.Drawing.Size(136, 22);
            this.txtUsername.TabIndex = 2;
            // 
            // panelAuthorize
            // 
            this.panelAuthorize.Controls.Add(this.AuthorizeLink);
            this.panelAuthorize.Controls.Add(this.AuthorizationStatus);
            this.panelAuthorize.Location = new System.Drawing.Point(182, 23);
            this.panelAuthorize.Name = "panelAuthorize";
            this.panelAuthorize.Size = new System.Drawing.Size(176, 136);
            // 
            // AuthorizeLink
            // 
            this.AuthorizeLink.Location = new System.Drawing.Point(20, 50);
            this.AuthorizeLink.Name = "AuthorizeLink";
            this.AuthorizeLink.Size = new System.Drawing.Size(120, 33);
            this.AuthorizeLink.TabIndex = 4;
            this.AuthorizeLink.Text = "Authorize...";
            this.AuthorizeLink.Click += new System.EventHandler(this.AuthorizeLink_Click);
            // 
            // AuthorizationStatus
            // 
            this.AuthorizationStatus.Location = new System.Drawing.Point(20, 9);
            this.AuthorizationStatus.Name = "AuthorizationStatus";
            this.AuthorizationStatus.Size = new System.Drawing.Size(136, 41);
            this.AuthorizationStatus.Text = "xxxxx";
            // 
            // chkEnabled
            // 
            this.chkEnabled.Location = new System.Drawing.Point(16, 0);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Size = new System.Drawing.Size(138, 22);
            this.chkEnabled.TabIndex = 1;
            this.chkEnabled.Text = "Enable this service";
            // 
            // panelActions
            // 
            this.panelActions.Controls.Add(this.lstActions);
            this.panelActions.Location = new System.Drawing.Point(364, 23);
            this.panelActions.Name = "panelActions";
            this.panelActions.Size = new System.Drawing.Size(176, 139);
            // 
            // lstActions
            // 
            this.lstActions.Activation = System.Windows.Forms.ItemActivation.TwoClick;
            this.lstActions.CheckBoxes = true;
            this.lstActions.Columns.Add(this.columnHeader1);
            this.lstActions.Columns.Add(this.columnHeader2);
            this.lstActions.FullRowSelect = true;
            this.lstActions.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lstActions.MultiSelect = false;
            this.lstActions.Location = new System.Drawing.Point(3, 0);
            this.lstActions.Name = "lstActions";
            this.lstActions.Size = new System.Drawing.Size(171, 136);
            this.lstActions.TabIndex = 6;
            this.lstActions.View = System.Windows.Forms.View.Details;
            this.lstActions.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstActions_KeyDown);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Action";
            this.columnHeader1.Width = 105;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Frequency";
            this.columnHeader2.Width = 60;
            // 
            // ServiceConfigScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(176, 173);
            this.Controls.Add(this.panelActions);
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.panelAuthentication);
            this.Controls.Add(this.panelAuthorize);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "ServiceConfigScreen";
            this.Text = "ServiceConfigScreen";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ServiceConfigScreen_KeyDown);
            this.panelAuthentication.ResumeLayout(false);
            this.panelAuthorize.ResumeLayout(false);
            this.panelActions.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Panel panelAuthentication;
        private System.Windows.Forms.MenuItem btnOK;
        private System.Windows.Forms.MenuItem btnMenu;
        private System.Windows.Forms.TextBox txtUsername;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Panel panelAuthorize;
        private System.Windows.Forms.Label AuthorizationStatus;
        private System.Windows.Forms.LinkLabel AuthorizeLink;
        private System.Windows.Forms.CheckBox chkEnabled;
        private System.Windows.Forms.Panel panelActions;
        private System.Windows.Forms.ListView lstActions;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.MenuItem btnActions;
        private System.Windows.Forms.MenuItem btnCancel;
    }
}
