using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Solrilor.FileExport.Ifc;
using Solrilor.HdfFiles;
using Solrilor.Utils;
using Solrilor.Utils.Win32.Dialog;

namespace Solrilor.FileExport.UserInterface
{
    /// <summary>
    /// Runs a save in the background while showing its progress; Cancel stops it after the
    /// current chunk. An error is shown in a message box.
    /// </summary>
    public partial class ExportProgressDialog : Form
    {
        private readonly BackWorker _worker = new BackWorker();
        private Action<IWorker> _save;
        private Exception _error;

        public ExportProgressDialog()
        {
            InitializeComponent();
            _worker.DoWork += Worker_DoWork;
            _worker.ProgressChanged += Worker_ProgressChanged;
            _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
        }

        /// <summary>
        /// Writes the save job with the export plug-in (SaveData), showing this dialog modally
        /// until it is done.
        /// </summary>
        public void DoFileSave(IWin32Window owner, IFileExport fileExport, SaveJob saveJob)
        {
            long total = Math.Max(1, saveJob.GetTotalSamplesToWrite());
            long written = 0;
            Action<string, int> progress = (file, count) =>
            {
                written += count;
                _worker.ReportProgress((int)(written * 100 / total));
                BeginInvoke(new Action(() => labelFile.Text = Path.GetFileName(file)));
            };
            saveJob.SetAbortCheck(() => _worker.IsCancellationRequested);
            saveJob.Progress += progress;
            try
            {
                Run(owner, worker => fileExport.SaveData(saveJob));
            }
            finally
            {
                saveJob.Progress -= progress;
            }
        }

        /// <summary>
        /// Writes the file of the saver (Save, which reports to the worker), showing this dialog
        /// modally until it is done.
        /// </summary>
        public void DoFileSave(IWin32Window owner, HdfFileSaver saver)
        {
            labelFile.Text = Path.GetFileName(saver.FilePath);
            Run(owner, saver.Save);
        }

        private void Run(IWin32Window owner, Action<IWorker> save)
        {
            _save = save;
            try
            {
                ShowDialog(owner);
            }
            finally
            {
                _worker.Dispose();
            }
            if (_error != null && !_worker.IsCancellationRequested)
            {
                MsgBox.Show(owner, string.Format(ResFileExport.ErrorSavingFileS0, _error.Message), ResFileExport.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ExportProgressDialog_Shown(object sender, EventArgs e)
        {
            _worker.StartAsync();
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            _save(_worker);
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, e.ProgressPercentage));
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _error = e.Error;
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            buttonCancel.Enabled = false;
            _worker.CancelAsync();
        }

        private void ExportProgressDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The dialog stays until the save has stopped.
            if (_worker.IsBusy)
            {
                e.Cancel = true;
                buttonCancel_Click(sender, e);
            }
        }
    }
}
