namespace Evvador.WindowsMobile6.Standard
{
    partial class CommandConfigScreen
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
            this.mnuOK = new System.Windows.Forms.MenuItem();
            this.mnuCancel = new System.Windows.Forms.MenuItem();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.lblUri = new System.Windows.Forms.Label();
            this.txtUri = new System.Windows.Forms.TextBox();
            this.FrequencyIncrement = new System.Windows.Forms.ComboBox();
            this.lblCommandName = new System.Windows.Forms.Label();
            this.FrequencyValue = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.mnuOK);
            this.mainMenu1.MenuItems.Add(this.mnuCancel);
            // 
            // mnuOK
            // 
            this.mnuOK.Text = "OK";
            this.mnuOK.Click += new System.EventHandler(this.mnuOK_Click);
            // 
            // mnuCancel
            // 
            this.mnuCancel.Text = "Cancel";
            this.mnuCancel.Click += new System.EventHandler(this.mnuCancel_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(16, 74);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 20);
            this.label2.Text = "time";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 54);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(144, 20);
            this.label1.Text = "Frequency of action:";
            // 
            // lblUri
            // 
            this.lblUri.Location = new System.Drawing.Point(16, 97);
            this.lblUri.Name = "lblUri";
            this.lblUri.Size = new System.Drawing.Size(100, 20);
            this.lblUri.Text = "Uri:";
            // 
            // txtUri
            // 
            this.txtUri.Location = new System.Drawing.Point(16, 120);
            this.txtUri.Name = "txtUri";
            this.txtUri.Size = new System.Drawing.Size(144, 22);
            this.txtUri.TabIndex = 3;
            // 
            // FrequencyIncrement
            // 
            this.FrequencyIncrement.Items.Add("Secs");
            this.FrequencyIncrement.Items.Add("Mins");
            this.FrequencyIncrement.Items.Add("Hrs");
            this.FrequencyIncrement.Location = new System.Drawing.Point(107, 72);
            this.FrequencyIncrement.Name = "FrequencyIncrement";
            this.FrequencyIncrement.Size = new System.Drawing.Size(53, 22);
            this.FrequencyIncrement.TabIndex = 2;
            // 
            // lblCommandName
            // 
            this.lblCommandName.Font = new System.Drawing.Font("Tahoma", 9.0F, System.Drawing.FontStyle.Bold);
            this.lblCommandName.Location = new System.Drawing.Point(16, 10);
            this.lblCommandName.Name = "lblCommandName";
            this.lblCommandName.Size = new System.Drawing.Size(144, 44);
            this.lblCommandName.Text = "xxxxx";
            // 
            // FrequencyValue
            // 
            this.FrequencyValue.Location = new System.Drawing.Point(53, 72);
            this.FrequencyValue.Name = "FrequencyValue";
            this.FrequencyValue.Size = new System.Drawing.Size(48, 22);
            this.FrequencyValue.TabIndex = 1;
            // 
            // CommandConfigScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Controls.Add(this.FrequencyValue);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblUri);
            this.Controls.Add(this.txtUri);
            this.Controls.Add(this.FrequencyIncrement);
            this.Controls.Add(this.lblCommandName);
            this.Menu = this.mainMenu1;
            this.Name = "CommandConfigScreen";
            this.Text = "Action";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblUri;
        private System.Windows.Forms.TextBox txtUri;
        private System.Windows.Forms.ComboBox FrequencyIncrement;
        private System.Windows.Forms.Label lblCommandName;
        private System.Windows.Forms.MenuItem mnuOK;
        private System.Windows.Forms.MenuItem mnuCancel;
        private System.Windows.Forms.ComboBox FrequencyValue;
    }
}
