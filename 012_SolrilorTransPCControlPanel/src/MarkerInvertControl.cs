/*
 * Shows and edits the marker 1 and marker 2 invert settings for a set of inputs, each backed by a
 * check box and a nullable cached value. Values come either from the inputs' amplifier settings
 * through ReloadValues, or from a parameter list through ReloadVirtualValues. UpdateControls turns
 * the cached values into check states, showing null as indeterminate. The boxes react to Click
 * rather than CheckedChanged, so setting their state from code does not write to the inputs; only
 * a user click calls SetAllInputsParameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.Api2.Internal.SettingFiles;
using Input = Solrilor.TransPC.Devices.Api2.Input;

namespace Solrilor.TransPC.ControlPanel
{
    public partial class MarkerInvertControl : MultipleInputControlBase
    {
        int ignoreChangeEvents;
        bool? invertMarker1;
        bool? invertMarker2;

        public MarkerInvertControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registering with the container means the control is disposed along with it.
        /// </summary>
        public MarkerInvertControl(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        private void chkInvertMarker1_Click(object sender, EventArgs e)
        {
            // The cached field is passed by ref, together with the new check state and a delegate
            // that writes the value to one input and returns what that input then reports.
            SetAllInputsParameter<bool>(ref invertMarker1, chkInvertMarker1.Checked,
                delegate (Input input, bool newValue)
                {
                    input.AmplifierSettings.InvertMarker1 = newValue;
                    return input.AmplifierSettings.InvertMarker1;
                });
        }

        private void chkInvertMarker2_Click(object sender, EventArgs e)
        {
            SetAllInputsParameter<bool>(ref invertMarker2, chkInvertMarker2.Checked,
                delegate (Input input, bool newValue)
                {
                    input.AmplifierSettings.InvertMarker2 = newValue;
                    return input.AmplifierSettings.InvertMarker2;
                });
        }

        void ReloadValues()
        {
            // The boxes are also disabled when any input's server software is older than the
            // version checked in MarkerInvertSupported.
            if (!AllInputsAndDevicesOk || !MarkerInvertSupported())
            {
                DisableControls();
                return;
            }

            invertMarker1 = GetAllInputsParameter<bool>(delegate (Input input)
            {
                return input.AmplifierSettings.InvertMarker1;
            });
            invertMarker2 = GetAllInputsParameter<bool>(delegate (Input input)
            {
                return input.AmplifierSettings.InvertMarker2;
            });
            UpdateControls();
        }

        public void ReloadVirtualValues(List<Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.Parameter> timebaseParameters)
        {
            // "Invert" is read as a bit mask without touching any device. A value with both the
            // inverted_1 and inverted_2 bits set ticks both boxes; a value with neither bit
            // unticks both.
            int invert = (int)ControlPanel.GetParameterValue(timebaseParameters, "Invert");
            var invert1 = ((TpcAccess.Enumerations.InvertMask)invert & TpcAccess.Enumerations.InvertMask.inverted_1) == TpcAccess.Enumerations.InvertMask.inverted_1;
            var invert2 = ((TpcAccess.Enumerations.InvertMask)invert & TpcAccess.Enumerations.InvertMask.inverted_2) == TpcAccess.Enumerations.InvertMask.inverted_2;
            invertMarker1 = invert1;
            invertMarker2 = invert2;
            UpdateControls();
        }

        private bool MarkerInvertSupported()
        {
            if (system == null || inputs == null || inputs.Count == 0) return false;
            foreach (var input in inputs)
            {
                // Version compares component by component as numbers, so 1.2.3 is below 1.2.21.
                // One such input makes the whole selection unsupported.
                var minimumVersion = new Version("1.2.21");
                if (input.Device.Info.ServerSoftwareVersion < minimumVersion) return false;
            }

            return true;
        }

        private void TransPCSystem_Changed(object sender, EventArgs e)
        {
            ReloadValues();
        }

        protected override void SetNewInputs(TransPCSystem newSystem, IList<Input> newInputs, List<MarkerInput> newMarkerInputs)
        {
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
                // The subscribed system comes from the first input, so a non-null newSystem
                // requires at least one input.
                system = inputs[0].TransPCSystem;
                system.ConfigurationChanged += TransPCSystem_Changed;
                system.ErrorStatusChanged += TransPCSystem_Changed;
            }

            ReloadValues();
        }

        /// <summary>
        /// Both boxes are unticked and disabled, while the cached values are left as they were.
        /// </summary>
        private void DisableControls()
        {
            chkInvertMarker1.Enabled = false;
            chkInvertMarker1.Checked = false;
            chkInvertMarker2.Enabled = false;
            chkInvertMarker2.Checked = false;
        }

        protected override void UpdateControls()
        {
            ignoreChangeEvents++;
            try
            {
                // Both boxes are enabled unconditionally, so calling this after DisableControls
                // re-enables them.
                chkInvertMarker1.Enabled = true;
                if (invertMarker1 != null)
                    chkInvertMarker1.CheckState = invertMarker1.Value ? CheckState.Checked : CheckState.Unchecked;
                else
                    chkInvertMarker1.CheckState = CheckState.Indeterminate;
                chkInvertMarker2.Enabled = true;
                if (invertMarker2 != null)
                    chkInvertMarker2.CheckState = invertMarker2.Value ? CheckState.Checked : CheckState.Unchecked;
                else
                    chkInvertMarker2.CheckState = CheckState.Indeterminate;
            }
            finally
            {
                ignoreChangeEvents--;
            }
        }

        /// <summary>
        /// Only the enabled state changes; the check states and the cached values are kept.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            chkInvertMarker1.Enabled = enabled;
            chkInvertMarker2.Enabled = enabled;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing the handlers stops the system, which holds delegates to this control,
                // from calling ReloadValues after disposal.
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
    }
}
