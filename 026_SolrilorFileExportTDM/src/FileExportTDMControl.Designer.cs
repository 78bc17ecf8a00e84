namespace Solrilor.FileExport.TDM {
  partial class FileExportTDMControl {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileExportTDMControl));
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
      this.buttonChangeDirectory = new System.Windows.Forms.Button();
      this.textBoxDirectory = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.labelFilenamePreview = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.textBoxFilePrefix = new System.Windows.Forms.TextBox();
      this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
      this.tableLayoutPanel2.SuspendLayout();
      this.tableLayoutPanel3.SuspendLayout();
      this.SuspendLayout();
      // 
      // tableLayoutPanel2
      // 
      this.tableLayoutPanel2.AutoSize = true;
      this.tableLayoutPanel2.ColumnCount = 3;
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
      this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 3);
      this.tableLayoutPanel2.Controls.Add(this.labelFilenamePreview, 0, 1);
      this.tableLayoutPanel2.Controls.Add(this.label2, 0, 0);
      this.tableLayoutPanel2.Controls.Add(this.textBoxFilePrefix, 1, 0);
      this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      this.tableLayoutPanel2.RowCount = 4;
      this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel2.Size = new System.Drawing.Size(388, 74);
      this.tableLayoutPanel2.TabIndex = 13;
      // 
      // tableLayoutPanel3
      // 
      this.tableLayoutPanel3.AutoSize = true;
      this.tableLayoutPanel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tableLayoutPanel3.ColumnCount = 3;
      this.tableLayoutPanel2.SetColumnSpan(this.tableLayoutPanel3, 3);
      this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tableLayoutPanel3.Controls.Add(this.buttonChangeDirectory, 2, 0);
      this.tableLayoutPanel3.Controls.Add(this.textBoxDirectory, 1, 0);
      this.tableLayoutPanel3.Controls.Add(this.label1, 0, 0);
      this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 39);
      this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
      this.tableLayoutPanel3.Name = "tableLayoutPanel3";
      this.tableLayoutPanel3.RowCount = 1;
      this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
      this.tableLayoutPanel3.Size = new System.Drawing.Size(388, 35);
      this.tableLayoutPanel3.TabIndex = 13;
      // 
      // buttonChangeDirectory
      // 
      this.buttonChangeDirectory.Image = ((System.Drawing.Image)(resources.GetObject("buttonChangeDirectory.Image")));
      this.buttonChangeDirectory.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.buttonChangeDirectory.Location = new System.Drawing.Point(359, 3);
      this.buttonChangeDirectory.Name = "buttonChangeDirectory";
      this.buttonChangeDirectory.Size = new System.Drawing.Size(26, 24);
      this.buttonChangeDirectory.TabIndex = 3;
      this.buttonChangeDirectory.UseVisualStyleBackColor = true;
      this.buttonChangeDirectory.Click += new System.EventHandler(this.buttonChangeDirectory_Click);
      // 
      // textBoxDirectory
      // 
      this.textBoxDirectory.Dock = System.Windows.Forms.DockStyle.Fill;
      this.textBoxDirectory.Location = new System.Drawing.Point(70, 5);
      this.textBoxDirectory.Margin = new System.Windows.Forms.Padding(3, 5, 3, 3);
      this.textBoxDirectory.Name = "textBoxDirectory";
      this.textBoxDirectory.ReadOnly = true;
      this.textBoxDirectory.Size = new System.Drawing.Size(283, 20);
      this.textBoxDirectory.TabIndex = 2;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.label1.Location = new System.Drawing.Point(3, 9);
      this.label1.Margin = new System.Windows.Forms.Padding(3, 9, 3, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(61, 13);
      this.label1.TabIndex = 6;
      this.label1.Text = "Verzeichnis";
      // 
      // labelFilenamePreview
      // 
      this.labelFilenamePreview.AutoSize = true;
      this.tableLayoutPanel2.SetColumnSpan(this.labelFilenamePreview, 3);
      this.labelFilenamePreview.Dock = System.Windows.Forms.DockStyle.Fill;
      this.labelFilenamePreview.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.labelFilenamePreview.Location = new System.Drawing.Point(3, 26);
      this.labelFilenamePreview.Name = "labelFilenamePreview";
      this.labelFilenamePreview.Size = new System.Drawing.Size(382, 13);
      this.labelFilenamePreview.TabIndex = 8;
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.label2.Location = new System.Drawing.Point(3, 7);
      this.label2.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(93, 13);
      this.label2.TabIndex = 7;
      this.label2.Text = "Dateinamen Prefix";
      // 
      // textBoxFilePrefix
      // 
      this.textBoxFilePrefix.Location = new System.Drawing.Point(102, 3);
      this.textBoxFilePrefix.Name = "textBoxFilePrefix";
      this.textBoxFilePrefix.Size = new System.Drawing.Size(140, 20);
      this.textBoxFilePrefix.TabIndex = 1;
      // 
      // FileExportTDMControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tableLayoutPanel2);
      this.Name = "FileExportTDMControl";
      this.Size = new System.Drawing.Size(388, 74);
      this.tableLayoutPanel2.ResumeLayout(false);
      this.tableLayoutPanel2.PerformLayout();
      this.tableLayoutPanel3.ResumeLayout(false);
      this.tableLayoutPanel3.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
    private System.Windows.Forms.Button buttonChangeDirectory;
    private System.Windows.Forms.TextBox textBoxDirectory;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label labelFilenamePreview;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox textBoxFilePrefix;
    private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
  }
}
