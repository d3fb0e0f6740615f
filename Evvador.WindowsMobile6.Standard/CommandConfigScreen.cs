/*
 * Edits one command's title, URI and repeat interval. The interval is held as a number from 1 to
 * 60 plus a unit of seconds, minutes or hours, chosen in two combo boxes, and ScheduleInterval
 * converts between that pair and a TimeSpan. OK and Cancel hand control to the presenter held by
 * BaseForm.
 */
using System;
using System.Windows.Forms;
using Evvador.AppShell;
using Evvador.Presenters.Interfaces;

namespace Evvador.WindowsMobile6.Standard
{
    public partial class CommandConfigScreen : BaseForm<ICommandConfigScreenObserver>,ICommandConfigScreen
    {
        public CommandConfigScreen()
        {
            InitializeComponent();
        }

        public override void InitializePresenter()
        {
            base.InitializePresenter();

            // Values are added as ints, so SelectedItem later holds a boxed int that
            // Convert.ToInt32 reads back. The number list is filled only here, after the base
            // call; index 1 preselects the value 2.
            for (int i = 1; i <= 60; i++)
            {
                FrequencyValue.Items.Add(i);
            }

            FrequencyValue.SelectedIndex = 1;
        }

        public string CommandTitle
        {
            set { lblCommandName.Text = value; }
        }

        public string Uri
        {
            get { return txtUri.Text; }
            set { txtUri.Text = value; }
        }

        public TimeSpan ScheduleInterval
        {
            get
            {
                // Matches the unit's text case-insensitively: for example, 5 with Mins gives 5
                // minutes. A unit matching none of the cases falls through to TimeSpan.Zero.
                switch (FrequencyIncrement.SelectedItem.ToString().ToLower())
                {
                    case "secs":
                        return TimeSpan.FromSeconds(Convert.ToInt32(FrequencyValue.SelectedItem ));
                    case "mins":
                        return TimeSpan.FromMinutes(Convert.ToInt32(FrequencyValue.SelectedItem));
                    case "hrs":
                        return TimeSpan.FromHours(Convert.ToInt32(FrequencyValue.SelectedItem));
                }

                return TimeSpan.Zero;
            }
            set
            {
                // Picks the smallest unit that keeps the number within 60. For example, 60 s gives
                // 60 Secs and 3600 s gives 60 Mins, while 90 s gives 1.5 minutes, which
                // Convert.ToInt32 rounds to 2 Mins.
                if (value.TotalSeconds <= 60)
                {
                    FrequencyValue.SelectedItem = Convert.ToInt32(value.TotalSeconds);
                    FrequencyIncrement.SelectedItem = "Secs";
                }
                else if (value.TotalMinutes <= 60)
                {
                    FrequencyValue.SelectedItem = Convert.ToInt32(value.TotalMinutes);
                    FrequencyIncrement.SelectedItem = "Mins";
                }
                else
                {
                    FrequencyValue.SelectedItem = Convert.ToInt32(value.TotalHours);
                    FrequencyIncrement.SelectedItem = "Hrs";
                }
            }
        }

        #region Event handlers

        private void mnuOK_Click(object sender, EventArgs e)
        {
            // Save your changes
            m_presenter.Save();
        }

        private void mnuCancel_Click(object sender, EventArgs e)
        {
            m_presenter.Cancel();
        }
        #endregion
    }
}
