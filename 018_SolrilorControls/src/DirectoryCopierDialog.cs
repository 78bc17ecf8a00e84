/*
 * Shows progress for a directory copy. The caller fills CopyItems; when the form is shown, those
 * items are handed to a DirectoryCopier that runs on backgroundWorker1. The copier reports through
 * the BackWorker wrapper, so ProgressChanged arrives on the UI thread, and UpdatePercentage then
 * refreshes the labels, title and bar from the copier's current state. On success the dialog shows
 * 100% and closes itself through delayTimer. An error is shown in a message box and closes the
 * dialog with Abort. Cancel stops the worker and closes with Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Solrilor.Utils;

namespace Solrilor.Controls
{
    public partial class DirectoryCopierDialog : Form
    {
        /// <summary>
        /// The worker wraps backgroundWorker1 so the copier can report progress through it; it is
        /// cancelled and disposed in Dispose.
        /// </summary>
        IWorker _backWorker;
        DirectoryCopier _copier;

        /// <summary>
        /// Items must be added before the form is shown, because Shown copies them into the copier
        /// once; anything added later is not copied.
        /// </summary>
        List<CopyPathItem> _copyItems = new List<CopyPathItem>();

        public DirectoryCopierDialog()
        {
            InitializeComponent();
            _backWorker = new BackWorker(backgroundWorker1);
            _copier = new DirectoryCopier(_backWorker);
            // Fills the labels from the copier's state before any copy has run.
            UpdatePercentage(0);
        }

        public List<CopyPathItem> CopyItems
        {
            get { return _copyItems; }
        }

        private void DirectoryCopierDialog_Shown(object sender, EventArgs e)
        {
            _copier.CopyItems.AddRange(CopyItems);
            // RunWorkerAsync throws if the worker is already busy, and Shown fires only the first
            // time the form is displayed, so the copy starts once.
            backgroundWorker1.RunWorkerAsync();
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            _copier.Copy();
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            UpdatePercentage(e.ProgressPercentage);
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A copy cancelled by closing the dialog ends after the form is gone; nothing is left to show.
            if (IsDisposed || !Visible) return;
            if (e.Error != null)
            {
                MessageBox.Show(this, e.Error.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.DialogResult = DialogResult.Abort;
                this.Close();
                return;
            }
            UpdatePercentage(100);
            // Keeps the 100% state on screen for the timer's 1000 ms interval before the Tick
            // handler closes the form.
            delayTimer.Enabled = true;
        }

        private void delayTimer_Tick(object sender, EventArgs e)
        {
            this.Close();
        }
        
        private void btCancel_Click(object sender, EventArgs e)
        {
            _backWorker.CancelAsync();
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _backWorker.CancelAsync();
                _backWorker.Dispose();
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void UpdatePercentage(int percentage)
        {
            lbCopyingFrom.Text = string.Format(ResControls.CopyingItems, _copier.TotalFileCount, Path.GetFileName(_copier.CurrentSrcPath), Path.GetFileName(_copier.CurrentDestPath));
            lbFilename.Text = string.Format(ResControls.CopyingFileName, (string.IsNullOrEmpty(_copier.CurrentFile) ? "-" : Path.GetFileName(_copier.CurrentFile)));
            lbItemsRemaining.Text = string.Format(ResControls.CopyingItemsRemaining, _copier.TotalFileCount - _copier.FilesCopied);
            lbCompleted.Text = string.Format(ResControls.CopyingComplete, percentage);

            Text = string.Format(ResControls.CopyingComplete, percentage);

            // Value must stay within the bar's default 0 to 100 range, or ProgressBar throws.
            pbProgress.Value = percentage;   
        }
        
    }
}
