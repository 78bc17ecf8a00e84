namespace Solrilor.TransPC.ControlPanel
{
  partial class ComperatorControl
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

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComperatorControl));
      this.labelValueQ = new System.Windows.Forms.Label();
      this.labelValueR = new System.Windows.Forms.Label();
      this.labelMode = new System.Windows.Forms.Label();
      this.upDownEditValueQ = new Solrilor.Controls.UpDownEdit();
      this.upDownEditValueR = new Solrilor.Controls.UpDownEdit();
      this.labelImageCompMode = new System.Windows.Forms.Label();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.triggerLevelControl = new Solrilor.TransPC.ControlPanel.TriggerLevelControl();
      this.comboBoxCompMode = new Solrilor.Controls.ExtComboBox();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // labelValueQ
      // 
      resources.ApplyResources(this.labelValueQ, "labelValueQ");
      this.labelValueQ.Name = "labelValueQ";
      // 
      // labelValueR
      // 
      resources.ApplyResources(this.labelValueR, "labelValueR");
      this.labelValueR.Name = "labelValueR";
      // 
      // labelMode
      // 
      resources.ApplyResources(this.labelMode, "labelMode");
      this.labelMode.Name = "labelMode";
      // 
      // upDownEditValueQ
      // 
      resources.ApplyResources(this.upDownEditValueQ, "upDownEditValueQ");
      this.upDownEditValueQ.DropDownWidth = 101;
      this.upDownEditValueQ.EnabledDown = true;
      this.upDownEditValueQ.EnabledUp = true;
      this.upDownEditValueQ.IsSuspended = false;
      this.upDownEditValueQ.MinText = "100.000";
      this.upDownEditValueQ.Name = "upDownEditValueQ";
      this.upDownEditValueQ.SelectedIndex = -1;
      this.upDownEditValueQ.SelectedItem = null;
      this.upDownEditValueQ.SuspendAutoSize = false;
      this.upDownEditValueQ.VisibleListButton = true;
      this.upDownEditValueQ.StepUpDown += new Solrilor.Controls.UpDownEdit.UpDownEventHandler(this.upDownEditValueQ_StepUpDown);
      this.upDownEditValueQ.ListButtonClicked += new System.EventHandler(this.upDownEditValueQ_ListButtonClicked);
      this.upDownEditValueQ.TextValidation += new Solrilor.Controls.UpDownEdit.TextValidationEventHandler(this.upDownEditValueQ_TextValidation);
      // 
      // upDownEditValueR
      // 
      resources.ApplyResources(this.upDownEditValueR, "upDownEditValueR");
      this.upDownEditValueR.DropDownWidth = 101;
      this.upDownEditValueR.EnabledDown = true;
      this.upDownEditValueR.EnabledUp = true;
      this.upDownEditValueR.IsSuspended = false;
      this.upDownEditValueR.MinText = "100.000";
      this.upDownEditValueR.Name = "upDownEditValueR";
      this.upDownEditValueR.SelectedIndex = -1;
      this.upDownEditValueR.SelectedItem = null;
      this.upDownEditValueR.SuspendAutoSize = false;
      this.upDownEditValueR.VisibleListButton = true;
      this.upDownEditValueR.StepUpDown += new Solrilor.Controls.UpDownEdit.UpDownEventHandler(this.upDownEditValueR_StepUpDown);
      this.upDownEditValueR.ListButtonClicked += new System.EventHandler(this.upDownEditValueR_ListButtonClicked);
      this.upDownEditValueR.TextValidation += new Solrilor.Controls.UpDownEdit.TextValidationEventHandler(this.upDownEditValueR_TextValidation);
      // 
      // labelImageCompMode
      // 
      resources.ApplyResources(this.labelImageCompMode, "labelImageCompMode");
      this.labelImageCompMode.Image = global::Solrilor.TransPC.ControlPanel.Resource1.TrigOff;
      this.labelImageCompMode.Name = "labelImageCompMode";
      this.tableLayoutPanel1.SetRowSpan(this.labelImageCompMode, 2);
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.labelMode, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.triggerLevelControl, 2, 0);
      this.tableLayoutPanel1.Controls.Add(this.upDownEditValueQ, 1, 1);
      this.tableLayoutPanel1.Controls.Add(this.upDownEditValueR, 1, 3);
      this.tableLayoutPanel1.Controls.Add(this.labelValueR, 1, 2);
      this.tableLayoutPanel1.Controls.Add(this.labelImageCompMode, 0, 2);
      this.tableLayoutPanel1.Controls.Add(this.labelValueQ, 1, 0);
      this.tableLayoutPanel1.Controls.Add(this.comboBoxCompMode, 0, 1);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // triggerLevelControl
      // 
      resources.ApplyResources(this.triggerLevelControl, "triggerLevelControl");
      this.triggerLevelControl.LevelA = null;
      this.triggerLevelControl.LevelB = null;
      this.triggerLevelControl.Mode = Solrilor.TpcAccess.Enumerations.ComparatorMode.NoTrigger;
      this.triggerLevelControl.Name = "triggerLevelControl";
      this.tableLayoutPanel1.SetRowSpan(this.triggerLevelControl, 4);
      this.triggerLevelControl.TabStop = false;
      // 
      // comboBoxCompMode
      // 
      resources.ApplyResources(this.comboBoxCompMode, "comboBoxCompMode");
      this.comboBoxCompMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxCompMode.DropDownWidth = 144;
      this.comboBoxCompMode.MinText = null;
      this.comboBoxCompMode.Name = "comboBoxCompMode";
      this.comboBoxCompMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxCompMode_SelectedIndexChanged);
      // 
      // ComperatorControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tableLayoutPanel1);
      this.Name = "ComperatorControl";
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private Solrilor.Controls.UpDownEdit upDownEditValueQ;
    private TriggerLevelControl triggerLevelControl;
    private System.Windows.Forms.Label labelValueQ;
    private System.Windows.Forms.Label labelValueR;
    private Solrilor.Controls.UpDownEdit upDownEditValueR;
    private System.Windows.Forms.Label labelMode;
    private System.Windows.Forms.Label labelImageCompMode;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private Solrilor.Controls.ExtComboBox comboBoxCompMode;
  }
}
