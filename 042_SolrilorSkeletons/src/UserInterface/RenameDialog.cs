/*
 * Modal dialog that asks for a new file name. Rename applies that name to the open experiment
 * set's archive, to a plain file on disk, or to an entry inside an archive through
 * ExperimentSet.Rename. The Filename property restores the original extension when the user drops
 * it. Name clashes are reported in a message box and through renameResult.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Solrilor.Experiment;
using Solrilor.Utils;
using Solrilor.Utils.Compression;
using Solrilor.Utils.Win32.Dialog;

namespace Solrilor.Skeletons.UserInterface {
    public partial class RenameDialog : Form {

        /// <summary>
        /// Extension of the name last assigned through Filename, such as .csv, or empty if that
        /// name had none.
        /// </summary>
        private string _cachedExtension = "";

        public RenameDialog() {
            InitializeComponent();
        }

        /// <summary>
        /// The getter writes back into the text box. Example: when set to run1.csv and the user
        /// types run2, the getter returns run2.csv; typing run2.txt keeps .txt.
        /// </summary>
        public string Filename {
            get {
                // restore the original extension if the user removed it
                if (!Path.HasExtension(tbFilename.Text)) {
                    tbFilename.Text += _cachedExtension;
                }
                return tbFilename.Text;
            }
            set {
                tbFilename.Text = value;
                _cachedExtension = Path.GetExtension(tbFilename.Text);
            }
        }

        /// <summary>
        /// Setting DialogResult closes the modal dialog with OK. Cancel is set on its button in the
        /// designer.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e) {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Returns the new path, or null when the dialog is cancelled or an exception occurs.
        /// renameResult starts as Failed. The last segment of filepath is both the name shown and
        /// the old name passed to ExperimentSet.Rename.
        /// </summary>
        public static string Rename(IWin32Window parent, string filepath, bool renameArchive, Action<object, EntryEventArgs> entriesChanged, out RenameResult renameResult) {
            using (RenameDialog dialog = new RenameDialog()) {
                string zipPath;
                string entryPath;
                ZipHelper.ExtractZipPathFromString(filepath, out zipPath, out entryPath);
                string oldName = Path.GetFileName(filepath);
                dialog.Filename = oldName;
                dialog.StartPosition = FormStartPosition.CenterParent;
                DialogResult result = dialog.ShowDialog(parent);
                renameResult = RenameResult.Failed;
                if (result == DialogResult.OK) {
                    if (renameArchive) {
                        try {
                            // The open set's archive is renamed by assigning its Filepath within
                            // the same directory. If the property afterwards holds a different
                            // path, the name counts as taken.
                            if (ExperimentHandle.ExperimentSet != null && ExperimentHandle.ExperimentSet.Filepath.Equals(zipPath, StringComparison.OrdinalIgnoreCase)) {
                                // the archive is the open experiment set
                                string newArchivePath = Path.Combine(Path.GetDirectoryName(ExperimentHandle.ExperimentSet.Filepath), dialog.Filename);
                                ExperimentHandle.ExperimentSet.Filepath = newArchivePath;
                                if (!ExperimentHandle.ExperimentSet.Filepath.Equals(newArchivePath)) {
                                    renameResult = RenameResult.AlreadyExists;
                                    MsgBox.Show(SkeletonsResources.RenameFileAlreadyExists, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                }
                                else {
                                    renameResult = RenameResult.Success;
                                }
                                // The new path is returned even when the name was taken, so
                                // callers must check renameResult.
                                return newArchivePath;
                            }
                            string newFilepath = Path.Combine(Path.GetDirectoryName(filepath), dialog.Filename);
                            // Renames the file on disk next to the old one. A false result is
                            // reported as AlreadyExists.
                            if (!FileHelper.Rename(filepath, newFilepath)) {
                                renameResult = RenameResult.AlreadyExists;
                                MsgBox.Show(SkeletonsResources.RenameFileAlreadyExists, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            }
                            else {
                                renameResult = RenameResult.Success;
                            }
                            return newFilepath;
                        }
                        catch (Exception) {
                            return null;
                        }
                    }
                    try {
                        // Without renameArchive the name applies to an archive entry. The open set
                        // is renamed in place; otherwise the archive is opened with entriesChanged
                        // attached and disposed after the rename.
                        if (ExperimentHandle.ExperimentSet != null && ExperimentHandle.ExperimentSet.Filepath.Equals(zipPath, StringComparison.OrdinalIgnoreCase)) {
                            // rename the entry inside the open experiment set
                            ExperimentSet openSet = ExperimentHandle.ExperimentSet;
                            if (!openSet.Rename(oldName, dialog.Filename, out renameResult)) {
                                if (renameResult == RenameResult.AlreadyExists) {
                                    MsgBox.Show(SkeletonsResources.RenameFileAlreadyExists, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                }
                                // When the rename fails, this returns the path the entry would
                                // have had. Only AlreadyExists shows the message.
                                return Path.Combine(zipPath, dialog.Filename);
                            }
                        }
                        else {
                            // A path not inside a .zip archive is renamed on disk like a plain
                            // file.
                            string extension = Path.GetExtension(zipPath);
                            if (extension.Equals(".zip", StringComparison.OrdinalIgnoreCase)) {
                                using (ExperimentSet experimentSet = ExperimentSet.OpenExperimentSet(zipPath, FileAccess.ReadWrite, entriesChanged)) {
                                    if (!experimentSet.Rename(oldName, dialog.Filename, out renameResult)) {
                                        if (renameResult == RenameResult.AlreadyExists) {
                                            MsgBox.Show(SkeletonsResources.RenameFileAlreadyExists, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                        }
                                        return Path.Combine(zipPath, dialog.Filename);
                                    }
                                }
                            }
                            else {
                                string newFilepath = Path.Combine(Path.GetDirectoryName(filepath), dialog.Filename);
                                if (!FileHelper.Rename(filepath, newFilepath)) {
                                    renameResult = RenameResult.AlreadyExists;
                                    MsgBox.Show(SkeletonsResources.RenameFileAlreadyExists, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                }
                                else {
                                    renameResult = RenameResult.Success;
                                }
                                return newFilepath;
                            }
                        }
                    }
                    catch (Exception) { }
                }
                return null;
            }
        }
    }
}
