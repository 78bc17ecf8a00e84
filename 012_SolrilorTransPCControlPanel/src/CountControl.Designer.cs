namespace Solrilor.TransPC.ControlPanel
{
  partial class CountControl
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
      this.upDownEdit = new Solrilor.Controls.UpDownEdit();
      this.SuspendLayout();
      // 
      // upDownEdit
      // 
      this.upDownEdit.AutoSize = true;
      this.upDownEdit.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.upDownEdit.DropDownWidth = 101;
      this.upDownEdit.EnabledDown = true;
      this.upDownEdit.EnabledUp = true;
      this.upDownEdit.IsSuspended = false;
      this.upDownEdit.Location = new System.Drawing.Point(0, 0);
      this.upDownEdit.Margin = new System.Windows.Forms.Padding(0);
      this.upDownEdit.MinText = "10000";
      this.upDownEdit.Name = "upDownEdit";
      this.upDownEdit.SelectedIndex = -1;
      this.upDownEdit.SelectedItem = null;
      this.upDownEdit.Size = new System.Drawing.Size(101, 20);
      this.upDownEdit.SuspendAutoSize = false;
      this.upDownEdit.TabIndex = 0;
      this.upDownEdit.Text = "upDownEdit1";
      this.upDownEdit.VisibleListButton = true;
      this.upDownEdit.StepUpDown += new Solrilor.Controls.UpDownEdit.UpDownEventHandler(this.upDownEdit_StepUpDown);
      this.upDownEdit.ListButtonClicked += new System.EventHandler(this.upDownEdit_ListButtonClicked);
      this.upDownEdit.TextValidation += new Solrilor.Controls.UpDownEdit.TextValidationEventHandler(this.upDownEdit_TextValidation);
      // 
      // CountControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.Controls.Add(this.upDownEdit);
      this.Name = "CountControl";
      this.Size = new System.Drawing.Size(101, 20);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private Solrilor.Controls.UpDownEdit upDownEdit;
  }
}
