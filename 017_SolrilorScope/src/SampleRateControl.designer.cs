namespace Solrilor.Scope
{
    partial class SampleRateControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SampleRateControl));
            this.btCancel = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbFixedBlocksize = new System.Windows.Forms.RadioButton();
            this.rbSamplingRateMax = new System.Windows.Forms.RadioButton();
            this.cbBlockSize = new System.Windows.Forms.ComboBox();
            this.frequencyControl = new Solrilor.TransPC.ControlPanel.FrequencyControl();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btOK
            // 
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbFixedBlocksize);
            this.groupBox1.Controls.Add(this.rbSamplingRateMax);
            this.groupBox1.Controls.Add(this.cbBlockSize);
            this.groupBox1.Controls.Add(this.frequencyControl);
            this.groupBox1.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // rbFixedBlocksize
            // 
            resources.ApplyResources(this.rbFixedBlocksize, "rbFixedBlocksize");
            this.rbFixedBlocksize.Name = "rbFixedBlocksize";
            this.rbFixedBlocksize.TabStop = true;
            this.rbFixedBlocksize.UseVisualStyleBackColor = true;
            // 
            // rbSamplingRateMax
            // 
            resources.ApplyResources(this.rbSamplingRateMax, "rbSamplingRateMax");
            this.rbSamplingRateMax.Name = "rbSamplingRateMax";
            this.rbSamplingRateMax.TabStop = true;
            this.rbSamplingRateMax.UseVisualStyleBackColor = true;
            // 
            // cbBlockSize
            // 
            this.cbBlockSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbBlockSize.FormattingEnabled = true;
            resources.ApplyResources(this.cbBlockSize, "cbBlockSize");
            this.cbBlockSize.Name = "cbBlockSize";
            // 
            // frequencyControl
            // 
            this.frequencyControl.AlternateUnit = Solrilor.TransPC.ControlPanel.FrequencyEditUnit.Frequency;
            resources.ApplyResources(this.frequencyControl, "frequencyControl");
            this.frequencyControl.ButtonSwapEnabled = true;
            this.frequencyControl.ClockFrequency = double.PositiveInfinity;
            this.frequencyControl.Divisor = double.NaN;
            this.frequencyControl.EditUnit = Solrilor.TransPC.ControlPanel.FrequencyEditUnit.Frequency;
            this.frequencyControl.ForeColor = System.Drawing.Color.Black;
            this.frequencyControl.Frequency = double.NaN;
            this.frequencyControl.MaxFrequency = double.PositiveInfinity;
            this.frequencyControl.Name = "frequencyControl";
            this.frequencyControl.OwnSampleRateList = false;
            this.frequencyControl.Period = double.NaN;
            this.frequencyControl.PrioritySwapping = Solrilor.TransPC.ControlPanel.PrioritySwappingUnit.None;
            this.frequencyControl.UnitModes = Solrilor.TransPC.ControlPanel.FrequencyEditUnitModes.FrequencyPeriod;
            this.frequencyControl.EditValueChanged += new System.EventHandler(this.frequencyControl_EditValueChanged);
            // 
            // SampleRateControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.groupBox1);
            this.Name = "SampleRateControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOK;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ComboBox cbBlockSize;
        private Solrilor.TransPC.ControlPanel.FrequencyControl frequencyControl;
        private System.Windows.Forms.RadioButton rbFixedBlocksize;
        private System.Windows.Forms.RadioButton rbSamplingRateMax;
    }
}
