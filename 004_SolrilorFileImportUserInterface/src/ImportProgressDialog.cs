using Solrilor.FileImport.Ifc;
using Solrilor.Utils;
using Solrilor.Utils.Win32.Dialog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Solrilor.FileImport.UserInterface
{
    /// <summary>
    /// Runs an import in the background while showing its progress; Cancel stops it after the
    /// current chunk.
    /// </summary>
    public partial class ImportProgressDialog : Form
    {
        private readonly BackWorker _worker = new BackWorker();
        private IFileImport _import;
        private string[] _files;
        private Exception _error;
        private volatile bool _running;

        public ImportProgressDialog()
        {
            InitializeComponent();
            _worker.DoWork += Worker_DoWork;
            _worker.ProgressChanged += Worker_ProgressChanged;
        }

        /// <summary>
        /// Imports the files with the import (whose events an ImportWrapper turns into tpc5 files),
        /// showing this dialog modally until it is done, then disposes it. An error of the plug-in
        /// is shown in a message box. finished gets whether all files were imported and the tpc5
        /// files written by this run.
        /// </summary>
        public void DoFileSave(IWin32Window owner, string[] files, IFileImport import, Action<bool, IList<string>> finished)
        {
            _import = import;
            _files = files;
            int convertedBefore = import.ConvertedFiles.Count;
            import.NextFile += Import_NextFile;
            try
            {
                ShowDialog(owner);
            }
            finally
            {
                import.NextFile -= Import_NextFile;
                _worker.Dispose();
            }

            bool success = _error == null && !import.HasError && !_worker.IsCancellationRequested;
            if (_error != null || import.HasError)
            {
                MsgBox.Show(owner, _error != null ? _error.Message : import.ErrorMessage, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            List<string> converted = import.ConvertedFiles.Skip(convertedBefore).Where(File.Exists).ToList();
            Dispose();
            if (finished != null)
            {
                finished(success, converted);
            }
        }

        private void ImportProgressDialog_Shown(object sender, EventArgs e)
        {
            _running = true;
            _worker.StartAsync();
        }

        /// <summary>
        /// The dialog is closed from here through BeginInvoke, which reaches the dialog's thread
        /// whatever synchronization context the worker reports to.
        /// </summary>
        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                _import.ImportData(_files, _worker);
            }
            catch (Exception ex)
            {
                _error = ex;
            }
            _running = false;
            BeginInvoke(new Action(Close));
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(new Action(() => progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, e.ProgressPercentage))));
            }
        }

        private void Import_NextFile(object sender, FileDescription e)
        {
            // Raised on the worker thread.
            BeginInvoke(new Action(() => labelFile.Text = Path.GetFileName(e.FilePath)));
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            buttonCancel.Enabled = false;
            _worker.CancelAsync();
        }

        private void ImportProgressDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The dialog stays until the import has stopped.
            if (_running)
            {
                e.Cancel = true;
                buttonCancel_Click(sender, e);
            }
        }
    }
}
