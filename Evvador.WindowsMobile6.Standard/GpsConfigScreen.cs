/*
 * Lets the user pick a GPS device, or enter a serial port and baud rate for manual setup, and
 * shows validation errors in a red label. Port and baud choices come from dictionaries the
 * presenter binds, with each entry's Value shown and its Key returned. Device list updates may
 * arrive from any thread and are posted to the UI thread. OK, Cancel and mode changes are
 * forwarded to the presenter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Evvador.AppShell;
using Evvador.Interfaces;
using Evvador.Presenters.Interfaces;

namespace Evvador.WindowsMobile6.Standard
{
    public partial class GpsConfigScreen : BaseForm<IGpsConfigScreenObserver>, IGpsConfigScreen
    {
        public GpsConfigScreen()
        {
            InitializeComponent();
        }

        #region IGpsConfigScreen Members
        public void ClearDevices()
        {
            // When called off the UI thread, this queues itself with BeginInvoke and returns at
            // once, so the list is cleared later on the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(ClearDevices));
                return;
            }

            lstDevices.Items.Clear();
        }

        public void AddDevice(string name)
        {
            if (this.InvokeRequired)
            {
                // Uses the same asynchronous marshalling as ClearDevices, passing the name through
                // the argument array.
                this.BeginInvoke(new MethodInvoker<string>(this.AddDevice), new object[] { name });
                return;
            }

            lstDevices.Items.Add(name);
        }

        #endregion

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            m_presenter.DetectGpsDevices();
        }

        public Presenters.Interfaces.GpsMode Mode
        {
            // Always reports ManualConfig; values assigned to it are ignored.
            get { return Presenters.Interfaces.GpsMode.ManualConfig; }
            set {
            }
        }

        public string SelectedDevice
        {
            get
            {
                if (lstDevices.SelectedItem == null)
                { return string.Empty; }

                // Returns the displayed text of the chosen device, or an empty string when none is
                // selected.
                return lstDevices.SelectedItem.ToString();
            }
            set
            {
                lstDevices.SelectedItem = value;
            }
        }

        public string ComPort
        {
            get 
            {
                if (cmbPort.SelectedValue == null)
                {
                    return string.Empty;
                }
                // Because ValueMember is Key, this returns the dictionary key of the selected
                // entry, not its displayed text. It returns an empty string when nothing is
                // selected.
                return cmbPort.SelectedValue.ToString();
            }
            set
            {
                // Selects the bound entry whose Key is value.
                cmbPort.SelectedValue = value;
            }
        }

        public string BaudRate
        {
            get
            {
                if (cmbBaud.SelectedValue == null)
                {
                    return string.Empty;
                }

                return cmbBaud.SelectedValue.ToString(); 
            }
            set
            {
                cmbBaud.SelectedValue = value;
            }
        }

        public Dictionary<string, string> ComPorts
        {
            set
            {
                // Wraps the dictionary in a BindingSource so its KeyValuePair entries can be
                // bound. The member names must match KeyValuePair's Key and Value properties.
                cmbPort.DataSource = new BindingSource(value, null);
                cmbPort.DisplayMember = "Value";
                cmbPort.ValueMember = "Key";
            }
        }

        public Dictionary<string, string> BaudRates
        {
            set
            {
                cmbBaud.DataSource = new BindingSource(value, null);
                cmbBaud.DisplayMember = "Value";
                cmbBaud.ValueMember = "Key";
            }
        }

        public void ChangeConfigMode(Evvador.Presenters.Interfaces.GpsMode mode)
        {
            // AutoConfig enables only the device list and ManualConfig only the port and baud
            // boxes; any other mode disables all three.
            lstDevices.Enabled = (mode == Presenters.Interfaces.GpsMode.AutoConfig);
            cmbPort.Enabled = cmbBaud.Enabled = (mode == Presenters.Interfaces.GpsMode.ManualConfig);
        }

        public List<string> ValidationErrors
        {
            set
            { 
                // Hands the errors to ShowErrors together with the red label that sits under the
                // baud box.
                this.ShowErrors(lblErrors, value);
            }
        }
        #region Event handlers
        private void btnOk_Click(object sender, EventArgs e)
        {
            m_presenter.Save();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            m_presenter.Cancel();
        }

        private void cmbMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_presenter.ConfigModeChanged();
        }
        #endregion
    }
}
