using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Solrilor.Controls.Containers;
using Solrilor.Controls.Table;
using Solrilor.Controls.Table.Nodes;
using Solrilor.MeasurementFlowControl.AutoSequence;
using Solrilor.MeasurementFlowControl.UserInterface.Nodes;
using Solrilor.MeasurementFlowControl.UserInterface.Xml;
using Solrilor.MeasurementFlowControl.ViewModel;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.Win32.Dialog;
using Solrilor.Utils.GDI;
using XmlSequenceManager = Solrilor.MeasurementFlowControl.UserInterface.Xml.XmlSequenceManager;

namespace Solrilor.MeasurementFlowControl.UserInterface
{
    /// <summary>
    /// Defines the measurement flow control.
    /// </summary>
    public partial class MFCControl : UserControl
    {
        # region Members

        private bool _leftMouseDown;
        private IGroupManager _groupManager;
        private ListWithEvents<TaskUserControl> _tasks = new ListWithEvents<TaskUserControl>();
        private SequenceManager _manager = new SequenceManager();
        private Point _currentPos = Point.Empty;
        private bool _suspendCloseContainerTextChanged;
        private IExternalAutoSequences _externalAutoSequences;
        private MFCViewModel _viewModel;
        private DIP _closeContainerWidth = (DIP)300;
        private System.Windows.Forms.Timer _intervalTimer = new System.Windows.Forms.Timer();

        #endregion

        #region Constructor

        public MFCControl()
        {
            InitializeComponent();

            Tasks.ListChanged += Tasks_ListChanged;
            InitializeListBoxWithGroups();

            _groupManager = new GroupManager();
            _groupManager.ActiveControlChanged += _groupManager_ActiveControlChanged;

            var task = AddTask();
            // The task control sits three levels below its CloseContainer (container, content
            // panel, task); the same Parent chain is used wherever a task's container is needed.
            // The first task's close button stays disabled so at least one task always exists.
            var closeContainer = task.Parent.Parent.Parent as CloseContainer;
            closeContainer.EnableCloseButton = false;

            // Captured on the UI thread so the manager can post its start and stop events back to
            // it; this relies on the constructor running on the UI thread.
            _manager.GuiSyncContext = SynchronizationContext.Current;
            _manager.StartingCalculation += _manager_StartingCalculation;
            _manager.CalculationStopped += _manager_CalculationStopped;

            _intervalTimer.Tick += _intervalTimer_Tick;
            // Four refreshes per second keep the whole-second countdown text close to the real
            // remaining time.
            _intervalTimer.Interval = 250;
        }

        #endregion

        #region Properties

        public MFCViewModel ViewModel
        {
            get { return _viewModel; }
            set { _viewModel = value; }
        }

        public IExternalAutoSequences ExternalAutoSequences
        {
            get { return _externalAutoSequences; }
            set 
            { 
                _externalAutoSequences = value;

                foreach (var task in Tasks)
                {
                    task.ExternalAutoSequences = _externalAutoSequences;
                }
            }
        }

        public ListWithEvents<TaskUserControl> Tasks
        {
            get { return _tasks; }
            private set { _tasks = value; }
        }

        public SequenceManager Manager
        {
            get { return _manager; }
            private set { _manager = value; }
        }

