namespace Solrilor.TransPC.ControlPanel
{
  partial class InputAmplifierControl
  {
    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputAmplifierControl));
      this.checkBoxInvert = new System.Windows.Forms.CheckBox();
      this.label5 = new System.Windows.Forms.Label();
      this.groupBox3 = new System.Windows.Forms.GroupBox();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this.radioButtonOff = new System.Windows.Forms.RadioButton();
      this.radioButtonDiff = new System.Windows.Forms.RadioButton();
      this.radioButtonSE = new System.Windows.Forms.RadioButton();
      this.label6 = new System.Windows.Forms.Label();
      this.labelRange = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.lblCoupling = new System.Windows.Forms.Label();
      this.lblWarningPicture = new System.Windows.Forms.Label();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
      this.upDownEditOffset = new Solrilor.Controls.UpDownEdit();
      this.comboBoxCoupling = new System.Windows.Forms.ComboBox();
      this.comboBoxRange = new System.Windows.Forms.ComboBox();
      this.comboBoxFilterMode = new System.Windows.Forms.ComboBox();
      this.comboBoxFreq = new System.Windows.Forms.ComboBox();
      this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
      this.lbIcpCurrent = new System.Windows.Forms.Label();
      this.ntbIcpCurrent = new Solrilor.Controls.NumericTextbox();
      this.inputAveragingControl1 = new InputAveragingControl();
      this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
      this.label3 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.textBoxMarkerName1 = new System.Windows.Forms.TextBox();
      this.textBoxMarkerName2 = new System.Windows.Forms.TextBox();
      this.chkInvertMarker2 = new System.Windows.Forms.CheckBox();
      this.chkInvertMarker1 = new System.Windows.Forms.CheckBox();
      this.label7 = new System.Windows.Forms.Label();
      this.textBoxChName = new System.Windows.Forms.TextBox();
      this.groupBox3.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.tableLayoutPanel3.SuspendLayout();
      this.tableLayoutPanel5.SuspendLayout();
      this.tableLayoutPanel4.SuspendLayout();
      this.SuspendLayout();
      // 
      // checkBoxInvert
      // 
      resources.ApplyResources(this.checkBoxInvert, "checkBoxInvert");
      this.checkBoxInvert.Name = "checkBoxInvert";
      this.checkBoxInvert.Click += new System.EventHandler(this.checkBoxInvert_Click);
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // groupBox3
      // 
      resources.ApplyResources(this.groupBox3, "groupBox3");
      this.groupBox3.Controls.Add(this.tableLayoutPanel2);
      this.groupBox3.Name = "groupBox3";
      this.groupBox3.TabStop = false;
      // 
      // tableLayoutPanel2
      // 
      resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
      this.tableLayoutPanel2.Controls.Add(this.radioButtonOff, 0, 0);
      this.tableLayoutPanel2.Controls.Add(this.radioButtonDiff, 0, 2);
      this.tableLayoutPanel2.Controls.Add(this.radioButtonSE, 0, 1);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      // 
      // radioButtonOff
      // 
      resources.ApplyResources(this.radioButtonOff, "radioButtonOff");
      this.radioButtonOff.Name = "radioButtonOff";
      this.radioButtonOff.Tag = "";
      this.radioButtonOff.Click += new System.EventHandler(this.radioButtonMode_Click);
      // 
      // radioButtonDiff
      // 
      resources.ApplyResources(this.radioButtonDiff, "radioButtonDiff");
      this.radioButtonDiff.Name = "radioButtonDiff";
      this.radioButtonDiff.Click += new System.EventHandler(this.radioButtonMode_Click);
      // 
      // radioButtonSE
      // 
      resources.ApplyResources(this.radioButtonSE, "radioButtonSE");
      this.radioButtonSE.Name = "radioButtonSE";
      this.radioButtonSE.Tag = "";
      this.radioButtonSE.Click += new System.EventHandler(this.radioButtonMode_Click);
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // labelRange
      // 
      resources.ApplyResources(this.labelRange, "labelRange");
      this.labelRange.Name = "labelRange";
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
      // lblCoupling
      // 
      resources.ApplyResources(this.lblCoupling, "lblCoupling");
      this.lblCoupling.Name = "lblCoupling";
      // 
      // lblWarningPicture
      // 
      resources.ApplyResources(this.lblWarningPicture, "lblWarningPicture");
      this.lblWarningPicture.Name = "lblWarningPicture";
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.groupBox3, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.inputAveragingControl1, 2, 0);
      this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel4, 3, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // tableLayoutPanel3
      // 
      resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
      this.tableLayoutPanel3.Controls.Add(this.lblCoupling, 0, 0);
      this.tableLayoutPanel3.Controls.Add(this.checkBoxInvert, 1, 3);
      this.tableLayoutPanel3.Controls.Add(this.label1, 1, 2);
      this.tableLayoutPanel3.Controls.Add(this.label5, 1, 0);
      this.tableLayoutPanel3.Controls.Add(this.label6, 2, 0);
      this.tableLayoutPanel3.Controls.Add(this.label2, 3, 0);
      this.tableLayoutPanel3.Controls.Add(this.labelRange, 2, 2);
      this.tableLayoutPanel3.Controls.Add(this.upDownEditOffset, 2, 1);
      this.tableLayoutPanel3.Controls.Add(this.comboBoxCoupling, 0, 1);
      this.tableLayoutPanel3.Controls.Add(this.comboBoxRange, 1, 1);
      this.tableLayoutPanel3.Controls.Add(this.comboBoxFilterMode, 3, 1);
      this.tableLayoutPanel3.Controls.Add(this.comboBoxFreq, 3, 2);
      this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel5, 0, 2);
      this.tableLayoutPanel3.Controls.Add(this.ntbIcpCurrent, 0, 3);
      this.tableLayoutPanel3.Name = "tableLayoutPanel3";
      // 
      // upDownEditOffset
      // 
      resources.ApplyResources(this.upDownEditOffset, "upDownEditOffset");
      this.upDownEditOffset.DropDownWidth = 101;
      this.upDownEditOffset.EnabledDown = true;
      this.upDownEditOffset.EnabledUp = true;
      this.upDownEditOffset.IsSuspended = false;
      this.upDownEditOffset.MinText = null;
      this.upDownEditOffset.Name = "upDownEditOffset";
      this.upDownEditOffset.SelectedIndex = -1;
      this.upDownEditOffset.SelectedItem = null;
      this.upDownEditOffset.SuspendAutoSize = false;
      this.upDownEditOffset.VisibleListButton = true;
      this.upDownEditOffset.StepUpDown += new Solrilor.Controls.UpDownEdit.UpDownEventHandler(this.upDownEditOffset_StepUpDown);
      this.upDownEditOffset.TextValidation += new Solrilor.Controls.UpDownEdit.TextValidationEventHandler(this.upDownEditOffset_TextValidation);
      // 
      // comboBoxCoupling
      // 
      resources.ApplyResources(this.comboBoxCoupling, "comboBoxCoupling");
      this.comboBoxCoupling.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxCoupling.DropDownWidth = 131;
      this.comboBoxCoupling.Name = "comboBoxCoupling";
      this.comboBoxCoupling.SelectedIndexChanged += new System.EventHandler(this.comboBoxCoupling_SelectedIndexChanged);
      // 
      // comboBoxRange
      // 
      resources.ApplyResources(this.comboBoxRange, "comboBoxRange");
      this.comboBoxRange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxRange.DropDownWidth = 119;
      this.comboBoxRange.Name = "comboBoxRange";
      this.comboBoxRange.SelectedIndexChanged += new System.EventHandler(this.comboBoxRange_SelectedIndexChanged);
      // 
      // comboBoxFilterMode
      // 
      resources.ApplyResources(this.comboBoxFilterMode, "comboBoxFilterMode");
      this.comboBoxFilterMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxFilterMode.DropDownWidth = 79;
      this.comboBoxFilterMode.Items.AddRange(new object[] {
      resources.GetString("comboBoxFilterMode.Items"),
      resources.GetString("comboBoxFilterMode.Items1"),
      resources.GetString("comboBoxFilterMode.Items2")});
      this.comboBoxFilterMode.Name = "comboBoxFilterMode";
      this.comboBoxFilterMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxFilterMode_SelectedIndexChanged);
      // 
      // comboBoxFreq
      // 
      resources.ApplyResources(this.comboBoxFreq, "comboBoxFreq");
      this.comboBoxFreq.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxFreq.DropDownWidth = 109;
      this.comboBoxFreq.Name = "comboBoxFreq";
      this.comboBoxFreq.SelectedIndexChanged += new System.EventHandler(this.comboBoxFreq_SelectedIndexChanged);
      // 
      // tableLayoutPanel5
      // 
      resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
      this.tableLayoutPanel5.Controls.Add(this.lbIcpCurrent, 0, 0);
      this.tableLayoutPanel5.Controls.Add(this.lblWarningPicture, 1, 0);
      this.tableLayoutPanel5.Name = "tableLayoutPanel5";
      // 
      // lbIcpCurrent
      // 
      resources.ApplyResources(this.lbIcpCurrent, "lbIcpCurrent");
      this.lbIcpCurrent.Name = "lbIcpCurrent";
      // 
      // ntbIcpCurrent
      // 
      resources.ApplyResources(this.ntbIcpCurrent, "ntbIcpCurrent");
      this.ntbIcpCurrent.IsFloatingPoint = false;
      this.ntbIcpCurrent.IsSigned = false;
      this.ntbIcpCurrent.MaximumValue = 50D;
      this.ntbIcpCurrent.MinimumValue = 4D;
      this.ntbIcpCurrent.MinText = "00000000";
      this.ntbIcpCurrent.Name = "ntbIcpCurrent";
      this.ntbIcpCurrent.Value = 0D;
      this.ntbIcpCurrent.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.NtbIcpCurrent_KeyPress);
      this.ntbIcpCurrent.Leave += new System.EventHandler(this.NtbIcpCurrent_Leave);
      // 
      // inputAveragingControl1
      // 
      resources.ApplyResources(this.inputAveragingControl1, "inputAveragingControl1");
      this.inputAveragingControl1.Inputs = null;
      this.inputAveragingControl1.MarkerInputs = null;
      this.inputAveragingControl1.Name = "inputAveragingControl1";
      // 
      // tableLayoutPanel4
      // 
      resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
      this.tableLayoutPanel4.Controls.Add(this.label3, 0, 0);
      this.tableLayoutPanel4.Controls.Add(this.label4, 0, 2);
      this.tableLayoutPanel4.Controls.Add(this.textBoxMarkerName1, 0, 1);
      this.tableLayoutPanel4.Controls.Add(this.textBoxMarkerName2, 0, 3);
      this.tableLayoutPanel4.Controls.Add(this.chkInvertMarker2, 1, 3);
      this.tableLayoutPanel4.Controls.Add(this.chkInvertMarker1, 1, 1);
      this.tableLayoutPanel4.Controls.Add(this.label7, 2, 0);
      this.tableLayoutPanel4.Controls.Add(this.textBoxChName, 2, 1);
      this.tableLayoutPanel4.Name = "tableLayoutPanel4";
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // textBoxMarkerName1
      // 
      resources.ApplyResources(this.textBoxMarkerName1, "textBoxMarkerName1");
      this.textBoxMarkerName1.Name = "textBoxMarkerName1";
      this.textBoxMarkerName1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxMarkerName1_KeyPress);
      this.textBoxMarkerName1.Leave += new System.EventHandler(this.textBoxMarkerName1_Leave);
      // 
      // textBoxMarkerName2
      // 
      resources.ApplyResources(this.textBoxMarkerName2, "textBoxMarkerName2");
      this.textBoxMarkerName2.Name = "textBoxMarkerName2";
      this.textBoxMarkerName2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxMarkerName2_KeyPress);
      this.textBoxMarkerName2.Leave += new System.EventHandler(this.textBoxMarkerName2_Leave);
      // 
      // chkInvertMarker2
      // 
      resources.ApplyResources(this.chkInvertMarker2, "chkInvertMarker2");
      this.chkInvertMarker2.Name = "chkInvertMarker2";
      this.chkInvertMarker2.UseVisualStyleBackColor = true;
      this.chkInvertMarker2.Click += new System.EventHandler(this.chkInvertMarker2_Click);
      // 
      // chkInvertMarker1
      // 
      resources.ApplyResources(this.chkInvertMarker1, "chkInvertMarker1");
      this.chkInvertMarker1.Name = "chkInvertMarker1";
      this.chkInvertMarker1.UseVisualStyleBackColor = true;
      this.chkInvertMarker1.Click += new System.EventHandler(this.chkInvertMarker1_Click);
      // 
      // label7
      // 
      resources.ApplyResources(this.label7, "label7");
      this.label7.Name = "label7";
      // 
      // textBoxChName
      // 
      resources.ApplyResources(this.textBoxChName, "textBoxChName");
      this.textBoxChName.Name = "textBoxChName";
      this.textBoxChName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxChName_KeyPress);
      this.textBoxChName.Leave += new System.EventHandler(this.textBoxChName_Leave);
      // 
      // InputAmplifierControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "InputAmplifierControl";
      this.groupBox3.ResumeLayout(false);
      this.groupBox3.PerformLayout();
      this.tableLayoutPanel2.ResumeLayout(false);
      this.tableLayoutPanel2.PerformLayout();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.tableLayoutPanel3.ResumeLayout(false);
      this.tableLayoutPanel3.PerformLayout();
      this.tableLayoutPanel5.ResumeLayout(false);
      this.tableLayoutPanel5.PerformLayout();
      this.tableLayoutPanel4.ResumeLayout(false);
      this.tableLayoutPanel4.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Label lblCoupling;
    private System.Windows.Forms.Label lblWarningPicture;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
    private InputAveragingControl inputAveragingControl1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.TextBox textBoxMarkerName1;
    private System.Windows.Forms.TextBox textBoxMarkerName2;
    private System.Windows.Forms.CheckBox chkInvertMarker1;
    private System.Windows.Forms.CheckBox chkInvertMarker2;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.TextBox textBoxChName;
    private System.Windows.Forms.ComboBox comboBoxRange;
    private System.Windows.Forms.ComboBox comboBoxFilterMode;
    private System.Windows.Forms.ComboBox comboBoxFreq;
    private System.Windows.Forms.ComboBox comboBoxCoupling;
    private System.Windows.Forms.Label lbIcpCurrent;
    private Solrilor.Controls.NumericTextbox ntbIcpCurrent;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.GroupBox groupBox3;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label label2;
    private Solrilor.Controls.UpDownEdit upDownEditOffset;
    private System.Windows.Forms.CheckBox checkBoxInvert;
    private System.Windows.Forms.RadioButton radioButtonOff;
    private System.Windows.Forms.RadioButton radioButtonSE;
    private System.Windows.Forms.RadioButton radioButtonDiff;
    private System.Windows.Forms.Label labelRange;
    private System.Windows.Forms.Label label1;
  }
}
