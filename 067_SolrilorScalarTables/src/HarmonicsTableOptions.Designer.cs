namespace Solrilor.ScalarTables
{
    partial class HarmonicsTableOptions
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox gBoxCursor;
        private System.Windows.Forms.GroupBox gBoxCurve;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.ComboBox cBoxCursor1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cBoxCursor2;
        private System.Windows.Forms.TextBox tBoxHysteresis;
        private System.Windows.Forms.TextBox tBoxBaseline;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown upDownHarmonics;
        private System.Windows.Forms.GroupBox gBoxNumberFormatting;
        private System.Windows.Forms.NumericUpDown upDownDeziBellDigits;
        private System.Windows.Forms.NumericUpDown upDownMagnitudeDigits;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.ComboBox cBoxNumberFormatMagnitude;
        private System.Windows.Forms.ComboBox cBoxNumberFormatFrequency;
        private System.Windows.Forms.NumericUpDown upDownFrequencyDigits;
        private System.Windows.Forms.Label lblFrequency;
        private System.Windows.Forms.CheckBox chkAutoHysteresis;
        private System.Windows.Forms.CheckBox chkAutoBaseLine;
        private System.Windows.Forms.ComboBox cBoxNumberFormatPeak;
        private System.Windows.Forms.NumericUpDown upDownPeakDigits;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox cbShowUnit;
        private System.Windows.Forms.ComboBox cBoxNumberFormatPhase;
        private System.Windows.Forms.NumericUpDown upDownPhaseDigits;
        private System.Windows.Forms.Label label7;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HarmonicsTableOptions));
            this.gBoxCursor = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cBoxCursor2 = new System.Windows.Forms.ComboBox();
            this.cBoxCursor1 = new System.Windows.Forms.ComboBox();
            this.gBoxCurve = new System.Windows.Forms.GroupBox();
            this.chkAutoHysteresis = new System.Windows.Forms.CheckBox();
            this.chkAutoBaseLine = new System.Windows.Forms.CheckBox();
            this.upDownHarmonics = new System.Windows.Forms.NumericUpDown();
            this.tBoxHysteresis = new System.Windows.Forms.TextBox();
            this.tBoxBaseline = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.gBoxNumberFormatting = new System.Windows.Forms.GroupBox();
            this.cBoxNumberFormatPhase = new System.Windows.Forms.ComboBox();
            this.upDownPhaseDigits = new System.Windows.Forms.NumericUpDown();
            this.label7 = new System.Windows.Forms.Label();
            this.cbShowUnit = new System.Windows.Forms.CheckBox();
            this.cBoxNumberFormatPeak = new System.Windows.Forms.ComboBox();
            this.upDownPeakDigits = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.cBoxNumberFormatFrequency = new System.Windows.Forms.ComboBox();
            this.cBoxNumberFormatMagnitude = new System.Windows.Forms.ComboBox();
            this.upDownDeziBellDigits = new System.Windows.Forms.NumericUpDown();
            this.upDownFrequencyDigits = new System.Windows.Forms.NumericUpDown();
            this.upDownMagnitudeDigits = new System.Windows.Forms.NumericUpDown();
            this.label13 = new System.Windows.Forms.Label();
            this.lblFrequency = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.gBoxCursor.SuspendLayout();
            this.gBoxCurve.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.upDownHarmonics)).BeginInit();
            this.gBoxNumberFormatting.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.upDownPhaseDigits)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownPeakDigits)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownDeziBellDigits)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownFrequencyDigits)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownMagnitudeDigits)).BeginInit();
            this.SuspendLayout();
            // 
            // gBoxCursor
            // 
            resources.ApplyResources(this.gBoxCursor, "gBoxCursor");
            this.gBoxCursor.Controls.Add(this.label2);
            this.gBoxCursor.Controls.Add(this.label1);
            this.gBoxCursor.Controls.Add(this.cBoxCursor2);
            this.gBoxCursor.Controls.Add(this.cBoxCursor1);
            this.gBoxCursor.Name = "gBoxCursor";
            this.gBoxCursor.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cBoxCursor2
            // 
            resources.ApplyResources(this.cBoxCursor2, "cBoxCursor2");
            this.cBoxCursor2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxCursor2.FormattingEnabled = true;
            this.cBoxCursor2.Name = "cBoxCursor2";
            this.cBoxCursor2.SelectedIndexChanged += new System.EventHandler(this.cBoxCursor_SelectedIndexChanged);
            // 
            // cBoxCursor1
            // 
            resources.ApplyResources(this.cBoxCursor1, "cBoxCursor1");
            this.cBoxCursor1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxCursor1.FormattingEnabled = true;
            this.cBoxCursor1.Name = "cBoxCursor1";
            this.cBoxCursor1.SelectedIndexChanged += new System.EventHandler(this.cBoxCursor_SelectedIndexChanged);
            // 
            // gBoxCurve
            // 
            resources.ApplyResources(this.gBoxCurve, "gBoxCurve");
            this.gBoxCurve.Controls.Add(this.chkAutoHysteresis);
            this.gBoxCurve.Controls.Add(this.chkAutoBaseLine);
            this.gBoxCurve.Controls.Add(this.upDownHarmonics);
            this.gBoxCurve.Controls.Add(this.tBoxHysteresis);
            this.gBoxCurve.Controls.Add(this.tBoxBaseline);
            this.gBoxCurve.Controls.Add(this.label5);
            this.gBoxCurve.Controls.Add(this.label4);
            this.gBoxCurve.Controls.Add(this.label3);
            this.gBoxCurve.Name = "gBoxCurve";
            this.gBoxCurve.TabStop = false;
            // 
            // chkAutoHysteresis
            // 
            resources.ApplyResources(this.chkAutoHysteresis, "chkAutoHysteresis");
            this.chkAutoHysteresis.Checked = true;
            this.chkAutoHysteresis.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoHysteresis.Name = "chkAutoHysteresis";
            this.chkAutoHysteresis.UseVisualStyleBackColor = true;
            this.chkAutoHysteresis.CheckedChanged += new System.EventHandler(this.chkAutoHysteresis_CheckedChanged);
            // 
            // chkAutoBaseLine
            // 
            resources.ApplyResources(this.chkAutoBaseLine, "chkAutoBaseLine");
            this.chkAutoBaseLine.Checked = true;
            this.chkAutoBaseLine.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkAutoBaseLine.Name = "chkAutoBaseLine";
            this.chkAutoBaseLine.UseVisualStyleBackColor = true;
            this.chkAutoBaseLine.CheckedChanged += new System.EventHandler(this.chkAutoBaseLine_CheckedChanged);
            // 
            // upDownHarmonics
            // 
            resources.ApplyResources(this.upDownHarmonics, "upDownHarmonics");
            this.upDownHarmonics.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.upDownHarmonics.Name = "upDownHarmonics";
            this.upDownHarmonics.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // tBoxHysteresis
            // 
            resources.ApplyResources(this.tBoxHysteresis, "tBoxHysteresis");
            this.tBoxHysteresis.Name = "tBoxHysteresis";
            this.tBoxHysteresis.TextChanged += new System.EventHandler(this.tBoxBaselineHyst_TextChanged);
            // 
            // tBoxBaseline
            // 
            resources.ApplyResources(this.tBoxBaseline, "tBoxBaseline");
            this.tBoxBaseline.Name = "tBoxBaseline";
            this.tBoxBaseline.TextChanged += new System.EventHandler(this.tBoxBaselineHyst_TextChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // gBoxNumberFormatting
            // 
            resources.ApplyResources(this.gBoxNumberFormatting, "gBoxNumberFormatting");
            this.gBoxNumberFormatting.Controls.Add(this.cBoxNumberFormatPhase);
            this.gBoxNumberFormatting.Controls.Add(this.upDownPhaseDigits);
            this.gBoxNumberFormatting.Controls.Add(this.label7);
            this.gBoxNumberFormatting.Controls.Add(this.cbShowUnit);
            this.gBoxNumberFormatting.Controls.Add(this.cBoxNumberFormatPeak);
            this.gBoxNumberFormatting.Controls.Add(this.upDownPeakDigits);
            this.gBoxNumberFormatting.Controls.Add(this.label6);
            this.gBoxNumberFormatting.Controls.Add(this.cBoxNumberFormatFrequency);
            this.gBoxNumberFormatting.Controls.Add(this.cBoxNumberFormatMagnitude);
            this.gBoxNumberFormatting.Controls.Add(this.upDownDeziBellDigits);
            this.gBoxNumberFormatting.Controls.Add(this.upDownFrequencyDigits);
            this.gBoxNumberFormatting.Controls.Add(this.upDownMagnitudeDigits);
            this.gBoxNumberFormatting.Controls.Add(this.label13);
            this.gBoxNumberFormatting.Controls.Add(this.lblFrequency);
            this.gBoxNumberFormatting.Controls.Add(this.label12);
            this.gBoxNumberFormatting.Name = "gBoxNumberFormatting";
            this.gBoxNumberFormatting.TabStop = false;
            // 
            // cBoxNumberFormatPhase
            // 
            resources.ApplyResources(this.cBoxNumberFormatPhase, "cBoxNumberFormatPhase");
            this.cBoxNumberFormatPhase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxNumberFormatPhase.FormattingEnabled = true;
            this.cBoxNumberFormatPhase.Items.AddRange(new object[] {
            resources.GetString("cBoxNumberFormatPhase.Items"),
            resources.GetString("cBoxNumberFormatPhase.Items1"),
            resources.GetString("cBoxNumberFormatPhase.Items2"),
            resources.GetString("cBoxNumberFormatPhase.Items3"),
            resources.GetString("cBoxNumberFormatPhase.Items4")});
            this.cBoxNumberFormatPhase.Name = "cBoxNumberFormatPhase";
            // 
            // upDownPhaseDigits
            // 
            resources.ApplyResources(this.upDownPhaseDigits, "upDownPhaseDigits");
            this.upDownPhaseDigits.Name = "upDownPhaseDigits";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // cbShowUnit
            // 
            resources.ApplyResources(this.cbShowUnit, "cbShowUnit");
            this.cbShowUnit.Name = "cbShowUnit";
            this.cbShowUnit.UseVisualStyleBackColor = true;
            // 
            // cBoxNumberFormatPeak
            // 
            resources.ApplyResources(this.cBoxNumberFormatPeak, "cBoxNumberFormatPeak");
            this.cBoxNumberFormatPeak.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxNumberFormatPeak.FormattingEnabled = true;
            this.cBoxNumberFormatPeak.Items.AddRange(new object[] {
            resources.GetString("cBoxNumberFormatPeak.Items"),
            resources.GetString("cBoxNumberFormatPeak.Items1"),
            resources.GetString("cBoxNumberFormatPeak.Items2"),
            resources.GetString("cBoxNumberFormatPeak.Items3"),
            resources.GetString("cBoxNumberFormatPeak.Items4")});
            this.cBoxNumberFormatPeak.Name = "cBoxNumberFormatPeak";
            // 
            // upDownPeakDigits
            // 
            resources.ApplyResources(this.upDownPeakDigits, "upDownPeakDigits");
            this.upDownPeakDigits.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.upDownPeakDigits.Name = "upDownPeakDigits";
            this.upDownPeakDigits.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // cBoxNumberFormatFrequency
            // 
            resources.ApplyResources(this.cBoxNumberFormatFrequency, "cBoxNumberFormatFrequency");
            this.cBoxNumberFormatFrequency.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxNumberFormatFrequency.FormattingEnabled = true;
            this.cBoxNumberFormatFrequency.Items.AddRange(new object[] {
            resources.GetString("cBoxNumberFormatFrequency.Items"),
            resources.GetString("cBoxNumberFormatFrequency.Items1"),
            resources.GetString("cBoxNumberFormatFrequency.Items2"),
            resources.GetString("cBoxNumberFormatFrequency.Items3"),
            resources.GetString("cBoxNumberFormatFrequency.Items4")});
            this.cBoxNumberFormatFrequency.Name = "cBoxNumberFormatFrequency";
            // 
            // cBoxNumberFormatMagnitude
            // 
            resources.ApplyResources(this.cBoxNumberFormatMagnitude, "cBoxNumberFormatMagnitude");
            this.cBoxNumberFormatMagnitude.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cBoxNumberFormatMagnitude.FormattingEnabled = true;
            this.cBoxNumberFormatMagnitude.Items.AddRange(new object[] {
            resources.GetString("cBoxNumberFormatMagnitude.Items"),
            resources.GetString("cBoxNumberFormatMagnitude.Items1"),
            resources.GetString("cBoxNumberFormatMagnitude.Items2"),
            resources.GetString("cBoxNumberFormatMagnitude.Items3"),
            resources.GetString("cBoxNumberFormatMagnitude.Items4")});
            this.cBoxNumberFormatMagnitude.Name = "cBoxNumberFormatMagnitude";
            // 
            // upDownDeziBellDigits
            // 
            resources.ApplyResources(this.upDownDeziBellDigits, "upDownDeziBellDigits");
            this.upDownDeziBellDigits.Maximum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.upDownDeziBellDigits.Name = "upDownDeziBellDigits";
            this.upDownDeziBellDigits.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // upDownFrequencyDigits
            // 
            resources.ApplyResources(this.upDownFrequencyDigits, "upDownFrequencyDigits");
            this.upDownFrequencyDigits.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.upDownFrequencyDigits.Name = "upDownFrequencyDigits";
            this.upDownFrequencyDigits.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // upDownMagnitudeDigits
            // 
            resources.ApplyResources(this.upDownMagnitudeDigits, "upDownMagnitudeDigits");
            this.upDownMagnitudeDigits.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.upDownMagnitudeDigits.Name = "upDownMagnitudeDigits";
            this.upDownMagnitudeDigits.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // lblFrequency
            // 
            resources.ApplyResources(this.lblFrequency, "lblFrequency");
            this.lblFrequency.Name = "lblFrequency";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // HarmonicsTableOptions
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ControlBox = false;
            this.Controls.Add(this.gBoxNumberFormatting);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.gBoxCurve);
            this.Controls.Add(this.gBoxCursor);
            this.Name = "HarmonicsTableOptions";
            this.gBoxCursor.ResumeLayout(false);
            this.gBoxCursor.PerformLayout();
            this.gBoxCurve.ResumeLayout(false);
            this.gBoxCurve.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.upDownHarmonics)).EndInit();
            this.gBoxNumberFormatting.ResumeLayout(false);
            this.gBoxNumberFormatting.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.upDownPhaseDigits)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownPeakDigits)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownDeziBellDigits)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownFrequencyDigits)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownMagnitudeDigits)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
