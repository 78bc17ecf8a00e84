using System;
using System.IO;
using System.Windows.Forms;
using Ookii.Dialogs.WinForms;
using Solrilor.Utils;
using Solrilor.Utils.Win32.Dialog;

namespace Solrilor.FileExport.Ifc
{
   /// <summary>
   /// Options control of the export plug-ins that write one file: directory and file name prefix;
   /// the file is Directory/FilenamePrefix.Extension.
   /// </summary>
   public class FileExportDefaultControl : UserControl
   {
      private string _extension = "";

      private TableLayoutPanel tableLayoutPanel2;
      private TableLayoutPanel tableLayoutPanel3;
      private Button buttonChangeDirectory;
      private TextBox textBoxDirectory;
      private Label label1;
      private Label labelFilenamePreview;
      private Label label2;
      private TextBox textBoxFilePrefix;

      public FileExportDefaultControl()
      {
         InitializeComponent();
      }

      public string Directory
      {
         get { return textBoxDirectory.Text; }
         set { textBoxDirectory.Text = value; }
      }

      public string FilenamePrefix
      {
         get { return textBoxFilePrefix.Text; }
         set { textBoxFilePrefix.Text = value; }
      }

      /// <summary>
      /// Extension of the written file, without the dot.
      /// </summary>
      public string Extension
      {
         get { return _extension; }
         set
         {
            _extension = value;
            UpdatePreview();
         }
      }

      public void Initialize()
      {
         textBoxFilePrefix.Select();
      }

      /// <summary>
      /// An empty or missing directory opens the folder browser (cancel rejects); an existing
      /// file is only overwritten when the user agrees.
      /// </summary>
      public bool CheckOK()
      {
         if (string.IsNullOrEmpty(Directory) || !System.IO.Directory.Exists(Directory))
         {
            if (ChooseDirectory() != DialogResult.OK)
            {
               return false;
            }
         }
         var path = Path.Combine(Directory, FilenamePrefix + "." + Extension);
         if (!File.Exists(path))
         {
            return true;
         }
         return MsgBox.Show(this, string.Format("The file {0} already exists, may it be overwritten?", path), "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK;
      }

      private DialogResult ChooseDirectory()
      {
         using (var dialog = new VistaFolderBrowserDialog())
         {
            var dataPath = EnvironmentPathManager.Instance.GetEnvironmentVariable("DataPath") + Path.DirectorySeparatorChar;
            var result = FileHelper.ShowDialog(dialog, this, "ExportDialog", dataPath);
            if (result == DialogResult.OK)
            {
               textBoxDirectory.Text = dialog.SelectedPath;
            }
            return result;
         }
      }

      private void UpdatePreview()
      {
         labelFilenamePreview.Text = textBoxFilePrefix.Text + "." + _extension;
      }

      private void buttonChangeDirectory_Click(object sender, EventArgs e)
      {
         ChooseDirectory();
      }

      private void textBoxFilePrefix_TextChanged(object sender, EventArgs e)
      {
         UpdatePreview();
      }

      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileExportDefaultControl));
         tableLayoutPanel2 = new TableLayoutPanel();
         tableLayoutPanel3 = new TableLayoutPanel();
         buttonChangeDirectory = new Button();
         textBoxDirectory = new TextBox();
         label1 = new Label();
         labelFilenamePreview = new Label();
         label2 = new Label();
         textBoxFilePrefix = new TextBox();
         tableLayoutPanel2.SuspendLayout();
         tableLayoutPanel3.SuspendLayout();
         SuspendLayout();
         // 
         // tableLayoutPanel2
         // 
         resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
         tableLayoutPanel2.Controls.Add(tableLayoutPanel3, 0, 2);
         tableLayoutPanel2.Controls.Add(labelFilenamePreview, 0, 1);
         tableLayoutPanel2.Controls.Add(label2, 0, 0);
         tableLayoutPanel2.Controls.Add(textBoxFilePrefix, 1, 0);
         tableLayoutPanel2.Name = "tableLayoutPanel2";
         // 
         // tableLayoutPanel3
         // 
         resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
         tableLayoutPanel2.SetColumnSpan(tableLayoutPanel3, 2);
         tableLayoutPanel3.Controls.Add(buttonChangeDirectory, 2, 0);
         tableLayoutPanel3.Controls.Add(textBoxDirectory, 1, 0);
         tableLayoutPanel3.Controls.Add(label1, 0, 0);
         tableLayoutPanel3.Name = "tableLayoutPanel3";
         // 
         // buttonChangeDirectory
         // 
         resources.ApplyResources(buttonChangeDirectory, "buttonChangeDirectory");
         buttonChangeDirectory.Name = "buttonChangeDirectory";
         buttonChangeDirectory.UseVisualStyleBackColor = true;
         buttonChangeDirectory.Click += new EventHandler(buttonChangeDirectory_Click);
         // 
         // textBoxDirectory
         // 
         resources.ApplyResources(textBoxDirectory, "textBoxDirectory");
         textBoxDirectory.Name = "textBoxDirectory";
         textBoxDirectory.ReadOnly = true;
         // 
         // label1
         // 
         resources.ApplyResources(label1, "label1");
         label1.Name = "label1";
         // 
         // labelFilenamePreview
         // 
         resources.ApplyResources(labelFilenamePreview, "labelFilenamePreview");
         tableLayoutPanel2.SetColumnSpan(labelFilenamePreview, 2);
         labelFilenamePreview.Name = "labelFilenamePreview";
         // 
         // label2
         // 
         resources.ApplyResources(label2, "label2");
         label2.Name = "label2";
         // 
         // textBoxFilePrefix
         // 
         resources.ApplyResources(textBoxFilePrefix, "textBoxFilePrefix");
         textBoxFilePrefix.Name = "textBoxFilePrefix";
         textBoxFilePrefix.TextChanged += new EventHandler(textBoxFilePrefix_TextChanged);
         // 
         // FileExportDefaultControl
         // 
         resources.ApplyResources(this, "$this");
         AutoScaleMode = AutoScaleMode.Font;
         Controls.Add(tableLayoutPanel2);
         Name = "FileExportDefaultControl";
         tableLayoutPanel2.ResumeLayout(false);
         tableLayoutPanel2.PerformLayout();
         tableLayoutPanel3.ResumeLayout(false);
         tableLayoutPanel3.PerformLayout();
         ResumeLayout(false);
         PerformLayout();
      }
   }
}
