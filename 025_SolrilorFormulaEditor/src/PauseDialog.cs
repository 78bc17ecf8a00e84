using System;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Utils;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Pause of a running formula or sequence: shows a message and optionally controls to edit
    /// variables, until the user continues or stops. The calculation's worker being cancelled ends
    /// the pause with Stop.
    /// </summary>
    public class PauseDialog : Form
    {
        /// <summary>
        /// Outcome of the pause; Pause while the dialog still waits for the user.
        /// </summary>
        public enum PauseAction
        {
            Continue,
            Stop,
            Pause
        }

        /// <summary>
        /// Checks the edited values; Continue is taken only when it returns true.
        /// </summary>
        public delegate bool CheckStatus();

        private readonly CheckStatus _check;
        private readonly IWorker _worker;
        private readonly Timer _workerTimer = new Timer();
        private PauseAction _action = PauseAction.Pause;

        private PauseDialog(string message, Control content, CheckStatus check, IWorker worker)
        {
            _check = check;
            _worker = worker;

            var label = new Label { Text = message, AutoSize = true, MaximumSize = new Size(560, 0), Padding = new Padding(0, 0, 0, 8) };
            var btContinue = new Button { Text = "Continue", AutoSize = true };
            var btStop = new Button { Text = "Stop", AutoSize = true };
            btContinue.Click += (sender, e) => Finish(PauseAction.Continue);
            btStop.Click += (sender, e) => Finish(PauseAction.Stop);
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { btStop, btContinue });

            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, Padding = new Padding(8) };
            table.Controls.Add(label, 0, 0);
            if (content != null)
            {
                table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
                table.Controls.Add(content, 0, 1);
            }
            table.Controls.Add(buttons, 0, 2);
            Controls.Add(table);

            Text = "Pause";
            AcceptButton = btContinue;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = content != null ? new Size(420, 320) : new Size(340, 120);

            if (_worker != null)
            {
                _workerTimer.Interval = 200;
                _workerTimer.Tick += (sender, e) =>
                {
                    if (_worker.IsCancellationRequested)
                        Finish(PauseAction.Stop);
                };
                _workerTimer.Start();
            }
        }

        /// <summary>
        /// The user's choice; Pause until continued or stopped.
        /// </summary>
        public PauseAction Action
        {
            get { return _action; }
        }

        /// <summary>
        /// Shows the pause. A modal dialog returns the choice when closed; otherwise the dialog
        /// stays open and Pause is returned, the caller reads Action later and disposes the dialog.
        /// </summary>
        public static PauseAction ShowPause(IWin32Window owner, string message, bool modal, Control content, CheckStatus check,
            bool topMost, IWorker worker, out PauseDialog dialog)
        {
            dialog = new PauseDialog(message, content, check, worker);
            dialog.TopMost = topMost;
            if (modal)
            {
                dialog.ShowDialog(owner);
            }
            else
            {
                dialog.Show(owner);
            }
            return dialog.Action;
        }

        private void Finish(PauseAction action)
        {
            if (_action != PauseAction.Pause)
                return;
            if (action == PauseAction.Continue && _check != null && !_check())
                return;
            _action = action;
            _workerTimer.Stop();
            Hide();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing the window is a stop; the caller disposes the dialog.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Finish(PauseAction.Stop);
            }
            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _workerTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
