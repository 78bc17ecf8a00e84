#pragma warning disable 1591

namespace Solrilor.TransPC.ControlPanel
{
    partial class ArmedSyncOutDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArmedSyncOutDialog));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.frequencyControlSyncOut1 = new Solrilor.TransPC.ControlPanel.FrequencyControlSyncOut();
            this.rbSyncClockOut = new System.Windows.Forms.RadioButton();
            this.rbArmedSignal = new System.Windows.Forms.RadioButton();
            this.btOK = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.frequencyControlSyncOut1);
            this.groupBox1.Controls.Add(this.rbSyncClockOut);
            this.groupBox1.Controls.Add(this.rbArmedSignal);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(239, 75);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Settings";
            // 
            // frequencyControlSyncOut1
            // 
            this.frequencyControlSyncOut1.AlternateUnit = Solrilor.TransPC.ControlPanel.FrequencyEditUnit.Period;
            this.frequencyControlSyncOut1.AutoSize = true;
            this.frequencyControlSyncOut1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.frequencyControlSyncOut1.ButtonSwapEnabled = true;
            this.frequencyControlSyncOut1.ClockFrequency = double.PositiveInfinity;
            this.frequencyControlSyncOut1.Divisor = double.NaN;
            this.frequencyControlSyncOut1.EditUnit = Solrilor.TransPC.ControlPanel.FrequencyEditUnit.Frequency;
            this.frequencyControlSyncOut1.Frequency = double.NaN;
            this.frequencyControlSyncOut1.Location = new System.Drawing.Point(131, 39);
            this.frequencyControlSyncOut1.MaxFrequency = double.PositiveInfinity;
            this.frequencyControlSyncOut1.Name = "frequencyControlSyncOut1";
            this.frequencyControlSyncOut1.OwnSampleRateList = true;
            this.frequencyControlSyncOut1.Period = double.NaN;
            this.frequencyControlSyncOut1.PrioritySwapping = Solrilor.TransPC.ControlPanel.PrioritySwappingUnit.None;
            this.frequencyControlSyncOut1.ShowAlternateUnit = false;
            this.frequencyControlSyncOut1.Size = new System.Drawing.Size(88, 26);
            this.frequencyControlSyncOut1.TabIndex = 2;
            this.frequencyControlSyncOut1.UnitModes = Solrilor.TransPC.ControlPanel.FrequencyEditUnitModes.FrequencyPeriod;
            // 
            // rbSyncClockOut
            // 
            this.rbSyncClockOut.AutoSize = true;
            this.rbSyncClockOut.Location = new System.Drawing.Point(6, 42);
            this.rbSyncClockOut.Name = "rbSyncClockOut";
            this.rbSyncClockOut.Size = new System.Drawing.Size(102, 17);
            this.rbSyncClockOut.TabIndex = 1;
            this.rbSyncClockOut.TabStop = true;
            this.rbSyncClockOut.Text = "Sync. Clock Out";
            this.rbSyncClockOut.UseVisualStyleBackColor = true;
            this.rbSyncClockOut.CheckedChanged += new System.EventHandler(this.rbSyncClockOut_CheckedChanged);
            // 
            // rbArmedSignal
            // 
            this.rbArmedSignal.AutoSize = true;
            this.rbArmedSignal.Location = new System.Drawing.Point(6, 19);
            this.rbArmedSignal.Name = "rbArmedSignal";
            this.rbArmedSignal.Size = new System.Drawing.Size(87, 17);
            this.rbArmedSignal.TabIndex = 0;
            this.rbArmedSignal.TabStop = true;
            this.rbArmedSignal.Text = "Armed Signal";
            this.rbArmedSignal.UseVisualStyleBackColor = true;
            this.rbArmedSignal.CheckedChanged += new System.EventHandler(this.rbArmedSignal_CheckedChanged);
            // 
            // btOK
            // 
            this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btOK.Location = new System.Drawing.Point(162, 84);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(80, 25);
            this.btOK.TabIndex = 1;
            this.btOK.Text = "OK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // ArmedSyncOutDialog
            // 
            this.AcceptButton = this.btOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(249, 116);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ArmedSyncOutDialog";
            this.Text = "Hardware Predefinition";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbSyncClockOut;
        private System.Windows.Forms.RadioButton rbArmedSignal;
        private System.Windows.Forms.Button btOK;
        private FrequencyControlSyncOut frequencyControlSyncOut1;
    }
}
