namespace Solrilor.FileExport.Ascii
{
    partial class FileExportAsciiControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxFilePrefix = new System.Windows.Forms.TextBox();
            this.labelFilenamePreview = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxDirectory = new System.Windows.Forms.TextBox();
            this.pictureBoxDirectory = new System.Windows.Forms.PictureBox();
            this.buttonChangeDirectory = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxSeparator = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBoxDecimalPoint = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxConversion = new System.Windows.Forms.ComboBox();
            this.checkBoxScalePhysicalUnit = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDirectory)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxFilePrefix, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelFilenamePreview, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.textBoxDirectory, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.pictureBoxDirectory, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.buttonChangeDirectory, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxSeparator, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.label4, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxDecimalPoint, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.label5, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxConversion, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.checkBoxScalePhysicalUnit, 0, 6);
            this.tableLayoutPanel1.SetColumnSpan(this.labelFilenamePreview, 4);
            this.tableLayoutPanel1.SetColumnSpan(this.checkBoxScalePhysicalUnit, 4);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 7;
            for (int i = 0; i < 7; i++)
            {
                this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            }
            this.tableLayoutPanel1.Size = new System.Drawing.Size(420, 190);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Name = "label2";
            this.label2.Text = "Filename prefix:";
            // 
            // textBoxFilePrefix
            // 
            this.textBoxFilePrefix.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.SetColumnSpan(this.textBoxFilePrefix, 3);
            this.textBoxFilePrefix.Name = "textBoxFilePrefix";
            this.textBoxFilePrefix.TabIndex = 1;
            this.textBoxFilePrefix.TextChanged += new System.EventHandler(this.textBoxFilePrefix_TextChanged);
            // 
            // labelFilenamePreview
            // 
            this.labelFilenamePreview.AutoSize = true;
            this.labelFilenamePreview.Name = "labelFilenamePreview";
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label1.AutoSize = true;
            this.label1.Name = "label1";
            this.label1.Text = "Directory:";
            // 
            // textBoxDirectory
            // 
            this.textBoxDirectory.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.textBoxDirectory.Name = "textBoxDirectory";
            this.textBoxDirectory.ReadOnly = true;
            this.textBoxDirectory.TabIndex = 2;
            // 
            // pictureBoxDirectory
            // 
            this.pictureBoxDirectory.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.pictureBoxDirectory.Name = "pictureBoxDirectory";
            this.pictureBoxDirectory.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxDirectory.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            // 
            // buttonChangeDirectory
            // 
            this.buttonChangeDirectory.Name = "buttonChangeDirectory";
            this.buttonChangeDirectory.Size = new System.Drawing.Size(33, 23);
            this.buttonChangeDirectory.TabIndex = 3;
            this.buttonChangeDirectory.Text = "...";
            this.buttonChangeDirectory.UseVisualStyleBackColor = true;
            this.buttonChangeDirectory.Click += new System.EventHandler(this.buttonChangeDirectory_Click);
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label3.AutoSize = true;
            this.label3.Name = "label3";
            this.label3.Text = "Separator:";
            // 
            // comboBoxSeparator
            // 
            this.comboBoxSeparator.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSeparator.Items.AddRange(new object[] { "<Tab>", ";", "," });
            this.comboBoxSeparator.Name = "comboBoxSeparator";
            this.comboBoxSeparator.TabIndex = 4;
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label4.AutoSize = true;
            this.label4.Name = "label4";
            this.label4.Text = "Decimal point:";
            // 
            // comboBoxDecimalPoint
            // 
            this.comboBoxDecimalPoint.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDecimalPoint.Name = "comboBoxDecimalPoint";
            this.comboBoxDecimalPoint.TabIndex = 5;
            // 
            // label5
            // 
            this.label5.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label5.AutoSize = true;
            this.label5.Name = "label5";
            this.label5.Text = "Export:";
            // 
            // comboBoxConversion
            // 
            this.comboBoxConversion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxConversion.Name = "comboBoxConversion";
            this.comboBoxConversion.TabIndex = 6;
            // 
            // checkBoxScalePhysicalUnit
            // 
            this.checkBoxScalePhysicalUnit.AutoSize = true;
            this.checkBoxScalePhysicalUnit.Name = "checkBoxScalePhysicalUnit";
            this.checkBoxScalePhysicalUnit.TabIndex = 7;
            this.checkBoxScalePhysicalUnit.Text = "Scale to physical unit";
            this.checkBoxScalePhysicalUnit.UseVisualStyleBackColor = true;
            // 
            // FileExportAsciiControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "FileExportAsciiControl";
            this.Size = new System.Drawing.Size(420, 190);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxDirectory)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxFilePrefix;
        private System.Windows.Forms.Label labelFilenamePreview;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxDirectory;
        private System.Windows.Forms.PictureBox pictureBoxDirectory;
        private System.Windows.Forms.Button buttonChangeDirectory;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBoxSeparator;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox comboBoxDecimalPoint;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBoxConversion;
        private System.Windows.Forms.CheckBox checkBoxScalePhysicalUnit;
    }
}
