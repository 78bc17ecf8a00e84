using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.FileImport.Ifc;

namespace Solrilor.FileImport.Segy
{
    partial class CustomFileImportControl : UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer _components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (_components != null))
            {
                _components.Dispose();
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
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.fileImportDefaultControl1 = new Solrilor.FileImport.Ifc.FileImportDefaultControl();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.fileImportDefaultControl1.Content.SuspendLayout();
            this.SuspendLayout();
            // 
            // fileImportDefaultControl1
            // 
            // 
            // fileImportDefaultControl1.Content
            // 
            this.fileImportDefaultControl1.Content.Controls.Add(this.comboBox1);
            this.fileImportDefaultControl1.Content.Controls.Add(this.label1);
            this.fileImportDefaultControl1.Content.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fileImportDefaultControl1.Content.Location = new System.Drawing.Point(233, 3);
            this.fileImportDefaultControl1.Content.Name = "Content";
            this.fileImportDefaultControl1.Content.Size = new System.Drawing.Size(185, 29);
            this.fileImportDefaultControl1.Content.TabIndex = 14;
            this.fileImportDefaultControl1.Directory = "";
            this.fileImportDefaultControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fileImportDefaultControl1.EnableFilenamePrefix = true;
            this.fileImportDefaultControl1.FilenamePrefix = "";
            this.fileImportDefaultControl1.Location = new System.Drawing.Point(0, 0);
            this.fileImportDefaultControl1.Name = "fileImportDefaultControl1";
            this.fileImportDefaultControl1.Size = new System.Drawing.Size(421, 77);
            this.fileImportDefaultControl1.TabIndex = 0;
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Items.AddRange(new object[] {
            "Little Endian",
            "Big Endian"});
            this.comboBox1.Location = new System.Drawing.Point(70, 0);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(115, 21);
            this.comboBox1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(62, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Endianness";
            // 
            // CustomFileImportControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.fileImportDefaultControl1);
            this.Name = "CustomFileImportControl";
            this.Size = new System.Drawing.Size(421, 77);
            this.fileImportDefaultControl1.Content.ResumeLayout(false);
            this.fileImportDefaultControl1.Content.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private FolderBrowserDialog folderBrowserDialog1;
        private FileImportDefaultControl fileImportDefaultControl1;
        private ComboBox comboBox1;
        private Label label1;
    }
}
