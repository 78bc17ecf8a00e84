namespace Solrilor.ScalarTables.ScalarTableA
{
    partial class ScalarFunctionDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblParam1;
        private System.Windows.Forms.Label lblParam2;
        private System.Windows.Forms.Label lblParam3;
        private System.Windows.Forms.Label lblParam4;
        private System.Windows.Forms.Label lblParam1Unit;
        private System.Windows.Forms.Label lblParam2Unit;
        private System.Windows.Forms.Label lblParam3Unit;
        private System.Windows.Forms.Label lblParam4Unit;
        private System.Windows.Forms.TextBox txtParam1;
        private System.Windows.Forms.TextBox txtParam2;
        private System.Windows.Forms.TextBox txtParam3;
        private System.Windows.Forms.TextBox txtParam4;
        private System.Windows.Forms.Label lblWaveformParam;
        private System.Windows.Forms.ComboBox comboBoxWaveform;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private Solrilor.Controls.ListBoxWithGroups lstScalarFunctions;
        private System.Windows.Forms.NumericUpDown numUpDownDigits;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScalarFunctionDialog));
            this.lblParam1 = new System.Windows.Forms.Label();
            this.lblParam2 = new System.Windows.Forms.Label();
            this.lblParam3 = new System.Windows.Forms.Label();
            this.lblParam4 = new System.Windows.Forms.Label();
            this.lblParam1Unit = new System.Windows.Forms.Label();
            this.lblParam2Unit = new System.Windows.Forms.Label();
            this.lblParam3Unit = new System.Windows.Forms.Label();
            this.lblParam4Unit = new System.Windows.Forms.Label();
            this.txtParam1 = new System.Windows.Forms.TextBox();
            this.txtParam2 = new System.Windows.Forms.TextBox();
            this.txtParam3 = new System.Windows.Forms.TextBox();
            this.txtParam4 = new System.Windows.Forms.TextBox();
            this.lblWaveformParam = new System.Windows.Forms.Label();
            this.comboBoxWaveform = new System.Windows.Forms.ComboBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.cbParam4 = new System.Windows.Forms.CheckBox();
            this.cbParam3 = new System.Windows.Forms.CheckBox();
            this.cbParam2 = new System.Windows.Forms.CheckBox();
            this.cbParam1 = new System.Windows.Forms.CheckBox();
            this.webBrowser1 = new Solrilor.Controls.ZoomWebBrowser();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.lblNumDigits = new System.Windows.Forms.Label();
            this.numUpDownDigits = new System.Windows.Forms.NumericUpDown();
            this.btnAdd = new System.Windows.Forms.Button();
            this.lstAddedFunctions = new System.Windows.Forms.ListBox();
            this.btnRemove = new System.Windows.Forms.Button();
            this.lstScalarFunctions = new Solrilor.Controls.ListBoxWithGroups();
            this.cbNumberFormat = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownDigits)).BeginInit();
            this.SuspendLayout();
            // 
            // lblParam1
            // 
            resources.ApplyResources(this.lblParam1, "lblParam1");
            this.lblParam1.Name = "lblParam1";
            // 
            // lblParam2
            // 
            resources.ApplyResources(this.lblParam2, "lblParam2");
            this.lblParam2.Name = "lblParam2";
            // 
            // lblParam3
            // 
            resources.ApplyResources(this.lblParam3, "lblParam3");
            this.lblParam3.Name = "lblParam3";
            // 
            // lblParam4
            // 
            resources.ApplyResources(this.lblParam4, "lblParam4");
            this.lblParam4.Name = "lblParam4";
            // 
            // lblParam1Unit
            // 
            resources.ApplyResources(this.lblParam1Unit, "lblParam1Unit");
            this.lblParam1Unit.Name = "lblParam1Unit";
            // 
            // lblParam2Unit
            // 
            resources.ApplyResources(this.lblParam2Unit, "lblParam2Unit");
            this.lblParam2Unit.Name = "lblParam2Unit";
            // 
            // lblParam3Unit
            // 
            resources.ApplyResources(this.lblParam3Unit, "lblParam3Unit");
            this.lblParam3Unit.Name = "lblParam3Unit";
            // 
            // lblParam4Unit
            // 
            resources.ApplyResources(this.lblParam4Unit, "lblParam4Unit");
            this.lblParam4Unit.Name = "lblParam4Unit";
            // 
            // txtParam1
            // 
            resources.ApplyResources(this.txtParam1, "txtParam1");
            this.txtParam1.Name = "txtParam1";
            this.txtParam1.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            // 
            // txtParam2
            // 
            resources.ApplyResources(this.txtParam2, "txtParam2");
            this.txtParam2.Name = "txtParam2";
            this.txtParam2.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            // 
            // txtParam3
            // 
            resources.ApplyResources(this.txtParam3, "txtParam3");
            this.txtParam3.Name = "txtParam3";
            this.txtParam3.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            // 
            // txtParam4
            // 
            resources.ApplyResources(this.txtParam4, "txtParam4");
            this.txtParam4.Name = "txtParam4";
            this.txtParam4.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
            // 
            // lblWaveformParam
            // 
            resources.ApplyResources(this.lblWaveformParam, "lblWaveformParam");
            this.lblWaveformParam.Name = "lblWaveformParam";
            // 
            // comboBoxWaveform
            // 
            resources.ApplyResources(this.comboBoxWaveform, "comboBoxWaveform");
            this.comboBoxWaveform.Name = "comboBoxWaveform";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.lblParam4Unit, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.lblParam3Unit, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblParam2Unit, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblParam1Unit, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtParam1, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.txtParam2, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.txtParam3, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.txtParam4, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.lblWaveformParam, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.lblParam1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblParam2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblParam3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblParam4, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxWaveform, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.webBrowser1, 0, 6);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel2
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel2, 3);
            this.panel2.Controls.Add(this.cbParam4);
            this.panel2.Controls.Add(this.cbParam3);
            this.panel2.Controls.Add(this.cbParam2);
            this.panel2.Controls.Add(this.cbParam1);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // cbParam4
            // 
            resources.ApplyResources(this.cbParam4, "cbParam4");
            this.cbParam4.Name = "cbParam4";
            this.cbParam4.UseVisualStyleBackColor = true;
            // 
            // cbParam3
            // 
            resources.ApplyResources(this.cbParam3, "cbParam3");
            this.cbParam3.Name = "cbParam3";
            this.cbParam3.UseVisualStyleBackColor = true;
            // 
            // cbParam2
            // 
            resources.ApplyResources(this.cbParam2, "cbParam2");
            this.cbParam2.Name = "cbParam2";
            this.cbParam2.UseVisualStyleBackColor = true;
            // 
            // cbParam1
            // 
            resources.ApplyResources(this.cbParam1, "cbParam1");
            this.cbParam1.Name = "cbParam1";
            this.cbParam1.UseVisualStyleBackColor = true;
            // 
            // webBrowser1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.webBrowser1, 3);
            resources.ApplyResources(this.webBrowser1, "webBrowser1");
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.WebBrowser1_Navigating);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // lblNumDigits
            // 
            resources.ApplyResources(this.lblNumDigits, "lblNumDigits");
            this.lblNumDigits.Name = "lblNumDigits";
            // 
            // numUpDownDigits
            // 
            resources.ApplyResources(this.numUpDownDigits, "numUpDownDigits");
            this.numUpDownDigits.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
            this.numUpDownDigits.Name = "numUpDownDigits";
            this.numUpDownDigits.Value = new decimal(new int[] {
            4,
            0,
            0,
            0});
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // lstAddedFunctions
            // 
            resources.ApplyResources(this.lstAddedFunctions, "lstAddedFunctions");
            this.lstAddedFunctions.FormattingEnabled = true;
            this.lstAddedFunctions.Name = "lstAddedFunctions";
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // lstScalarFunctions
            // 
            resources.ApplyResources(this.lstScalarFunctions, "lstScalarFunctions");
            this.lstScalarFunctions.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
            this.lstScalarFunctions.Name = "lstScalarFunctions";
            this.lstScalarFunctions.SelectedIndexChanged += new System.EventHandler(this.lstScalarFunctions_SelectedIndexChanged);
            // 
            // cbNumberFormat
            // 
            resources.ApplyResources(this.cbNumberFormat, "cbNumberFormat");
            this.cbNumberFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbNumberFormat.FormattingEnabled = true;
            this.cbNumberFormat.Name = "cbNumberFormat";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // ScalarFunctionDialog
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ControlBox = false;
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbNumberFormat);
            this.Controls.Add(this.lstAddedFunctions);
            this.Controls.Add(this.btnRemove);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.numUpDownDigits);
            this.Controls.Add(this.lblNumDigits);
            this.Controls.Add(this.lstScalarFunctions);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScalarFunctionDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDownDigits)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion


        private System.Windows.Forms.Label lblNumDigits;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.ListBox lstAddedFunctions;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckBox cbParam4;
        private System.Windows.Forms.CheckBox cbParam3;
        private System.Windows.Forms.CheckBox cbParam2;
        private System.Windows.Forms.CheckBox cbParam1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbNumberFormat;
        private Solrilor.Controls.ZoomWebBrowser webBrowser1;

    }
}
