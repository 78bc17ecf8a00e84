/*
 * Options control for the TDM export whose two properties read and write the prefix and directory
 * textboxes directly. CheckOK asks for a folder when the directory is empty or missing, then warns
 * before overwriting TDM files that match the prefix. The folder button opens a separate dialog
 * based on the DataPath variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Solrilor.FileExport.Ifc;
using Solrilor.Utils;
using Microsoft.Win32;
using Solrilor.Utils.Win32.Dialog;
using Ookii.Dialogs.WinForms;
namespace Solrilor.FileExport.TDM {
  public partial class FileExportTDMControl : UserControl {
    public FileExportTDMControl() {
      InitializeComponent();
    }
    public string FilenamePrefix {
      get {
        return textBoxFilePrefix.Text;
      }
      set {
        textBoxFilePrefix.Text = value;
      }
    }
    public string Directory {
      get {
        return textBoxDirectory.Text;
      }
      set {
        textBoxDirectory.Text = value;
      }
    }
    public void Initialize() {
      textBoxFilePrefix.Select();
    }
    public bool CheckOK() {
      // Cancelling the folder dialog returns false; the dialog opens at the current text.
      if (string.IsNullOrEmpty(this.Directory) || !new DirectoryInfo(Directory).Exists) {
        folderBrowserDialog1.SelectedPath = textBoxDirectory.Text;
        if (folderBrowserDialog1.ShowDialog() != DialogResult.OK) {
          return false;
        } else {
          textBoxDirectory.Text = folderBrowserDialog1.SelectedPath;
        }
      }
      // Only an existing match triggers the overwrite prompt.
      var files = GetExistingFiles(this.Directory, FilenamePrefix);
      if (files.Count == 0) {
        return true;
      }
      var result = MsgBox.Show(string.Format("One or more files {0} already exists, may they be overwritten?", FilenamePrefix + "_##_##_###.tdm"), "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
      if (result == DialogResult.OK) {
        return true;
      } else {
        return false;
      }
    }
    /// <summary>
    /// Case-insensitive; a name must end in an underscore, three or more digits, optional ".digits"
    /// and ".tdm", so "run_0_A1_001.tdm" matches while "run_notes.tdm" does not.
    /// </summary>
    static readonly string PATTERN_TDM_FILENAME = @"^(?<prefix>.*)_.*(_[A-Z][0-9])?_[0-9][0-9][0-9]+(\.[0-9]+)?\.tdm$";
    public static List<string> GetExistingFiles(string directory, string prefix) {
      // The wildcard narrows the listing to the prefix and the regex then checks the rest of the
      // name.
      var pattern_filter = prefix + "_*.tdm";
      var files = System.IO.Directory.GetFiles(directory, pattern_filter);
      var re = new Regex(PATTERN_TDM_FILENAME, RegexOptions.IgnoreCase);
      var result = new List<string>();
      foreach (var file in files) {
        var name = Path.GetFileName(file);
        if (re.Match(name).Success) {
          result.Add(file);
        }
      }
      return result;
    }
    private void textBoxFilePrefix_TextChanged(object sender, EventArgs e) {
      // For prefix "run" this shows "run_0_A1_000.tdm, run_0_A1_001.tdm, ...".
      labelFilenamePreview.Text = string.Format("{0}_0_A1_000.tdm, {0}_0_A1_001.tdm, ...", textBoxFilePrefix.Text);
    }
    private void buttonChangeDirectory_Click(object sender, EventArgs e) {
      using (VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog()) {
        // The base folder is the "DataPath" environment variable with a trailing separator.
        var baseDir = EnvironmentPathManager.Instance.GetEnvironmentVariable("DataPath") + Path.DirectorySeparatorChar;
        var result = FileHelper.ShowDialog(dialog, this, "ExportDialog", baseDir);
        if (result == DialogResult.OK) {
          // The directory changes only when the dialog returns OK.
          textBoxDirectory.Text = dialog.SelectedPath;
        }
      }
    }
  }
}
