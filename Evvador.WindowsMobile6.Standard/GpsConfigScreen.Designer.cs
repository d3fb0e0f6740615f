namespace Evvador.WindowsMobile6.Standard
{
    partial class GpsConfigScreen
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
            this.btnOk = new System.Windows.Forms.MenuItem();
            this.btnCancel = new System.Windows.Forms.MenuItem();
            this.cmbBaud = new System.Windows.Forms.ComboBox();
            this.cmbPort = new System.Windows.Forms.ComboBox();
            this.lstDevices = new System.Windows.Forms.ComboBox();
            this.cmbMode = new System.Windows.Forms.ComboBox();
            this.lblErrors = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.btnOk);
            this.mainMenu1.MenuItems.Add(this.btnCancel);
            // 
            // btnOk
            // 
            this.btnOk.Text = "OK";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // cmbBaud
            // 
            this.cmbBaud.Items.Add("Disabled");
            this.cmbBaud.Items.Add("Enabled");
            this.cmbBaud.Location = new System.Drawing.Point(19, 50);
            this.cmbBaud.Name = "cmbBaud";
            this.cmbBaud.Size = new System.Drawing.Size(137, 29);
            this.cmbBaud.TabIndex = 6;
            // 
            // cmbPort
            // 
            this.cmbPort.Items.Add("Disabled");
            this.cmbPort.Items.Add("Enabled");
            this.cmbPort.Location = new System.Drawing.Point(19, 15);
            this.cmbPort.Name = "cmbPort";
            this.cmbPort.Size = new System.Drawing.Size(137, 29);
            this.cmbPort.TabIndex = 5;
            // 
            // lstDevices
            // 
            this.lstDevices.Items.Add("Disabled");
            this.lstDevices.Items.Add("Enabled");
            this.lstDevices.Location = new System.Drawing.Point(19, 157);
            this.lstDevices.Name = "lstDevices";
            this.lstDevices.Size = new System.Drawing.Size(137, 29);
            this.lstDevices.TabIndex = 4;
            this.lstDevices.Visible = false;
            // 
            // cmbMode
            // 
            this.cmbMode.Items.Add("Auto");
            this.cmbMode.Items.Add("Manual");
            this.cmbMode.Location = new System.Drawing.Point(19, 122);
            this.cmbMode.Name = "cmbMode";
            this.cmbMode.Size = new System.Drawing.Size(137, 29);
            this.cmbMode.TabIndex = 7;
            this.cmbMode.Visible = false;
            this.cmbMode.SelectedIndexChanged += new System.EventHandler(this.cmbMode_SelectedIndexChanged);
            // 
            // lblErrors
            // 
            this.lblErrors.ForeColor = System.Drawing.Color.Red;
            this.lblErrors.Location = new System.Drawing.Point(19, 82);
            this.lblErrors.Name = "lblErrors";
            this.lblErrors.Size = new System.Drawing.Size(137, 74);
            // 
            // GpsConfigScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(169, 180);
            this.Controls.Add(this.lblErrors);
            this.Controls.Add(this.cmbMode);
            this.Controls.Add(this.cmbBaud);
            this.Controls.Add(this.cmbPort);
            this.Controls.Add(this.lstDevices);
            this.Menu = this.mainMenu1;
            this.Name = "GpsConfigScreen";
            this.Text = "GpsConfigScreen";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.ComboBox cmbBaud;
        private System.Windows.Forms.ComboBox cmbPort;
        private System.Windows.Forms.ComboBox lstDevices;
        private System.Windows.Forms.MenuItem btnOk;
        private System.Windows.Forms.ComboBox cmbMode;
        private System.Windows.Forms.Label lblErrors;
        private System.Windows.Forms.MenuItem btnCancel;
    }
}
