/*
 * Shows and sets the averaging mode shared by a group of inputs through three radio buttons.
 * SetNewInputs subscribes to the system's configuration and error events, and every such event
 * re-reads the values from the inputs through ReloadValues. ReloadVirtualValues fills the same
 * three fields from parameter lists instead of live inputs. UpdateControls turns the fields into
 * button states, and a user click writes the chosen mode back to all inputs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.Api2.Internal.SettingFiles;
using Parameter = Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.Parameter;
using Input = Solrilor.TransPC.Devices.Api2.Input;

namespace Solrilor.TransPC.ControlPanel
{
    public partial class InputAveragingControl : MultipleInputControlBase
    {
        private int ignoreChangeEvents = 0;

        /// <summary>
        /// Cached values read from the inputs; when any is null, UpdateControls leaves every
        /// averaging button unchecked, keeps the 16-bit button enabled, or keeps the group enabled,
        /// depending on the field.
        /// </summary>
        private AveragingMode? averaging;
        private bool? supportsAvg16;
        private bool? extClock;

        public InputAveragingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Unhooks both system events so the system no longer calls ReloadValues on a disposed
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (system != null)
                {
                    system.ConfigurationChanged -= TransPCSystem_Changed;
                    system.ErrorStatusChanged -= TransPCSystem_Changed;
                    system = null;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void ReloadValues()
        {
            // When inputs or devices are not OK, all buttons are disabled and unchecked instead of
            // showing stale values.
            if (AllInputsAndDevicesOk == false)
            {
                DisableControls();
                return;
            }

            averaging = GetAllInputsParameter(input => input.AmplifierSettings.AveragingMode);
            supportsAvg16 = GetAllInputsParameter(input => input.Board.Info.Supports16BitAveraging);
            extClock = GetAllInputsParameter(input => input.Board.TimeBaseSettings.TimeBaseSource == TimeBaseSource.ExternalClock);
            UpdateControls();
        }

        public void ReloadVirtualValues(List<Parameter> timebaseParameter, List<Parameter> inputParameter)
        {
            // Virtual values never offer 16-bit averaging, and a TimeBaseSource parameter of 1
            // counts as the external clock.
            averaging = (AveragingMode)(int)ControlPanel.GetParameterValue(inputParameter, "AveragingMode");
            supportsAvg16 = false;
            extClock = (int)ControlPanel.GetParameterValue(timebaseParameter, "TimeBaseSource") == 1;
            UpdateControls();
        }

        private void TransPCSystem_Changed(object sender, EventArgs e)
        {
            ReloadValues();
        }

        protected override void SetNewInputs(TransPCSystem newSystem, IList<Input> newInputs, List<MarkerInput> newMarkerInputs)
        {
            // The handlers are detached from the previous system first; otherwise it would keep
            // firing into this control and a re-subscribe would add them twice.
            if (system != null)
            {
                system.ConfigurationChanged -= TransPCSystem_Changed;
                system.ErrorStatusChanged -= TransPCSystem_Changed;
                system = null;
            }
            system = newSystem;

            inputs = newInputs;
            if (system != null)
            {
                // The subscribed system is taken from the first input, so a non-null system needs
                // a non-empty input list.
                system = inputs[0].TransPCSystem;
                system.ConfigurationChanged += TransPCSystem_Changed;
                system.ErrorStatusChanged += TransPCSystem_Changed;
            }
            ReloadValues();
        }

        private void DisableControls()
        {
            radioButtonNoAvg.Enabled = false;
            radioButtonNoAvg.Checked = false;
            radioButtonAvg14.Enabled = false;
            radioButtonAvg14.Checked = false;
            radioButtonAvg16.Enabled = false;
            radioButtonAvg16.Checked = false;
        }

        public void SetEnabled(bool isEnabled)
        {
            radioButtonNoAvg.Enabled = isEnabled;
            radioButtonAvg14.Enabled = isEnabled;
            radioButtonAvg16.Enabled = isEnabled;
        }

        protected override void UpdateControls()
        {
            ignoreChangeEvents++;
            try
            {
                // With an external clock the whole group is disabled; the 16-bit button stays
                // enabled unless support is known to be false.
                groupBox.Enabled = extClock != true;
                radioButtonNoAvg.Enabled = true;
                radioButtonAvg14.Enabled = true;
                radioButtonAvg16.Enabled = supportsAvg16 != false;

                // At most one button ends up checked; for example Averaging14Bit checks only the
                // 14-bit button.
                radioButtonNoAvg.Checked = averaging.HasValue && averaging.Value == AveragingMode.NoAveraging;
                radioButtonAvg14.Checked = averaging.HasValue && averaging.Value == AveragingMode.Averaging14Bit;
                radioButtonAvg16.Checked = averaging.HasValue && averaging.Value == AveragingMode.Averaging16Bit;
            }
            finally
            {
                ignoreChangeEvents--;
            }
        }

        private void radioButtonAvg_Click(object sender, EventArgs e)
        {
            // The mode is taken from the checked states, defaulting to NoAveraging; the 16-bit
            // test comes last, so it wins if two buttons were checked.
            AveragingMode averaging = AveragingMode.NoAveraging;
            if (radioButtonAvg14.Checked)
            {
                averaging = AveragingMode.Averaging14Bit;
            }
            if (radioButtonAvg16.Checked)
            {
                averaging = AveragingMode.Averaging16Bit;
            }
            // The lambda returns the value read back after writing, so the cached field gets what
            // the input actually reports.
            SetAllInputsParameter(ref this.averaging, averaging, (input, newValue) => { input.AmplifierSettings.AveragingMode = newValue; return input.AmplifierSettings.AveragingMode; });
        }
    }
}