        public IGroupManager GroupManager
        {
            get { return _groupManager; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the sequence browser is shown.
        /// </summary>
        /// <value><c>true</c> if the sequence browser is shown; otherwise, <c>false</c>.</value>
        public bool ShowSequenceBrowser
        {
            set { expander1.Visible = value; }
            get { return expander1.Visible; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the sequence browser is expanded.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if the sequence browser is expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsSequenceBrowserExpanded
        {
            set { expander1.IsExpanded = value; }
            get { return expander1.IsExpanded; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the active control changed has changed.
        /// </summary>
        public event EventHandler<CloseContainerEventArgs> ActiveControlChanged;

        /// <summary>
        /// Occurs when a layout has been loaded.
        /// </summary>
        public event EventHandler LayoutLoaded;

        /// <summary>
        /// Occurs when a sequence has been clicked.
        /// </summary>
        public event EventHandler<AbstractSequenceEventArgs> SequenceClicked;

        #endregion
        #region Private Methods

        /// <summary>
        /// Handles the ActiveControlChanged event of the _groupManager control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Solrilor.Controls.Containers.CloseContainerEventArgs"/> instance containing the event data.</param>
        private void _groupManager_ActiveControlChanged(object sender, CloseContainerEventArgs e)
        {
            RaiseActiveControlChangedEvent(e);
        }

        /// <summary>
        /// Raises the active control changed event.
        /// </summary>
        /// <param name="e">The <see cref="Solrilor.Controls.Containers.CloseContainerEventArgs"/> instance containing the event data.</param>
        private void RaiseActiveControlChangedEvent(CloseContainerEventArgs e)
        {
            if (ActiveControlChanged != null)
            {
                ActiveControlChanged(this, e);
            }
        }

        /// <summary>
        /// Raises the layout loaded event.
        /// </summary>
        private void RaiseLayoutLoadedEvent()
        {
            if(LayoutLoaded != null)
            {
                LayoutLoaded(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Handles the ListChanged event of the Tasks control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Solrilor.Utils.Collections.ListChangedEventArgs"/> instance containing the event data.</param>
        private void Tasks_ListChanged(object sender, ListChangedEventArgs<TaskUserControl> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.Add:
                case ChangeType.AddItemRange:
                    {
                        // Each new task is wrapped in its own container; the container's Tag
                        // points back to the task so title edits can be copied into TaskName.
                        foreach (var p in e.Items)
                        {
                            // Instantiate a new Close Container.
                            var closeContainer = new CloseContainer
                            {
                                IsSelectable = true,
                                Manager = GroupManager,
                                EnableEditing = true,
                                EnableResizing = true,
                                ResizeOnlyHorizontally = true
                            };

                            var dock = closeContainer.Dock;
                            closeContainer.TextChanging += closeContainer_TextChanging;
                            closeContainer.TextChanged += closeContainer_TextChanged;
                            closeContainer.Close += closeContainer_Close;
                            // The width is set before Dock is set to Fill, and the resize handler
                            // is attached afterwards, so this first sizing does not push its width
                            // onto a partner.
                            closeContainer.Width = _closeContainerWidth.PixelValueInt;
                            closeContainer.Dock = DockStyle.Fill;
                            closeContainer.Resize += closeContainer_Resize;
                            closeContainer.Tag = p;

                            // Set the present dock style of the control to fill.
                            p.Dock = DockStyle.Fill;

                            // Set the current measurement flow control manager in the tasks.
                            p.Manager = Manager;
                            p.ExternalAutoSequences = ExternalAutoSequences;

                            p.Task.SequenceTask.NameChanged += SequenceTask_NameChanged;
                            p.RuleChanged += Task_RuleChanged;

                            // Check for task name unambiguity.
                            var taskName = GetTaskName();
                            p.TaskName = taskName;

                            // Act on a sequence click inside a task 
                            p.SequenceClicked += task_SequenceClicked;

                            // Change the Close Container name as equal to the given name of the sequence task.
                            closeContainer.Text = taskName;

                            // Add the task to the Close Container.
                            closeContainer.Controls.Add(p);

                            // Add the new Close Container to the Grid Row Container.
                            gridRowContainer1.Controls.Add(closeContainer);
                        }

                        break;
                    }
                case ChangeType.Clear:
                case ChangeType.Remove:
                case ChangeType.RemoveRange:
                    {
                        foreach (var p in e.Items)
                        {
                            // Items here are still parented, so the container is found before
                            // removal; a task already detached gives null and RemoveCloseContainer
                            // skips it.
                            var closeContainer = p.Parent.Parent.Parent as CloseContainer;
                            RemoveCloseContainer(closeContainer);
                        }

                        break;
                    }
            }

            // Refresh the grid row container.
            gridRowContainer1.Refresh();
            // Adding or removing a task can change which task is the remote one, so remote state
            // is recomputed.
            EnableOrDisableRemoteMfc();
        }

        private void task_SequenceClicked(object sender, AbstractSequenceEventArgs e)
        {
            if (SequenceClicked != null)
            {
                SequenceClicked(sender, e);
            }
        }

        /// <summary>
        /// Handles the Resize event of the closeContainer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void closeContainer_Resize(object sender, EventArgs e)
        {
            // Synchronize the width of the other close container controls in the same column.
            if (gridRowContainer1.NrOfRows != 1)
            {
                var closeContainer1 = sender as CloseContainer;
                var column = gridRowContainer1.GetColumn(closeContainer1);
                var row = gridRowContainer1.GetRow(closeContainer1);

                if (column != -1 && row != -1)
                {
                    // Get the other close container control from the row position.
                    var closeContainer2 =
                        gridRowContainer1.GetControlFromPosition(column, row != 0 ? 0 : 1) as CloseContainer;

                    // Update the width of the other close container controls.
                    if (closeContainer2 != null)
                    {
                        // Setting the partner's width raises its Resize, which sets this width
                        // back to the same value, so the pair settles rather than looping.
                        closeContainer2.Width = closeContainer1.Width;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the TextChanging event of the closeContainer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Solrilor.Controls.Containers.TextChangingEvent"/> instance containing the event data.</param>
        private void closeContainer_TextChanging(object sender, TextChangingEvent e)
        {
            // Cancel if the text is null or empty.
            e.Cancel = string.IsNullOrEmpty(e.Text);
        }

        /// <summary>
        /// Handles the TextChanged event of the closeContainer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void closeContainer_TextChanged(object sender, EventArgs e)
        {
            if(_suspendCloseContainerTextChanged)
            {
                return;
            }

            // Get the close container control.
            var closeContainer = (CloseContainer)sender;

            // Get the task control.
            var task = (TaskUserControl)closeContainer.Tag;

            // Set the new name of the sequence task.
            task.TaskName = closeContainer.Text;
        }

        /// <summary>
        /// Handles the NameChanged event of a sequence task.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SequenceTaskEventArgs"/> instance containing the event data.</param>
        private void SequenceTask_NameChanged(object sender, SequenceTaskEventArgs e)
        {
            // Every child of the grid is cast to CloseContainer; adding any other control type to
            // gridRowContainer1 would throw here.
            foreach (CloseContainer closeContainer in gridRowContainer1.Controls)
            {
                if (closeContainer.Controls.Count > 0)
                {
                    var task = (TaskUserControl)closeContainer.Controls[0];

                    // Only the first container whose task matches is renamed.
                    if (task.Task.SequenceTask.Equals(e.Task))
                    {
                        closeContainer.Text = e.Task.Name;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Close event of the closeContainer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void closeContainer_Close(object sender, EventArgs e)
        {
            // Get the close container control.
            var closeContainer = (CloseContainer)sender;

            // Get the task control.
            var control = (TaskUserControl)closeContainer.Controls[0];

            // Show the message box.
            var result = MsgBox.Show(Resource.RemoveTask, "", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (result == DialogResult.Yes)
            {
                // Remove the control from the list of tasks.
                _tasks.Remove(control);
            }
        }

        /// <summary>
        /// Handles the MouseDown event of the tcCommands control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void tcCommands_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                _currentPos = e.Location;
                _leftMouseDown = true;
            }
        }

        /// <summary>
        /// Handles the MouseMove event of the tcCommands control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void tcCommands_MouseMove(object sender, MouseEventArgs e)
        {
            if (_leftMouseDown)
            {
                // Dragging begins only once the pointer has moved more than 2 pixels from the
                // press point, so a plain click or double-click does not start a drag.
                if (Math.Abs(_currentPos.X - e.X) > 2 || Math.Abs(_currentPos.Y - e.Y) > 2)
                {
                    var tableNode = this.tcCommands.SelectedNode as SequenceCommandNode;

                    // Is the dragging node of type SequenceCommandNode.
                    if (tableNode != null)
                    {
                        // Get the sequence item from the node and clone it.
                        var sequence = (AbstractSequence)tableNode.Sequence.Clone();

                        // Clear the mouse flags.
                        ClearMouseFlags();

                        // Create a new list.
                        var list = new List<AbstractSequence>();

                        // Add the clone to the list.
                        list.Add(sequence);

                        // Start the drag and drop operation.
                        DoDragDrop(list, DragDropEffects.Copy);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the MouseUp event of the tcCommands control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void tcCommands_MouseUp(object sender, MouseEventArgs e)
        {
            ClearMouseFlags();
        }

        /// <summary>
        /// Handles the MouseDoubleClick event of the tcCommands control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void tcCommands_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var tableNode = this.tcCommands.SelectedNode as SequenceCommandNode;

            // Is the selected node of type SequenceCommandNode.
            if (tableNode != null)
            {
                // Get the active Close Container.
                var closeContainer = GroupManager.Active;

                // With no active task a double-click does nothing.
                if (closeContainer != null)
                {
                    // Get the sequence item from the node and clone it.
                    var sequence = (AbstractSequence)tableNode.Sequence.Clone();

                    // Get the task from the active close container and add the sequence.
                    var task = closeContainer.Controls[0] as TaskUserControl;
                    task.AddSequenceBelowSelectedSequence(sequence);
                }
            }
        }

        /// <summary>
        /// Handles the QueryContinueDrag event of the lbwgCommands control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.QueryContinueDragEventArgs"/> instance containing the event data.</param>
        private void lbwgCommands_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Cancel or drop.
            if (e.Action == DragAction.Cancel || e.Action == DragAction.Drop)
            {
                ClearMouseFlags();
            }
        }

        private void _intervalTimer_Tick(object sender, EventArgs e)
        {
            foreach (var task in Tasks)
            {
                if (task.Rule == TaskRule.Interval && task.IntervalType == IntervalType.Time)
                {
                    var closeContainer = task.Parent.Parent.Parent as CloseContainer;
                    // Seconds round up, so 0.2 s left shows as "1 s" and a countdown reaches 0
                    // only when the interval has fully elapsed.
                    closeContainer.Text = string.Format("{0} [{1} s]",
                        task.TaskName, (int) Math.Ceiling(task.TimerIntervalElapsed.TotalSeconds));
                }
            }
        }

        private void _manager_StartingCalculation(object sender, EventArgs e)
        {
            EnableCloseButton(false);

            // Container titles are overwritten with countdown text during a run; this flag stops
            // closeContainer_TextChanged from copying that text back into the task name.
            _suspendCloseContainerTextChanged = true;
            var hasTimer = false;

            foreach (var task in Tasks)
            {
                var closeContainer = task.Parent.Parent.Parent as CloseContainer;
                closeContainer.EnableEditing = false;

                if (task.Rule == TaskRule.Interval && task.IntervalType == IntervalType.Time)
                {
                    closeContainer.Text = string.Format("{0} [{1} s]",
                        task.TaskName, (int)Math.Ceiling(task.TimerIntervalElapsed.TotalSeconds));

                    hasTimer = true;
                }
            }

            // The timer runs only if at least one task counts a time interval; otherwise there is
            // nothing to refresh.
            if (hasTimer)
            {
                _intervalTimer.Start();
            }
        }

        private void _manager_CalculationStopped(object sender, SequenceStoppedEventArgs e)
        {
            try
            {
                foreach (var task in Tasks)
                {
                    var closeContainer = task.Parent.Parent.Parent as CloseContainer;
                    closeContainer.EnableEditing = true;

                    if (task.Rule == TaskRule.Interval && task.IntervalType == IntervalType.Time)
                    {
                        closeContainer.Text = task.TaskName;
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
            finally
            {
                // The timer stops in finally as well, so a failure while restoring titles cannot
                // leave countdowns ticking after the run.
                _intervalTimer.Stop();

                // Cleared in finally so renaming works again even if restoring the titles above
                // throws.
                _suspendCloseContainerTextChanged = false;

                EnableCloseButton(true);
            }
        }

        private void Task_RuleChanged(object sender, EventArgs e)
        {
            EnableOrDisableRemoteMfc();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sets the default size.
        /// </summary>
        public void SetDefaultSize()
        {
            foreach (var task in _tasks)
            {
                var closeContainer = task.Parent.Parent.Parent as CloseContainer;
                closeContainer.Width = _closeContainerWidth.PixelValueInt;
            }
        }

        /// <summary>
        /// Creates the new task user control and adds it to the listview.
        /// </summary>
        public TaskUserControl AddTask()
        {
            var taskUserControl = new TaskUserControl();

            _tasks.Add(taskUserControl);

            return taskUserControl;
        }

        /// <summary>
        /// Removes the selected task.
        /// </summary>
        public void RemoveSelectedTask()
        {
            // Get the active Close Container.
            var closeContainer = GroupManager.Active;

            // Is the close button of the selected task enabled?
            if (closeContainer != null && closeContainer.EnableCloseButton)
            {
                // Show the message box.
                var result = MsgBox.Show(Resource.RemoveSelectedTask, "", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

                if (result == DialogResult.Yes)
                {
                    // Get the task from the active close container.
                    var task = closeContainer.Controls[0] as TaskUserControl;

                    // Remove the task.
                    _tasks.Remove(task);
                }
            }
        }

        /// <summary>
        /// Clears the sequences from selected task.
        /// </summary>
        public void ClearSequencesFromSelectedTask()
        {
            // Show the message box.
            var result = MsgBox.Show(Resource.RemoveSequences, "", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);

            if (result == DialogResult.Yes)
            {
                // Get the active Close Container.
                var closeContainer = GroupManager.Active;

                // Get the task from the active close container.
                if (closeContainer == null)
                {
                    return;
                }

                var task = closeContainer.Content.Controls[0] as TaskUserControl;

                // Clear all the sequences from the task.
                task.ClearSequences();
            }
        }

        /// <summary>
        /// Removes the sequence from selected task.
        /// </summary>
        public void RemoveSequenceFromSelectedTask()
        {
            // Get the active Close Container.
            var closeContainer = GroupManager.Active;

            // Get the task from the active close container.
            if (closeContainer == null)
            {
                return;
            }

            var task = closeContainer.Content.Controls[0] as TaskUserControl;
            task.Task.RemoveSelectedSequence();
        }

        #endregion

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Release the subscription.
                Tasks.ListChanged -= Tasks_ListChanged;

                _groupManager.ActiveControlChanged -= _groupManager_ActiveControlChanged;

                _manager.StartingCalculation -= _manager_StartingCalculation;
                _manager.CalculationStopped -= _manager_CalculationStopped;

                _intervalTimer.Tick -= _intervalTimer_Tick;
                _intervalTimer.Dispose();

                if (_viewModel != null)
                {
                    _viewModel.Dispose();
                }
            }

            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Clears the mouse flags.
        /// </summary>
        private void ClearMouseFlags()
        {
            _leftMouseDown = false;
        }

        /// <summary>
        /// Gets the name of the task.
        /// </summary>
        private string GetTaskName()
        {
            // Picks the lowest free "Task n", starting at 1; with "Task 1" and "Task 3" taken, the
            // result is "Task 2".
            var count = 0;
            var task = (TaskUserControl)null;
            var name = "";

            do
            {
                count++;
                name = string.Format("Task {0}", count);
                // Names are compared case-sensitively, and this throws if any existing task has a
                // null TaskName.
                task = _tasks.Find(item => item.TaskName.Equals(name));
            } while (task != null);

            return name;
        }

        /// <summary>
        /// Removes the close container.
        /// </summary>
        /// <param name="closeContainer">The close container.</param>
        private void RemoveCloseContainer(CloseContainer closeContainer)
        {
            if (closeContainer != null)
            {
                // The task is detached from the manager and all handlers before disposal so the
                // disposed control receives no more events.
                var task = (TaskUserControl)closeContainer.Content.Controls[0];
                task.Manager = null;
                task.SequenceClicked -= task_SequenceClicked;
                task.Task.SequenceTask.NameChanged -= SequenceTask_NameChanged;
                task.RuleChanged -= Task_RuleChanged;
                
                closeContainer.Close -= closeContainer_Close;
                closeContainer.TextChanging -= closeContainer_TextChanging;
                closeContainer.TextChanged -= closeContainer_TextChanged;
                closeContainer.Resize -= closeContainer_Resize;

                gridRowContainer1.Controls.Remove(closeContainer);
                closeContainer.Dispose();
            }
        }

        /// <summary>
        /// Initializes the list box with groups.
        /// </summary>
        private void InitializeListBoxWithGroups()
        {
            var group = new SequenceCommandGroup("All Commands", tcCommands.NodeHeight);

            foreach (var item in SequenceRecordManager.Instance.Records)
            {
                if (item.VisibleForDragDrop)
                {
                    var node = new SequenceCommandNode(tcCommands.NodeHeight, item);
                    group.Children.Add(node);
                }
            }

            tcCommands.Nodes.Add(group);
            group.ExpandAll();
        }

        /// <summary>
        /// Gets the XML layout.
        /// </summary>
        public string GetXmlLayout()
        {
            var xmlSequenceManager = new XmlSequenceManager();
            xmlSequenceManager.AutostartOnLoad = Manager.AutostartOnLoad;
            xmlSequenceManager.RunFast = Manager.RunFast;
            xmlSequenceManager.ShowSequenceBrowser = expander1.IsExpanded;
            xmlSequenceManager.NrOfRows = gridRowContainer1.NrOfRows;

            foreach (var task in Tasks)
            {
                var xmlSequenceTask = task.GetLayout();
                var closeContainer = task.Parent.Parent.Parent as CloseContainer;
                // Widths are stored as device-independent values so a layout saved at one DPI
                // restores at the same logical size on another.
                xmlSequenceTask.Width = DIP.FromPixels(closeContainer.Width);

                xmlSequenceManager.Tasks.Add(xmlSequenceTask);
            }

            return ObjectHelper.SerializeObject(xmlSequenceManager);
        }

        /// <summary>
        /// Sets the XML layout.
        /// </summary>
        /// <param name="xmlLayout">The XML layout.</param>
        public void SetXmlLayout(string xmlLayout)
        {
            // Suspend layout of the GRC & EP controls.
            extendedPanel1.SuspendLayout();
            // Layout is suspended while tasks are removed and rebuilt so the grid does not reflow
            // for every change.
            gridRowContainer1.SuspendLayout();

            try
            {
                // Deserialize the xml layout.
                var xmlSequenceManager = ObjectHelper.DeserializeObject<XmlSequenceManager>(xmlLayout);

                Manager.AutostartOnLoad = xmlSequenceManager.AutostartOnLoad;
                Manager.RunFast = xmlSequenceManager.RunFast;
                expander1.IsExpanded = xmlSequenceManager.ShowSequenceBrowser;
                // The row count is set before tasks are rebuilt so containers are placed in the
                // saved grid shape.
                gridRowContainer1.NrOfRows = xmlSequenceManager.NrOfRows;

                // Remove all tasks except the first one.
                while (Tasks.Count > 1)
                {
                    // Remove the task.
                    Tasks.RemoveAt(Tasks.Count - 1);
                }

                // The first task is kept and only emptied rather than removed, because it is the
                // one task that can never be closed and other code assumes Tasks[0] exists.
                Tasks[0].Sequences.Clear();

                // Refresh with previously saved tasks that was in the old layout.
                for (int i = 0; i < xmlSequenceManager.Tasks.Count; i++)
                {
                    var xmlSequenceTask = xmlSequenceManager.Tasks[i];
                    TaskUserControl task = null;

                    // Task 0 is reused and every later entry gets a fresh task; each AddTask runs
                    // Tasks_ListChanged, which wraps the task in a container, so the Parent chain
                    // below is valid.
                    if (i != 0)
                    {
                        task = AddTask();
                    }
                    else
                    {
                        task = Tasks[0];
                    }
                    
                    task.SetLayout(xmlSequenceTask);

                    var closeContainer = task.Parent.Parent.Parent as CloseContainer;
                    closeContainer.Width = xmlSequenceTask.Width.PixelValueInt;
                }
            }
            finally
            {
                // Resume layout of the GRC & EP controls.
                gridRowContainer1.ResumeLayout();
                extendedPanel1.ResumeLayout();

                // Raised in finally, so listeners are told even when deserialization or rebuilding
                // fails partway.
                RaiseLayoutLoadedEvent();
            }
        }

        public void SetViewMode(int nrOfRows)
        {
            gridRowContainer1.NrOfRows = nrOfRows;
        }

        public void SetReadOnly(bool readOnly)
        {
            foreach (var task in _tasks)
            {
                task.ReadOnly = readOnly;
            }
        }

        public void EnableCloseButton(bool enable)
        {
            // Skip the first task.
            for (var i = 1; i < _tasks.Count; i++)
            {
                var task = _tasks[i];
                var closeContainer = task.Parent.Parent.Parent as CloseContainer;

                closeContainer.EnableCloseButton = enable;
            }
        }

        private void EnableOrDisableRemoteMfc()
        {
            // Do any tasks have rule remote?
            var taskWithRemoteMfc = false;

            // The first pass only decides whether any task is remote; the second pass needs this
            // before touching each task.
            foreach (var task in Tasks)
            {
                if (task.Rule == TaskRule.Remote)
                {
                    taskWithRemoteMfc = true;
                }
            }

            // Only enable the first remote MFC control.
            var remoteMfcOk = false;

            foreach (var task in Tasks)
            {
                if (task.Rule == TaskRule.Remote)
                {
                    // Only the first remote task keeps its rule; every later one is reset to
                    // Single, so at most one remote task exists after this runs.
                    if (!remoteMfcOk)
                    {
                        // Enable.
                        task.DisableExternalMfc = false;
                        remoteMfcOk = true;
                        // The remote task itself skips the line below and keeps external MFC
                        // enabled.
                        continue;
                    }
                    else
                    {
                        // Disable.
                        task.Rule = TaskRule.Single;
                    }
                }

                // Enable/Disable remote MFC control.
                task.DisableExternalMfc = taskWithRemoteMfc;
            }
            
            // Update the node color.
            foreach (var nodeGroup in tcCommands.Nodes)
            {
                foreach (Node node in nodeGroup.Children)
                {
                    // Is it a sequence node? 
                    if (node is SequenceCommandNode)
                    {
                        var sequenceCommandNode = (SequenceCommandNode)node;
                        // Browser nodes are redrawn to show whether a remote task is present.
                        sequenceCommandNode.HasRemoteMfc = taskWithRemoteMfc;
                    }
                }
            }


            // Redraw.
            foreach (var task in Tasks)
            {
                task.Refresh();
            }
        }
    }
}
