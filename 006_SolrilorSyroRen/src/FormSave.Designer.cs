namespace Solrilor.SyroRen
{
    partial class FormSave
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelTraces = new System.Windows.Forms.Label();
            this.checkedListBoxTraces = new System.Windows.Forms.CheckedListBox();
            this.groupBoxRange = new System.Windows.Forms.GroupBox();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.radioButtonDisplayedArea = new System.Windows.Forms.RadioButton();
            this.radioButtonZoomedOut = new System.Windows.Forms.RadioButton();
            this.groupBoxReduction = new System.Windows.Forms.GroupBox();
            this.comboBoxReduction = new System.Windows.Forms.ComboBox();
            this.labelFactor = new System.Windows.Forms.Label();
            this.nudFactor = new System.Windows.Forms.NumericUpDown();
            this.groupBoxECR = new System.Windows.Forms.GroupBox();
            this.checkBoxECR = new System.Windows.Forms.CheckBox();
            this.comboBoxReductionECR = new System.Windows.Forms.ComboBox();
            this.labelFactorECR = new System.Windows.Forms.Label();
            this.nudFactorECR = new System.Windows.Forms.NumericUpDown();
            this.groupBoxFile = new System.Windows.Forms.GroupBox();
            this.labelDirectory = new System.Windows.Forms.Label();
            this.textBoxDirectory = new System.Windows.Forms.TextBox();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.labelFilename = new System.Windows.Forms.Label();
            this.textBoxFilename = new System.Windows.Forms.TextBox();
            this.labelCompression = new System.Windows.Forms.Label();
            this.nudCompression = new System.Windows.Forms.NumericUpDown();
            this.checkBoxSaveCompression = new System.Windows.Forms.CheckBox();
            this.groupBoxSettings = new System.Windows.Forms.GroupBox();
            this.checkedListBoxSettings = new System.Windows.Forms.CheckedListBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelTraces
            // 
            this.labelTraces.AutoSize = true;
            this.labelTraces.Location = new System.Drawing.Point(12, 9);
            this.labelTraces.Text = "Traces:";
            this.labelTraces.Name = "labelTraces";
            // 
            // checkedListBoxTraces
            // 
            this.checkedListBoxTraces.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.checkedListBoxTraces.CheckOnClick = true;
            this.checkedListBoxTraces.IntegralHeight = false;
            this.checkedListBoxTraces.Location = new System.Drawing.Point(12, 27);
            this.checkedListBoxTraces.Size = new System.Drawing.Size(426, 120);
            this.checkedListBoxTraces.Name = "checkedListBoxTraces";
            this.checkedListBoxTraces.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.UpdateTitle);
            // 
            // groupBoxRange
            // 
            this.groupBoxRange.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxRange.Text = "Range";
            this.groupBoxRange.Location = new System.Drawing.Point(12, 153);
            this.groupBoxRange.Size = new System.Drawing.Size(426, 50);
            this.groupBoxRange.Name = "groupBoxRange";
            // 
            // radioButtonAll
            // 
            this.radioButtonAll.AutoSize = true;
            this.radioButtonAll.Checked = true;
            this.radioButtonAll.Location = new System.Drawing.Point(10, 20);
            this.radioButtonAll.Text = "Everything";
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.UpdateTitle);
            // 
            // radioButtonDisplayedArea
            // 
            this.radioButtonDisplayedArea.AutoSize = true;
            this.radioButtonDisplayedArea.Location = new System.Drawing.Point(130, 20);
            this.radioButtonDisplayedArea.Text = "Between cursors";
            this.radioButtonDisplayedArea.Name = "radioButtonDisplayedArea";
            this.radioButtonDisplayedArea.CheckedChanged += new System.EventHandler(this.UpdateTitle);
            // 
            // radioButtonZoomedOut
            // 
            this.radioButtonZoomedOut.AutoSize = true;
            this.radioButtonZoomedOut.Location = new System.Drawing.Point(275, 20);
            this.radioButtonZoomedOut.Text = "Visible section";
            this.radioButtonZoomedOut.Name = "radioButtonZoomedOut";
            this.radioButtonZoomedOut.CheckedChanged += new System.EventHandler(this.UpdateTitle);
            // 
            // groupBoxReduction
            // 
            this.groupBoxReduction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxReduction.Text = "Data reduction";
            this.groupBoxReduction.Location = new System.Drawing.Point(12, 209);
            this.groupBoxReduction.Size = new System.Drawing.Size(426, 50);
            this.groupBoxReduction.Name = "groupBoxReduction";
            // 
            // comboBoxReduction
            // 
            this.comboBoxReduction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxReduction.Items.AddRange(new object[] { "None", "Skip", "Average", "Min/Max" });
            this.comboBoxReduction.Location = new System.Drawing.Point(10, 19);
            this.comboBoxReduction.Size = new System.Drawing.Size(150, 21);
            this.comboBoxReduction.Name = "comboBoxReduction";
            this.comboBoxReduction.SelectedIndexChanged += new System.EventHandler(this.UpdateTitle);
            // 
            // labelFactor
            // 
            this.labelFactor.AutoSize = true;
            this.labelFactor.Location = new System.Drawing.Point(240, 22);
            this.labelFactor.Text = "Factor:";
            this.labelFactor.Name = "labelFactor";
            // 
            // nudFactor
            // 
            this.nudFactor.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nudFactor.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudFactor.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudFactor.Location = new System.Drawing.Point(300, 19);
            this.nudFactor.Size = new System.Drawing.Size(110, 20);
            this.nudFactor.Name = "nudFactor";
            this.nudFactor.ValueChanged += new System.EventHandler(this.UpdateTitle);
            // 
            // groupBoxECR
            // 
            this.groupBoxECR.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxECR.Text = "ECR events";
            this.groupBoxECR.Location = new System.Drawing.Point(12, 265);
            this.groupBoxECR.Size = new System.Drawing.Size(426, 50);
            this.groupBoxECR.Name = "groupBoxECR";
            // 
            // checkBoxECR
            // 
            this.checkBoxECR.AutoSize = true;
            this.checkBoxECR.Location = new System.Drawing.Point(10, 21);
            this.checkBoxECR.Text = "Own reduction";
            this.checkBoxECR.Name = "checkBoxECR";
            this.checkBoxECR.CheckedChanged += new System.EventHandler(this.UpdateTitle);
            // 
            // comboBoxReductionECR
            // 
            this.comboBoxReductionECR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxReductionECR.Items.AddRange(new object[] { "None", "Skip", "Average", "Min/Max" });
            this.comboBoxReductionECR.Location = new System.Drawing.Point(130, 19);
            this.comboBoxReductionECR.Size = new System.Drawing.Size(100, 21);
            this.comboBoxReductionECR.Name = "comboBoxReductionECR";
            this.comboBoxReductionECR.SelectedIndexChanged += new System.EventHandler(this.UpdateTitle);
            // 
            // labelFactorECR
            // 
            this.labelFactorECR.AutoSize = true;
            this.labelFactorECR.Location = new System.Drawing.Point(240, 22);
            this.labelFactorECR.Text = "Factor:";
            this.labelFactorECR.Name = "labelFactorECR";
            // 
            // nudFactorECR
            // 
            this.nudFactorECR.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
            this.nudFactorECR.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudFactorECR.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudFactorECR.Location = new System.Drawing.Point(300, 19);
            this.nudFactorECR.Size = new System.Drawing.Size(110, 20);
            this.nudFactorECR.Name = "nudFactorECR";
            this.nudFactorECR.ValueChanged += new System.EventHandler(this.UpdateTitle);
            // 
            // groupBoxFile
            // 
            this.groupBoxFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxFile.Text = "File";
            this.groupBoxFile.Location = new System.Drawing.Point(12, 321);
            this.groupBoxFile.Size = new System.Drawing.Size(426, 105);
            this.groupBoxFile.Name = "groupBoxFile";
            // 
            // labelDirectory
            // 
            this.labelDirectory.AutoSize = true;
            this.labelDirectory.Location = new System.Drawing.Point(10, 22);
            this.labelDirectory.Text = "Directory:";
            this.labelDirectory.Name = "labelDirectory";
            // 
            // textBoxDirectory
            // 
            this.textBoxDirectory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDirectory.Location = new System.Drawing.Point(120, 19);
            this.textBoxDirectory.Size = new System.Drawing.Size(260, 20);
            this.textBoxDirectory.Name = "textBoxDirectory";
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.Location = new System.Drawing.Point(386, 18);
            this.buttonBrowse.Size = new System.Drawing.Size(30, 22);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // labelFilename
            // 
            this.labelFilename.AutoSize = true;
            this.labelFilename.Location = new System.Drawing.Point(10, 50);
            this.labelFilename.Text = "File name:";
            this.labelFilename.Name = "labelFilename";
            // 
            // textBoxFilename
            // 
            this.textBoxFilename.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxFilename.Location = new System.Drawing.Point(120, 47);
            this.textBoxFilename.Size = new System.Drawing.Size(260, 20);
            this.textBoxFilename.Name = "textBoxFilename";
            // 
            // labelCompression
            // 
            this.labelCompression.AutoSize = true;
            this.labelCompression.Location = new System.Drawing.Point(10, 78);
            this.labelCompression.Text = "Compression level:";
            this.labelCompression.Name = "labelCompression";
            // 
            // nudCompression
            // 
            this.nudCompression.Maximum = new decimal(new int[] { 9, 0, 0, 0 });
            this.nudCompression.Location = new System.Drawing.Point(120, 75);
            this.nudCompression.Size = new System.Drawing.Size(60, 20);
            this.nudCompression.Name = "nudCompression";
            // 
            // checkBoxSaveCompression
            // 
            this.checkBoxSaveCompression.AutoSize = true;
            this.checkBoxSaveCompression.Location = new System.Drawing.Point(190, 77);
            this.checkBoxSaveCompression.Text = "Keep as default";
            this.checkBoxSaveCompression.Name = "checkBoxSaveCompression";
            // 
            // groupBoxSettings
            // 
            this.groupBoxSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSettings.Text = "Save with the file";
            this.groupBoxSettings.Location = new System.Drawing.Point(12, 432);
            this.groupBoxSettings.Size = new System.Drawing.Size(426, 122);
            this.groupBoxSettings.Name = "groupBoxSettings";
            // 
            // checkedListBoxSettings
            // 
            this.checkedListBoxSettings.CheckOnClick = true;
            this.checkedListBoxSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkedListBoxSettings.IntegralHeight = false;
            this.checkedListBoxSettings.Items.AddRange(new object[] { "Layout", "Hardware settings", "Autosequence", "Formulas", "Display pages", "Measurement configurations" });
            this.checkedListBoxSettings.Name = "checkedListBoxSettings";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Text = "OK";
            this.buttonOK.Location = new System.Drawing.Point(282, 565);
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Location = new System.Drawing.Point(363, 565);
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.Name = "buttonCancel";
            this.groupBoxRange.Controls.Add(this.radioButtonAll);
            this.groupBoxRange.Controls.Add(this.radioButtonDisplayedArea);
            this.groupBoxRange.Controls.Add(this.radioButtonZoomedOut);
            this.groupBoxReduction.Controls.Add(this.comboBoxReduction);
            this.groupBoxReduction.Controls.Add(this.labelFactor);
            this.groupBoxReduction.Controls.Add(this.nudFactor);
            this.groupBoxECR.Controls.Add(this.checkBoxECR);
            this.groupBoxECR.Controls.Add(this.comboBoxReductionECR);
            this.groupBoxECR.Controls.Add(this.labelFactorECR);
            this.groupBoxECR.Controls.Add(this.nudFactorECR);
            this.groupBoxFile.Controls.Add(this.labelDirectory);
            this.groupBoxFile.Controls.Add(this.textBoxDirectory);
            this.groupBoxFile.Controls.Add(this.buttonBrowse);
            this.groupBoxFile.Controls.Add(this.labelFilename);
            this.groupBoxFile.Controls.Add(this.textBoxFilename);
            this.groupBoxFile.Controls.Add(this.labelCompression);
            this.groupBoxFile.Controls.Add(this.nudCompression);
            this.groupBoxFile.Controls.Add(this.checkBoxSaveCompression);
            this.groupBoxSettings.Controls.Add(this.checkedListBoxSettings);
            // 
            // FormSave
            // 
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(450, 600);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.Name = "FormSave";
            this.Text = "Save TPC5";
            this.Shown += new System.EventHandler(this.UpdateTitle);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormSave_FormClosed);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBoxSettings);
            this.Controls.Add(this.groupBoxFile);
            this.Controls.Add(this.groupBoxECR);
            this.Controls.Add(this.groupBoxReduction);
            this.Controls.Add(this.groupBoxRange);
            this.Controls.Add(this.checkedListBoxTraces);
            this.Controls.Add(this.labelTraces);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label labelTraces;
        private System.Windows.Forms.CheckedListBox checkedListBoxTraces;
        private System.Windows.Forms.GroupBox groupBoxRange;
        private System.Windows.Forms.RadioButton radioButtonAll;
        private System.Windows.Forms.RadioButton radioButtonDisplayedArea;
        private System.Windows.Forms.RadioButton radioButtonZoomedOut;
        private System.Windows.Forms.GroupBox groupBoxReduction;
        private System.Windows.Forms.ComboBox comboBoxReduction;
        private System.Windows.Forms.Label labelFactor;
        private System.Windows.Forms.NumericUpDown nudFactor;
        private System.Windows.Forms.GroupBox groupBoxECR;
        private System.Windows.Forms.CheckBox checkBoxECR;
        private System.Windows.Forms.ComboBox comboBoxReductionECR;
        private System.Windows.Forms.Label labelFactorECR;
        private System.Windows.Forms.NumericUpDown nudFactorECR;
        private System.Windows.Forms.GroupBox groupBoxFile;
        private System.Windows.Forms.Label labelDirectory;
        private System.Windows.Forms.TextBox textBoxDirectory;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.Label labelFilename;
        private System.Windows.Forms.TextBox textBoxFilename;
        private System.Windows.Forms.Label labelCompression;
        private System.Windows.Forms.NumericUpDown nudCompression;
        private System.Windows.Forms.CheckBox checkBoxSaveCompression;
        private System.Windows.Forms.GroupBox groupBoxSettings;
        private System.Windows.Forms.CheckedListBox checkedListBoxSettings;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
    }
}
