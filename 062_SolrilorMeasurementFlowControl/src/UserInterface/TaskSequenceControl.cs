/*
 * Places a line-number gutter and a sequence editor side by side in a table and presents the
 * editor's task as properties of this control. Almost every member reads or writes straight
 * through to the inner SequenceControl or its SequenceTask, so no task state is stored here.
 * Clicks on sequences inside the editor are passed on through this control's own SequenceClicked
 * event.
 */
using System;
using System.Windows.Forms;
using Solrilor.Utils.Collections;
using System.Drawing;
using Solrilor.MeasurementFlowControl.UserInterface.Xml;
using Solrilor.Utils;
using Solrilor.MeasurementFlowControl.AutoSequence;

namespace Solrilor.MeasurementFlowControl.UserInterface
{
    public class TaskSequenceControl : Control
    {
        /// <summary>
        /// Two-column host: the line-number gutter on the left, the sequence editor on the right.
        /// </summary>
        private TableLayoutPanel _table = new TableLayoutPanel();
        private LineNumberControl _lineNumbers = new LineNumberControl();
        private SequenceControl _taskSequenceControl = new SequenceControl();

        public TaskSequenceControl()
        {
            _lineNumbers.Dock = DockStyle.Fill;
            // The gutter is handed the editor, and the editor lists the gutter in
            // AdditionalRenderControls, so the two refer to each other.
            _lineNumbers.SequenceControl = _taskSequenceControl;
            _lineNumbers.Padding = new Padding(0);
            _lineNumbers.Margin = new Padding(0);

            _taskSequenceControl.Dock = DockStyle.Fill;
            _taskSequenceControl.AdditionalRenderControls.Add(_lineNumbers);
            _taskSequenceControl.Padding = new Padding(0);
            _taskSequenceControl.Margin = new Padding(0);
            _taskSequenceControl.UsePopupWindowForEditing = true;
            // Subscribed here and removed in Dispose; the handler only forwards the click.
            _taskSequenceControl.SequenceClicked += new EventHandler<AbstractSequenceEventArgs>(_taskSequenceControl_SequenceClicked);

            _table.Padding = new Padding(0);
            _table.Margin = new Padding(0);
            _table.ColumnCount = 2;
            _table.RowCount = 1;
            // Column 0 is fixed at 30 pixels for the gutter; column 1 takes 100 percent of the
            // remaining width for the editor, and the single row fills the height.
            _table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 30));
            _table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            _table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            _table.Dock = DockStyle.Fill;
            _table.Controls.Add(_lineNumbers, 0, 0);
            _table.Controls.Add(_taskSequenceControl, 1, 0);
            _table.BackColor = Color.White;

            // Only the table is added directly; both inner controls are its children, so docking
            // and disposal of them go through it.
            Controls.Add(_table);
         }

        /// <summary>
        /// Pass-through to the editor; this control keeps no copy, so setting it here or on the
        /// editor has the same effect.
        /// </summary>
        public SequenceManager Manager
        {
            get
            {
                return _taskSequenceControl.Manager;
            }
            set
            {
                _taskSequenceControl.Manager = value;
            }
        }

        public SequenceTask SequenceTask
        {
            get
            {
                return _taskSequenceControl.SequenceTask;
            }
        }

        /// <summary>
        /// Like the members below, this reads SequenceTask anew on each access, so it acts on
        /// whatever task the editor holds at that moment.
        /// </summary>
        public TaskRule Rule
        {
            get
            {
                return _taskSequenceControl.SequenceTask.Rule;
            }
            set
            {
                _taskSequenceControl.SequenceTask.Rule = value;
            }
        }

        public ListWithEvents<AbstractSequence> Sequences
        {
            get
            {
                return _taskSequenceControl.SequenceTask.Sequences;
            }
        }

        public bool EnableTask
        {
            get
            {
                return _taskSequenceControl.SequenceTask.Enabled;
            }
            set
            {
                _taskSequenceControl.SequenceTask.Enabled = value;
            }
        }

        public bool RestartTaskOnError
        {
            get
            {
                return _taskSequenceControl.SequenceTask.RestartTaskOnError;
            }
            set
            {
                _taskSequenceControl.SequenceTask.RestartTaskOnError = value;
            }
        }

        public string TaskName
        {
            get
            {
                return _taskSequenceControl.SequenceTask.Name;
            }
            set
            {
                _taskSequenceControl.SequenceTask.Name = value;
            }
        }

        public TimeSpan TimerIntervalElapsed
        {
            get
            {
                return _taskSequenceControl.SequenceTask.TimeIntervalElapsed;
            }
        }

        /// <summary>
        /// Goes through Manager, so a Manager must be set first.
        /// </summary>
        public bool IsCalculating
        {
            get
            {
                return Manager.IsCalculating;
            }
        }

        public AbstractSequence CurrentSelectedSequence
        {
            get
            {
                return _taskSequenceControl.CurrentSelectedSequence;
            }
        }

        public ListWithEvents<AbstractSequence> CurrentSelectedSequences
        {
            get
            {
                return _taskSequenceControl.CurrentSelectedSequences;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return _taskSequenceControl.ReadOnly;
            }
            set
            {
                _taskSequenceControl.ReadOnly = value;
            }
        }

        public event EventHandler<AbstractSequenceEventArgs> SequenceClicked;
        /// <summary>
        /// Re-raises the editor's click with the editor's sender and arguments unchanged; without
        /// subscribers nothing happens.
        /// </summary>
        private void _taskSequenceControl_SequenceClicked(object sender, AbstractSequenceEventArgs e)
        {
            if (SequenceClicked != null)
            {
                SequenceClicked(sender, e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            { 
                 // A fresh delegate for the same method and target matches the one added in the
                 // constructor, so this removal detaches it.
                 _taskSequenceControl.SequenceClicked -= new EventHandler<AbstractSequenceEventArgs>(_taskSequenceControl_SequenceClicked);
            }

            base.Dispose(disposing);

        }

        public void ClearSequences()
        {
            _taskSequenceControl.ClearSequences();
        }

        #region Copy n'n paste
        /// <summary>
        /// Returns the editor's layout as an XmlSequenceTask; SetLayout takes the same type back
        /// into the editor.
        /// </summary>
        public XmlSequenceTask GetLayout()
        {
            return _taskSequenceControl.GetLayout();
        }
        #endregion COpy n' paste

        public void SetLayout(XmlSequenceTask task)
        {
            _taskSequenceControl.SetLayout(task);
        }

        public void RemoveSelectedSequence()
        {
            _taskSequenceControl.RemoveSelectedSequences();
        }
    }
}
