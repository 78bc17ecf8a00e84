/*
 * Shows and edits the settings of one sequence task above its sequence editor: enable and
 * restart-on-error boxes, radio buttons choosing the run rule, an interval type with a value, and
 * buttons to upload or download remote sequences. Data runs both ways: control events write into
 * the embedded TaskSequenceControl and its SequenceTask, and the task's change events write back
 * into the controls, mostly through the same property setters. The Manager's calculation start and
 * stop events disable and re-enable the settings, and ReadOnly holds them disabled.
 * IntervalTypeItem gives each interval type its text in the combo box.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Solrilor.Experiment;
using Solrilor.Experiment.MeasurementDataBase;
using Solrilor.Utils.Collections;
using Solrilor.Utils;
using Solrilor.MeasurementFlowControl.AutoSequence;
using Solrilor.MeasurementFlowControl.UserInterface.Xml;

namespace Solrilor.MeasurementFlowControl.UserInterface
{
    /// <summary>
    /// Combo box entry for one IntervalType; the combo box displays its ToString text and the
    /// handlers read IntervalType back from the selected entry.
    /// </summary>
    public class IntervalTypeItem
    {
        private IntervalType _intervalType;

        public IntervalTypeItem(IntervalType intervalType )
        {
            IntervalType = intervalType;
        }

        public IntervalType IntervalType
        {
            get
            {
                return _intervalType;
            }
            private set
            {
                _intervalType = value;
            }
        }

        /// <summary>
        /// Time, Samples and Blocks get the enum name followed by Interval, so Samples shows as
        /// "Samples Interval"; Initialize and Terminate use text from Resource; any other member
        /// shows its plain enum name.
        /// </summary>
        public override string ToString()
        {
            switch (IntervalType)
            {
                case IntervalType.Time:
                case IntervalType.Samples:
                case IntervalType.Blocks:
                    return String.Format("{0} {1}", IntervalType.ToString(), "Interval");
                case IntervalType.Initialize:
                    return Resource.EventInitialize;
                case IntervalType.Terminate:
                    return Resource.EventTerminate;
                default:
                    return IntervalType.ToString();
            }
        }
    }

    public partial class TaskUserControl : UserControl
    {
        /// <summary>
        /// InitializeComponent must come first, since every later line uses the controls and the
        /// taskControl it creates.
        /// </summary>
        public TaskUserControl()
        {
            InitializeComponent();
            // When Checked actually changes, the designer-wired CheckedChanged handlers run, so
            // these lines also write the values back into the task through EnableTask and Rule.
            cbEnableTask.Checked = Task.EnableTask;
            rbtSingle.Checked = (Task.Rule == TaskRule.Single);

            // From here on, changes made to the task elsewhere update the controls, and clicks in
            // the editor are passed on as this control's SequenceClicked.
            Task.SequenceTask.NameChanged += new EventHandler<SequenceTaskEventArgs>(SequenceTask_NameChanged);
            Task.SequenceTask.RuleChanged += new EventHandler<SequenceTaskEventArgs>(SequenceTask_RuleChanged);
            Task.SequenceTask.IntervalTypeChanged += new EventHandler<SequenceTaskEventArgs>(SequenceTask_IntervalTypeChanged);
            Task.SequenceTask.IntervalValueChanged += new EventHandler<SequenceTaskEventArgs>(SequenceTask_IntervalValueChanged);
            Task.SequenceTask.EnableChanged += new EventHandler<SequenceTaskEventArgs>(SequenceTask_EnableChanged);
            Task.SequenceTask.RestartTaskOnErrorChangedEvent += new EventHandler<SequenceTaskEventArgs>(SequenceTask_RestartTaskOnErrorChangedEvent);
            taskControl.SequenceClicked += new EventHandler<AbstractSequenceEventArgs>(taskControl_SequenceClicked);

            // One entry per enum member, in the order Enum.GetValues returns them, sorted by
            // underlying value.
            foreach (IntervalType intervalType in Enum.GetValues(typeof(IntervalType)))
            {
                IntervalTypeItem item = new IntervalTypeItem(intervalType);
                cbIntervalType.Items.Add(item);
            }

            // Setting SelectedIndex raises SelectedIndexChanged, whose handler stores the first
            // entry's type into the task and enables or disables the value box for it.
            cbIntervalType.SelectedIndex = 0;


            // Running the task's rule, interval type and value through the setters brings the
            // radio buttons, view panel, combo box and value text in line with the task.
            Rule = Task.SequenceTask.Rule;
            IntervalType = Task.SequenceTask.IntervalType;
            IntervalValue = Task.SequenceTask.IntervalValue;

            // The Light version never offers the remote rule button.
            if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Light)
            {
                DisableExternalMfc = true;
            }
        }

        public bool ReadOnly 
        {
            get 
            { 
                return Task.ReadOnly; 
            }

            set
            {
                // An unchanged value returns before either EnableControls call.
                if (Task.ReadOnly == value)
                {
                    return;
                }

                // EnableControls runs both before and after the new value is stored; its ReadOnly
                // check lets only the call made while ReadOnly is false take effect.
                EnableControls(!value);

                Task.ReadOnly = value;

                // Trace: when switching to true, the first call disables the settings and this one
                // is skipped; when switching to false, the first call is skipped and this one
                // enables them.
                EnableControls(!value);
            }
        }

        public string TaskName
        {
            get
            {
                return Task.TaskName;
            }
            set
            {
                Task.TaskName = value;
            }
        }

        public TimeSpan TimerIntervalElapsed
        {
            get
            {
                return Task.TimerIntervalElapsed;
            }
        }

        public TaskSequenceControl Task
        {
            get
            {
                return taskControl;
            }
        }

        public TaskRule Rule
        {
            get
            {
                return Task.Rule;
            }
            set
            {
                // The radio button and interval box are updated before the rule is stored, and
                // only Interval enables the interval box. The ViewMode strings must match those
                // listed for vpMode in the designer, where gbInterval belongs to RepeatAndEvent
                // and gbRemoteMFC to External.
                switch (value)
                {
                    case TaskRule.Single:
                        rbtSingle.Checked = true;
                        gbInterval.Enabled = false;
                        vpMode.ViewMode = "RepeatAndEvent";
                        break;
                    case TaskRule.Repeat:
                        rbtRepeat.Checked = true;
                        gbInterval.Enabled = false;
                        vpMode.ViewMode = "RepeatAndEvent";
                        break;
                    case TaskRule.Interval:
                        rbtInterval.Checked = true;
                        gbInterval.Enabled = true;
                        vpMode.ViewMode = "RepeatAndEvent";
                        break;
                    case TaskRule.Remote:
                        // Remote shows the External panel only on the Full version; otherwise the
                        // Single controls are shown, while the task below still receives Remote.
                        if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Full)
                        {
                            rbtRemoteMfc.Checked = true;
                            vpMode.ViewMode = "External";
                        }
                        else
                        {
                            rbtSingle.Checked = true;
                            gbInterval.Enabled = false;
                            vpMode.ViewMode = "RepeatAndEvent";
                        }
                        break;
                }

                Task.Rule = value;
            }
        }

        public IntervalType IntervalType
        {
            get
            {
                return Task.SequenceTask.IntervalType;
            }
            set
            {
                // Selects the first combo entry whose IntervalType equals value; changing the
                // selection raises SelectedIndexChanged, which calls back into this setter with
                // the same value. If no entry matches, the selection stays as it was but the task
                // still gets value.
                for (int i = 0; i < cbIntervalType.Items.Count; ++i)
                {
                    IntervalTypeItem item = cbIntervalType.Items[i] as IntervalTypeItem;
                    if (item.IntervalType == value)
                    {
                        cbIntervalType.SelectedIndex = i;
                        break;
                    }
                }

                Task.SequenceTask.IntervalType = value;
            }
        }

        public double IntervalValue
        {
            get
            {
                return Task.SequenceTask.IntervalValue;
            }
            set
            {
                // value.ToString() formats with the current culture, so the decimal separator in
                // the box follows the machine settings.
                ntbIntervalValue.Text = value.ToString();
                Task.SequenceTask.IntervalValue = value;
            }
        }

        public bool EnableTask 
        {
            get
            {
                return Task.EnableTask;
            }
            set
            {
                Task.EnableTask = value;
            }
         }

        public bool RestartTaskOnError
        {
            get 
            {
                return Task.RestartTaskOnError;
            }
            set 
            {
                Task.RestartTaskOnError = value;
            }
        }

        public SequenceManager Manager
        {
            get
            {
                return Task.Manager;
            }
            set
            {
                // The old manager's handlers are removed before the swap and the new one's are
                // added after it, so only the current manager's calculation start and stop toggle
                // the controls; null just detaches.
                if (Task.Manager != null)
                {
                    Task.Manager.StartingCalculation -= new EventHandler(Manager_StartingCalculation);
                    Task.Manager.CalculationStopped -= new EventHandler<SequenceStoppedEventArgs>(Manager_CalculationStopped);
                }

                Task.Manager = value;

                if (Task.Manager != null)
                {
                    Task.Manager.StartingCalculation += new EventHandler(Manager_StartingCalculation);
                    Task.Manager.CalculationStopped += new EventHandler<SequenceStoppedEventArgs>(Manager_CalculationStopped);
                }
            }
        }

        public ListWithEvents<AbstractSequence> Sequences
        {
            get
            {
                return Task.Sequences;
            }
        }

        public AbstractSequence CurrentSelectedSequence
        {
            get
            {
                return Task.CurrentSelectedSequence;
            }
        }

        public ListWithEvents<AbstractSequence> CurrentSelectedSequences
        {
            get
            {
                return Task.CurrentSelectedSequences;
            }
        }

        public bool DisableExternalMfc
        {
            get
            {
                // On the Light version the getter reports true and the setter forces the remote
                // button off whatever value is given; on other versions the property is the
                // inverse of the button's Enabled state.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Light)
                {
                    return true;
                }
                else
                {
                    return !rbtRemoteMfc.Enabled;
                }
            }
            set
            {
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Light)
                {
                    rbtRemoteMfc.Enabled = false;
                }
                else
                {
                    rbtRemoteMfc.Enabled = !value;
                }
            }
        }

        public IExternalAutoSequences ExternalAutoSequences
        {
            get
            {
                return Task.SequenceTask.ExternalAutoSequences;
            }
            set
            {
                Task.SequenceTask.ExternalAutoSequences = value;
            }
            
        }

        #region events

        #region Task parameters changed events

        public event EventHandler<AbstractSequenceEventArgs> SequenceClicked;
        /// <summary>
        /// Forwards with the sender it received, not with this control.
        /// </summary>
        private void taskControl_SequenceClicked(object sender, AbstractSequenceEventArgs e)
        {
            if (SequenceClicked != null)
            {
                SequenceClicked(sender, e);
            }
        }

        // user interface controls
        private void cbEnableTask_CheckedChanged(object sender, EventArgs e)
        {
            EnableTask = cbEnableTask.Checked;
        }

        private void ckbRestartTaskOnError_CheckedChanged(object sender, EventArgs e)
        {
            RestartTaskOnError = ckbRestartTaskOnError.Checked;
        }

        /// <summary>
        /// Shared by all four rule radio buttons. A switch raises CheckedChanged on both the button
        /// turning off and the one turning on; each call picks the rule from whichever button is
        /// checked, so both set the same rule. Single is the fallback when none is checked.
        /// </summary>
        private void rbtSingle_CheckedChanged(object sender, EventArgs e)
        {
            if (rbtSingle.Checked)
            {
                Rule = TaskRule.Single;
            }
            else if (rbtRepeat.Checked)
            {
                Rule = TaskRule.Repeat;
            }
            else if (rbtInterval.Checked)
            {
                Rule = TaskRule.Interval;
            }
            else if (rbtRemoteMfc.Checked)
            {
                Rule = TaskRule.Remote;
            }
            else
            {
                Rule = TaskRule.Single;
            }
        }

        // SequenceTask events 
        private void SequenceTask_NameChanged(object sender, SequenceTaskEventArgs e)
        {
            this.Text = e.Task.Name;
        }

        public event EventHandler RuleChanged;
        private void SequenceTask_RuleChanged(object sender, SequenceTaskEventArgs e)
        {
            // Applies the new rule to the controls through the Rule setter, which also stores it
            // back into the task, then re-raises with this control as sender.
            Rule = e.Task.Rule;
            if (RuleChanged != null)
            {
                RuleChanged(this, e);
            }
        }

        private void SequenceTask_IntervalTypeChanged(object sender, SequenceTaskEventArgs e)
        {
            IntervalType = e.Task.IntervalType;
        }

        private void SequenceTask_IntervalValueChanged(object sender, SequenceTaskEventArgs e)
        {
            IntervalValue = e.Task.IntervalValue;
        }

        private void SequenceTask_EnableChanged(object sender, SequenceTaskEventArgs e)
        {
            cbEnableTask.Checked = e.Task.Enabled;
        }

        private void SequenceTask_RestartTaskOnErrorChangedEvent(object sender, SequenceTaskEventArgs e)
        {
            ckbRestartTaskOnError.Checked = e.Task.RestartTaskOnError;
        }
        #endregion taskParameters


        void Manager_StartingCalculation(object sender, EventArgs e)
        {
            // Settings stay locked while a calculation runs; EnableControls ignores this call and
            // the one below while ReadOnly is true.
            EnableControls(false);
        }

        void Manager_CalculationStopped(object sender, SequenceStoppedEventArgs e)
        {
             EnableControls(true);
        }

        #endregion

        private void cbIntervalType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the chosen type, then enables the value box only for Time, Samples and
            // Blocks, the same three types IntervalTypeItem labels as intervals.
            IntervalType = ((IntervalTypeItem)cbIntervalType.SelectedItem).IntervalType;

            switch (IntervalType)
            {
                case IntervalType.Time:
                case IntervalType.Samples:
                case IntervalType.Blocks:
                    ntbIntervalValue.Enabled = true;
                    break;
                default:
                    ntbIntervalValue.Enabled = false;
                    break;
            }
        }

        private void ntbIntervalValue_NumberChanged(object sender, EventArgs e)
        {
            IntervalValue = ntbIntervalValue.Value;
        }

        private void btDownloadRemoteMFC_Click(object sender, EventArgs e)
        {
            Task.SequenceTask.DownloadRemoteMFC();
        }

        private void btUploadRemoteMFC_Click(object sender, EventArgs e)
        {
            Task.SequenceTask.UploadRemoteMFC();
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                Task.SequenceTask.NameChanged -= new EventHandler<SequenceTaskEventArgs>(SequenceTask_NameChanged);
                Task.SequenceTask.RuleChanged -= new EventHandler<SequenceTaskEventArgs>(SequenceTask_RuleChanged);
                Task.SequenceTask.IntervalTypeChanged -= new EventHandler<SequenceTaskEventArgs>(SequenceTask_IntervalTypeChanged);
                Task.SequenceTask.IntervalValueChanged -= new EventHandler<SequenceTaskEventArgs>(SequenceTask_IntervalValueChanged);
                Task.SequenceTask.EnableChanged -= new EventHandler<SequenceTaskEventArgs>(SequenceTask_EnableChanged);
                taskControl.SequenceClicked -= new EventHandler<AbstractSequenceEventArgs>(taskControl_SequenceClicked);
                // Assigning null goes through the Manager setter, which unhooks this control from
                // the manager's calculation events.
                Manager = null;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public void AddSequenceBelowSelectedSequence(AbstractSequence sequence)
        {
            // Any exception from the insertion is caught and dropped, so callers are not told of a
            // failed insert.
            try
            {
                // Anchors on the last entry of the selection. A block anchor gets the sequence as
                // its last child; a non-block with a parent gets it right after itself among its
                // siblings; a top-level anchor gets it right after itself in the task list; an
                // empty selection appends it to the task list. Example: an anchor at top-level
                // index 2 places the new sequence at index 3.
                if (CurrentSelectedSequences.Count > 0)
                {
                    AbstractSequence selectedSequence = CurrentSelectedSequences[CurrentSelectedSequences.Count - 1];
                    if (selectedSequence.IsBlock == true)
                    {
                        selectedSequence.Children.Add(sequence);
                    }
                    else if (selectedSequence.Parent != null)
                    {
                        // If the anchor is not found, IndexOf gives -1 and the insert lands at
                        // index 0; the same holds for the top-level branch.
                        int index = selectedSequence.Parent.Children.IndexOf(selectedSequence);
                        selectedSequence.Parent.Children.Insert(index + 1, sequence);
                    }
                    else
                    {
                        int index = Task.Sequences.IndexOf(selectedSequence);
                        Task.Sequences.Insert(index + 1, sequence);
                    }
                }
                else
                {
                    Task.Sequences.Add(sequence);
                }
            }
            catch (System.Exception)
            {
            }
        }

        public void ClearSequences()
        {
            Task.ClearSequences();
        }

        private void EnableControls(bool enable)
        {
            // Does nothing while ReadOnly is true, so calculation events cannot unlock a read-only
            // task. Only the enable box, the restart box and the rule and interval group are
            // toggled; the sequence editor is left alone.
            if (!ReadOnly)
            {
                cbEnableTask.Enabled = enable;
                ckbRestartTaskOnError.Enabled = enable;
                groupBox1.Enabled = enable;
            }
        }

        #region CopyPaste
        /// <summary>
        /// Returns the editor's layout as an XmlSequenceTask; SetLayout loads the same type back.
        /// </summary>
        public XmlSequenceTask GetLayout()
        {
               return Task.GetLayout();
        }
        #endregion CopyPaste

        public void SetLayout(XmlSequenceTask task)
        {           
            Task.SetLayout(task);
        }
    }
}
