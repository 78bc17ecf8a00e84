/*
 * Provides a WinForms panel for editing the trigger settings of one or more marker inputs:
 * positive slope, negative slope, pulse width with its duration, and the marker name. SetNewInputs
 * subscribes to the system's change events and calls ReloadValues. ReloadValues reads hardware
 * parameters into the cached fields, then UpdateControls copies them into the UI. User edits run
 * through the event handlers into SetTriggerMode, SetPulseTime or SetMarkerName, which write back
 * through the base class helpers. The _ignoreChangeEvents counter is shared by all of these, so
 * that UI changes made by code are not written back to the hardware.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Solrilor.TpcAccess;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.Controls;

namespace Solrilor.TransPC.ControlPanel
{
    public class MarkerControl : MultipleInputControlBase
    {
        /// <summary>
        /// Cached result of EvaluateTriggerMode. It is null when the devices are not OK or reading
        /// failed, and UpdateControls then leaves the checkbox section untouched.
        /// </summary>
        private TriggerMode? _triggerMode;
        private ComparatorMode? _comparatorMode;
        private string _markerName;
        private double _samplingFrequency;
        /// <summary>
        /// Pulse width in samples, read from TriggerSettings.TimerTSamples. When null, the duration
        /// control shows NaN.
        /// </summary>
        private int? _timerTSamples;
        private DurationControl dcPulseWidth;
        private Label label2;

        /// <summary>
        /// Greater than zero while code is changing control values; the handlers, SetTriggerMode
        /// and SetPulseTime return early while it is nonzero. It is a counter rather than a bool,
        /// so nested increment and decrement pairs unwind correctly.
        /// </summary>
        private int _ignoreChangeEvents;
        private TableLayoutPanel tableLayoutPanel1;
        private GroupBox groupBox1;
        private CheckBox cbPulseWidth;
        private CheckBox cbSlopeNeg;
        private CheckBox cbSlopePos;
        private Panel panel1;
        private TextBox tbMarkerName;
        private Label label1;
        private IContainer components;

        public MarkerControl()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerControl));
            tableLayoutPanel1 = new TableLayoutPanel();
            groupBox1 = new GroupBox();
            dcPulseWidth = new DurationControl();
            label2 = new Label();
            cbPulseWidth = new CheckBox();
            cbSlopeNeg = new CheckBox();
            cbSlopePos = new CheckBox();
            panel1 = new Panel();
            tbMarkerName = new TextBox();
            label1 = new Label();
            tableLayoutPanel1.SuspendLayout();
            groupBox1.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(groupBox1, 0, 0);
            tableLayoutPanel1.Controls.Add(panel1, 1, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Controls.Add(dcPulseWidth);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(cbPulseWidth);
            groupBox1.Controls.Add(cbSlopeNeg);
            groupBox1.Controls.Add(cbSlopePos);
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // dcPulseWidth
            // 
            resources.ApplyResources(dcPulseWidth, "dcPulseWidth");
            dcPulseWidth.AlternateUnit = DurationEditUnit.Time;
            dcPulseWidth.ButtonSwapEnabled = true;
            dcPulseWidth.EditUnit = DurationEditUnit.Samples;
            dcPulseWidth.MaxSamples = double.PositiveInfinity;
            dcPulseWidth.MaxSamplesChoose = null;
            dcPulseWidth.MaxTime = double.PositiveInfinity;
            dcPulseWidth.MinSamples = 0;
            dcPulseWidth.MinSamplesChoose = null;
            dcPulseWidth.MinText = null;
            dcPulseWidth.MinTime = 0;
            dcPulseWidth.Name = "dcPulseWidth";
            dcPulseWidth.PrioritySwapping = PrioritySwappingUnit.None;
            dcPulseWidth.EditValueChanged += new EventHandler(dcPulseWidth_EditValueChanged);
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // cbPulseWidth
            // 
            resources.ApplyResources(cbPulseWidth, "cbPulseWidth");
            cbPulseWidth.Name = "cbPulseWidth";
            cbPulseWidth.UseVisualStyleBackColor = true;
            cbPulseWidth.CheckedChanged += new EventHandler(cbPulseWidth_CheckedChanged);
            // 
            // cbSlopeNeg
            // 
            resources.ApplyResources(cbSlopeNeg, "cbSlopeNeg");
            cbSlopeNeg.Name = "cbSlopeNeg";
            cbSlopeNeg.UseVisualStyleBackColor = true;
            cbSlopeNeg.CheckedChanged += new EventHandler(cbSlopeNeg_CheckedChanged);
            // 
            // cbSlopePos
            // 
            resources.ApplyResources(cbSlopePos, "cbSlopePos");
            cbSlopePos.Name = "cbSlopePos";
            cbSlopePos.UseVisualStyleBackColor = true;
            cbSlopePos.CheckedChanged += new EventHandler(cbSlopePos_CheckedChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.Controls.Add(tbMarkerName);
            panel1.Controls.Add(label1);
            panel1.Name = "panel1";
            // 
            // tbMarkerName
            // 
            resources.ApplyResources(tbMarkerName, "tbMarkerName");
            tbMarkerName.Name = "tbMarkerName";
            tbMarkerName.KeyUp += new KeyEventHandler(tbMarkerName_KeyUp);
            tbMarkerName.Leave += new EventHandler(tbMarkerName_Leave);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // MarkerControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "MarkerControl";
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Slope and pulse width exclude each other, so checking a slope box clears pulse width.
        /// The clearing is done under the guard so that cbPulseWidth_CheckedChanged does not write
        /// on its own; the single SetTriggerMode call then writes all three states.
        /// </summary>
        private void cbSlopePos_CheckedChanged(object sender, EventArgs e)
        {
            if (_ignoreChangeEvents > 0)
                return;

            if( cbSlopePos.Checked )
            {
                _ignoreChangeEvents++;
                cbPulseWidth.Checked = false;
                _ignoreChangeEvents--;
            }
            this.SetTriggerMode(cbSlopePos.Checked, cbSlopeNeg.Checked, cbPulseWidth.Checked);
        }

        private void cbSlopeNeg_CheckedChanged(object sender, EventArgs e)
        {
            if (_ignoreChangeEvents > 0)
                return;

            if (cbSlopeNeg.Checked)
            {
                _ignoreChangeEvents++;
                cbPulseWidth.Checked = false;
                _ignoreChangeEvents--;
            }
            this.SetTriggerMode(cbSlopePos.Checked, cbSlopeNeg.Checked, cbPulseWidth.Checked);
        }

        /// <summary>
        /// Checking pulse width clears both slope boxes. For example, with positive slope checked,
        /// checking pulse width ends in SetTriggerMode(false, false, true).
        /// </summary>
        private void cbPulseWidth_CheckedChanged(object sender, EventArgs e)
        {
            if (_ignoreChangeEvents > 0)
                return;

            if (cbPulseWidth.Checked)
            {
                _ignoreChangeEvents++;
                cbSlopePos.Checked = false;
                cbSlopeNeg.Checked = false;
                _ignoreChangeEvents--;
            }
            this.SetTriggerMode(cbSlopePos.Checked, cbSlopeNeg.Checked, cbPulseWidth.Checked);
        }

        /// <summary>
        /// The duration control reports samples as a double. Math.Round uses banker's rounding, so
        /// 12.5 becomes 12 and 13.5 becomes 14.
        /// </summary>
        private void dcPulseWidth_EditValueChanged(object sender, EventArgs e)
        {
            this.SetPulseTime((int)Math.Round(dcPulseWidth.Samples));
        }

        private void tbMarkerName_Leave(object sender, EventArgs e)
        {
            this.SetMarkerName();
        }

        /// <summary>
        /// Enter commits the name immediately; leaving the box commits it as well.
        /// </summary>
        private void tbMarkerName_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                this.SetMarkerName();
        }

        /// <summary>
        /// Tests this marker's bit, via MarkerMask, in three registers. Slope wins over pulse width
        /// when both are set. For example, with mask 0x4 and TriggerMode 0x4, the result is Slope
        /// even if the PulseWidthControlL bit is also set.
        /// </summary>
        private TriggerMode? EvaluateTriggerMode()
        {
            return GetAllMarkerInputParameters(delegate(MarkerInput markerInput)
            {
                Input inp = markerInput.Input;
                int triggerMode = (int)inp.GetParameter(Parameter.TriggerMode);
                int comparatorModeL = (int)inp.GetParameter(Parameter.ComparatorModeL);
                int pulseWidthControlL = (int)inp.GetParameter(Parameter.PulseWidthControlL);

                // Positive slope lives in the TriggerMode register and negative slope in
                // ComparatorModeL, matching the registers that SetTriggerMode writes.
                bool slopePos = (triggerMode & markerInput.MarkerMask) > 0;
                bool slopeNeg = (comparatorModeL & markerInput.MarkerMask) > 0;
                bool pulseWidth = (pulseWidthControlL & markerInput.MarkerMask) > 0;

                if (slopePos || slopeNeg)
                    return TriggerMode.Slope;
                if (pulseWidth)
                    return TriggerMode.PulseWidth;
                return TriggerMode.Off;
            });
        }

        /// <summary>
        /// Reads the same two slope bits as EvaluateTriggerMode, but reports their combination:
        /// both set gives Both, one set gives that direction, none gives Off.
        /// </summary>
        private ComparatorMode? EvaluateComparatorMode()
        {
            return GetAllMarkerInputParameters(delegate(MarkerInput markerInput)
            {
                Input inp = markerInput.Input;
                int triggerMode = (int)inp.GetParameter(Parameter.TriggerMode);
                int comparatorModeL = (int)inp.GetParameter(Parameter.ComparatorModeL);

                bool slopePos = (triggerMode & markerInput.MarkerMask) > 0;
                bool slopeNeg = (comparatorModeL & markerInput.MarkerMask) > 0;

                if (slopePos && slopeNeg)
                    return ComparatorMode.Both;
                if (slopePos)
                    return ComparatorMode.Positive;
                if (slopeNeg)
                    return ComparatorMode.Negative;
                return ComparatorMode.Off;
            });
        }

        /// <summary>
        /// Works only for exactly one marker input; otherwise it returns an empty string. The
        /// attribute key is "MrkName" plus the index, e.g. index 3 gives "MrkName3". A missing name
        /// is replaced by a default such as "M3", which is stored on the input and re-read, so this
        /// read also persists that default.
        /// </summary>
        private string EvaluateMarkerName()
        {
            string result = "";
            if (this.MarkerInputs != null && this.MarkerInputs.Count == 1)
            {
                MarkerInput markerInput = this.MarkerInputs[0];
                result = markerInput.Input.GetAttribute("MrkName" + markerInput.MarkerIndex);
                if (string.IsNullOrEmpty(result))
                {
                    markerInput.Input.SetAttribute("MrkName" + markerInput.MarkerIndex, "M" + markerInput.MarkerIndex);
                    result = markerInput.Input.GetAttribute("MrkName" + markerInput.MarkerIndex);
                }
            }
            return result;
        }

        /// <summary>
        /// Any exception while reading is treated like devices that are not OK: the modes become
        /// null and the controls are disabled. UpdateControls runs in both branches. _markerName
        /// keeps its previous value when reading is skipped.
        /// </summary>
        private void ReloadValues()
        {
            if (!this.AllMarkerAndDevicesOk)
            {
                _triggerMode = null;
                _comparatorMode = null;
                DisableControls();
            }
            else
            {
                try
                {
                    _triggerMode = EvaluateTriggerMode();
                    _comparatorMode = EvaluateComparatorMode();
                    _markerName = EvaluateMarkerName();

                    // The sampling frequency is taken from the first marker input's board only.
                    TimeBaseSettings timeBase = MarkerInputs[0].Input.Board.TimeBaseSettings;
                    _samplingFrequency = timeBase.ActualSamplingFrequency;
                    _timerTSamples = GetAllMarkerInputParameters(delegate(MarkerInput markerInput)
                                                                     {
                                                                         Input inp = markerInput.Input;
                                                                         return inp.TriggerSettings.TimerTSamples;
                                                                     });
                }
                catch (Exception)
                {
                    _triggerMode = null;
                    _comparatorMode = null;
                    this.DisableControls();
                }
            }
            this.UpdateControls();
        }

        /// <summary>
        /// Raises the guard so that setting Checked here does not trigger hardware writes. All
        /// boxes are reset before the mode decides which ones to check. Exceptions are swallowed,
        /// and the finally block always restores the counter and the layout.
        /// </summary>
        protected override void UpdateControls()
        {
            this.SuspendLayout();
            _ignoreChangeEvents++;
            try
            {
                if (_triggerMode.HasValue && _comparatorMode.HasValue)
                {
                    cbSlopePos.Enabled = true;
                    cbSlopeNeg.Enabled = true;
                    cbPulseWidth.Enabled = true;
                    dcPulseWidth.Enabled = false;
                    cbSlopePos.Checked = false;
                    cbSlopeNeg.Checked = false;
                    cbPulseWidth.Checked = false;
                    switch (_triggerMode)
                    {
                        case TriggerMode.Slope:
                            // The else branch covers every comparator value other than Both and
                            // Positive.
                            if (_comparatorMode == ComparatorMode.Both)
                            {
                                cbSlopePos.Checked = true;
                                cbSlopeNeg.Checked = true;
                            }
                            else if (_comparatorMode == ComparatorMode.Positive)
                            {
                                cbSlopePos.Checked = true;
                                cbSlopeNeg.Checked = false;
                            }
                            else 
                            {
                                cbSlopePos.Checked = false;
                                cbSlopeNeg.Checked = true;
                            }
                            break;
                        case TriggerMode.PulseWidth:
                            // Pulse width can only be edited when exactly one marker input is
                            // selected. The allowed range is 1 to 65535 samples.
                            if (MarkerInputs.Count == 1)
                            {
                                cbSlopePos.Checked = false;
                                cbSlopeNeg.Checked = false;
                                cbPulseWidth.Checked = true;
                                dcPulseWidth.Enabled = true;
                                dcPulseWidth.MinSamples = 1;
                                dcPulseWidth.MaxSamples = 65535;
                                // The sampling frequency lets the duration control convert between
                                // samples and its alternate time unit.
                                dcPulseWidth.SamplingFrequency = _samplingFrequency;
                                // A null sample count becomes NaN, which SetPulseTime treats as
                                // nothing to write.
                                if (_timerTSamples.HasValue)
                                    dcPulseWidth.Samples = _timerTSamples.Value;
                                else
                                    dcPulseWidth.Samples = double.NaN;
                            }
                            else // cannot edit pulse width of more in parallel
                            {
                                cbPulseWidth.Enabled = false;
                                dcPulseWidth.Enabled = false;
                            }
                            break;
                        default:
                            cbSlopePos.Checked = false;
                            cbSlopeNeg.Checked = false;
                            cbPulseWidth.Checked = false;

                            if (MarkerInputs.Count > 1)
                            {
                                cbPulseWidth.Enabled = false;
                                dcPulseWidth.Enabled = false;
                            }
                            break;
                    }
                }
                // This runs whether or not the modes could be read.
                if (MarkerInputs != null && MarkerInputs.Count == 1)
                {
                    tbMarkerName.Enabled = true;
                    tbMarkerName.Text = _markerName;
                }
                // When several inputs are selected, pulse width and name editing are disabled
                // whatever the mode.
                if (MarkerInputs != null && MarkerInputs.Count > 1)
                {
                    cbPulseWidth.Enabled = false;
                    dcPulseWidth.Enabled = false;
                    tbMarkerName.Enabled = false;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _ignoreChangeEvents--;
                this.ResumeLayout();
            }
        }

        private void DisableControls()
        {
            cbSlopePos.Enabled = false;
            cbSlopeNeg.Enabled = false;
            cbPulseWidth.Enabled = false;
            dcPulseWidth.Enabled = false;
            tbMarkerName.Enabled = false;
        }

        /// <summary>
        /// Configuration changes and error status changes both reload every value.
        /// </summary>
        private void TransPCSystem_Changed(object sender, EventArgs e)
        {
            ReloadValues();
        }

        /// <summary>
        /// Unsubscribes from the previous system before replacing it, so its events no longer reach
        /// this control. When marker inputs exist, the subscribed system is the first input's
        /// TransPCSystem, not newSystem.
        /// </summary>
        protected override void SetNewInputs(TransPCSystem newSystem, IList<Input> newInputs, List<MarkerInput> newMarkerInputs)
        {
            if (system != null)
            {
                system.ConfigurationChanged -= TransPCSystem_Changed;
                system.ErrorStatusChanged -= TransPCSystem_Changed;
                system = null;
            }

            system = newSystem;
            this.markerInputs = newMarkerInputs;
            if (system != null && newMarkerInputs.Count > 0)
            {
                system = newMarkerInputs[0].Input.TransPCSystem;
                system.ConfigurationChanged += TransPCSystem_Changed;
                system.ErrorStatusChanged += TransPCSystem_Changed;
            }

            this.ReloadValues();
        }

        /// <summary>
        /// Each delegate does a read-modify-write that touches only this marker's bit and keeps the
        /// other markers' bits, then returns the read-back value. For example, register 0b0101 with
        /// mask 0b0010 and value 1 gives 0b0111; mask 0b0100 with value 0 gives 0b0001. newValue is
        /// shared by all three calls.
        /// </summary>
        private void SetTriggerMode(bool posSlope, bool negSlope, bool pulseWidth)
        {
            if (_ignoreChangeEvents > 0)
                return;

            int? newValue = null;
            this.SetAllMarkerInputParameters(ref newValue, posSlope ? 1 : 0, delegate(MarkerInput markerInput, int value)
            {
                Input inp = markerInput.Input;
                int actualValue = (int)inp.GetParameter(Parameter.TriggerMode);
                if (value == 1)
                    actualValue |= markerInput.MarkerMask;
                else
                    actualValue &= ~markerInput.MarkerMask;
                inp.SetParameter(Parameter.TriggerMode, actualValue);
                return (int)inp.GetParameter(Parameter.TriggerMode);
            });

            this.SetAllMarkerInputParameters(ref newValue, negSlope ? 1 : 0, delegate(MarkerInput markerInput, int value)
            {
                Input inp = markerInput.Input;
                int actualValue = (int)inp.GetParameter(Parameter.ComparatorModeL);
                if (value == 1)
                    actualValue |= markerInput.MarkerMask;
                else
                    actualValue &= ~markerInput.MarkerMask;
                inp.SetParameter(Parameter.ComparatorModeL, actualValue);
                return (int)inp.GetParameter(Parameter.ComparatorModeL);
            });

            this.SetAllMarkerInputParameters(ref newValue, pulseWidth ? 1 : 0, delegate(MarkerInput markerInput, int value)
            {
                Input inp = markerInput.Input;
                int actualValue = (int)inp.GetParameter(Parameter.PulseWidthControlL);
                if (value == 1)
                    actualValue |= markerInput.MarkerMask;
                else
                    actualValue &= ~markerInput.MarkerMask;
                inp.SetParameter(Parameter.PulseWidthControlL, actualValue);
                return (int)inp.GetParameter(Parameter.PulseWidthControlL);
            });

            // The cached modes are re-derived from what the hardware now reports, not from the
            // checkbox states.
            _triggerMode = EvaluateTriggerMode();
            _comparatorMode = EvaluateComparatorMode();
        }

        /// <summary>
        /// Skips writing while the guard is raised or the control shows NaN. The base helper
        /// receives _timerTSamples by reference.
        /// </summary>
        private void SetPulseTime(int samples)
        {
            if (_ignoreChangeEvents > 0 || double.IsNaN(dcPulseWidth.Samples))
                return;

            this.SetAllMarkerInputParameters(ref _timerTSamples, samples, delegate(MarkerInput markerInput, int value)
            {
                Input inp = markerInput.Input;
                inp.TriggerSettings.TimerTSamples = value;
                return inp.TriggerSettings.TimerTSamples;
            });
        }

        /// <summary>
        /// An empty box does not clear the name. It restores the stored name, or the default
        /// written by EvaluateMarkerName, into the box. A non-empty name is saved only when exactly
        /// one marker input is selected.
        /// </summary>
        private void SetMarkerName()
        {
            if (!string.IsNullOrEmpty(tbMarkerName.Text))
            {
                if (this.MarkerInputs != null && this.MarkerInputs.Count == 1)
                {
                    MarkerInput markerInput = this.MarkerInputs[0];
                    Input i = markerInput.Input;
                    i.SetAttribute("MrkName" + markerInput.MarkerIndex, this.tbMarkerName.Text);
                }
            }
            else
            {
                string tbValue = EvaluateMarkerName();
                tbMarkerName.Text = tbValue;
            }
        }
    }
}
