/*
 * Edits the trigger configuration of one or more measurement inputs, plus the external trigger
 * edge of the selected clusters, through check boxes, a trigger-mode combo box, a comparator
 * control and two duration fields. SetNewInputs subscribes to the system's change events and calls
 * ReloadValues, which reads the settings into nullable fields; ReloadVirtualValues fills the same
 * fields from setting-file objects instead. UpdateControls then pushes the fields into the
 * controls, and SelectTriggerMode sets flags that decide which duration field is active and how it
 * is ranged. User edits go through handlers that write to the inputs via SetAllInputsParameter and
 * usually redraw, while the ignoreChangeEvents counter keeps handlers from reacting to updates
 * made by code.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.Controls;
using System.Linq;

using InternalSettingFiles = Solrilor.TransPC.Devices.Api2.Internal.SettingFiles;

namespace Solrilor.TransPC.ControlPanel
{
    /// <summary>
    /// A control which allows configuring trigger modes.
    /// </summary>
    public partial class TriggerModeControl : MultipleInputControlBase
    {
        /// <summary>
        /// A nesting counter rather than a flag, so UpdateControls and DisableControls can run
        /// inside one another and events stay ignored until the outermost call finishes. Change
        /// handlers return at once while it is above zero.
        /// </summary>
        private int ignoreChangeEvents = 0;

        /// <summary>
        /// When true, SelectTriggerMode leaves the trigger-mode selection and the duration flags
        /// untouched.
        /// </summary>
        private bool _ChannelIsLinked = false;
        /// <summary>
        /// Set by AdvancedTriggerOptions. Together with usesEqualTriggerOrDelayTrigger it decides
        /// whether UpdateControls shows the second duration field T1.
        /// </summary>
        private bool _HasAdvTrigger = false;

        /// <summary>
        /// Samples per second, handed to both duration fields so they can show a sample count as a
        /// time.
        /// </summary>
        private double samplingFrequency;
        /// <summary>
        /// Reset by UpdateControls, set by SelectTriggerMode, then read by UpdateControls and by
        /// the duration-field handlers to decide which setting an edit of upDownEditTime or
        /// upDownEditT1 goes to.
        /// </summary>
        private bool usesTimerTSamples;
        private bool usesSlewRateDeltaTSamples;
        private bool usesEqualTriggerOrDelayTrigger;
        /// <summary>
        /// Board capabilities, filled only by ReloadValues; null until then.
        /// </summary>
        private bool? supportsSlewRateTrigger;
        private bool? supportsPowerTrigger;

        #region values

        /// <summary>
        /// Cached settings of the selected inputs. A null field is shown by UpdateControls as no
        /// selection, a NaN duration or an Indeterminate check box.
        /// </summary>
        private TriggerMode? triggerMode;
        private bool? masterDisable;
        private bool? andLink;
        private bool? inputMultiplier;
        private bool? showProduct;
        private ComparatorMode? comparatorMode;
        private ComparatorMode? slewRateComparatorMode;
        private double? levelA;
        private double? levelB;
        /// <summary>
        /// Levels rescaled by CalculateLevelsMult between the product span and this channel's own
        /// span.
        /// </summary>
        private double? levelAControlPanel;
        private double? levelBControlPanel;
        private double? slewRateHysteresis;
        /// <summary>
        /// Timer T of the pulse, period and delay modes, in samples.
        /// </summary>
        private int? timerTSamples;
        /// <summary>
        /// Second duration T1, used only by the equal and not-equal modes, in samples.
        /// </summary>
        private int? _PostTimerTSamples;
        /// <summary>
        /// Slew-rate delta T, in samples.
        /// </summary>
        private int? slewRateDeltaTSamples;
        /// <summary>
        /// Stop-trigger comparator mode and levels, loaded by both reload methods.
        /// </summary>
        private ComparatorMode? stopTriggerComparatorMode;
        private double? stopTriggerLevelA;
        private double? stopTriggerLevelB;

        /// <summary>
        /// Physical-unit scaling: factor and constant map volts to the physical unit.
        /// </summary>
        private double? factor;
        private double? constant;
        /// <summary>
        /// Input range in volts.
        /// </summary>
        private double? range;
        /// <summary>
        /// Span of the product of this channel and its partner, written by CalculateRangeMult;
        /// rangeMult is the sum of the magnitudes of the two ends.
        /// </summary>
        private double rangeMult;
        private double scaleMinProd;
        private double scaleMaxProd;
        /// <summary>
        /// Offset in percent of the range.
        /// </summary>
        private double? offset;
        /// <summary>
        /// This channel's physical unit, never null after a reload.
        /// </summary>
        private string unit;
        /// <summary>
        /// The partner channel's physical unit, set by CalculateRangeMult and joined to unit for
        /// the product label.
        /// </summary>
        private string unitProdChannels;

        #endregion

        /// <summary>
        /// Setting-file objects from the last ReloadVirtualValues call, used by UpdateControls to
        /// find the partner channel when IsVirtual is true.
        /// </summary>
        private InternalSettingFiles.Device _VirtualDevice;
        private InternalSettingFiles.Board _VirtualBoard;
        private InternalSettingFiles.Input _VirtualInput;

        /// <summary>
        /// Marks a device exception event as handled.
        /// </summary>
        private void TpcExceptionHandler(object sender, TpcExceptionEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Loads the trigger settings from <see cref="MultipleInputControlBase.inputs"/>.
        /// </summary>
        private void ReloadValues()
        {
                // If any input or device is not usable, the panel is blanked and disabled rather
                // than showing values from a partial read.
                if (!AllInputsAndDevicesOk)
                {
                    this.DisableControls();
                    return;
                }
                try
                {
                    // The sampling frequency comes from the first selected input's board only; the
                    // duration fields later use it to convert between samples and time.
                    Solrilor.TransPC.Devices.Api2.TimeBaseSettings tbSettings = this.inputs[0].Board.TimeBaseSettings;
                    this.samplingFrequency = tbSettings.ActualSamplingFrequency;

                    // supportsSlewRateTrigger later decides in AdvancedTriggerOptions whether T1
                    // is offered; anything other than true counts as not supported there.
                    this.supportsSlewRateTrigger = GetAllInputsParameter<bool>(delegate(Devices.Api2.Input input) { return input.Board.Info.SupportsSlewRateTrigger; });
                    this.supportsPowerTrigger = GetAllInputsParameter<bool>(delegate(Devices.Api2.Input input) { return input.Board.Info.SupportsPowerTrigger; });

                    // Each call below gathers one setting over the selected inputs into a nullable
                    // field; the fields are only turned into control states by the UpdateControls
                    // call at the end.
                    this.triggerMode = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.TriggerMode; });

                    this.masterDisable = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.MasterDisable; });
                    this.andLink = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.ANDLink; });
                    this.inputMultiplier = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.InputMultiplier; });
                    this.showProduct = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.ShowProduct; });
                    this.comparatorMode = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.ComparatorMode; });
                    this.slewRateComparatorMode = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.SlewRateComparatorMode; });
                    this.levelA = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.LevelA; });
                    this.levelB = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.LevelB; });
                    this.slewRateHysteresis = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.SlewRateHysteresis; });
                    this.timerTSamples = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.TimerTSamples; });
                    // TimerT1Samples feeds the T1 field, which is shown only in the equal and
                    // not-equal modes on boards with the advanced trigger.
                    this._PostTimerTSamples = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.TimerT1Samples; });
                    this.slewRateDeltaTSamples = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.SlewRateDeltaTSamples; });
                    this.stopTriggerComparatorMode = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.StopTriggerComparatorMode; });
                    this.stopTriggerLevelA = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.StopTriggerLevelA; });
                    this.stopTriggerLevelB = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.StopTriggerLevelB; });

                    // These amplifier values feed the level conversion built in UpdateControls:
                    // RangeVolt and OffsetPercent give the voltage span, PhysFactor and
                    // PhysConstant map it into physical units.
                    this.factor = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.AmplifierSettings.PhysFactor; });
                    this.constant = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.AmplifierSettings.PhysConstant; });
                    this.unit = GetAllInputsParameterC(delegate(Devices.Api2.Input input) { return input.GetAttribute("ChPhysUnitExt"); });
                    // Replacing a null unit with an empty string keeps the unit checks and
                    // concatenations in UpdateControls working.
                    if (this.unit == null) this.unit = string.Empty;
                    this.range = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.AmplifierSettings.RangeVolt; });
                    this.offset = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.AmplifierSettings.OffsetPercent; });

                    // The multiplier pairs channels two indexes apart on one board, judged from
                    // the first selected input: indexes 0, 1, 4 and 5 look up index + 2, for
                    // example 1 pairs with 3, while any other index looks down, for example 6
                    // pairs with 4.
                    int myIndex = this.inputs[0].InputIndex;
                    Devices.Api2.InputCollection inputsProd = this.inputs[0].Board.Inputs;
                    Devices.Api2.Input secondMult = null;
                    if (myIndex == 0 || myIndex == 1 || myIndex == 4 || myIndex == 5)
                    {
                        secondMult = inputsProd[myIndex + 2];
                    }
                    else
                    {
                        // For the upper channel of a pair the multiplier flag is taken from its
                        // lower partner, so the warning below follows that partner's setting.
                        secondMult = inputsProd[myIndex - 2];
                        this.inputMultiplier = secondMult.TriggerSettings.InputMultiplier;
                    }

                    // The red warning is enabled only when the multiplier is on and either channel
                    // of the pair has a non-zero PhysConstant; for example constants 0 and 0.5
                    // enable it, constants 0 and 0 do not.
                    if (this.inputMultiplier == true)
                    {
                        if (inputs[0].AmplifierSettings.PhysConstant != 0.0 || secondMult.AmplifierSettings.PhysConstant != 0)
                        {
                            this.MultiplierWarning.Enabled = true;
                        }
                        else
                        {
                            this.MultiplierWarning.Enabled = false;
                        }   
                    }
                    else
                    {
                        this.MultiplierWarning.Enabled = false;
                    }

                    // Reading the flag again replaces the partner's value borrowed above, so
                    // UpdateControls works from the selected inputs' own setting.
                    this.inputMultiplier = GetAllInputsParameter(delegate(Devices.Api2.Input input) { return input.TriggerSettings.InputMultiplier; });

                    // Controls are refreshed only after all fields are read, since UpdateControls
                    // combines several of them.
                    UpdateControls();
                }
                catch (Devices.Api2.TransPCException ex)
                {
                    // A device API failure is logged as a warning and the panel is disabled
                    // instead of showing half-loaded values.
                    TpcControlsTracer.Tracer.Trace(System.Diagnostics.TraceEventType.Warning, ex.Message);
                    DisableControls();
                }
                catch (Exception)
                {
                }
        }

        /// <summary>
        /// Fills the same fields as ReloadValues from setting-file parameters instead of a live
        /// system and keeps device, board and input for the partner lookup UpdateControls makes
        /// when IsVirtual is true. Fields not read here, such as masterDisable, inputMultiplier,
        /// showProduct and supportsSlewRateTrigger, keep the value they had before.
        /// </summary>
        public void ReloadVirtualValues(InternalSettingFiles.Device device, InternalSettingFiles.Board board, InternalSettingFiles.Input input)
        {
            this._VirtualDevice = device;
            this._VirtualBoard = board;
            this._VirtualInput = input;

            List<InternalSettingFiles.Parameter> timebaseParameters = board.Timebase.Parameters;
            List<InternalSettingFiles.Parameter> inputParameters = input.Parameters;

            Double tmpSamplingFrequency;
            // With the internal time base the sampling frequency is read directly; otherwise it is
            // the external clock divided by its divisor, for example 1,000,000 / 4 gives 250,000.
            if ((TimeBaseSource)ControlPanel.GetParameterValue(timebaseParameters, "TimebaseSource") == TimeBaseSource.Internal)
                tmpSamplingFrequency = ControlPanel.GetParameterValue(timebaseParameters, "SamplingFrequency");
            else
                tmpSamplingFrequency = ControlPanel.GetParameterValue(timebaseParameters, "ExternalClockSamplingFrequency")
                    / ControlPanel.GetParameterValue(timebaseParameters, "ExternalClockDivisor");
            this.samplingFrequency = tmpSamplingFrequency;

            this.triggerMode = (TriggerMode)ControlPanel.GetParameterValue(inputParameters, "TrgMode");

            // The AND link is one bit per input number in a shared mask: for input number 3 the
            // test uses 0x1 << 3 = 0x8, so a mask of 0x0A gives true and 0x05 gives false.
            Int32 cfgCrtlData = (Int32)ControlPanel.GetParameterValue(inputParameters, "TrgANDMask");
            Boolean andLink = (cfgCrtlData & (0x1 << input.Number)) != 0;
            this.andLink = andLink;

            this.comparatorMode = (ComparatorMode)ControlPanel.GetParameterValue(inputParameters, "TrgComparatorMode");
            this.slewRateComparatorMode = (ComparatorMode)ControlPanel.GetParameterValue(inputParameters, "TrgSlewRateComparatorMode");
            this.levelA = ControlPanel.GetParameterValue(inputParameters, "TrgLevelA");
            this.levelB = ControlPanel.GetParameterValue(inputParameters, "TrgLevelB");
            this.slewRateHysteresis = ControlPanel.GetParameterValue(inputParameters, "TrgSlewRateHysteresis");

            // Parameter names differ from the live API: TrgPostTimerTSamples fills the same field
            // that TimerT1Samples fills in ReloadValues.
            timerTSamples = (Int32)ControlPanel.GetParameterValue(inputParameters, "TrgTimerTSamples");
            _PostTimerTSamples = (Int32)ControlPanel.GetParameterValue(inputParameters, "TrgPostTimerTSamples");
            this.slewRateDeltaTSamples = (Int32)ControlPanel.GetParameterValue(inputParameters, "TrgSlewRateDTSamples");

           
            this.stopTriggerComparatorMode = (ComparatorMode)ControlPanel.GetParameterValue(inputParameters, "DualModeStopTrgComparatorMode");
            this.stopTriggerLevelA = ControlPanel.GetParameterValue(inputParameters, "DualModeStopTrgLevelA");
            this.stopTriggerLevelB = ControlPanel.GetParameterValue(inputParameters, "DualModeStopTrgLevelB");

            this.factor = ControlPanel.GetParameterValue(inputParameters, "PhysFactor");
            this.constant = ControlPanel.GetParameterValue(inputParameters, "PhysConstant");
            this.unit = ControlPanel.GetAttribute(device, board, input, "ChPhysUnitExt");
            if (this.unit == null) this.unit = string.Empty;
            // Range and Offset here fill the fields that RangeVolt and OffsetPercent fill in
            // ReloadValues.
            this.range = ControlPanel.GetParameterValue(inputParameters, "Range");
            this.offset = ControlPanel.GetParameterValue(inputParameters, "Offset");

            this.UpdateControls();
        }


        /// <summary>
        /// Any configuration or error-status change on the system causes a full reload, so the
        /// panel follows changes made elsewhere.
        /// </summary>
        private void TransPCSystem_Changed(object sender, EventArgs e)
        {
            this.ReloadValues();
        }

        /// <summary>
        /// Detaches from the old system before attaching so a handler is never registered twice and
        /// a replaced system no longer drives reloads. The final ReloadValues call runs even when
        /// newSystem is null.
        /// </summary>
        protected override void SetNewInputs(TransPCSystem newSystem, IList<Devices.Api2.Input> newInputs, List<MarkerInput> newMarkerInputs)
        {
            if (this.system != null)
            {
                this.system.ConfigurationChanged -= new EventHandler<ConfigurationChangedEventArgs>(this.TransPCSystem_Changed);
                this.system.ErrorStatusChanged -= new EventHandler<ErrorStatusChangedEventArgs>(this.TransPCSystem_Changed);
                this.system = null;
            }
            this.system = newSystem;
            this.inputs = newInputs;

            if (this.system != null)
            {
                // The system subscribed to is the first input's system rather than newSystem
                // itself, so a non-null newSystem needs at least one input.
                this.system = this.inputs[0].TransPCSystem;
                // One handler serves both events because its EventArgs parameter accepts either
                // event's argument type.
                this.system.ConfigurationChanged += new EventHandler<ConfigurationChangedEventArgs>(this.TransPCSystem_Changed);
                this.system.ErrorStatusChanged += new EventHandler<ErrorStatusChangedEventArgs>(this.TransPCSystem_Changed);
            }

            this.ReloadValues();
        }

        /// <summary>
        /// This method disables all controls.
        /// </summary>
        private void DisableControls()
        {
            // Raising the counter keeps the SelectedIndexChanged handlers from writing the -1
            // selections below back to the inputs; finally restores it even if a setter throws.
            this.ignoreChangeEvents++;
            try
            {
                this.checkBoxEnable.Enabled = false;                
                this.chkBoxANDTrigger.Enabled = false;
                this.comboBoxTriggerMode.Enabled = false;
                // Index -1 leaves the combo box with no trigger mode shown.
                this.comboBoxTriggerMode.SelectedIndex = -1;

                this.checkBoxMultiplier.Enabled = false;
                this.checkBoxMultiplierShowProduct.Enabled = false;                
                this.labelChnMult.Enabled = false;

                this.upDownEditTime.Enabled = false;
                // Category None leaves the comparator control with no mode to offer.
                this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.None;
                this.comboBoxExtTrigger.Enabled = false;
                this.comboBoxExtTrigger.SelectedIndex = -1;
            }
            finally
            {
                this.ignoreChangeEvents--;
            }
        }

        private bool _IsVirtual;
        /// <summary>
        /// Chooses where UpdateControls finds the partner channel's factor for the multiplier: the
        /// live board when false, the stored setting-file board when true.
        /// </summary>
        public Boolean IsVirtual 
        {
            get { return this._IsVirtual; }
            set { this._IsVirtual = value; }
        }

        /// <summary>
        /// Layout is suspended and the counter raised for the whole run, so the many property
        /// changes neither relayout one by one nor reach the change handlers; finally undoes both.
        /// </summary>
        protected override void UpdateControls()
        {
            this.ignoreChangeEvents++;
            this.SuspendLayout();
            this.comboBoxTriggerMode.SuspendLayout();
            this.upDownEditTime.SuspendLayout();
            this.upDownEditT1.SuspendLayout();
            this.comboBoxExtTrigger.SuspendLayout();
            try
            {
                this.comboBoxExtTrigger.Enabled = true;

                // The external trigger edge is a cluster-wide time-base setting, so it is shown
                // and editable only when exactly one cluster is selected; otherwise the combo box
                // is disabled and cleared.
                if (this.SelectedClusterNumbers.Length == 1)
                {
                    Solrilor.TransPC.Devices.Api2.TimeBaseSettings tb = this.system.GetTimeBaseSettingsOfCluster(this.SelectedClusterNumbers[0]);
                    if (tb != null)
                    {
                        // Index mapping matches comboBoxExtTrigger_SelectedIndexChanged: 1 is
                        // rising, 2 is falling and 0 covers any other mode, also used when the
                        // cluster has no time-base settings.
                        switch (tb.ExternalTriggerMode)
                        {
                            case ExternalTriggerMode.TriggerRising:
                                this.comboBoxExtTrigger.SelectedIndex = 1;
                                break;
                            case ExternalTriggerMode.TriggerFalling:
                                this.comboBoxExtTrigger.SelectedIndex = 2;
                                break;
                            default:
                                this.comboBoxExtTrigger.SelectedIndex = 0;
                                break;
                        }
                    }
                    else
                        this.comboBoxExtTrigger.SelectedIndex = 0;
                }
                else
                {
                    this.comboBoxExtTrigger.Enabled = false;
                    this.comboBoxExtTrigger.SelectedIndex = -1;
                }


                // The enable box shows the inverse of MasterDisable: false gives Checked, true
                // gives Unchecked and null gives Indeterminate.
                this.checkBoxEnable.Enabled = true;
                this.checkBoxEnable.CheckState = CheckState.Checked;
                if (this.masterDisable == true) this.checkBoxEnable.CheckState = CheckState.Unchecked;
                if (!this.masterDisable.HasValue) this.checkBoxEnable.CheckState = CheckState.Indeterminate;

                
                // The flags are cleared before SelectTriggerMode sets those its mode needs; the
                // duration-field code below reads them, so this order must be kept.
                this.usesTimerTSamples = false;
                this.usesSlewRateDeltaTSamples = false;
                this.usesEqualTriggerOrDelayTrigger = false;
                this.comboBoxTriggerMode.Enabled = true;

                // A mode is shown only if the trigger mode is known and the comparator mode it
                // uses is known too: slewRateComparatorMode for SlewRate, comparatorMode for every
                // other mode. SelectTriggerMode relies on this check before calling Value.
                bool found = false;
                if (this.triggerMode != null)
                {
                    if (this.triggerMode.Value == TriggerMode.SlewRate)
                        found = this.slewRateComparatorMode.HasValue;
                    else
                        found = this.comparatorMode.HasValue;
                }
                // With nothing to show, both duration fields and their labels are switched off.
                if (!found)
                {
                    this.comboBoxTriggerMode.SelectedIndex = -1;
                    this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.None;

                    this.upDownEditTime.Enabled = false;
                    this.upDownEditT1.Enabled = false;
                    this.labelTimeSamples.Enabled = false;
                    this.labelDeltaSamples.Visible = false;
                }
                else
                {
                    // _HasAdvTrigger must be set before the equal/delay test just below reads it.
                    this.AdvancedTriggerOptions();

                    this.SelectTriggerMode();

                    // Equal and not-equal modes on a board with the advanced trigger show two
                    // duration fields side by side: T1 at the left position and the main field,
                    // relabelled T2, moved to the right. Otherwise T1 is disabled and the main
                    // field takes the left position.
                    if (this.usesEqualTriggerOrDelayTrigger && this._HasAdvTrigger)
                    {
                        this.labelTimeSamples.Text = ResTpcControls.TimeT2Samples;
                        this.labelTimeSamples.Location = new System.Drawing.Point(200, 37);
                        this.upDownEditTime.Location = new System.Drawing.Point(201, 51);

                        this.labelPostTimeSample.Location = new System.Drawing.Point(110, 37);
                        this.labelPostTimeSample.Enabled = true;
                        // T1 accepts 1 to 65535 samples; a null T1 shows NaN, which
                        // upDownEditPostTime_EditValueChanged does not write back.
                        this.upDownEditT1.MinSamples = 1;
                        this.upDownEditT1.MaxSamples = 65535;
                        this.upDownEditT1.SamplingFrequency = this.samplingFrequency;
                        this.upDownEditT1.Location = new System.Drawing.Point(109, 51);
                        this.upDownEditT1.Enabled = true;
                        if (this._PostTimerTSamples != null)
                            this.upDownEditT1.Samples = this._PostTimerTSamples.Value;
                        else
                            this.upDownEditT1.Samples = double.NaN;
                        
                    }
                    else
                    {
                        this.labelPostTimeSample.Enabled = false;
                        this.upDownEditT1.Enabled = false;
                        this.labelTimeSamples.Text = ResTpcControls.TimeSamples;
                        this.labelTimeSamples.Location = new System.Drawing.Point(110, 37);
                        this.upDownEditTime.Location = new System.Drawing.Point(109, 51);
                    }

                    // unitConversion stays null when range or offset is unknown, and in multiplier
                    // mode when several inputs are selected or factor is unknown; null is then
                    // passed on to the comparator control.
                    UnitConversion unitConversion = null;
                    if (this.range != null && this.offset != null)
                    {
                        if (this.inputMultiplier == true)
                        {
                            // Product scaling needs a single input because the partner is found
                            // from inputs[0]; CalculateRangeMult fills scaleMinProd, scaleMaxProd
                            // and unitProdChannels used below.
                            if (this.inputs.Count == 1 && this.factor != null && this.unit != null)
                            {
                                CalculateRangeMult();
                                double secondMultFactor;
                                // Here the partner is always the input two indexes higher, for
                                // example index 0 uses index 2, taken from the live board or from
                                // the stored setting-file board.
                                if (!this.IsVirtual)
                                {
                                    Devices.Api2.InputCollection inputsProd = this.inputs[0].Board.Inputs;
                                    Devices.Api2.Input secondMult = inputsProd[this.inputs[0].InputIndex + 2];
                                    secondMultFactor = secondMult.AmplifierSettings.PhysFactor;
                                }   
                                else
                                {
                                    InternalSettingFiles.Input secondMult = this._VirtualBoard.Inputs[this._VirtualInput.Number + 2];
                                    secondMultFactor = ControlPanel.GetParameterValue(secondMult.Parameters, "PhysFactor");
                                }
					


                                // In physical units the step is range/100 times both channels'
                                // factors, the constant is this channel's PhysConstant and the
                                // unit joins both units with a dot, for example N and m give N•m;
                                // in volts the step is range/100 and the unit is V•V.
                                if (this.radioButtonPhysicalUnit.Checked)
                                {
                                    unitConversion = new UnitConversion((this.range.Value / 100) * (this.factor.Value) * secondMultFactor,
                                        this.constant.Value, this.unit + "•" + unitProdChannels, this.scaleMinProd, this.scaleMaxProd);
                                }
                                else
                                {
                                    unitConversion = new UnitConversion((this.range.Value / 100), 0, "V•V", this.scaleMinProd, this.scaleMaxProd);
                                }
                            }
                        }
                        else
                        {
                            // Single-channel scaling: the step is range × factor / 100 and the
                            // scale ends are step × (0 − offset) and step × (100 − offset) plus
                            // the constant. Example: range 10, factor 2, offset 50 and constant 1
                            // give step 0.2 and ends −9 and 11.
                            if (this.radioButtonPhysicalUnit.Checked)
                            {
                                double? tmpConstant = this.constant;
                                // Slew-rate levels are rates of change, so the constant is dropped
                                // for them.
                                if (this.triggerMode.Value == TriggerMode.SlewRate) tmpConstant = 0;

                                if (this.factor != null && tmpConstant != null && this.unit != null)
                                {
                                    double scaleMin = ((this.range.Value * (this.factor.Value) / 100) * (0 - this.offset.Value)) + tmpConstant.Value;
                                    double scaleMax = ((this.range.Value * (this.factor.Value) / 100) * (100 - this.offset.Value)) + tmpConstant.Value;
                                    unitConversion = new UnitConversion((this.range.Value * (this.factor.Value) / 100), tmpConstant.Value, this.unit, scaleMin, scaleMax);
                                }
                            }
                            else
                            {
                                // In volts factor and constant are left out: range 10 and offset
                                // 50 give step 0.1 and ends −5 and 5.
                                double scaleMin = (this.range.Value / 100) * (0 - this.offset.Value);
                                double scaleMax = (this.range.Value / 100) * (100 - this.offset.Value);
                                unitConversion = new UnitConversion(this.range.Value / 100, 0, "V", scaleMin, scaleMax);
                            }
                        }
                    }

                    // SlewRate shows the hysteresis as the first level and has no second level,
                    // matching comperatorControlStart_LevelsChangedByUser, which writes level A
                    // back as SlewRateHysteresis.
                    if (this.triggerMode == Solrilor.TpcAccess.Enumerations.TriggerMode.SlewRate)
                    {
                        this.comperatorControlStart.ComparatorMode = this.slewRateComparatorMode;
                        this.comperatorControlStart.SetLevels(this.slewRateHysteresis, null, unitConversion, this.offset, this.range);
                    }
                    else
                    {
                        // Other modes show levels A and B with comparatorMode, which
                        // SelectTriggerMode may have set to Above_A for a state mode without AND
                        // link.
                        this.comperatorControlStart.SetLevels(this.levelA, this.levelB, unitConversion, this.offset, this.range);

                        this.comperatorControlStart.ComparatorMode = this.comparatorMode;
                    }                    

                    // upDownEditTime serves either the timer T, 1 to 65535 samples, or the
                    // slew-rate delta T, 1 to 1024 samples; SelectTriggerMode sets at most one of
                    // the two flags, so only one of the blocks below configures it.
                    if (this.usesTimerTSamples)
                    {
                        this.upDownEditTime.Enabled = true;
                        this.upDownEditTime.Enabled = true;

                        this.upDownEditTime.MinSamples = 1;
                        this.upDownEditTime.MaxSamples = 65535;
                        this.upDownEditTime.SamplingFrequency = this.samplingFrequency;

                        this.labelTimeSamples.Visible = true;
                        if (this.timerTSamples != null)
                            this.upDownEditTime.Samples = this.timerTSamples.Value;
                        else
                            this.upDownEditTime.Samples = double.NaN;
                    }
                    else
                    {
                        // Each else branch keeps the field enabled when the other flag needs it,
                        // so neither block switches off what the other turned on.
                        this.upDownEditTime.Enabled = this.usesSlewRateDeltaTSamples;
                        this.labelTimeSamples.Visible = false;
                    }
                    if (this.usesSlewRateDeltaTSamples)
                    {
                        this.upDownEditTime.Enabled = true;
                        this.upDownEditTime.Enabled = true;
                        
                        this.upDownEditTime.MinSamples = 1;
                        this.upDownEditTime.MaxSamples = 1024;
                        this.upDownEditTime.SamplingFrequency = this.samplingFrequency;

                        // labelDeltaSamples and labelTimeSamples share panel1; only the one
                        // matching the active flag is visible.
                        this.labelDeltaSamples.Visible = true;
                        if (this.slewRateDeltaTSamples != null)
                            this.upDownEditTime.Samples = this.slewRateDeltaTSamples.Value;
                        else
                            this.upDownEditTime.Samples = double.NaN;
                    }
                    else
                    {
                        this.upDownEditTime.Enabled = this.usesTimerTSamples;
                        this.labelDeltaSamples.Visible = false;
                    }
                }
            }
            finally
            {
                this.ignoreChangeEvents--;
                this.ResumeLayout();
                this.comboBoxTriggerMode.ResumeLayout();
                this.upDownEditTime.ResumeLayout();
                this.upDownEditT1.ResumeLayout();
                this.comboBoxExtTrigger.ResumeLayout();
            }
        }

        /// <summary>
        /// Enables.Disables the controls in this control
        /// </summary>
        /// <param name="IsEnabled"> Enables.Disables flag.</param>
        public void SetEnabled(bool IsEnabled)
        {
            // Sets the enabled state without regard to the trigger mode; comboBoxExtTrigger is not
            // touched here and stays under UpdateControls.
            this.checkBoxEnable.Enabled = IsEnabled;
            chkBoxANDTrigger.Enabled = IsEnabled;
            this.comboBoxTriggerMode.Enabled = IsEnabled;
            this.checkBoxMultiplier.Enabled = IsEnabled;
            this.checkBoxMultiplierShowProduct.Enabled = IsEnabled;
            this.labelChnMult.Enabled = IsEnabled;
            this.upDownEditTime.Enabled = IsEnabled;
            this.upDownEditT1.Enabled = IsEnabled;
            this.comperatorControlStart.Enabled = IsEnabled;
        }

        /// <summary>
        /// Advanced trigger (the second duration field T1 of the equal/not-equal modes) is there
        /// when all selected boards support the advanced (slew rate) trigger.
        /// </summary>
        private void AdvancedTriggerOptions()
        {
            // Anything but true, including null before ReloadValues has run, counts as no advanced
            // trigger.
            this._HasAdvTrigger = this.supportsSlewRateTrigger == true;
        }

        /// <summary>
        /// Returns true for the four delay modes and false for any other mode.
        /// </summary>
        private bool DisableComboTriggerMode(TriggerMode mode)
        {
            switch (mode)
            {
                case TriggerMode.Delay_Longer_T:
                case TriggerMode.Delay_Shorter_T:
                case TriggerMode.Delay_Equal:
                case TriggerMode.Delay_NotEqual:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Maps the four delay modes to their combo entries; every other trigger mode maps to
        /// Slope.
        /// </summary>
        private TriggerModeEnumeration ConvertTriggerMode(TriggerMode mode)
        {
            switch (mode)
            {
                case TriggerMode.Delay_Longer_T:
                    return TriggerModeEnumeration.Delay_Longer_T;
                case TriggerMode.Delay_Shorter_T:
                    return TriggerModeEnumeration.Delay_Shorter_T;
                case TriggerMode.Delay_Equal:
                    return TriggerModeEnumeration.Delay_Equal;
                case TriggerMode.Delay_NotEqual:
                    return TriggerModeEnumeration.Delay_NotEqual; 
                default:
                    return TriggerModeEnumeration.Slope;
            }
        }

        /// <summary>
        /// Chooses the combo entry and comparator category for triggerMode and sets the duration
        /// flags UpdateControls reads next. Needs triggerMode and the comparator mode it uses to
        /// have values, which UpdateControls checks first; when _ChannelIsLinked is true nothing is
        /// selected and the flags stay as UpdateControls cleared them.
        /// </summary>
        private void SelectTriggerMode()
        {
            //Does this channel have his own properties?
            if (!this._ChannelIsLinked)
            {
                switch (this.triggerMode.Value)
                {
                    case TriggerMode.Analog:
                        // Analog covers three combo entries told apart by the comparator mode:
                        // window modes show Window, the two state modes show State only with the
                        // AND link on, and any other mode shows Slope.
                        switch (this.comparatorMode.Value)
                        {
                            case ComparatorMode.Window_AB_Inside:
                            case ComparatorMode.Window_AB_Outside:
                                this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Window);
                                this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.Window;
                                break;
                            case ComparatorMode.Below_A_AND_Below_B:
                            case ComparatorMode.Above_A_OR_LEQB:
                                // Without the AND link a state comparator mode is shown as Slope
                                // and the cached comparatorMode becomes Above_A, so UpdateControls
                                // hands Above_A to the comparator control; nothing is written to
                                // the inputs here.
                                if (this.andLink == true)
                                {
                                    this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.State);
                                    this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.State;
                                }
                                else
                                {
                                    this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Slope);
                                    this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.Slope;
                                    this.comparatorMode = ComparatorMode.Above_A;
                                }
                                break;
                            default:
                                this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Slope);
                                this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.Slope;
                                break;
                        }
                        break;
                    // The longer/shorter pulse and period modes use only the timer T field.
                    case TriggerMode.PulseLongerT:
                        this.usesTimerTSamples = true;
                        this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Pulse_Longer_T);
                        this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.PulseLongerT;
                        break;
                    case TriggerMode.PulseShorterT:
                        this.usesTimerTSamples = true;
                        this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Pulse_Shorter_T);
                        this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.PulseShorterT;
                        break;
                    case TriggerMode.PeriodLongerT:
                        this.usesTimerTSamples = true;
                        this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Period_Longer_T);
                        this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.PeriodLongerT;
                        break;
                    case TriggerMode.PeriodShorterT:
                        this.usesTimerTSamples = true;
                        this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Period_Shorter_T);
                        this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.PeriodShorterT;
                        break;
                    // SlewRate uses the delta T field instead of the timer.
                    case TriggerMode.SlewRate:
                        this.usesSlewRateDeltaTSamples = true;
                        this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.SlewRate);
                        this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.SlewRate;
                        break;
                    // Equal and not-equal modes also set usesEqualTriggerOrDelayTrigger, which
                    // brings in the T1 field when the board has the advanced trigger.
                    case TriggerMode.Pulse_Equal:
                        this.usesTimerTSamples = true;
                        this.usesEqualTriggerOrDelayTrigger = true;
                        this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Pulse_Equal);
                        this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.EqualPulse;
                        break;
                    case TriggerMode.Pulse_NotEqual:
                        this.usesTimerTSamples = true;
                        this.usesEqualTriggerOrDelayTrigger = true;
                        this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Pulse_NotEqual);
                        this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.NotEqualPulse;
                        break;
                    // Delay longer/shorter use only T, unlike the delay equal/not-equal modes
                    // below them.
                    case TriggerMode.Delay_Longer_T:
                        this.usesTimerTSamples = true;
                        this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Delay_Longer_T);
                        this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.LongDelay;
                        break;
                    case TriggerMode.Delay_Shorter_T:
                        this.usesTimerTSamples = true;
                        this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Delay_Shorter_T);
                        this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.ShortDelay;
                        break;
                    case TriggerMode.Delay_Equal:
                        this.usesTimerTSamples = true;
                        this.usesEqualTriggerOrDelayTrigger = true;
                        this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Delay_Equal);
                        this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.EqualDelay;
                        break;
                    case TriggerMode.Delay_NotEqual:
                        this.usesTimerTSamples = true;
                        this.usesEqualTriggerOrDelayTrigger = true;
                        this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Delay_NotEqual);
                        this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.NotEqualDelay;
                        break;
                    case TriggerMode.Period_Equal:
                        this.usesTimerTSamples = true;
                        this.usesEqualTriggerOrDelayTrigger = true;
                        this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Period_Equal);
                        this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.EqualPeriod;
                        break;
                    case TriggerMode.Period_NotEqual:
                        this.usesTimerTSamples = true;
                        this.usesEqualTriggerOrDelayTrigger = true;
                        this.comboBoxTriggerMode.SelectedItem = this.GetTriggerMode(TriggerModeEnumeration.Period_NotEqual);
                        this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.NotEqualPeriod;
                        break;
                    default:
                        // An unlisted trigger mode clears the selection and the comparator
                        // category.
                        this.comboBoxTriggerMode.SelectedIndex = -1;
                        this.comperatorControlStart.ComperatorModeSelectionCategory = ComperatorModeSelectionCategory.None;
                        break;
                }
            }
        }

        /// <summary>
        /// null gives Indeterminate, false gives Unchecked and true gives Checked.
        /// </summary>
        private CheckState GetCheckboxState(bool? value)
        {
            if (value != null)
            {
                if (value == false)
                    return CheckState.Unchecked;
                else
                    return CheckState.Checked;
            }
            return CheckState.Indeterminate;
        }

        /// <summary>
        /// Searches for the InputTriggerMode which matches the specified TriggerMode.
        /// </summary>
        /// <param name="mode">TriggerMode for which the corresponding entry is searched.</param>
        /// <returns></returns>
        public ComboTriggerMode GetTriggerMode(TriggerModeEnumeration mode)
        {
            // Returns the first list entry whose mode equals the argument, or null when none
            // matches.
            return TriggerModeList.Find(delegate(ComboTriggerMode obj) { return obj.TriggerMode.Equals(mode); });
        }

        /// <summary>
        /// Entry order is the drop-down order, since the constructor copies the list into the combo
        /// box once; later changes to the list still affect GetTriggerMode but not the combo box
        /// items.
        /// </summary>
        public List<ComboTriggerMode> TriggerModeList = new List<ComboTriggerMode>
        {
            new ComboTriggerMode(TriggerModeEnumeration.Slope), 
            new ComboTriggerMode(TriggerModeEnumeration.Window), 
            
            new ComboTriggerMode(TriggerModeEnumeration.Pulse_Longer_T), 
            new ComboTriggerMode(TriggerModeEnumeration.Pulse_Shorter_T),

            new ComboTriggerMode(TriggerModeEnumeration.Pulse_Equal), 
            new ComboTriggerMode(TriggerModeEnumeration.Pulse_NotEqual), 
            
            new ComboTriggerMode(TriggerModeEnumeration.Delay_Longer_T), 
            new ComboTriggerMode(TriggerModeEnumeration.Delay_Shorter_T), 
            
            new ComboTriggerMode(TriggerModeEnumeration.Delay_Equal), 
            new ComboTriggerMode(TriggerModeEnumeration.Delay_NotEqual),
            
            new ComboTriggerMode(TriggerModeEnumeration.Period_Longer_T), 
            new ComboTriggerMode(TriggerModeEnumeration.Period_Shorter_T),
            
            new ComboTriggerMode(TriggerModeEnumeration.Period_Equal), 
            new ComboTriggerMode(TriggerModeEnumeration.Period_NotEqual),

            new ComboTriggerMode(TriggerModeEnumeration.State), 
            new ComboTriggerMode(TriggerModeEnumeration.SlewRate)
        };

        #region Constructor

        /// <summary>
        /// Creates a new instance of TriggerModeControl.
        /// </summary>
        public TriggerModeControl()
        {
            InitializeComponent();

            // The combo box holds the very ComboTriggerMode objects of TriggerModeList, so an
            // object returned by GetTriggerMode is found among its items when assigned to
            // SelectedItem.
            comboBoxTriggerMode.Items.AddRange(TriggerModeList.ToArray());

            // Drop-down width depends on the UI culture, 135 for de-CH and 120 otherwise,
            // replacing the width set in InitializeComponent.
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.ToString().Equals("de-CH"))
                this.comboBoxTriggerMode.DropDownWidth = 135;
            else
                this.comboBoxTriggerMode.DropDownWidth = 120;

            this.labelPostTimeSample.Text = ResTpcControls.TimeT1Samples;
            this.lbLinkChannel.Text = "";

            // The two duration fields are linked so that switching units on one switches the
            // other: each field's LinkSwappingUnit calls the other's SwapUnits, with
            // upDownEditTime primary and upDownEditT1 secondary.
            this.upDownEditTime.PrioritySwapping = PrioritySwappingUnit.Primary;
            this.upDownEditTime.LinkSwappingUnit += this.upDownEditT1.SwapUnits;

            this.upDownEditT1.PrioritySwapping = PrioritySwappingUnit.Secondary;
            this.upDownEditT1.LinkSwappingUnit += this.upDownEditTime.SwapUnits;

            // The panel starts disabled until inputs arrive through SetNewInputs or values through
            // ReloadVirtualValues.
            DisableControls();
        }


        /// <summary>
        /// The setter sets both radio buttons; a change of radioButtonPhysicalUnit runs its
        /// CheckedChanged handler, which redraws the levels and raises
        /// TriggerLevelsPhysicalUnitChanged.
        /// </summary>
        public bool TriggerLevelsPhysicalUnit
        {
            get { return this.radioButtonPhysicalUnit.Checked; }
            set 
            {
                this.radioButtonPhysicalUnit.Checked = value;
                this.radioButtonVolt.Checked = !value;
            }
        }

        /// <summary>
        /// Raised after the levels have been redrawn for the new unit choice.
        /// </summary>
        public event EventHandler TriggerLevelsPhysicalUnitChanged;

        #endregion

        #region Events

        #region Events to Change Trigger Settings

        /// <summary>
        /// Turns the chosen entry into a trigger mode and a default comparator mode, keeps the
        /// current comparator mode where it fits the new family, writes both to the inputs and
        /// redraws.
        /// </summary>
        private void comboBoxTriggerMode_SelectedIndexChanged(object sender, EventArgs e)
        {

            if (this.ignoreChangeEvents > 0) return;

            // newTriggerMode starts as the current mode; each entry of TriggerModeList has a case
            // below that replaces it.
            TriggerMode? newTriggerMode = this.triggerMode;
            ComparatorMode? newComparatorMode = null;

            // Slope, Window and State all become Analog and differ only in the default comparator
            // mode; every other entry defaults to Above_A.
            ComboTriggerMode CmbTrgMD = (ComboTriggerMode)this.comboBoxTriggerMode.SelectedItem;
            switch (CmbTrgMD.TriggerMode)
            {
                case TriggerModeEnumeration.Slope:
                    newTriggerMode = TriggerMode.Analog;
                    newComparatorMode = ComparatorMode.Above_A;
                    break;
                case TriggerModeEnumeration.Window:
                    newTriggerMode = TriggerMode.Analog;
                    newComparatorMode = ComparatorMode.Window_AB_Inside;
                    break;
                case TriggerModeEnumeration.Pulse_Longer_T:
                    newTriggerMode = TriggerMode.PulseLongerT;
                    newComparatorMode = ComparatorMode.Above_A;
                    break;
                case TriggerModeEnumeration.Pulse_Shorter_T:
                    newTriggerMode = TriggerMode.PulseShorterT;
                    newComparatorMode = ComparatorMode.Above_A;
                    break;
                case TriggerModeEnumeration.Pulse_Equal:
                    newTriggerMode = TriggerMode.Pulse_Equal;
                    newComparatorMode = ComparatorMode.Above_A;
                    break;
                case TriggerModeEnumeration.Pulse_NotEqual:
                    newTriggerMode = TriggerMode.Pulse_NotEqual;
                    newComparatorMode = ComparatorMode.Above_A;
                    break;
                case TriggerModeEnumeration.Delay_Longer_T:
                    newTriggerMode = TriggerMode.Delay_Longer_T;
                    newComparatorMode = ComparatorMode.Above_A;
                    break;
                case TriggerModeEnumeration.Delay_Shorter_T:
                    newTriggerMode = TriggerMode.Delay_Shorter_T;
                    newComparatorMode = ComparatorMode.Above_A;
                    break;
                case TriggerModeEnumeration.Delay_Equal:
                    newTriggerMode = TriggerMode.Delay_Equal;
                    newComparatorMode = ComparatorMode.Above_A;
                    break;
                case TriggerModeEnumeration.Delay_NotEqual:
                    newTriggerMode = TriggerMode.Delay_NotEqual;
                    newComparatorMode = ComparatorMode.Above_A;
                    break;
                case TriggerModeEnumeration.Period_Longer_T:
                    newTriggerMode = TriggerMode.PeriodLongerT;
                    newComparatorMode = ComparatorMode.Above_A;
                    break;
                case TriggerModeEnumeration.Period_Shorter_T:
                    newTriggerMode = TriggerMode.PeriodShorterT;
                    newComparatorMode = ComparatorMode.Above_A;
                    break;
                case TriggerModeEnumeration.Period_Equal:
                    newTriggerMode = TriggerMode.Period_Equal;
                    newComparatorMode = ComparatorMode.Above_A;
                    break;
                case TriggerModeEnumeration.Period_NotEqual:
                    newTriggerMode = TriggerMode.Period_NotEqual;
                    newComparatorMode = ComparatorMode.Above_A;
                    break;
                case TriggerModeEnumeration.SlewRate:
                    newTriggerMode = TriggerMode.SlewRate;
                    newComparatorMode = ComparatorMode.Above_A;
                    break;
                case TriggerModeEnumeration.State:
                    newTriggerMode = TriggerMode.Analog;
                    newComparatorMode = ComparatorMode.Below_A_AND_Below_B;
                    break;
            }

            // Keeps the current comparator choice when it suits the new mode. Example: Below_A and
            // a switch to Pulse_Longer_T keeps Below_A, while Window_AB_Outside and a switch to
            // Slope falls back to Above_A.
            if (newTriggerMode != null)
            {
                switch (newTriggerMode)
                {
                    case TriggerMode.Analog:
                        switch (newComparatorMode)
                        {
                            case ComparatorMode.Above_A:
                                if (this.comparatorMode == ComparatorMode.Above_A
                                    || this.comparatorMode == ComparatorMode.Below_A
                                    || this.comparatorMode == ComparatorMode.Above_A_AND_Above_B)
                                    newComparatorMode = this.comparatorMode;
                                break;
                            case ComparatorMode.Window_AB_Inside:
                                if (this.comparatorMode == ComparatorMode.Window_AB_Outside
                                    || this.comparatorMode == ComparatorMode.Window_AB_Inside)
                                    newComparatorMode = this.comparatorMode;
                                break;
                            case ComparatorMode.Below_A_AND_Below_B:
                                if (this.comparatorMode == ComparatorMode.Below_A_AND_Below_B
                                    || this.comparatorMode == ComparatorMode.Above_A_OR_LEQB)
                                    newComparatorMode = this.comparatorMode;
                                break;
                        }
                        break;
                    // SlewRate checks slewRateComparatorMode, the setting that mode reads.
                    case TriggerMode.SlewRate:
                        if (this.slewRateComparatorMode == ComparatorMode.Above_A
                                    || this.slewRateComparatorMode == ComparatorMode.Below_A
                                    || this.slewRateComparatorMode == ComparatorMode.Above_A_AND_Above_B)
                            newComparatorMode = this.slewRateComparatorMode;
                        break;
                    case TriggerMode.PulseLongerT:
                    case TriggerMode.PulseShorterT:
                    case TriggerMode.PeriodLongerT:
                    case TriggerMode.PeriodShorterT:
                    case TriggerMode.Pulse_Equal:
                    case TriggerMode.Pulse_NotEqual:
                    case TriggerMode.Delay_Longer_T:
                    case TriggerMode.Delay_Shorter_T:
                    case TriggerMode.Delay_Equal:
                    case TriggerMode.Delay_NotEqual:
                    case TriggerMode.Period_Equal:
                    case TriggerMode.Period_NotEqual:
                        if (this.comparatorMode == ComparatorMode.Above_A
                                    || this.comparatorMode == ComparatorMode.Below_A)
                            newComparatorMode = this.comparatorMode;
                        break;
                    default:
                        // Any trigger mode outside the handled families throws.
                        throw new InvalidOperationException();
                }
            }

            // The trigger mode is written before the comparator mode.
            if (newTriggerMode != null)
                this.SetAllInputsParameter<TriggerMode>(ref this.triggerMode, newTriggerMode.Value, delegate(Input input, TriggerMode newValue)
                {
                    input.TriggerSettings.TriggerMode = newValue;
                    return input.TriggerSettings.TriggerMode;
                });
            if (newComparatorMode != null)
            {
                // In SlewRate mode the comparator value goes to SlewRateComparatorMode on the
                // inputs, in any other mode to ComparatorMode.
                if (newTriggerMode != null && newTriggerMode.Value == TriggerMode.SlewRate)
                    this.SetAllInputsParameter<ComparatorMode>(ref this.comparatorMode, newComparatorMode.Value, delegate(Input input, ComparatorMode newValue)
                        {
                            input.TriggerSettings.SlewRateComparatorMode = newValue;
                            return input.TriggerSettings.SlewRateComparatorMode;
                        });
                else
                    this.SetAllInputsParameter<ComparatorMode>(ref this.comparatorMode, newComparatorMode.Value, delegate(Input input, ComparatorMode newValue)
                        {
                            input.TriggerSettings.ComparatorMode = newValue;
                            return input.TriggerSettings.ComparatorMode;
                        });
            }

            // Redraws so labels, duration fields and comparator category follow the new mode.
            this.UpdateControls();
        }

        private void checkBoxEnable_Click(object sender, EventArgs e)
        {
            EnableTrigger(this.checkBoxEnable.Checked);
        }

        /// <summary>
        /// MasterDisable is the inverse of the check box: checking it writes false and so enables
        /// the trigger.
        /// </summary>
        private void EnableTrigger(bool value)
        {
            this.SetAllInputsParameter(ref this.masterDisable, !value, delegate(Input input, bool newValue)
            {
                input.TriggerSettings.MasterDisable = newValue;
                return input.TriggerSettings.MasterDisable;
            });
        }

        private void chkBoxANDTrigger_Click(object sender, EventArgs e)
        {
            EnableAndTrigger(this.chkBoxANDTrigger.Checked);
        }

        private void EnableAndTrigger(bool value)
        {
            this.SetAllInputsParameter<bool>(ref this.andLink, value, delegate(Input input, bool newValue)
            {
                // Turning the AND link off also moves an input in a state comparator mode back to
                // Above_A, since State is shown only with the link on; the comparator mode is
                // changed before ANDLink is written.
                bool hasStateMode = input.TriggerSettings.ComparatorMode == ComparatorMode.Below_A_AND_Below_B || input.TriggerSettings.ComparatorMode == ComparatorMode.Above_A_OR_LEQB;
                if (!newValue && hasStateMode)
                {
                    input.TriggerSettings.ComparatorMode = ComparatorMode.Above_A;
                }
                input.TriggerSettings.ANDLink = newValue;
                return input.TriggerSettings.ANDLink;
            });
        }

        private void checkBoxMultiplier_Click(object sender, EventArgs e)
        {
            // After the flag is written, the multiplier levels levelAControlPanel and
            // levelBControlPanel are recomputed.
            SetAllInputsParameter(ref this.inputMultiplier, this.checkBoxMultiplier.Checked, delegate(Input input, bool newValue)
            {
                input.TriggerSettings.InputMultiplier = newValue;
                return input.TriggerSettings.InputMultiplier;
            });
            CalculateLevelsMult();
        }

        private void checkBoxMultiplierShowProduct_Click(object sender, EventArgs e)
        {
            // Only the flag is written; no redraw follows.
            SetAllInputsParameter(ref this.showProduct, this.checkBoxMultiplierShowProduct.Checked, delegate(Input input, bool newValue)
            {
                input.TriggerSettings.ShowProduct = newValue;
                return input.TriggerSettings.ShowProduct;
            });
        }

        /// <summary>
        /// The one field holds either the timer T or the slew-rate delta T, chosen by the flags
        /// from SelectTriggerMode. NaN is not written; other values are rounded to whole samples,
        /// for example 12.6 becomes 13.
        /// </summary>
        private void upDownEditTime_EditValueChanged(object sender, EventArgs e)
        {
            if (this.ignoreChangeEvents > 0) return;
            if (double.IsNaN(this.upDownEditTime.Samples)) return;

            if (this.usesTimerTSamples)
            {
                this.SetAllInputsParameter(ref this.timerTSamples, (int)Math.Round(this.upDownEditTime.Samples),
                    delegate(Input input, int newValue)
                    {
                        input.TriggerSettings.TimerTSamples = newValue;
                        return input.TriggerSettings.TimerTSamples;
                    });
            }
            if (this.usesSlewRateDeltaTSamples)
            {
                this.SetAllInputsParameter(ref this.slewRateDeltaTSamples, (int)Math.Round(this.upDownEditTime.Samples),
                    delegate(Input input, int newValue)
                    {
                        input.TriggerSettings.SlewRateDeltaTSamples = newValue;
                        return input.TriggerSettings.SlewRateDeltaTSamples;
                    });
            }
        }

        /// <summary>
        /// T1 is written only in equal and not-equal modes, rounded to whole samples like the main
        /// field.
        /// </summary>
        private void upDownEditPostTime_EditValueChanged(object sender, EventArgs e)
        {
            if (this.ignoreChangeEvents > 0) return;
            if (double.IsNaN(this.upDownEditT1.Samples)) return;

            if (usesEqualTriggerOrDelayTrigger)
            {
                this.SetAllInputsParameter(ref this._PostTimerTSamples, (int)Math.Round(this.upDownEditT1.Samples),
                    delegate(Input input, int newValue)
                    {
                        input.TriggerSettings.TimerT1Samples = newValue;
                        return input.TriggerSettings.TimerT1Samples;
                    });
            }
        }

        private void comperatorControlStart_ComparatorModeChangedByUser(object sender, EventArgs e)
        {
            // A null mode from the control becomes the enum's default value; SlewRate writes it to
            // SlewRateComparatorMode, other modes to ComparatorMode, and no redraw follows.
            ComparatorMode comparatorMode = this.comperatorControlStart.ComparatorMode.GetValueOrDefault();
            if (this.triggerMode == TriggerMode.SlewRate)
                this.SetAllInputsParameter<ComparatorMode>(ref this.comparatorMode, comparatorMode, delegate(Input input, ComparatorMode newValue)
                {
                    input.TriggerSettings.SlewRateComparatorMode = newValue;
                    return input.TriggerSettings.SlewRateComparatorMode;
                });
            else
                this.SetAllInputsParameter<ComparatorMode>(ref this.comparatorMode, comparatorMode, delegate(Input input, ComparatorMode newValue)
                {
                    input.TriggerSettings.ComparatorMode = newValue;
                    return input.TriggerSettings.ComparatorMode;
                });
        }

        private void comperatorControlStart_LevelsChangedByUser(object sender, EventArgs e)
        {
            // Null levels become 0. Only a level that differs from its cached field is written,
            // and a null cached field always counts as different; in SlewRate mode level A is the
            // hysteresis and level B is not used.
            double levelA = this.comperatorControlStart.LevelA ?? 0;
            double levelB = this.comperatorControlStart.LevelB ?? 0;


            if (this.triggerMode == TriggerMode.SlewRate)
            {
                if (levelA != this.slewRateHysteresis)
                    this.SetAllInputsParameter<double>(ref this.slewRateHysteresis, levelA, delegate(Input input, double newValue)
                    {
                        input.TriggerSettings.SlewRateHysteresis = newValue;
                        return input.TriggerSettings.SlewRateHysteresis;
                    });
            }
            else
            {
                if (levelA != this.levelA)
                    this.SetAllInputsParameter<double>(ref this.levelA, levelA, delegate(Input input, double newValue)
                    {
                        input.TriggerSettings.LevelA = newValue;
                        return input.TriggerSettings.LevelA;
                    });
                if (levelB != this.levelB)
                    this.SetAllInputsParameter<double>(ref this.levelB, levelB, delegate(Input input, double newValue)
                    {
                        input.TriggerSettings.LevelB = newValue;
                        return input.TriggerSettings.LevelB;
                    });
            }
        }

        #endregion

        private void radioButtonPhysicalUnit_CheckedChanged(object sender, EventArgs e)
        {
            // Redraws first so levels appear in the new unit before listeners are told; runs on
            // both checking and unchecking radioButtonPhysicalUnit.
            UpdateControls();
            if (this.TriggerLevelsPhysicalUnitChanged != null)
                this.TriggerLevelsPhysicalUnitChanged(this, EventArgs.Empty);
        }

        private double Max(params double[] products)
        {
            // Starts from double.MinValue, so a call with no arguments returns that value.
            double max = double.MinValue;
            foreach (double product in products)
            {
                max = Math.Max(max, product);
            }
            return max;
        }

        private double Min(params double[] products)
        {
            // Starts from double.MaxValue, so a call with no arguments returns that value.
            double min = double.MaxValue;
            foreach (double product in products)
            {
                min = Math.Min(min, product);
            }
            return min;
        }

        /// <summary>
        /// Works out the span of the product of this channel and the input two indexes higher on
        /// the board. Each channel spans step × (0 − offset) to step × (100 − offset), with step
        /// range/100, or range × factor/100 in physical units.
        /// </summary>
        private void CalculateRangeMult()
        {
            Devices.Api2.InputCollection inputsProd = this.inputs[0].Board.Inputs;
            Input prod = inputsProd[this.inputs[0].InputIndex + 2];
            double factor = prod.AmplifierSettings.PhysFactor;
            double range = prod.AmplifierSettings.RangeVolt;
            double offset = prod.AmplifierSettings.OffsetPercent;
            // The partner's unit is joined with this channel's unit in the product label.
            this.unitProdChannels = prod.GetAttribute("ChPhysUnitExt");

            double myRangeFactor = this.range.Value / 100;
            if (this.radioButtonPhysicalUnit.Checked)
                myRangeFactor = this.range.Value * this.factor.Value / 100;
            double statScaleMin1 = myRangeFactor * (0 - this.offset.Value);
            double statScaleMax1 = myRangeFactor * (100 - this.offset.Value);

            double prodRangeFactor = range / 100;
            if (this.radioButtonPhysicalUnit.Checked)
                prodRangeFactor = range * factor / 100;
            double statScaleMin2 = prodRangeFactor * (0 - offset);
            double statScaleMax2 = prodRangeFactor * (100 - offset);

            // The product's ends are the smallest and largest of the four corner products. Example
            // in volts: range 10 and offset 50 give −5..5, partner range 10 and offset 0 gives
            // 0..10, corners 0, −50, 0 and 50, so −50..50 and rangeMult 100.
            double scaleMin1 = statScaleMin1 * statScaleMin2;
            double scaleMax1 = statScaleMin1 * statScaleMax2;

            double scaleMin2 = statScaleMax1 * statScaleMin2;
            double scaleMax2 = statScaleMax1 * statScaleMax2;

            scaleMinProd = this.Min(scaleMin1, scaleMax1, scaleMin2, scaleMax2);
            scaleMaxProd = this.Max(scaleMin1, scaleMax1, scaleMin2, scaleMax2);
            rangeMult = Math.Abs(scaleMinProd) + Math.Abs(scaleMaxProd);
        }

        /// <summary>
        /// With the multiplier on, a level is rescaled as level × (100 / rangeMult) × (range /
        /// 100), times factor in physical units; for example level 25, rangeMult 100 and range 10
        /// give 2.5. Nullable arithmetic makes a result null whenever level, range or factor is
        /// null.
        /// </summary>
        private void CalculateLevelsMult()
        {
            if (this.inputMultiplier == true)
            {
                CalculateRangeMult();

                if (this.radioButtonPhysicalUnit.Checked)
                {
                    this.levelAControlPanel = ((this.levelA * (100 / rangeMult)) * (this.range / 100)) * this.factor;
                    this.levelBControlPanel = ((this.levelB * (100 / rangeMult)) * (this.range / 100)) * this.factor;
                }
                else
                {
                    this.levelAControlPanel = ((this.levelA * (100 / rangeMult)) * (this.range / 100));
                    this.levelBControlPanel = ((this.levelB * (100 / rangeMult)) * (this.range / 100));
                }
            }
            else
            {
                // With the multiplier off the same steps run in reverse, using rangeMult from the
                // last CalculateRangeMult call, since it is not recomputed here.
                if (this.radioButtonPhysicalUnit.Checked)
                {
                    this.levelAControlPanel = ((this.levelA / (100 / rangeMult)) / (this.range / 100)) / this.factor;
                    this.levelBControlPanel = ((this.levelB / (100 / rangeMult)) / (this.range / 100)) / this.factor;
                }
                else
                {
                    this.levelAControlPanel = ((this.levelA / (100 / rangeMult)) / (this.range / 100));
                    this.levelBControlPanel = ((this.levelB / (100 / rangeMult)) / (this.range / 100));
                }
            }
        }

        /// <summary>
        /// Writes the chosen edge to the time-base settings of each selected cluster: index 1 is
        /// rising, 2 is falling, 0 or no selection is None. Clusters without time-base settings are
        /// skipped, each write runs through TpcTryBlock, and UpdateControls then shows the settings
        /// again.
        /// </summary>
        private void comboBoxExtTrigger_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ignoreChangeEvents > 0) return;

            if (this.system != null)
            {
                foreach (int cluster in this.SelectedClusterNumbers)
                {
                    Solrilor.TpcAccess.Enumerations.ExternalTriggerMode mode;
                    var timeSettings = this.system.GetTimeBaseSettingsOfCluster(cluster);
                    if (timeSettings != null)
                    {
                        // None is the fallback for any index other than 1 and 2.
                        mode = ExternalTriggerMode.None;
                        switch (this.comboBoxExtTrigger.SelectedIndex)
                        {
                            case 1:
                                mode = ExternalTriggerMode.TriggerRising;
                                break;
                            case 2:
                                mode = ExternalTriggerMode.TriggerFalling;
                                break;
                        }
                        this.TpcTryBlock(delegate()
                        {
                            timeSettings.ExternalTriggerMode = mode;
                        });
                    }
                }
                UpdateControls();
            }
        }
        #endregion

        /// <summary>
        /// Gets the LAN trigger control.
        /// </summary>
        public LanTrigger LanTrigger
        {
            // Exposes the embedded lanTrigger1 control.
            get { return this.lanTrigger1; }
        }
    }
}
