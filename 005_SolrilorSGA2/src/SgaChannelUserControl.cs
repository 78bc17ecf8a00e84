/*
 * Binds one channel's controls to an ISgaChannel: each radio button, check box and button handler
 * writes its setting to the channel at once, and the Update methods read settings back and check
 * the matching controls. Checking a control during a refresh can raise the same CheckedChanged
 * handlers, which write the read value back to the channel; _suspendQuestion keeps the 10 V prompt
 * away during a full refresh. Each refresh brackets its channel calls with SuspendSerial and
 * ResumeSerial, resuming in a finally block. A one-second timer shows the live value while
 * enabled.
 */
using System;
using System.Windows.Forms;

namespace Solrilor.SGA2
{
    public partial class SgaChannelUserControl : UserControl
    {
        private ISgaChannel _sgaChannel;
        private ISgaModule _sgaModule;
        /// <summary>
        /// True only while UpdateValues() reloads every setting, so re-checking the 10 V button
        /// from a read does not ask the user.
        /// </summary>
        private bool _suspendQuestion;

        public SgaChannelUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assigning a channel refreshes every control from it at once; assigning null leaves the
        /// controls as they are.
        /// </summary>
        public ISgaChannel SgaChannel
        {
            get { return _sgaChannel; }
            set
            {
                _sgaChannel = value;
                UpdateValues();
            }
        }

        public ISgaModule SgaModule
        {
            get { return _sgaModule; }
            set { _sgaModule = value; }
        }

        /// <summary>
        /// Read by the 10 V handler, unless the channel is already at 10 V or a full refresh is
        /// running.
        /// </summary>
        public Xml.XmlApplicationSettings Settings { get; set; }

        /// <summary>
        /// Setting it goes through the check box, so its handler starts or stops the timer.
        /// </summary>
        public bool EnableLiveValue
        {
            get { return ckbEnableLiveValue.Checked; }
            set { ckbEnableLiveValue.Checked = value; }
        }

