/*
 * A WinForms user control that shows and edits a time base's operation mode, plus two check boxes
 * whose meaning depends on that mode. Values are cached in fields, filled either from live device
 * settings (ReloadValues) or from a parameter list (ReloadVirtualValues). SetValuesToControls then
 * copies the cached fields into the combo box and check boxes. User edits reach the Set* methods,
 * which write the device setting, read it back into the cache and redraw. The ignoreChangeEvents
 * counter is raised around every programmatic update so the change handlers don't write those
 * updates back to the device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Solrilor.Controls;

namespace Solrilor.TransPC.ControlPanel
{
    public class OperationModeControl : TimeBaseControl 
    {
        /// <summary>
        /// These cached values are what the Set* methods compare against, so they must match the
        /// last value read from the device or the parameter list.
        /// </summary>
        private TpcAccess.Enumerations.TimeBaseMode timeBaseMode;
        private bool autoTrigger;
        private bool dualMode;
        private bool singleShot;
        private bool supportsEcr;
        /// <summary>
        /// When true, the control shows values without a device and keeps every input disabled.
        /// </summary>
        private bool _IsVirtual;
        private CheckBox checkBox1;
        private CheckBox checkBox2;
        private System.Windows.Forms.Label label;
        private Solrilor.Controls.ExtComboBox comboBoxMode;
        private System.ComponentModel.Container components;

        public void SetOperationMode(TpcAccess.Enumerations.TimeBaseMode mode)
        {
            // When the cached mode already matches, no device call is made, so re-selecting the
            // current mode does nothing.
            if (timeBaseMode != mode)
            {
                Devices.Api2.TimeBaseSettings tb = this.GetTbSettings();
                // A null settings object leaves both the cache and the controls untouched.
                if (tb != null)
                {
                    try
                    {
                        tb.TimeBaseMode = mode;
                        // The cache takes the value read back from the settings object rather than
                        // the requested one, so the display follows whatever the getter reports.
                        timeBaseMode = tb.TimeBaseMode;
                        SetValuesToControls();
                    }
                    catch (Devices.Api2.TransPCException ex)
                    {
                        // If HandleSetParamError returns true, the error is treated as handled and
                        // the cache keeps its old value; otherwise the original exception is
                        // rethrown.
                        if (!this.HandleSetParamError(ex))
                        {
                            throw;
                        }
                    }
                }
            }
        }

        public bool IsVirtual
        {
            get { return _IsVirtual; }
            // Setting true clears and disables the inputs until ReloadVirtualValues refills them;
            // setting false goes through SetValuesToControls.
            set 
            { 
                _IsVirtual = value; 
                EnableControls(!value); 
            }
        }


        /// <summary>
        /// Uses the same compare, write, read back and redraw sequence as SetOperationMode, applied
        /// to the scope auto-trigger flag.
        /// </summary>
        public void SetAutoTrigger(bool autoTrig)
        {
            if (autoTrigger != autoTrig)
            {
                Devices.Api2.TimeBaseSettings tb = this.GetTbSettings();
                if (tb != null)
                {
                    try
                    {
                        tb.ScopeAutoTrigger = autoTrig;
                        autoTrigger = tb.ScopeAutoTrigger;
                        SetValuesToControls();
                    }
                    catch (Devices.Api2.TransPCException ex)
                    {
                        if (!this.HandleSetParamError(ex))
                        {
                            throw;
                        }
                    }
                }
            }
        }

        public void SetSingleShot(bool singleShot)
        {
            if (this.singleShot != singleShot)
            {
                Devices.Api2.TimeBaseSettings tb = this.GetTbSettings();
                if (tb != null)
                {
                    try
                    {
                        tb.ScopeSingleShot = singleShot;
                        this.singleShot = tb.ScopeSingleShot;
                        SetValuesToControls();
                    }
                    catch (Devices.Api2.TransPCException ex)
                    {
                        if (!this.HandleSetParamError(ex))
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changes only the dual-mode flag; the mode in the cache is not re-read here.
        /// </summary>
        public void SetDualMode(bool ecrDualMode)
        {
            if (dualMode != ecrDualMode)
            {
                Devices.Api2.TimeBaseSettings tb = this.GetTbSettings();
                if (tb != null)
                {
                    try
                    {
                        tb.EcrDualMode = ecrDualMode;
                        dualMode = tb.EcrDualMode;
                        SetValuesToControls();
                    }
                    catch (Devices.Api2.TransPCException ex)
                    {
                        if (!this.HandleSetParamError(ex))
                        {
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the cache only; the caller must call SetValuesToControls afterwards to update the
        /// display.
        /// </summary>
        protected override void ReloadValues(Devices.Api2.TimeBaseSettings tb)
        {
            // Exceptions from these first three reads are not caught and reach the caller.
            supportsEcr = tb.SupportsEcrExtensions;
            timeBaseMode = tb.TimeBaseMode;
            autoTrigger = tb.ScopeAutoTrigger;

            try
            {
                // If ScopeSingleShot throws, EcrDualMode is never read and dualMode keeps its
                // previous value.
                singleShot = tb.ScopeSingleShot;
                dualMode = tb.EcrDualMode;
            }
            catch (Devices.Api2.TransPCException ex)
            {
                // An InvalidOperation error is absorbed by forcing singleShot to false, whichever
                // of the two reads raised it.
                if (ex.ErrorCode == TpcAccess.Enumerations.ErrorCode.InvalidOperation)
                {
                    singleShot = false;
                }
                else
                {
                    if (!HandleSetParamError(ex)) 
                    {
                        throw;
                    }
                }
            }
        }

        public void ReloadVirtualValues(List<Devices.Api2.Internal.SettingFiles.Parameter> timebaseParameters)
        {
            // A stored number that is not one of the modes handled in SetValuesToControls makes it
            // throw NotSupportedException.
            timeBaseMode = (TpcAccess.Enumerations.TimeBaseMode)ControlPanel.GetParameterValue(timebaseParameters, "OperationMode");
            // Each flag is true only when its stored value is exactly 1; 0, 2 or any other value
            // gives false.
            autoTrigger = ControlPanel.GetParameterValue(timebaseParameters, "ScopeAutoTrigger") == 1;
            singleShot = ControlPanel.GetParameterValue(timebaseParameters, "ScopeSingleShot") == 1;
            dualMode = ControlPanel.GetParameterValue(timebaseParameters, "EcrDualMode") == 1;
            SetValuesToControls();
        }


        /// <summary>
        /// The counter is raised because blanking the combo or refreshing it would otherwise fire
        /// the change handlers and write to the device.
        /// </summary>
        protected override void EnableControls(bool enabled)
        {
            ignoreChangeEvents++;
            try
            {
                if (enabled == true)
                {
                    SetValuesToControls();
                }
                else
                {
                    // When disabled, the combo shows empty text instead of a stale mode.
                    comboBoxMode.Text = "";
                    comboBoxMode.Enabled = false;
                    checkBox1.Visible = false;
                    checkBox2.Visible = false;
                }
            }
            finally
            {
                ignoreChangeEvents--;
            }
        }


        protected override void SetValuesToControls()
        {
            // Drawing is skipped while the control is disabled, except in virtual mode, which has
            // no device to enable it.
            if (!isEnabled && !_IsVirtual)
            {
                return;
            }

            // The designer loads three modes. The two ECR entries are appended only when ECR is
            // supported or already active. The check against 5 stops them being added twice on
            // repeated refreshes.
            if (supportsEcr || IsECRMode(timeBaseMode))
            {
                if (comboBoxMode.Items.Count < 5)
                {
                    comboBoxMode.Items.AddRange(new object[] { "ECR Single Ch",
                                                                "ECR Multi Ch"});
                }
            }
            else
            {
                // Without ECR, the list is trimmed back to the three base entries, so indices 3
                // and 4 cannot be chosen.
                while (comboBoxMode.Items.Count > 3)
                {
                    comboBoxMode.Items.RemoveAt(comboBoxMode.Items.Count - 1);
                }
            }

            ignoreChangeEvents++;
            try
            {
                if (IsVirtual)
                {
                    comboBoxMode.Enabled = false;
                    checkBox1.Visible = true;
                    checkBox1.Enabled = false;
                    checkBox2.Visible = true;
                    checkBox2.Enabled = false;
                }

                // A virtual control is filled in below but stays read-only.
                comboBoxMode.Enabled = !IsVirtual;
                // Maps the mode to a combo index. Example: ECRExtMultiCh selects index 4 and
                // checkBox1 becomes "Dual Mode", showing dualMode. PCI and SingleBlock share index
                // 2.
                switch (timeBaseMode)
                {
                    case Solrilor.TpcAccess.Enumerations.TimeBaseMode.Scope:
                        comboBoxMode.SelectedIndex = 0;
                        checkBox1.Text = "Auto Trigger";
                        checkBox1.Checked = autoTrigger;
                        checkBox1.Enabled = !IsVirtual;
                        checkBox1.Visible = true;
                        checkBox2.Text = "Single Shot";
                        checkBox2.Checked = singleShot;
                        checkBox2.Enabled = !IsVirtual;
                        checkBox2.Visible = true;
                        break;

                    case Solrilor.TpcAccess.Enumerations.TimeBaseMode.FIFO:
                        comboBoxMode.SelectedIndex = 1;
                        checkBox1.Visible = false;
                        checkBox2.Visible = false;
                        break;

                    case Solrilor.TpcAccess.Enumerations.TimeBaseMode.PCI:
                    case Solrilor.TpcAccess.Enumerations.TimeBaseMode.SingleBlock:
                        comboBoxMode.SelectedIndex = 2;
                        checkBox1.Visible = false;
                        checkBox2.Visible = false;
                        break;

                    case TpcAccess.Enumerations.TimeBaseMode.ECRSingleCh:
                    case TpcAccess.Enumerations.TimeBaseMode.ECRExtSingleCh:
                        comboBoxMode.SelectedIndex = 3;
                        checkBox1.Text = "Dual Mode";
                        checkBox1.Checked = dualMode;
                        checkBox1.Enabled = !IsVirtual;
                        checkBox1.Visible = true;
                        checkBox2.Visible = false;
                        break;

                    case TpcAccess.Enumerations.TimeBaseMode.ECRMultiCh:
                    case TpcAccess.Enumerations.TimeBaseMode.ECRExtMultiCh:
                        comboBoxMode.SelectedIndex = 4;
                        checkBox1.Text = "Dual Mode";
                        checkBox1.Checked = dualMode;
                        checkBox1.Enabled = !IsVirtual;
                        checkBox1.Visible = true;
                        checkBox2.Visible = false;
                        break;

                    default:
                        // The finally block still lowers the counter when this throws.
                        throw new NotSupportedException("timeBaseMode not supported");
                }
            }
            finally
            {
                ignoreChangeEvents--;
            }
        }

        public System.Windows.Forms.ComboBox ComboBoxMode
        {
            get { return this.comboBoxMode; }
        }
        #region Designer code

        /// <summary>
        /// Starts with cleared, disabled inputs until values are loaded.
        /// </summary>
        public OperationModeControl()
        {
            InitializeComponent();
            
            EnableControls(false);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(OperationModeControl));
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.label = new System.Windows.Forms.Label();
            this.comboBoxMode = new Solrilor.Controls.ExtComboBox();
            this.SuspendLayout();
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // checkBox2
            // 
            resources.ApplyResources(this.checkBox2, "checkBox2");
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // label
            // 
            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";
            // 
            // comboBoxMode
            // 
            this.comboBoxMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMode.DropDownWidth = 69;
            this.comboBoxMode.Items.AddRange(new object[] {
            resources.GetString("comboBoxMode.Items"),
            resources.GetString("comboBoxMode.Items1"),
            resources.GetString("comboBoxMode.Items2")});
            resources.ApplyResources(this.comboBoxMode, "comboBoxMode");
            this.comboBoxMode.MinText = null;
            this.comboBoxMode.Name = "comboBoxMode";
            this.comboBoxMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxMode_SelectedIndexChanged);
            // 
            // OperationModeControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBox2);
            this.Controls.Add(this.label);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.comboBoxMode);
            this.Name = "OperationModeControl";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Programmatic selections made while the counter is above zero are ignored.
        /// </summary>
        void comboBoxMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ignoreChangeEvents > 0)
            {
                return;
            }

            // Index 2 always writes PCI, never SingleBlock. Indices 3 and 4 pick the Ext variant
            // when dualMode is set, so ECR Single Ch with dual mode writes ECRExtSingleCh. Any
            // other index, such as -1, writes nothing.
            switch (comboBoxMode.SelectedIndex)
            {
                case 0:
                    SetOperationMode(TpcAccess.Enumerations.TimeBaseMode.Scope);
                    break;
                case 1:
                    SetOperationMode(TpcAccess.Enumerations.TimeBaseMode.FIFO);
                    break;
                case 2:
                    SetOperationMode(TpcAccess.Enumerations.TimeBaseMode.PCI);
                    break;
                case 3:
                    SetOperationMode(dualMode ? TpcAccess.Enumerations.TimeBaseMode.ECRExtSingleCh : TpcAccess.Enumerations.TimeBaseMode.ECRSingleCh);
                    break;
                case 4:
                    SetOperationMode(dualMode ? TpcAccess.Enumerations.TimeBaseMode.ECRExtMultiCh : TpcAccess.Enumerations.TimeBaseMode.ECRMultiCh);
                    break;


            }
            // Redrawing from the cache puts the combo back on the current mode when the write
            // failed and was handled, and updates the check-box labels for the new mode.
            SetValuesToControls();
            // OnChangedByUser is raised even when no device value changed.
            OnChangedByUser();
        }

        

        public System.Windows.Forms.CheckBox VirtualCheckBox1
        {
            get { return this.checkBox1; }
        }

        public System.Windows.Forms.CheckBox VirtualCheckBox2
        {
            get { return this.checkBox2; }
        }

        /// <summary>
        /// checkBox1 means auto trigger at index 0 and dual mode at indices 3 and 4. At other
        /// indices it writes nothing.
        /// </summary>
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (ignoreChangeEvents > 0)
            {
                return;
            }

            switch (comboBoxMode.SelectedIndex)
            {
                case 0:
                    SetAutoTrigger(checkBox1.Checked);
                    break;
                case 3:
                    SetDualMode(checkBox1.Checked);
                    break;
                case 4:
                    SetDualMode(checkBox1.Checked);
                    break;
            }
            OnChangedByUser();
       }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            if (ignoreChangeEvents > 0)
            {
                return;
            }

            // checkBox2 is only meaningful in Scope mode (index 0), where it controls single shot.
            int operationmode = comboBoxMode.SelectedIndex;
            switch (operationmode)
            {
                case 0:
                    SetSingleShot(checkBox2.Checked);
                    break;
            }
            OnChangedByUser();
        }

    }
}
