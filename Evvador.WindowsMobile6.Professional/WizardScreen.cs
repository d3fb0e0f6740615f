using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Evvador.AppShell;
using Evvador.Presenters.Interfaces;
using Evvador.Interfaces;

namespace Evvador.WindowsMobile6.Professional
{
    /// <summary>
    /// Wizard view: five tab pages, one per WizardSteps value, with Back and Next driven by the
    /// presenter.
    /// </summary>
    public class WizardScreen : BaseForm<IWizardScreenObserver>, IWizardScreen
    {
        private IContainer components;
        private MainMenu mainMenu1;
        private TabControl tabControl;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private MenuItem mnuBack;
        private MenuItem mnuNext;
        private RadioButton rbHasGps;
        private Button btnConfigureGps;
        private RadioButton rbNoGps;
        private Label lblGpsHelp;
        private Label lblMapsProvider;
        private ComboBox cmbMappingProviders;
        private Label lblGpsSettings;
        private TabPage tabPage4;
        private Button btnConfigureService;
        private Button btnMapSettingsAdvanced;
        private TextBox txtTerms;
        private PictureBox pbLogo;
        private Label lblTerms;
        private CheckBox chkTerms;
        private ListView lstServices;
        private ColumnHeader columnHeader1;
        private Label label1;
        private TabPage tabPage5;
        private Label label2;
        private CheckBox chkEnableSmsInterceptor;
        private Label label3;
        private TextBox txtPassphrase;