        /// <summary>
        /// Shared by both voltage buttons; a change fires for the button losing the check and for
        /// the one gaining it, so only the checked sender acts.
        /// </summary>
        private void rbtExcitationVoltage5V_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null && rb.Checked)
            {
                // Read before writing, so no prompt appears when the channel is already at 10 V,
                // e.g. when a broadcast refresh re-checks the 10 V button.
                int oldVoltage = SgaChannel.GetExcitationVoltage();
                if (sender.Equals(rbtExcitationVoltage5V))
                {
                    SgaChannel.SetExcitationVoltage(5);
                }
                else
                {
                    // Defaults to Yes, so the switch to 10 V goes through when no question is
                    // asked.
                    DialogResult dr = DialogResult.Yes;
                    if (!_suspendQuestion && oldVoltage != 10 && Settings.AskQuestion10V)
                        dr = Utils.Win32.Dialog.MsgBox.Show(
                            "Do you really want to set the excitation voltage to 10V? (Overheating Risk)", "",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                    if (dr == DialogResult.Yes)
                    {
                        SgaChannel.SetExcitationVoltage(10);
                    }
                    else
                    {
                        // Declining re-checks 5 V, which re-enters this handler and writes 5 V to
                        // the channel.
                        rbtExcitationVoltage5V.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Also runs when UpdateVoltageSense changes the box, writing the read value back.
        /// </summary>
        private void cbUseVoltageSense_CheckedChanged(object sender, EventArgs e)
        {
            SgaChannel.SetVoltageSense(cbUseVoltageSense.Checked);
        }

        /// <summary>
        /// Shared by both bridge buttons; only the newly checked one sets the mode.
        /// </summary>
        private void rbtFullBridge_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null && rb.Checked)
            {
                if (sender.Equals(rbtFullBridge))
                {
                    SgaChannel.SetBridgeMode(BridgeMode.Full);
                }
                else if (sender.Equals(rbtHalfBridge))
                {
                    SgaChannel.SetBridgeMode(BridgeMode.HalfOrQuarter);
                }
            }
        }

        /// <summary>
        /// Shared by the three gain buttons, mapping them to gains 1, 10 and 100.
        /// </summary>
        private void rbtGain1_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            if (rb != null && rb.Checked)
            {
                if (sender.Equals(rbtGain1))
                {
                    SgaChannel.SetGain(1);
                }
                else if (sender.Equals(rbtGain10))
                {
                    SgaChannel.SetGain(10);
                }
                else if (sender.Equals(rbtGain100))
                {
                    SgaChannel.SetGain(100);
                }
            }
        }

        private void btAutoOffset_Click(object sender, EventArgs e)
        {
            SgaChannel.AutoOffset();
        }

        private void ckbEnableLiveValue_CheckedChanged(object sender, EventArgs e)
        {
            timer1.Enabled = ckbEnableLiveValue.Checked;
        }

        /// <summary>
        /// Each tick reads one value and shows it formatted with the current culture.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            tbLiveValue.Text = SgaChannel.GetValue().ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stops the timer and unhooks its handler, so no tick reads the channel during
                // teardown.
                timer1.Enabled = false;
                timer1.Tick -= timer1_Tick;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// None and any unknown item do nothing.
        /// </summary>
        public void UpdateValues(BroadcastUpdateItem updateItem)
        {
            switch (updateItem)
            {
                case BroadcastUpdateItem.ExcitationVoltage:
                    UpdateExcitationVoltage();
                    break;

                case BroadcastUpdateItem.VoltageSense:
                    UpdateVoltageSense();
                    break;

                case BroadcastUpdateItem.BridgeMode:
                    UpdateBridgeMode();
                    break;

                case BroadcastUpdateItem.Gain:
                    UpdateGain();
                    break;

                default:
                    break;
            }
        }

        private void UpdateExcitationVoltage()
        {
            SgaChannel.SuspendSerial();
            try
            {
                // With the reverse pin active, the upper button reads 2 V, yet checking it still
                // writes 10.
                if (SgaChannel.ReversePinActivated())
                {
                    rbtExcitationVoltage10.Text = "2 V";
                }
                else
                {
                    rbtExcitationVoltage10.Text = "10 V";
                }

                int excitationVoltage = SgaChannel.GetExcitationVoltage();
                // Values other than 5 or 10 leave both buttons as they were.
                if (excitationVoltage == 5)
                {
                    rbtExcitationVoltage5V.Checked = true;
                }
                else if (excitationVoltage == 10)
                {
                    rbtExcitationVoltage10.Checked = true;
                }
            }
            finally
            {
                SgaChannel.ResumeSerial();
            }
        }

        private void UpdateVoltageSense()
        {
            SgaChannel.SuspendSerial();
            try
            {
                cbUseVoltageSense.Checked = SgaChannel.GetVoltageSense();
            }
            finally
            {
                SgaChannel.ResumeSerial();
            }
        }

        private void UpdateBridgeMode()
        {
            SgaChannel.SuspendSerial();
            try
            {
                BridgeMode mode = SgaChannel.GetBridgeMode();
                // None leaves both bridge buttons unchanged.
                if (mode == BridgeMode.Full)
                {
                    rbtFullBridge.Checked = true;
                }
                else if (mode == BridgeMode.HalfOrQuarter)
                {
                    rbtHalfBridge.Checked = true;
                }
            }
            finally
            {
                SgaChannel.ResumeSerial();
            }
        }

        private void UpdateGain()
        {
            SgaChannel.SuspendSerial();
            try
            {
                int gain = SgaChannel.GetGain();
                // Gains other than 1, 10 or 100 leave all three buttons unchanged.
                if (gain == 1)
                {
                    rbtGain1.Checked = true;
                }
                else if (gain == 10)
                {
                    rbtGain10.Checked = true;
                }
                else if (gain == 100)
                {
                    rbtGain100.Checked = true;
                }
            }
            finally
            {
                SgaChannel.ResumeSerial();
            }
        }

        public void UpdateValues()
        {
            // Layout is suspended, so the control re-lays out once after all four settings change.
            SuspendLayout();
            if (SgaChannel != null)
            {
                // Fills the group title from the ChannelName resource format with the zero-based
                // channel index.
                gbChannelName.Text = string.Format(Resource1.ChannelName, SgaChannel.ChannelIndex);
                SgaChannel.SuspendSerial();
                // Set inside the outer SuspendSerial and cleared in finally, so a failing read
                // never leaves the 10 V prompt switched off.
                _suspendQuestion = true;
                try
                {
                    UpdateExcitationVoltage();
                    UpdateVoltageSense();
                    UpdateBridgeMode();
                    UpdateGain();
                }
                finally
                {
                    _suspendQuestion = false;
                    SgaChannel.ResumeSerial();
                }
            }
            ResumeLayout();
        }
    }
}
