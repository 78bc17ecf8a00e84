/*
 * Shows and edits the LAN trigger configuration with two check boxes, generate and receive, which
 * together encode one of four levels. Device changes reach the boxes through SetNewInputs, the
 * system events and ReloadValues, which either disable the boxes or read the level from the first
 * input. User clicks go through SetTriggerConfig to SetLanTriggerConfig, which writes the level
 * and reads it back. The ignoreChangeEvents counter is raised around programmatic changes of the
 * boxes so the CheckedChanged handlers do not write those changes to the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.TransPC.ControlPanel
{
    public partial class LanTrigger : MultipleInputControlBase
    {
        /// <summary>
        /// This is a counter rather than a flag, so suppressing regions may nest. The handlers act
        /// only when it is zero.
        /// </summary>
        int ignoreChangeEvents;

        public LanTrigger()
        {
            InitializeComponent();
            // The boxes start disabled until SetNewInputs supplies inputs and ReloadValues finds
            // them usable.
            DisableControls();
        }

        protected override void UpdateControls()
        {
            SetValuesOfComponents();
        }

        protected override void SetNewInputs(TransPCSystem newSystem, IList<Input> newInputs, List<MarkerInput> newMarkerInputs)
        {
            // Unsubscribing from the previous system first stops it from triggering reloads on a
            // control that now shows other inputs.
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
                // The subscribed system is taken from the first input rather than from newSystem,
                // so a non-null newSystem requires at least one input.
                system = inputs[0].TransPCSystem;
                system.ConfigurationChanged += TransPCSystem_Changed;
                system.ErrorStatusChanged += TransPCSystem_Changed;
            }

            ReloadValues();
        }

        private void TransPCSystem_Changed(object sender, EventArgs e)
        {
            ReloadValues();
        }

        void ReloadValues()
        {
            // When this check fails the boxes are disabled but keep their checked state.
            if (!AllInputsAndDevicesOk)
            {
                DisableControls();
                return;
            }
            SetValuesOfComponents();
        }

        private void DisableControls()
        {
            ignoreChangeEvents++;
            try
            {
                cbGenerateTrigger.Enabled = false;
                cbReceiveTrigger.Enabled = false;
            }
            finally
            {
                ignoreChangeEvents--;
            }
        }

        private void cbGenerateTrigger_CheckedChanged(object sender, EventArgs e)
        {
            if (ignoreChangeEvents > 0) return;
            SetTriggerConfig(cbGenerateTrigger);
        }

        private void cbReceiveTrigger_CheckedChanged(object sender, EventArgs e)
        {
            if (ignoreChangeEvents > 0) return;
            SetTriggerConfig(cbReceiveTrigger);
        }

        void SetTriggerConfig(CheckBox sourceCkb)
        {
            // The pair maps to a level: both ticked gives Both, generate only gives Source,
            // receive only gives Sync, neither gives None.
            if (cbGenerateTrigger.Checked && cbReceiveTrigger.Checked)
                SetLanTriggerConfig((int)LanTriggerConfigLevel.Both, sourceCkb);
            else
            {
                if (cbGenerateTrigger.Checked)
                {
                    SetLanTriggerConfig((int)LanTriggerConfigLevel.Source, sourceCkb);
                }
                else
                {
                    if (cbReceiveTrigger.Checked)
                    {
                        SetLanTriggerConfig((int)LanTriggerConfigLevel.Sync, sourceCkb);
                    }
                    else
                    {
                        SetLanTriggerConfig((int)LanTriggerConfigLevel.None, sourceCkb);
                    }
                }
            }
        }

        void SetLanTriggerConfig(int value, CheckBox sourceCkb)
        {
            // Any value below 0 or above the value of Both is written as None.
            if (value < 0 || value > (int)(LanTriggerConfigLevel.Both)) value = (int)LanTriggerConfigLevel.None;
            try
            {
                if (Inputs.Count > 0)
                {
                    // The level is written and then read back. If the device holds a different
                    // level, the boxes are set to what it kept. For example, if the user ticks
                    // both but the device reports Source, only generate stays ticked.
                    Inputs[0].SetParameter(TpcAccess.Enumerations.Parameter.P_LanTriggerConfig, value);
                    int lanTriggerConfig = (int)Inputs[0].GetParameter(TpcAccess.Enumerations.Parameter.P_LanTriggerConfig);
                    if (lanTriggerConfig != value)
                    {
                        // Changing Checked here does not write to the device again; the boxes
                        // only show the state the device kept.
                        SetCheckboxes(lanTriggerConfig);
                    }
                }
                else
                {
                    // Without its own inputs, the control falls back to the globally held system.
                    // It does so only when that system has at most one device, and then uses the
                    // first input of the first board.
                    TransPCSystem theTpcSystem = Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem;
                    if (theTpcSystem != null && theTpcSystem.Devices.Count <= 1)
                    {
                        Input firstInput = theTpcSystem.Devices[0].Boards[0].Inputs[0];
                        firstInput.SetParameter(TpcAccess.Enumerations.Parameter.P_LanTriggerConfig, value);
                        int lanTriggerConfig = (int)firstInput.GetParameter(TpcAccess.Enumerations.Parameter.P_LanTriggerConfig);
                        if (lanTriggerConfig != value)
                        {
                            SetCheckboxes(lanTriggerConfig);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure in writing or reading back leaves both boxes unticked and disabled.
                // The counter is raised around this so the changes are not written.
                ignoreChangeEvents++;
                cbGenerateTrigger.Checked = false;
                cbGenerateTrigger.Enabled = false;
                cbReceiveTrigger.Checked = false;
                cbReceiveTrigger.Enabled = false;
                ignoreChangeEvents--;
            }
        }

        void SetCheckboxes(int lxiMsgConfig)
        {
            ignoreChangeEvents++;
            // A value matching no level reaches default and leaves both boxes as they were.
            switch (lxiMsgConfig)
            {
                case (int)LanTriggerConfigLevel.None:
                    {
                        cbGenerateTrigger.Checked = false;
                        cbReceiveTrigger.Checked = false;
                        break;
                    }
                case (int)LanTriggerConfigLevel.Source:
                    {
                        cbGenerateTrigger.Checked = true;
                        cbReceiveTrigger.Checked = false;
                        break;
                    }
                case (int)LanTriggerConfigLevel.Sync:
                    {
                        cbGenerateTrigger.Checked = false;
                        cbReceiveTrigger.Checked = true;

                        break;
                    }
                case (int)LanTriggerConfigLevel.Both:
                    {
                        cbGenerateTrigger.Checked = true;
                        cbReceiveTrigger.Checked = true;
                        break;
                    }
                default:
                    break;
            }
            ignoreChangeEvents--;
        }

        void SetValuesOfComponents()
        {
            try
            {
                // The boxes are enabled before reading. If the read throws, the exception is
                // swallowed and the boxes stay enabled with their previous state.
                cbGenerateTrigger.Enabled = true;
                cbReceiveTrigger.Enabled = true;
                if (Inputs.Count > 0)
                {
                    SetCheckboxValues(Inputs[0]);
                }
                else
                {
                    // Reading falls back to the global system whenever that system has at least
                    // one device, using the first input of its first board.
                    TransPCSystem theTpcSystem = Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem;
                    if (theTpcSystem != null && theTpcSystem.Devices.Count > 0)
                    {
                        Input firstInput = theTpcSystem.Devices[0].Boards[0].Inputs[0];
                        SetCheckboxValues(firstInput);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The parameter is a double compared against the enum's int values, and any unknown value
        /// is shown as None. Setting Checked here does not write the configuration back.
        /// </summary>
        void SetCheckboxValues(Input input)
        {
            double lxiMsgConfig = input.GetParameter(TpcAccess.Enumerations.Parameter.P_LanTriggerConfig);
            ignoreChangeEvents++;
            if (lxiMsgConfig == (int)LanTriggerConfigLevel.Source)
            {
                cbGenerateTrigger.Checked = true;
                cbReceiveTrigger.Checked = false;
            }
            else if (lxiMsgConfig == (int)LanTriggerConfigLevel.Sync)
            {
                cbGenerateTrigger.Checked = false;
                cbReceiveTrigger.Checked = true;
            }
            else if (lxiMsgConfig == (int)LanTriggerConfigLevel.Both)
            {
                cbGenerateTrigger.Checked = true;
                cbReceiveTrigger.Checked = true;
            }
            else
            {
                cbGenerateTrigger.Checked = false;
                cbReceiveTrigger.Checked = false;
            }
            ignoreChangeEvents--;
        }
    }
}