        public WizardScreen()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WizardScreen));
            mainMenu1 = new MainMenu();
            mnuBack = new MenuItem();
            mnuNext = new MenuItem();
            tabControl = new TabControl();
            tabPage1 = new TabPage();
            pbLogo = new PictureBox();
            lblTerms = new Label();
            chkTerms = new CheckBox();
            txtTerms = new TextBox();
            tabPage2 = new TabPage();
            lblGpsSettings = new Label();
            lblGpsHelp = new Label();
            btnConfigureGps = new Button();
            rbNoGps = new RadioButton();
            rbHasGps = new RadioButton();
            tabPage3 = new TabPage();
            btnMapSettingsAdvanced = new Button();
            lblMapsProvider = new Label();
            cmbMappingProviders = new ComboBox();
            tabPage4 = new TabPage();
            label1 = new Label();
            lstServices = new ListView();
            columnHeader1 = new ColumnHeader();
            btnConfigureService = new Button();
            tabPage5 = new TabPage();
            chkEnableSmsInterceptor = new CheckBox();
            label2 = new Label();
            txtPassphrase = new TextBox();
            label3 = new Label();
            tabControl.SuspendLayout();
            tabPage1.SuspendLayout();
            tabPage2.SuspendLayout();
            tabPage3.SuspendLayout();
            tabPage4.SuspendLayout();
            tabPage5.SuspendLayout();
            SuspendLayout();
            // 
            // mainMenu1
            // 
            mainMenu1.MenuItems.Add(mnuBack);
            mainMenu1.MenuItems.Add(mnuNext);
            // 
            // mnuBack
            // 
            mnuBack.Text = "<< Back";
            mnuBack.Click += new EventHandler(mnuBack_Click);
            // 
            // mnuNext
            // 
            mnuNext.Text = "Next >>";
            mnuNext.Click += new EventHandler(mnuNext_Click);
            // 
            // tabControl
            // 
            tabControl.Controls.Add(tabPage1);
            tabControl.Controls.Add(tabPage2);
            tabControl.Controls.Add(tabPage3);
            tabControl.Controls.Add(tabPage4);
            tabControl.Controls.Add(tabPage5);
            tabControl.Location = new Point(0, 0);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new Size(240, 268);
            tabControl.TabIndex = 0;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(pbLogo);
            tabPage1.Controls.Add(lblTerms);
            tabPage1.Controls.Add(chkTerms);
            tabPage1.Controls.Add(txtTerms);
            tabPage1.Location = new Point(0, 0);
            tabPage1.Name = "tabPage1";
            tabPage1.Size = new Size(240, 245);
            tabPage1.Text = "Welcome";
            // 
            // pbLogo
            // 
            pbLogo.Image = (Image)resources.GetObject("pbLogo.Image");
            pbLogo.Location = new Point(18, 18);
            pbLogo.Name = "pbLogo";
            pbLogo.Size = new Size(202, 45);
            pbLogo.SizeMode = PictureBoxSizeMode.StretchImage;
            // 
            // lblTerms
            // 
            lblTerms.Location = new Point(18, 79);
            lblTerms.Name = "lblTerms";
            lblTerms.Size = new Size(100, 18);
            lblTerms.Text = "Terms of service:";
            // 
            // chkTerms
            // 
            chkTerms.Location = new Point(18, 210);
            chkTerms.Name = "chkTerms";
            chkTerms.Size = new Size(202, 16);
            chkTerms.TabIndex = 2;
            chkTerms.Text = "I accept";
            // 
            // txtTerms
            // 
            txtTerms.Location = new Point(18, 100);
            txtTerms.Multiline = true;
            txtTerms.Name = "txtTerms";
            txtTerms.ScrollBars = ScrollBars.Vertical;
            txtTerms.Size = new Size(202, 104);
            txtTerms.TabIndex = 1;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(lblGpsSettings);
            tabPage2.Controls.Add(lblGpsHelp);
            tabPage2.Controls.Add(btnConfigureGps);
            tabPage2.Controls.Add(rbNoGps);
            tabPage2.Controls.Add(rbHasGps);
            tabPage2.Location = new Point(0, 0);
            tabPage2.Name = "tabPage2";
            tabPage2.Size = new Size(240, 245);
            tabPage2.Text = "GPS";
            // 
            // lblGpsSettings
            // 
            lblGpsSettings.Location = new Point(36, 92);
            lblGpsSettings.Name = "lblGpsSettings";
            lblGpsSettings.Size = new Size(180, 61);
            lblGpsSettings.Text = "xxxxxxx";
            // 
            // lblGpsHelp
            // 
            lblGpsHelp.Location = new Point(21, 17);
            lblGpsHelp.Name = "lblGpsHelp";
            lblGpsHelp.Size = new Size(195, 27);
            lblGpsHelp.Text = "Gps settings:";
            // 
            // btnConfigureGps
            // 
            btnConfigureGps.Location = new Point(36, 69);
            btnConfigureGps.Name = "btnConfigureGps";
            btnConfigureGps.Size = new Size(85, 22);
            btnConfigureGps.TabIndex = 2;
            btnConfigureGps.Text = "Configure...";
            btnConfigureGps.Click += new EventHandler(btnConfigureGps_Click);
            // 
            // rbNoGps
            // 
            rbNoGps.Location = new Point(21, 165);
            rbNoGps.Name = "rbNoGps";
            rbNoGps.Size = new Size(195, 20);
            rbNoGps.TabIndex = 1;
            rbNoGps.Text = "Disable GPS Support";
            // 
            // rbHasGps
            // 
            rbHasGps.Checked = true;
            rbHasGps.Location = new Point(21, 43);
            rbHasGps.Name = "rbHasGps";
            rbHasGps.Size = new Size(195, 20);
            rbHasGps.TabIndex = 0;
            rbHasGps.Text = "Configure to use with Gps";
            // 
            // tabPage3
            // 
            tabPage3.Controls.Add(btnMapSettingsAdvanced);
            tabPage3.Controls.Add(lblMapsProvider);
            tabPage3.Controls.Add(cmbMappingProviders);
            tabPage3.Location = new Point(0, 0);
            tabPage3.Name = "tabPage3";
            tabPage3.Size = new Size(240, 245);
            tabPage3.Text = "Maps";
            // 
            // btnMapSettingsAdvanced
            // 
            btnMapSettingsAdvanced.Location = new Point(125, 80);
            btnMapSettingsAdvanced.Name = "btnMapSettingsAdvanced";
            btnMapSettingsAdvanced.Size = new Size(91, 20);
            btnMapSettingsAdvanced.TabIndex = 11;
            btnMapSettingsAdvanced.Text = "Advanced...";
            btnMapSettingsAdvanced.Visible = false;
            // 
            // lblMapsProvider
            // 
            lblMapsProvider.Location = new Point(21, 15);
            lblMapsProvider.Name = "lblMapsProvider";
            lblMapsProvider.Size = new Size(195, 34);
            lblMapsProvider.Text = "Select which mapping provider you wish to use:";
            // 
            // cmbMappingProviders
            // 
            cmbMappingProviders.Location = new Point(21, 52);
            cmbMappingProviders.Name = "cmbMappingProviders";
            cmbMappingProviders.Size = new Size(195, 22);
            cmbMappingProviders.TabIndex = 0;
            // 
            // tabPage4
            // 
            tabPage4.Controls.Add(label1);
            tabPage4.Controls.Add(lstServices);
            tabPage4.Controls.Add(btnConfigureService);
            tabPage4.Location = new Point(0, 0);
            tabPage4.Name = "tabPage4";
            tabPage4.Size = new Size(240, 245);
            tabPage4.Text = "Services";
            // 
            // label1
            // 
            label1.Font = new Font("Tahoma", 8F, FontStyle.Regular);
            label1.Location = new Point(16, 184);
            label1.Name = "label1";
            label1.Size = new Size(102, 20);
            label1.Text = "* optional";
            // 
            // lstServices
            // 
            lstServices.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            lstServices.CheckBoxes = true;
            lstServices.Columns.Add(columnHeader1);
            lstServices.FullRowSelect = true;
            lstServices.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            lstServices.MultiSelect = false;
            lstServices.Location = new Point(16, 17);
            lstServices.Name = "lstServices";
            lstServices.Size = new Size(209, 164);
            lstServices.TabIndex = 2;
            lstServices.View = View.Details;
            lstServices.SelectedIndexChanged += new EventHandler(lstServices_SelectedIndexChanged);
            lstServices.ItemCheck += new ItemCheckEventHandler(lstServices_ItemCheck);
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Service";
            columnHeader1.Width = 206;
            // 
            // btnConfigureService
            // 
            btnConfigureService.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnConfigureService.Enabled = false;
            btnConfigureService.Location = new Point(137, 187);
            btnConfigureService.Name = "btnConfigureService";
            btnConfigureService.Size = new Size(88, 22);
            btnConfigureService.TabIndex = 1;
            btnConfigureService.Text = "Configure...";
            btnConfigureService.Click += new EventHandler(btnConfigureService_Click);
            // 
            // tabPage5
            // 
            tabPage5.Controls.Add(label3);
            tabPage5.Controls.Add(txtPassphrase);
            tabPage5.Controls.Add(label2);
            tabPage5.Controls.Add(chkEnableSmsInterceptor);
            tabPage5.Location = new Point(0, 0);
            tabPage5.Name = "tabPage5";
            tabPage5.Size = new Size(240, 245);
            tabPage5.Text = "Sms";
            // 
            // chkEnableSmsInterceptor
            // 
            chkEnableSmsInterceptor.Location = new Point(17, 17);
            chkEnableSmsInterceptor.Name = "chkEnableSmsInterceptor";
            chkEnableSmsInterceptor.Size = new Size(27, 28);
            chkEnableSmsInterceptor.TabIndex = 0;
            // 
            // label2
            // 
            label2.Location = new Point(50, 17);
            label2.Name = "label2";
            label2.Size = new Size(167, 54);
            label2.Text = "Automatically send my location to any contact on receipt of Sms";
            // 
            // txtPassphrase
            // 
            txtPassphrase.Location = new Point(17, 91);
            txtPassphrase.Name = "txtPassphrase";
            txtPassphrase.Size = new Size(200, 21);
            txtPassphrase.TabIndex = 2;
            txtPassphrase.Text = "whereru";
            // 
            // label3
            // 
            label3.Location = new Point(17, 70);
            label3.Name = "label3";
            label3.Size = new Size(183, 21);
            label3.Text = "Passphrase:";
            // 
            // WizardScreen
            // 
            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoScroll = true;
            ClientSize = new Size(240, 268);
            ControlBox = false;
            Controls.Add(tabControl);
            Menu = mainMenu1;
            Name = "WizardScreen";
            Text = "Evvador";
            tabControl.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            tabPage3.ResumeLayout(false);
            tabPage4.ResumeLayout(false);
            tabPage5.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        #region IWizardScreen Members

        public IDictionary<string, string> MappingProviders
        {
            set
            {
                // Binding a dictionary gives KeyValuePair items: the Value is shown and the Key is
                // returned as SelectedValue.
                cmbMappingProviders.DataSource = new BindingSource(value, null);
                cmbMappingProviders.DisplayMember = "Value";
                cmbMappingProviders.ValueMember = "Key";
            }
        }

        public string SelectedMappingProvider
        {
            get
            {
                // Nothing bound or nothing chosen yields an empty string, never null.
                if (cmbMappingProviders.SelectedValue == null)
                    return String.Empty;
                return cmbMappingProviders.SelectedValue.ToString();
            }

            set
            {
                cmbMappingProviders.SelectedValue = value;
            }
        }

        public void ShowStep(WizardSteps step)
        {
            // Back is disabled only on the first step.
            mnuBack.Enabled = (step == WizardSteps.Welcome ? false : true);
            // The fifth step is the last, so Next reads "Finish" there.
            mnuNext.Text = (step == WizardSteps.Sms ? "Finish" : "Next >>");
            switch (step)
            {
                case WizardSteps.Gps:
                    tabControl.SelectedIndex = 1;
                    break;
                case WizardSteps.Maps:
                    tabControl.SelectedIndex = 2;
                    break;
                case WizardSteps.Services:
                    tabControl.SelectedIndex = 3;
                    break;
                case WizardSteps.Sms:
                    tabControl.SelectedIndex = 4;
                    break;
                // Any step not listed, FirstStep included, shows the first tab.
                default:
                    tabControl.SelectedIndex = 0;
                    break;
            }
        }

        #endregion

        #region Events

        private void mnuBack_Click(object sender, EventArgs e)
        {
            m_presenter.MovePrevious();
        }

        private void mnuNext_Click(object sender, EventArgs e)
        {
            m_presenter.MoveNext();
        }

        private void btnConfigureGps_Click(object sender, EventArgs e)
        {
            m_presenter.ConfigureGps();
        }

        #endregion

        #region IValidationView Members

        public List<string> ValidationErrors
        {
            set
            {
                ShowErrors(value);
            }
        }

        #endregion

        public bool GpsEnabled
        {
            get
            {
                return rbHasGps.Checked;
            }
            set
            {
                // Both buttons are set, because clearing one radio button does not check the
                // other.
                rbHasGps.Checked = value;
                rbNoGps.Checked = !value;
            }
        }

        public string GpsSettings
        {
            set
            {
                lblGpsSettings.Text = value;
            }
        }

        public IEnumerable<IWebService> Services
        {
            set
            {
                lstServices.Items.Clear();
                // Unhooked while filling so setting item.Checked does not select items or notify
                // the presenter for every service loaded.
                lstServices.ItemCheck -= new ItemCheckEventHandler(lstServices_ItemCheck);
                foreach (IWebService service in value)
                {
                    // Optional services get a trailing asterisk, matching the "* optional" note
                    // under the list.
                    string name = string.Format("{0}{1}", service.Name, service.IsMandatory ? "" : "*");
                    ListViewItem item = new ListViewItem(new string[]{name});
                    item.Checked = service.IsEnabled;
                    // The service travels in Tag so SelectedService and CheckedServices can read
                    // it back.
                    item.Tag = service;
                    lstServices.Items.Add(item);
                }
                // Rehooked only after every item holds its initial check state, so later toggles
                // come from the user.
                lstServices.ItemCheck += new ItemCheckEventHandler(lstServices_ItemCheck);
            }
        }

        public IWebService SelectedService
        {
            get 
            {
                // Null unless exactly one row is selected.
                if (lstServices.SelectedIndices.Count != 1)
                    return null;
                return (IWebService)lstServices.Items[lstServices.SelectedIndices[0]].Tag;
            }
        }

        public IList<IWebService> CheckedServices
        {
            get
            {
                IList<IWebService> result = new List<IWebService>();
                foreach (ListViewItem item in lstServices.Items)
                {
                    if (item.Checked)
                    {
                        result.Add(item.Tag as IWebService);
                    }
                }
                return result;
            }
        }

        public bool AcceptTerms
        {
            get
            {
                return chkTerms.Checked;
            }
            set
            {
                chkTerms.Checked = value;
            }
        }

        public string Terms
        {
            set { txtTerms.Text = value; }
        }

        #region Events

        private void btnConfigureService_Click(object sender, EventArgs e)
        {
            m_presenter.ConfigureService();
        }

        private void lstServices_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck is raised before Checked changes, so the presenter still sees the old
            // state when it reads the selected service.
            lstServices.Items[e.Index].Selected = true; // Force update of selected service
            m_presenter.ServiceEnabledStateBeforeChange();
        }

        private void lstServices_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Configure is available whenever any row is selected, checked or not.
            btnConfigureService.Enabled = (lstServices.SelectedIndices.Count == 0 ? false : true);
        }
        #endregion

        public bool EnableSmsInterceptor
        {
            get
            {
                return chkEnableSmsInterceptor.Checked;
            }
            set
            {
                chkEnableSmsInterceptor.Checked = value;
            }
        }

        public string SmsInterceptorPassphase
        {
            get
            {
                return txtPassphrase.Text;
            }
            set
            {
                txtPassphrase.Text = value;
            }
        }

    }
}
