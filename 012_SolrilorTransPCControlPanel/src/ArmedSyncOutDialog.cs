using System;
using System.Windows.Forms;

namespace Solrilor.TransPC.ControlPanel
{
    public partial class ArmedSyncOutDialog : Form
    {
        public ArmedSyncOutDialog()
        {
            InitializeComponent();
            // The dialog only grows from its designed size (Mono shrank it over its anchored
            // group box).
            AutoSizeMode = AutoSizeMode.GrowOnly;
            frequencyControlSyncOut1.EditUnit = FrequencyEditUnit.Frequency;
            // Runs after InitializeComponent, which sets ClockFrequency to infinity and Frequency
            // to NaN; the last entry of SampleRates replaces that clock value, and 1000 becomes
            // the starting frequency.
            frequencyControlSyncOut1.ClockFrequency = (double)frequencyControlSyncOut1.SampleRates[frequencyControlSyncOut1.SampleRates.Count - 1];
            frequencyControlSyncOut1.MaxFrequency = double.PositiveInfinity;
            frequencyControlSyncOut1.Frequency = 1000d;
        }

        /// <summary>
        /// true if the sync clock output is selected, false if the armed signal is selected
        /// </summary>
        public bool SyncClockActive
        {
            get { return rbSyncClockOut.Checked; }
            set
            {
                // Both buttons sit in the same group box, so checking one unchecks the other and
                // both CheckedChanged handlers run.
                if (value)
                    rbSyncClockOut.Checked = true;
                else
                    rbArmedSignal.Checked = true;
            }
        }

        /// <summary>
        /// frequency of the sync clock output, 0 is replaced by 1000
        /// </summary>
        public double Frequency
        {
            get { return frequencyControlSyncOut1.Frequency; }
            set
            {
                if (value == 0d)
                    value = 1000d;
                frequencyControlSyncOut1.Frequency = value;
            }
        }

        private void rbArmedSignal_CheckedChanged(object sender, EventArgs e)
        {
            frequencyControlSyncOut1.Enabled = !rbArmedSignal.Checked;
        }

        private void rbSyncClockOut_CheckedChanged(object sender, EventArgs e)
        {
            frequencyControlSyncOut1.Enabled = rbSyncClockOut.Checked;
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes the dialog when it is shown with ShowDialog.
            DialogResult = DialogResult.OK;
        }
    }
}
