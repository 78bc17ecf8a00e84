/*
 * Edits the maximum block length used by the retrigger option of the ECR time base modes, as a
 * sample count, with time available as the alternate unit. ReloadValues and ReloadVirtualValues
 * store the sampling frequency, the retrigger flag and the block length. EnableControls shows the
 * editor only when retrigger is on and pushes the stored values into it. A user edit is written
 * back to the time base settings and read back again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.Api2.Internal.SettingFiles;
using Parameter = Solrilor.TransPC.Devices.Api2.Internal.SettingFiles.Parameter;

namespace Solrilor.TransPC.ControlPanel
{
    public partial class MaxBlockLengthControl : TimeBaseControl
    {
        private double samplingFrequency;
        private bool retrigger;
        private long maximumBlockLength;

        private enum TriggerMode { Normal, Retrigger, Holdoff };

        public MaxBlockLengthControl()
        {
            InitializeComponent();
        }

        protected override void ReloadValues(TimeBaseSettings tb)
        {
            samplingFrequency = tb.ActualSamplingFrequency;
            retrigger = false;
            maximumBlockLength = 0;
            // Outside ECR modes retrigger stays false and the length stays 0, which hides the
            // editor.
            if (IsECRMode(tb.TimeBaseMode))
            {
                retrigger = tb.EcrEnableRetrigger;
                maximumBlockLength = tb.EcrMaximumBlockLength;
            }
        }

        public void ReloadVirtualValues(List<Parameter> timebaseParameters)
        {
            // Internal source uses SamplingFrequency; otherwise external frequency divided by
            // divisor, e.g. 10 MHz / 4 gives 2.5 MHz.
            double samplingFrequency = (int)ControlPanel.GetParameterValue(timebaseParameters, "TimebaseSource") == 0 ? ControlPanel.GetParameterValue(timebaseParameters, "SamplingFrequency") : ControlPanel.GetParameterValue(timebaseParameters, "ExternalClockSamplingFrequency") / ControlPanel.GetParameterValue(timebaseParameters, "ExternalClockDivisor");
            this.samplingFrequency = samplingFrequency;
            retrigger = false;
            maximumBlockLength = 0;
            if (IsECRMode((TimeBaseMode)(int)ControlPanel.GetParameterValue(timebaseParameters, "OperationMode")))
            {
                retrigger = ControlPanel.GetParameterValue(timebaseParameters, "EcrEnableRetrigger") == 1;
                maximumBlockLength = (long)ControlPanel.GetParameterValue(timebaseParameters, "EcrMaximumBlockLength");
            }
            SetValuesToControls();
        }

        protected override void EnableControls(bool enabled)
        {
            // Raised so that change events caused by the programmatic updates below are not
            // written back to the device.
            ignoreChangeEvents++;
            try
            {
                labelMaxBlockLength.Visible = retrigger;
                durationMaxBlockLength.Visible = retrigger;
                durationMaxBlockLength.Enabled = enabled;

                if (enabled) { SetValuesToControls(); }
            }
            finally
            {
                ignoreChangeEvents--;
            }
        }

        public void SetVirtualControlEnabled(bool enabled)
        {
            durationMaxBlockLength.Enabled = enabled;
        }

        protected override void SetValuesToControls()
        {
            durationMaxBlockLength.SamplingFrequency = samplingFrequency;
            // If changing the limits raises EditValueChanged, the handler overwrites
            // maximumBlockLength, so the saved value is restored before it is shown; the editor
            // accepts 2 to uint.MaxValue samples.
            long valueTmp = maximumBlockLength;
            durationMaxBlockLength.MinSamples = 2;
            durationMaxBlockLength.MaxSamples = uint.MaxValue;
            maximumBlockLength = valueTmp;
            durationMaxBlockLength.Samples = valueTmp;
        }

        private void durationMaxBlockLength_ValueChanged(object sender, EventArgs e)
        {
            // The edited value is rounded to whole samples, and an unchanged result is ignored.
            long newMaximumBlockLength = (long)Math.Round(durationMaxBlockLength.Samples);
            if (newMaximumBlockLength == maximumBlockLength)
            {
                return; // not changed really
            }

            // The field is updated before the suppression check, so it tracks the editor even
            // during programmatic updates.
            maximumBlockLength = newMaximumBlockLength;
            if (ignoreChangeEvents > 0) { return; }

            TimeBaseSettings tb = GetTbSettings();
            if (tb == null)
            {
                return;
            }
            try
            {
                tb.EcrMaximumBlockLength = newMaximumBlockLength;
                // A read-back that differs from the requested length, for example because the
                // device adjusted it, triggers a reload so the editor shows the stored value.
                if (tb.EcrMaximumBlockLength != newMaximumBlockLength)
                {
                    ReloadValues();
                }
            }
            catch (TransPCException ex)
            {
                // Errors that HandleSetParamError does not handle are rethrown; handled ones
                // reload the values.
                if (HandleSetParamError(ex) == false)
                {
                    throw;
                }
                ReloadValues();
            }
        }
    }
}
