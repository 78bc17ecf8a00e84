/*
 * Draws a nested list of measurement steps (sequences), lets the user select, reorder, copy, paste
 * and edit them, and shows progress and errors while a calculation runs. Each paint first lays out
 * every sequence by writing bounds into the sequence objects (CalculateBounds), then draws from
 * those stored bounds (Render); mouse and drag-drop hit tests read the same stored bounds, so they
 * reflect the last paint. Structural edits go through CommandStack commands so Undo and Redo can
 * reverse them. Events from the SequenceTask either repaint at once or set a flag that a 50 ms
 * timer consumes while the manager is calculating. Parameter editing opens one
 * ConstraintRendererControl, either as an inline child control or inside a sliding popup window.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Solrilor.Utils;
using Solrilor.Plots;

using networkTpc = Solrilor.TransPC.Devices;
using System.Drawing.Drawing2D;
using Solrilor.MeasurementFlowControl.UserInterface.Xml;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;
using Solrilor.Utils.Command;
using System.Windows.Forms.Design;
using Solrilor.Controls;
using Solrilor.Controls.Containers;
using Button = System.Windows.Forms.Button;
using System.Drawing.Imaging;

namespace Solrilor.MeasurementFlowControl.UserInterface
{
    public class SequenceControl : Panel
    {
        /// <summary>
        /// Wraps a list of XmlSequence in a type of its own so a selection can be put on the
        /// clipboard as one object; the paste branch of OnKeyDown checks the clipboard for exactly
        /// this type.
        /// </summary>
        public class XmlSequenceList
        {
            public List<Xml.XmlSequence> XmlSequences = new List<Solrilor.MeasurementFlowControl.UserInterface.Xml.XmlSequence>();

            public XmlSequenceList()
            {
            }

            /// <summary>
            /// Keeps the caller's list reference as the field value.
            /// </summary>
            public XmlSequenceList(List<Xml.XmlSequence> xmlSequences)
            {
                this.XmlSequences = xmlSequences;
            }
        }

        #region fieldMembers

        /// <summary>
        /// Layout sizes, read through PixelValue wherever bounds are computed or drawn: element
        /// width, indentation per nesting level, left and top margins, vertical gap, minimum row
        /// height, padding around the inline editor and corner size of block shapes.
        /// </summary>
        private DIP _sequenceWidth = (DIP)200;
        private DIP _levelOffset = (DIP)35;
        private DIP _xMargin = (DIP)20;
        private DIP _yMargin = (DIP)10;
        /// <summary>
        /// Vertical gap between stacked elements; half of it inflates every hit area, so a point
        /// inside a gap still hits one of its neighbours, and the drop line is drawn in the middle
        /// of the gap.
        /// </summary>
        private DIP _offsetBetweenSequences = (DIP)6;
        private DIP _minSequenceHeight = (DIP)20;
        private DIP _marginAroundConstraintRenderer = (DIP)5;
        private DIP _roundCorner = (DIP)15;

        /// <summary>
        /// Item under a left mouse press on its body (not on its closing element); MouseMove starts
        /// a drag from it once the pointer has moved more than 5 pixels.
        /// </summary>
        private AbstractSequence _draggableSource;
        /// <summary>
        /// Items carried by the drag currently over the control; set in DragOver and cleared when
        /// the drop is refused or the drag ends.
        /// </summary>
        private List<AbstractSequence> _draggableSequences;
        private Point _mouseDownPoint = Point.Empty;
        /// <summary>
        /// True while the drag was started by this control; DragOver then offers Move instead of
        /// Copy and DragDrop asks the insert commands to remove the items from their old place.
        /// </summary>
        private bool _localDragDrop;
        /// <summary>
        /// Insert target during a drag; drawn as a line by RenderDraggableLine and read by
        /// DoDragDropInsert. Null means no target, which on drop appends to the top-level list.
        /// </summary>
        private HitSequenceInfo _hitInfo;
        private SequenceTask _sequenceTask = new SequenceTask();
        private SequenceManager _manager;
        /// <summary>
        /// Last error reported by the task; the sequence it names is drawn with the error band and
        /// info text. ResetError clears it.
        /// </summary>
        private SequenceErrorEventArgs _error;
        /// <summary>
        /// Step the running task reported last; drawn highlighted in light yellow until the task
        /// finishes.
        /// </summary>
        private AbstractSequence _currentSequence;
        /// <summary>
        /// Set by RepaintOnIdle and consumed by the repaint timer, so bursts of task events cause
        /// at most one refresh per timer tick.
        /// </summary>
        private bool _repaintFlag;
        /// <summary>
        /// Button placed under an error while a calculation is still running; clicking it asks the
        /// task to restart.
        /// </summary>
        private Button _btRestartTask = new Button();

        /// <summary>
        /// Editor for the parameters of one sequence; non-null only while editing, so at most one
        /// editor exists at a time.
        /// </summary>
        private ConstraintRendererControl _constraintRenderer;
        private List<Control> _additionalRenderControls = new List<Control>();
        private SlidingWindow _slidingWindow = new SlidingWindow();
        private bool _usePopupWindowForEditing = false;

        /// <summary>
        /// Sequence whose edit button is under the mouse pointer; drawn with a gray background
        /// behind the icon.
        /// </summary>
        private AbstractSequence _sequenceMouseOver = null;
        /// <summary>
        /// Sequence the user opened through the edit button or a double click; a second click on
        /// the same edit button closes the editor.
        /// </summary>
        private AbstractSequence _sequenceIsEditing = null;

        private CommandStack _commandStack = new CommandStack();
        private ListWithEvents<AbstractSequence> _currentSelectedSequences = new ListWithEvents<AbstractSequence>();

        /// <summary>
        /// Drives throttled repaints during a calculation; started when the manager starts
        /// calculating and stopped by its own tick once the calculation has ended.
        /// </summary>
        private Timer _repaintTimer = new Timer();
        /// <summary>
        /// When non-empty, painting shows only this text in a box instead of the sequences.
        /// </summary>
        private string _message = "";

        /// <summary>
        /// Set while the task loads a layout, through the hooks installed in SetLayout; Repaint and
        /// RepaintOnIdle do nothing while it is true.
        /// </summary>
        private bool _suspendRefresh = false;

        private bool _readOnly = false;

        /// <summary>
        /// Anchor of a Shift-click range selection; updated by every plain or Ctrl click that hits
        /// a sequence.
        /// </summary>
        private AbstractSequence _firstShiftHit = null;
        #endregion

        #region Constructors
        public SequenceControl()
        {
            // 50 ms bounds the refresh rate during a calculation: many RefreshView or NextSequence
            // events within one interval still produce one Refresh.
            this._repaintTimer.Interval = 50;
            this._repaintTimer.Tick += new EventHandler(_repaintTimer_Tick);
            
            this.DoubleBuffered = true;
            // Together with DoubleBuffered these styles make WinForms paint only through the Paint
            // event into an off-screen buffer and repaint fully on resize, which this control
            // relies on because every paint redraws everything.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // Task events are wired once here and unwired in Dispose; they arrive through the
            // SequenceTask property, which is fixed after construction.
            this.SequenceTask.EnableChanged += this.SequenceTask_EnableChanged;

            this.Paint += this.TaskSequenceControl_Paint;

            this.AllowDrop = true;
            this.DragOver += this.TaskSequenceControl_DragOver;
            this.DragDrop += this.TaskSequenceControl_DragDrop;
            this.QueryContinueDrag += this.TaskSequenceControl_QueryContinueDrag;
            this.MouseLeave += new EventHandler(this.SequenceControl_MouseLeave);
            this.MouseDown += this.TaskSequenceControl_MouseDown;
            this.MouseMove += this.TaskSequenceControl_MouseMove;
            this.MouseDoubleClick += this.TaskSequenceControl_MouseDoubleClick;
            this.MouseUp += this.TaskSequenceControl_MouseUp;

            this.SequenceTask.StartingCalculation += this.SequenceTask_StartingCalculation;
            this.SequenceTask.NextSequence += this.SequenceTask_NextSequence;
            this.SequenceTask.RefreshView += this.SequenceTask_RefreshView;
            this.SequenceTask.ErrorHappened += this.SequenceTask_ErrorHappened;
            this.SequenceTask.Finished += this.SequenceTask_Finished;
            this.SequenceTask.SequencesChanged += this.SequenceTask_SequencesChanged;
            this.SequenceTask.WaitingForCalculations += SequenceTask_WaitingForCalculations;
            this.SequenceTask.FinishedWaitingForCalculations += SequenceTask_FinishedWaitingForCalculations;


            // The popup used when UsePopupWindowForEditing is set hides when it loses focus; its
            // PopupHolderClosing event closes the editor and writes the values back.
            this._slidingWindow.HideWindowOnFocusLost = true;
            this._slidingWindow.EnableCloseButton = true;
            this._slidingWindow.ShowInTaskbar = false;
            this._slidingWindow.PopupHolderClosing += _slidingWindow_PopupHolderClosing;
            this._slidingWindow.TopMost = true;

            // Any change of the selection list raises SequenceClicked and repaints, through
            // _currentSelectedSequences_ListChanged.
            this._currentSelectedSequences.SuspendableListChanged += _currentSelectedSequences_ListChanged;
            this._btRestartTask.Click += this._btRestartTask_Click;
        }

        #endregion Constructors

        #region properties
        /// <summary>
        /// The manager owns the calculation; this control registers its task with it and listens
        /// for start and stop to drive the repaint timer and the restart button.
        /// </summary>
        public SequenceManager Manager
        {
            get { return _manager; }
            set 
            {
                // Setting null removes this control's task from the previous manager and
                // unsubscribes from it; a non-null value adds the task to the new manager's Tasks
                // and subscribes.
                if (value == null) 
                {
                    if (_manager != null)
                    {
                        _manager.Tasks.Remove(this.SequenceTask);
                        _manager.StartingCalculation -= _manager_StartingCalculation;
                        _manager.CalculationStopped -= _manager_CalculationStopped;
                    }
                }
                _manager = value;
                if (_manager != null) 
                {
                    _manager.Tasks.Add(this.SequenceTask);
                    _manager.StartingCalculation += _manager_StartingCalculation;
                    _manager.CalculationStopped += _manager_CalculationStopped;
                }
            }
        }

        /// <summary>
        /// First entry of the selection list in the order of adding, or null when nothing is
        /// selected. After a Shift-click range it is the item with the lowest index.
        /// </summary>
        public AbstractSequence CurrentSelectedSequence
        {
            get 
            {
                if (this.CurrentSelectedSequences.Count > 0)
                {
                    return CurrentSelectedSequences[0];
                }
                return null; 
            }
        }

        public ListWithEvents<AbstractSequence> CurrentSelectedSequences 
        { 
            get { return _currentSelectedSequences; } 
        }

        public SequenceTask SequenceTask 
        {
            get { return _sequenceTask; }
            private set { this._sequenceTask = value; }
        }

        /// <summary>
        /// Rule, interval type and interval value are stored on the SequenceTask; the control only
        /// forwards them. Rule Remote restricts drops and text colour and, while calculating,
        /// replaces the drawing with the remote text.
        /// </summary>
        public TaskRule Rule 
        {
            get { return this.SequenceTask.Rule; }
            set { this.SequenceTask.Rule = value; }
        }

        public IntervalType IntervalType
        {
            get { return this.SequenceTask.IntervalType; }
            set { this.SequenceTask.IntervalType = value; }
        }

        public double IntervalValue
        {
            get { return this.SequenceTask.IntervalValue; }
            set { this.SequenceTask.IntervalValue = value; }
        }

        public ListWithEvents<AbstractSequence> Sequences
        {
            get { return this.SequenceTask.Sequences; }
        }

        /// <summary>
        /// False when no manager is set, so a control without a manager acts as not running and
        /// stays editable.
        /// </summary>
        public bool IsCalculating {
            get { return this.Manager != null && this.Manager.IsCalculating; }
        }

        /// <summary>
        /// Controls refreshed at the start of every paint of this control, so they stay in step
        /// with it.
        /// </summary>
        public List<Control> AdditionalRenderControls
        {
            get { return _additionalRenderControls; }
            private set { _additionalRenderControls = value; }
        }

        public bool UsePopupWindowForEditing
        {
            get { return _usePopupWindowForEditing; }
            set { _usePopupWindowForEditing = value; }
        }

        public CommandStack CommandStack
        {
            get { return _commandStack; }
        }

        public bool ReadOnly
        {
            get { return _readOnly; }
            set { _readOnly = value; }
        }

        /// <summary>
        /// Set while the task waits for calculations and cleared when it finishes waiting or the
        /// task finishes.
        /// </summary>
        public string Message 
        {
            get { return _message; }
            set 
            {
                // An unchanged value returns early, so repeated events setting the same text cause
                // no repaint.
                if (StringHelper.CompareString(value, _message))
                {
                    return;
                }
                _message = value;
                this.Repaint();
            }
        }

       
        #endregion properties

        #region eventMembers

        /// <summary>
        /// Editing is raised when an editor is created, FinishedEditing after it has been closed
        /// and disposed.
        /// </summary>
        public event EventHandler Editing;
        public event EventHandler FinishedEditing;

        public event EventHandler<LoadSequenceEventArgs> LoadingLayout;
        public event EventHandler<AbstractSequenceEventArgs> SequenceClicked;

        #endregion eventMembers

        #region eventHandling

        private void SequenceTask_EnableChanged(object sender, SequenceTaskEventArgs e)
        {
            this.Repaint();
        }

        protected void RaiseEditingEvent()
        {
            if (Editing != null)
            {
                Editing(this, EventArgs.Empty);
            }
        }

        protected void RaiseSequenceClickedEvent(AbstractSequence sequence) 
        {
            if (SequenceClicked != null) 
            {
                SequenceClicked(this, new AbstractSequenceEventArgs(sequence));
            }
        }

        protected void RaiseFinishedEditingEvent()
        {
            if (FinishedEditing != null)
            {
                FinishedEditing(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises LoadingLayout with the given layout wrapped in LoadSequenceEventArgs.
        /// </summary>
        protected void RaiseLoadingLayoutEvent(XmlSequenceTask xmlTask)
        {
            if (LoadingLayout != null)
            {
                LoadingLayout(this, new LoadSequenceEventArgs(xmlTask));
            }
            
        }

        /// <summary>
        /// While calculating, a pending flag from RepaintOnIdle leads to one synchronous Refresh;
        /// once the calculation has ended the timer stops itself, so later RepaintOnIdle calls have
        /// no effect until the next start.
        /// </summary>
        private void _repaintTimer_Tick(object sender, EventArgs e)
        {
            if (this.IsCalculating)
            {
                if (_repaintFlag)
                {
                    _repaintFlag = false;
                    Refresh();
                }
            }
            else
            {
                _repaintTimer.Stop();
            }
        }

        /// <summary>
        /// A new calculation clears a previous error and its restart button before starting the
        /// throttled repaint timer.
        /// </summary>
        private void _manager_StartingCalculation(object sender, EventArgs e)
        {
            this.ResetError();
            _repaintTimer.Start();
        }

        private void SequenceTask_StartingCalculation(object sender, SequenceTaskEventArgs e)
        {
            this.ResetError();           
        }

        /// <summary>
        /// Removing the restart button here keeps it from staying visible after the calculation
        /// that produced the error has stopped.
        /// </summary>
        private void _manager_CalculationStopped(object sender, SequenceStoppedEventArgs e)
        {
            Controls.Remove(_btRestartTask);
            this.Repaint();
        }

        /// <summary>
        /// Clearing the message and the running step returns the view to the plain list.
        /// </summary>
        private void SequenceTask_Finished(object sender, SequenceTaskEventArgs e)
        {
            this.Message = "";
            _currentSequence = null;
            this.Repaint();
        }

        /// <summary>
        /// In RunFast mode no step is highlighted and no repaint is requested, which keeps the UI
        /// work per step at a minimum.
        /// </summary>
        private void SequenceTask_NextSequence(object sender, SequenceEventArgs e)
        {
            if(e.Context.GlobalContext.RunFast) 
            {
                _currentSequence = null;
                return;
            }

            // Only flags a repaint; the timer tick performs it, so fast step changes are merged.
            _currentSequence = e.Sequence;
            this.RepaintOnIdle();
        }

        private void SequenceTask_RefreshView(object sender, SequenceEventArgs e)
        {
            this.RepaintOnIdle();
        }

        /// <summary>
        /// When the task restarts itself on errors the error is not stored, so no error band or
        /// restart button appears.
        /// </summary>
        private void SequenceTask_ErrorHappened(object sender, SequenceErrorEventArgs e)
        {
            if (!this.SequenceTask.RestartTaskOnError)
            {
                _error = e;
                this.Repaint();
            }
        }

        private void SequenceTask_SequencesChanged(object sender, SequenceTaskListChangedEventArgs e)
        {
            this.Repaint();
        }

        private void SequenceTask_WaitingForCalculations(object sender, SequenceTaskEventArgs e)
        {
            this.Message = Resource.WaitingForCalculations;
        }

        private void SequenceTask_FinishedWaitingForCalculations(object sender, SequenceTaskEventArgs e)
        {
            this.Message = "";
        }

        /// <summary>
        /// Lays out first, then draws. The translation by AutoScrollPosition, which WinForms
        /// reports as zero or negative when scrolled, lets all drawing use content coordinates
        /// stored in the sequence bounds.
        /// </summary>
        private void TaskSequenceControl_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.PageUnit = GraphicsUnit.Pixel;
            g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);

            float width = 0;
            float height = 0;
            this.CalculateBounds(g, ref width, ref height);

            // The scroll area follows the laid-out extent; the +1 covers the fractional part lost
            // by the int casts.
            if (this.AutoScrollMinSize.Width != width || this.AutoScrollMinSize.Height != height)
            {
                this.AutoScrollMinSize = new System.Drawing.Size((int)width + 1, (int)height + 1);
            }

            // Extra render controls are refreshed before this control draws its own content.
            foreach (Control control in this.AdditionalRenderControls)
            {
                control.Refresh();
            }

            this.RenderBackground(g);

            // A message hides the sequences completely, and the drag line and disabled shadow are
            // not drawn either.
            if (!string.IsNullOrEmpty(Message))
            {
                RenderMessage(g);
                return;
            }

            // While a remotely ruled task runs, only the remote text is shown; otherwise the
            // sequences, the drop line and, for a disabled task, a gray shadow are drawn in that
            // order.
            if (this.SequenceTask.Enabled && this.SequenceTask.Rule == TaskRule.Remote && this.IsCalculating)
            {
                RenderRemoteMfcText(g);
            }
            else
            {
                this.Render(g);
                this.RenderDraggableLine(g);
                this.RenderEnableShadow(g);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Keys that change the steps work only while the flow is editable and not running;
            // copying works always.
            bool canEdit = !ReadOnly && !this.IsCalculating;
            if (canEdit && e.KeyCode == Keys.Delete && this.CurrentSelectedSequence != null)
            {
                this.RemoveSequences(this.CurrentSelectedSequences);
            }

            // Copy serialises the selected sequences to XML and puts them on the clipboard as an
            // XmlSequenceList; it runs even in read-only mode or during a calculation.
            if (Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.C && this.CurrentSelectedSequences.Count > 0)
            {
                List<XmlSequence> xmlSequences = XmlHelper.GetXmlSequences(this.CurrentSelectedSequences);
                XmlSequenceList list = new XmlSequenceList(xmlSequences);
                XmlClipboardObject<XmlSequenceList> clipboard = new XmlClipboardObject<XmlSequenceList>(list);
                clipboard.CopyToClipboard();
            }

            // The XML is taken before the removal so it still describes the items; the removal
            // goes through a command and can be undone.
            if (canEdit && Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.X && this.CurrentSelectedSequences.Count > 0)
            {
                List<XmlSequence> xmlSequences = XmlHelper.GetXmlSequences(this.CurrentSelectedSequences);
                this.RemoveSelectedSequences();
                XmlSequenceList list = new XmlSequenceList(xmlSequences);
                XmlClipboardObject<XmlSequenceList> clipboard = new XmlClipboardObject<XmlSequenceList>(list);
                clipboard.CopyToClipboard();
            }

            // Paste target: a selected block receives the items at the end of its children; a
            // selected plain item puts them at the end of its parent's children, or of the
            // top-level list when it has no parent; with no selection they go to the end of the
            // top-level list.
            if (canEdit && Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.V && ClipboardHelper.Contains<XmlSequenceList>())
            {
                XmlSequenceList list = ClipboardHelper.Get<XmlSequenceList>();
                List<AbstractSequence> sequences = this.SequenceTask.GetSequencesFromXml(list.XmlSequences);
                if (this.CurrentSelectedSequence != null)
                {
                    if (this.CurrentSelectedSequence.IsBlock)
                    {
                        this.CurrentSelectedSequence.Children.AddRange(sequences);
                    }
                    else if (this.CurrentSelectedSequence.Parent != null)
                    {
                        this.CurrentSelectedSequence.Parent.Children.AddRange(sequences);
                    }
                    else
                    {
                        this.Sequences.AddRange(sequences);
                    }
                }
                else
                {
                    this.Sequences.AddRange(sequences);
                }

                this.Repaint();
            }

            // Undo and Redo replay the command stack, which holds the clear, remove and insert
            // commands issued by this control.
            if (canEdit && Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.Z)
            {
                this.Undo();
            }

            if (canEdit && Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.Y)
            {
                this.Redo();
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Returning true for every key sends arrows, Tab and the like to OnKeyDown instead of
        /// letting WinForms use them for focus navigation.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            return true;
        }

        /// <summary>
        /// Drag feedback: decides whether the dragged data may be dropped, computes the insert
        /// target under the pointer, sets the drag effect and repaints so the drop line follows the
        /// mouse.
        /// </summary>
        private void TaskSequenceControl_DragOver(object sender, DragEventArgs e)
        {
            // Returning here leaves the effect as WinForms set it and keeps any earlier target
            // unchanged.
            if (ReadOnly || this.IsCalculating || !this.SequenceTask.Enabled)
            {
                return;
            }

            if (e.Data.GetDataPresent(typeof(List<AbstractSequence>)))            
            {
                _draggableSequences = (List<AbstractSequence>)e.Data.GetData(typeof(List<AbstractSequence>));
               
                bool allowedDrop = true;
                // Under the Remote rule, a drag containing any item whose IsExternalSequence is
                // false is left without a new effect or target.
                if (this.Rule == TaskRule.Remote)
                {                    
                    AbstractSequence foundSeq = _draggableSequences.Find((AbstractSequence item) => { return !item.IsExternalSequence; });
                    if (foundSeq != null)
                    {
                        return;
                    }
                }

                // Items with IsRootSequence set make the drop invalid.
                bool foundClassSequence = _draggableSequences.Find((AbstractSequence item) => { return item.IsRootSequence; }) != null;
                allowedDrop &= !foundClassSequence;

                // The drag position comes in screen coordinates; PointToClient and the scroll
                // shift turn it into the content coordinates the stored bounds use. Both steps are
                // plain offsets, so their order does not change the result.
                Point pt = this.PointToClient(this.PointShifted(new Point(e.X, e.Y)));
                _hitInfo = this.GetInsertPoint(pt);
                if (_hitInfo != null)
                {
                    // A target for which HitSequence.IsDescendant returns true for any dragged
                    // item also makes the drop invalid.
                    bool found = _draggableSequences.Find((AbstractSequence item) => { return _hitInfo.HitSequence.IsDescendant(item); }) != null;
                    allowedDrop &= !found;
                }

                if (!allowedDrop)
                {
                    _hitInfo = null;
                    _draggableSequences = null;
                    e.Effect = DragDropEffects.None;
                }
                else if (_hitInfo != null)
                {
                    // Own drags move, foreign drags copy; without a target the drop appends to the
                    // top-level list and is offered as a copy.
                    e.Effect = _localDragDrop ? DragDropEffects.Move : DragDropEffects.Copy;
                }
                else
                {
                    e.Effect = DragDropEffects.Copy;
                }

                this.Repaint();
                return;
            }

            // Data of any other type is refused and the target is cleared.
            _hitInfo = null;
            _draggableSequences = null;
            e.Effect = DragDropEffects.None;                        
        }

        /// <summary>
        /// Converts a client point to content coordinates by subtracting AutoScrollPosition.
        /// </summary>
        private Point PointShifted(Point pt)
        {
            return PointShifted(pt, true);
        }

        /// <summary>
        /// With minus the point goes from client to content coordinates, otherwise back. Example:
        /// scrolled down by 100 pixels, AutoScrollPosition.Y is -100, so client y 20 becomes
        /// content y 120, and content y 120 becomes client y 20 again.
        /// </summary>
        private Point PointShifted(Point pt, bool minus)
        {
            if (minus)
            {
                return new Point(pt.X - AutoScrollPosition.X, pt.Y - AutoScrollPosition.Y);
            }
            else
            {
                return new Point(pt.X + AutoScrollPosition.X, pt.Y + AutoScrollPosition.Y);
            }
        }

        /// <summary>
        /// Performs the insert at the target computed by the last DragOver and then resets all drag
        /// state, including the target.
        /// </summary>
        private void TaskSequenceControl_DragDrop(object sender, DragEventArgs e)
        {
            if (ReadOnly || this.IsCalculating || !this.SequenceTask.Enabled)
            {
                return;
            }

            if (e.Data.GetDataPresent(typeof(List<AbstractSequence>)))
            {
                List<AbstractSequence> draggableSequences = (List<AbstractSequence>)e.Data.GetData(typeof(List<AbstractSequence>));
                               
                // A local drag passes true so the insert commands remove the items from their old
                // place; a foreign drag inserts them as new items.
                if (_localDragDrop)
                {
                    this.DoDragDropInsert(draggableSequences, true);                 
                }
                else
                {                    
                    this.DoDragDropInsert(draggableSequences, false);
                }
            }

            this.ClearMouseFlags();
        }

        /// <summary>
        /// A cancelled drag (for example with Escape) would otherwise leave the drop line and drag
        /// state behind.
        /// </summary>
        private void TaskSequenceControl_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (e.Action == DragAction.Cancel)
            {
                this.ClearMouseFlags();
            }
        }

        private void CloseConstraintRenderer()
        {
            if (_constraintRenderer != null)
            {
                this.FinishEditing(_constraintRenderer.Sequence);
            }
        }

        /// <summary>
        /// A left press selects, extends the selection, prepares a drag or toggles the editor,
        /// depending on what was hit and which modifier key is held.
        /// </summary>
        private void TaskSequenceControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (ReadOnly || this.IsCalculating || !this.SequenceTask.Enabled)
            {
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                this.Focus();

                // The press position is kept in content coordinates; MouseMove compares against it
                // to detect the start of a drag.
                _mouseDownPoint = this.PointShifted(e.Location);
                HitSequenceInfo hitInfo = this.GetInsertPoint(_mouseDownPoint);

                if (hitInfo != null)
                {
                    // Shift with an anchor selects a contiguous range inside the anchor's list:
                    // its parent's children, or the top-level list when it has no parent. A click
                    // outside that list falls through to a normal click.
                    if (Control.ModifierKeys == Keys.Shift && _firstShiftHit != null)
                    {
                        ListWithEvents<AbstractSequence> sequences = this.Sequences;
                        if (_firstShiftHit.Parent != null)
                        {
                            sequences = _firstShiftHit.Parent.Children;
                        }
                        if (sequences.Contains(hitInfo.HitSequence))
                        {
                            int indexFirstHit = sequences.IndexOf(_firstShiftHit);
                            int indexCurrentHit = sequences.IndexOf(hitInfo.HitSequence);
                            int tmp = indexFirstHit;

                            // The two indices are put in ascending order. Example: anchor at index
                            // 4 and click at index 1 select the items at 1, 2, 3 and 4.
                            if (indexFirstHit > indexCurrentHit)
                            {
                                indexFirstHit = indexCurrentHit;
                                indexCurrentHit = tmp;
                            }

                            if (indexFirstHit != -1 && indexCurrentHit != -1)
                            {
                                this.CurrentSelectedSequences.Clear();
                                for (int i = indexFirstHit; i <= indexCurrentHit; i++)
                                {
                                    CurrentSelectedSequences.Add(sequences[i]);
                                }
                                // Returning before the anchor is updated lets repeated
                                // Shift-clicks extend from the same anchor.
                                return;
                            }
                        }
                    }

                    _firstShiftHit = hitInfo.HitSequence;
                    
                    // Only Ctrl alone keeps the earlier selection; any other modifier state
                    // replaces it with the clicked item.
                    if (Control.ModifierKeys != Keys.Control)
                    {
                        this.CurrentSelectedSequences.Clear();
                    }

                    this.CurrentSelectedSequences.Add(hitInfo.HitSequence);

                    // A click on a block's closing element selects the block but starts no drag.
                    if (hitInfo != null && !hitInfo.HitCloseElement) 
                    {
                        _draggableSource = hitInfo.HitSequence;
                    
                    }
                    else
                    {
                        _draggableSource = null;
                    }
                  
                    // A click on the edit button toggles the editor. A second click on the same
                    // item closes the editor through FinishEditing.
                    if (hitInfo.HitSequence.BoundsOfEditButton.Contains(_mouseDownPoint))
                    {
                        _sequenceMouseOver = null;
                        this.Repaint();
                        if (_sequenceIsEditing == null || !_sequenceIsEditing.Equals(hitInfo.HitSequence))
                        {
                            _sequenceIsEditing = hitInfo.HitSequence;
                            this.StartEditing(hitInfo.HitSequence);
                        }
                        else
                        {
                            _sequenceIsEditing = null;
                            this.FinishEditing(hitInfo.HitSequence);
                        }
                    }
                }
                else
                {
                    // A press on empty space clears the selection and the editing marker.
                    this.CurrentSelectedSequences.Clear();
                    _sequenceIsEditing = null;
                    return;
                }               
            }
        }

        /// <summary>
        /// Starts a drag once the pressed pointer has moved far enough, and tracks which edit
        /// button the pointer is over for the hover highlight.
        /// </summary>
        private void TaskSequenceControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (ReadOnly || this.IsCalculating || !this.SequenceTask.Enabled)
            {
                return;
            }

            if (e.Button == MouseButtons.Left && _draggableSource != null)
            {
                Point shifted = this.PointShifted(e.Location);
                // More than 5 pixels in either direction starts the drag; smaller moves stay a
                // click. Only the pressed item is dragged, even when more items are selected.
                if (Math.Abs(this._mouseDownPoint.X - shifted.X) > 5 || Math.Abs(this._mouseDownPoint.Y - shifted.Y) > 5)
                {
                    List<AbstractSequence> sequences = new List<AbstractSequence>();
                    sequences.Add(_draggableSource);
                    _localDragDrop = true;
                    // DoDragDrop runs the drag until the drop or cancel, so the DragOver and
                    // DragDrop handlers run before this call returns.
                    this.DoDragDrop(sequences, DragDropEffects.Copy | DragDropEffects.Move);
                }
            }

            Point pt = this.PointShifted(e.Location);
            HitSequenceInfo hitInfo = this.GetInsertPoint(pt);
            AbstractSequence previousMouseOver = this._sequenceMouseOver;
            if (hitInfo != null)
            {
                if (hitInfo.HitSequence.BoundsOfEditButton.Contains(pt))
                {
                    _sequenceMouseOver = hitInfo.HitSequence;
                }
                else
                {
                    _sequenceMouseOver = null;
                }
            }
            else
            {
                _sequenceMouseOver = null;
            }

            // Repaints only when the hovered edit button changes, so plain mouse movement over the
            // list causes no redraw.
            if (previousMouseOver != null || _sequenceMouseOver != null)
            {
                if(!object.Equals(previousMouseOver, _sequenceMouseOver))
                {
                    this.Repaint();
                }
            }
        }

        /// <summary>
        /// A double click opens the editor only for sequences that have parameters; with an editor
        /// already open, StartEditing does nothing.
        /// </summary>
        private void TaskSequenceControl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (ReadOnly || this.IsCalculating || !this.SequenceTask.Enabled)
            {
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                Point pt = this.PointShifted(e.Location);
                HitSequenceInfo hitInfo = this.GetInsertPoint(pt);
                if (hitInfo != null) 
                {
                    if (hitInfo.HitSequence.Parameters.Count > 0)
                    {
                        _sequenceIsEditing = hitInfo.HitSequence;
                        this.StartEditing(hitInfo.HitSequence);
                    }
                }
            }
        }

        /// <summary>
        /// Releasing the button ends any prepared drag and removes the drop line.
        /// </summary>
        private void TaskSequenceControl_MouseUp(object sender, MouseEventArgs e)
        {
            this.ClearMouseFlags();
        }

        private void SequenceControl_MouseLeave(object sender, EventArgs e)
        {
            if (_sequenceMouseOver != null)
            {
                this.Repaint();
            }

            _sequenceMouseOver = null;
        }

        /// <summary>
        /// Every change of the selection reports the first selected sequence, which is null after
        /// the selection was cleared.
        /// </summary>
        private void _currentSelectedSequences_ListChanged(object sender, ListChangedEventArgs<AbstractSequence> e)
        {
            this.RaiseSequenceClickedEvent(CurrentSelectedSequence);
            this.Repaint();
        }

        private void Instance_ExternalSequenceChanged(object sender, EventArgs e)
        {
            this.Refresh();
        }

        /// <summary>
        /// Exceptions from restarting the calculation are caught here and not passed on.
        /// </summary>
        private void _btRestartTask_Click(object sender, EventArgs e)
        {
            try
            {
                this.SequenceTask.RestartCalculation();
            }
            catch (Exception)
            { }
        }

        #endregion eventHandling

        #region functions

        public void Undo()
        {
            _commandStack.Undo();
        }

        public void Redo()
        {
            _commandStack.Redo();
        }

        /// <summary>
        /// Clearing goes through a command so the removed sequences can be restored with Undo.
        /// </summary>
        public void ClearSequences()
        {
            ClearSequencesCommand command = new ClearSequencesCommand(this.SequenceTask, this.Sequences);
            this.CommandStack.ExecuteCommand(command);
        }

        public void RemoveSelectedSequences()
        {
            RemoveSequences(this.CurrentSelectedSequences);
        }

        /// <summary>
        /// An empty list returns early, so no empty command lands on the undo stack.
        /// </summary>
        public void RemoveSequences(IList<AbstractSequence> sequences)
        {
            if (sequences.Count == 0)
            {
                return;
            }

            RemoveSequenceCommand command = new RemoveSequenceCommand(this.SequenceTask, sequences);
            this.CommandStack.ExecuteCommand(command);
            
            Repaint();
        }

        /// <summary>
        /// Moves the selection to a neighbour of the currently selected sequence: the previous
        /// sibling, else the next one, else the parent, else nothing. Needs a selected sequence,
        /// since the Parent of CurrentSelectedSequence is read at once. Example: the first of three
        /// siblings selected leads to the second one.
        /// </summary>
        private void SelectSequence()
        {
            int index = -1;
            ListWithEvents<AbstractSequence> list = null;
            AbstractSequence selectedSequence = this.CurrentSelectedSequence;
            if (this.CurrentSelectedSequence.Parent == null)
            {
                index = this.Sequences.IndexOf(this.CurrentSelectedSequence);
                list = this.Sequences;
            }
            else
            {
                index = CurrentSelectedSequence.Parent.Children.IndexOf(this.CurrentSelectedSequence);
                list = this.CurrentSelectedSequence.Parent.Children;
            }

            this.CurrentSelectedSequences.Clear();
            if (index - 1 >= 0)
            {
                this.CurrentSelectedSequences.Add(list[index - 1]);
            }
            else
            {
                if (index + 1 < list.Count)
                {
                    this.CurrentSelectedSequences.Add(list[index + 1]);
                }
                else
                {
                    if (selectedSequence.Parent != null)
                    {
                        this.CurrentSelectedSequences.Add(selectedSequence.Parent);
                    }
                    else
                    {
                        this.CurrentSelectedSequences.Clear();
                    }
                }
            }
        }
        
        /// <summary>
        /// Serialises the whole task, including its sequences, into an XmlSequenceTask through
        /// XmlHelper.
        /// </summary>
        public XmlSequenceTask GetLayout()
        {
            return XmlHelper.GetXmlSequenceTask(this.SequenceTask);
        }

        /// <summary>
        /// Installs hooks that the task calls around loading, so the many list changes during the
        /// load do not each trigger a repaint.
        /// </summary>
        public void SetLayout(XmlSequenceTask xmlTask)
        {
            this.SequenceTask.BeforeLoadingLayout = () => { this._suspendRefresh = true; };
            this.SequenceTask.AfterLoadingLayout = () => { this._suspendRefresh = false; };

            try
            {
                // A stored width is applied to the control before the sequences are loaded.
                if (xmlTask.Width != null)
                {
                    this.Width = xmlTask.Width.PixelValueInt;
                }
                
                this.SequenceTask.SetLayout(xmlTask);

            }
            finally
            {
                // Refresh is called directly, bypassing the _suspendRefresh check, and runs in
                // finally so the view is redrawn even when loading throws.
                this.Refresh();
            }
        }

        /// <summary>
        /// Drops the stored error and the restart button; the next layout pass resets the error
        /// bounds of every sequence, so the error band disappears.
        /// </summary>
        private void ResetError()
        {
            _error = null;
            Controls.Remove(_btRestartTask);
            Repaint();
        }

        /// <summary>
        /// Creates the editor only when none is open. It is not added to any container here; the
        /// next layout pass in CalculateRootSequenceBounds places it inline or in the popup window.
        /// Reads MpcExternals from Manager, so a manager has to be set.
        /// </summary>
        private void StartEditing(AbstractSequence sequence)
        {
            if (_constraintRenderer == null)
            {
                this.RaiseEditingEvent();

                _constraintRenderer = new ConstraintRendererControl();
                _constraintRenderer.MpcExternals = this.Manager.MpcExternals;
                _constraintRenderer.Sequence = sequence;
                _constraintRenderer.BackColor = Color.White;                
            }
        }

        /// <summary>
        /// Closing the popup by focus loss or its close button ends editing the same way as a
        /// second click on the edit button.
        /// </summary>
        private void _slidingWindow_PopupHolderClosing(object sender, EventArgs e)
        {
            if (this.UsePopupWindowForEditing)
            {
                this.CloseConstraintRenderer();
            }
        }

        /// <summary>
        /// Values are written back before the editor is removed and disposed; the container it is
        /// removed from follows UsePopupWindowForEditing.
        /// </summary>
        private void FinishEditing(AbstractSequence sequence)
        {
            if (_constraintRenderer != null)
            {
                _constraintRenderer.WriteValidValuesBack();

                if (!this.UsePopupWindowForEditing)
                {
                    this.Controls.Remove(_constraintRenderer);                    
                }
                else
                {                    
                    _slidingWindow.Controls.Remove(_constraintRenderer);
                    _slidingWindow.Visible = false;
                }                

                _constraintRenderer.Dispose();
                _constraintRenderer = null;
                _sequenceIsEditing = null;
                RaiseFinishedEditingEvent();
                this.Repaint();
            }
        }

        /// <summary>
        /// Inserts dropped items relative to _hitInfo through undoable InsertSequenceCommand
        /// instances; removeSequence is passed to each command and is true for drags started in
        /// this control.
        /// </summary>
        private void DoDragDropInsert(List<AbstractSequence> insertSequences, bool removeSequence)
        {
            ListWithEvents<AbstractSequence> collection = null;
            bool hitSequenceIsBlock = false;          
            bool hitCloseElementBlock = false;

            // Without a target each item goes to the end of the top-level list; for a move the
            // index is Count - 1 instead of Count.
            if (_hitInfo == null)
            {
                for (int i = insertSequences.Count - 1; i >= 0; i--)
                {
                    InsertSequenceCommand insertCommand = new InsertSequenceCommand(this.SequenceTask, this.Sequences, insertSequences[i], removeSequence ? this.Sequences.Count - 1 : this.Sequences.Count, true);
                    this.CommandStack.ExecuteCommand(insertCommand);
                }
                return;                
            }
            
            if ( _hitInfo != null )             
            {
                // Target list for a hit on a closing element: in the upper half the items go
                // inside the block (its children), for a non-block into the sibling list; in the
                // lower half they go after the block, into the list that contains it.
                if (_hitInfo.HitCloseElement)
                {                    
                    AbstractSequence seq = _hitInfo.HitSequence;

                    if (_hitInfo.HitAbove)
                    {
                        if (seq.IsBlock)
                        {
                            collection = seq.Children;
                        }
                        else if (seq.Parent != null)
                        {
                            collection = seq.Parent.Children;
                        }
                        else
                        {
                            collection = this.Sequences;
                        }

                        hitCloseElementBlock = seq.IsBlock;                        
                    }
                    else
                    {
                        collection = seq.Parent != null ? seq.Parent.Children : this.Sequences;
                    }
                }
                else
                {                    
                    // Target list for a hit on an item body: in the upper half the items go before
                    // it in its own list; in the lower half a block receives them as children and
                    // a plain item gets them after it in its own list.
                    AbstractSequence seq = _hitInfo.HitSequence;
                    if (_hitInfo.HitAbove)
                    {
                        collection = (seq.Parent != null) ? seq.Parent.Children : this.Sequences;
                    }
                    else
                    {
                        if (seq.IsBlock)
                        {
                            collection = seq.Children;
                        }
                        else if (seq.Parent != null)
                        {
                            collection = seq.Parent.Children;
                        }
                        else
                        {
                            collection = this.Sequences;
                        }

                        hitSequenceIsBlock = seq.IsBlock;
                    }
                }
                // List events are suspended for the batch and resumed once in finally, so a drop
                // of many items fires one change and one repaint.
                collection.SuspendEvents();
                try 
                {
                    AbstractSequence hitSequence = _hitInfo.HitSequence;
                    // Items are processed from last to first; an item that is the drop target
                    // itself is skipped.
                    for (int i = insertSequences.Count - 1; i >= 0; i--)
                    {
                        AbstractSequence seq = insertSequences[i];
                        if (!seq.Equals(hitSequence))
                        {
                            // When the target is not in the chosen list, that list is the target
                            // block's own children: a drop below a block header goes to the start
                            // (index 0), a drop above its closing element goes to the end (index
                            // Count).
                            int index = collection.IndexOf(hitSequence);
                            if (index == -1)
                            {
                                if (hitSequenceIsBlock)
                                {
                                    index = 0;
                                }
                                else if (hitCloseElementBlock)
                                {
                                    index = collection.Count;
                                }
                            }
                               
                            bool containsSeq = collection.Contains(seq);

                            // Below a plain item in a non-empty list the insert goes one after it.
                            // Example: target at index 2 and a drop in its lower half give index
                            // 3. An item already in that list keeps the unshifted index.
                            if (!containsSeq && _hitInfo.HitBelow && !_hitInfo.HitSequence.IsBlock && collection.Count != 0 )
                            {                                
                                index++;
                            }                            


                            // Below a closing element the items go after the block in its parent
                            // list, so the index again moves one past the block.
                            if (!containsSeq && _hitInfo.HitBelow && _hitInfo.HitCloseElement)
                            {
                                index++;
                            }
                                                        

                            InsertSequenceCommand insertCommand = new InsertSequenceCommand(this.SequenceTask, collection, seq, index, removeSequence );
                            this.CommandStack.ExecuteCommand(insertCommand);
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    collection.ResumeEvents(true);
                    this.Repaint();
                }
            }
        }       

        /// <summary>
        /// Searches the top-level sequences in order and returns the first hit found anywhere in
        /// their subtrees, or null when the point hits nothing.
        /// </summary>
        private HitSequenceInfo GetInsertPoint(Point point)
        {
            foreach (AbstractSequence sequence in this.Sequences)
            {
                HitSequenceInfo info = this.GetInsertPoint(point, sequence);
                if (info != null)
                {
                    return info;
                }
            }

            return null;            
        }

        /// <summary>
        /// Depth-first hit test: first the sequence itself, then its closing element, then each
        /// child directly and recursively, then its RootSequences recursively.
        /// </summary>
        private HitSequenceInfo GetInsertPoint(Point point, AbstractSequence sequence)
        {
            RectangleF bounds = sequence.Bounds;
            // Each area grows by half the gap on every side, so the gaps are split between
            // neighbours. Example: with a 6 pixel gap every area grows by 3 pixels above, below,
            // left and right.
            bounds.Inflate(_offsetBetweenSequences.PixelValue / 2, _offsetBetweenSequences.PixelValue / 2);
            RectangleF closeBounds = sequence.BoundsOfCloseElement;
            closeBounds.Inflate(_offsetBetweenSequences.PixelValue / 2, _offsetBetweenSequences.PixelValue / 2);
            
            if (bounds.Contains(point))
            {
                bool hitAbove = false;            
                PointF insertPoint = this.CalculateInsertPoint(point, sequence, false, out hitAbove);
                return new HitSequenceInfo(point, insertPoint, sequence, false, hitAbove);
            }
            
            if (closeBounds.Contains(point))
            {
                bool hitAbove = false;            
                PointF insertPoint = this.CalculateInsertPoint(point, sequence, true, out hitAbove);
                return new HitSequenceInfo(point, insertPoint, sequence, true, hitAbove);
            }

            foreach (AbstractSequence child in sequence.Children)
            {
                bounds = child.Bounds;
                bounds.Inflate(_offsetBetweenSequences.PixelValue / 2, _offsetBetweenSequences.PixelValue / 2);
                closeBounds = child.BoundsOfCloseElement;
                closeBounds.Inflate(_offsetBetweenSequences.PixelValue / 2, _offsetBetweenSequences.PixelValue / 2);

                if (bounds.Contains(point))
                {
                    bool hitAbove = false;            
                    PointF insertPoint = this.CalculateInsertPoint(point, child, false, out hitAbove);
                    return new HitSequenceInfo(point, insertPoint, child, false, hitAbove);
                }

                if (closeBounds.Contains(point))
                {
                    bool hitAbove = false;            
                    PointF insertPoint = this.CalculateInsertPoint(point, child, true, out hitAbove);
                    return new HitSequenceInfo(point, insertPoint, child, true, hitAbove);
                }
                
                HitSequenceInfo hitInfo = this.GetInsertPoint(point, child);
                if (hitInfo != null)
                {
                    return hitInfo;
                }
            }

            foreach (AbstractSequence child in sequence.RootSequences)
            {
                HitSequenceInfo hitInfo = this.GetInsertPoint(point, child);
                if (hitInfo != null)
                {
                    return hitInfo;
                }
            }

            return null;
        }

        /// <summary>
        /// Picks the gap above or below the hit element by comparing the point with the element's
        /// vertical middle; the returned point is the left end of the drop line, centred in that
        /// gap.
        /// </summary>
        private PointF CalculateInsertPoint(Point point, AbstractSequence sequence, bool closeElement, out bool hitAbove)
        {
            float y = float.NaN;
            RectangleF bounds = RectangleF.Empty;
            if (closeElement)
            {
                y = sequence.BoundsOfCloseElement.Y + sequence.BoundsOfCloseElement.Height / 2;
                bounds = sequence.BoundsOfCloseElement;
            }
            else
            {
                y = sequence.Bounds.Y + sequence.Bounds.Height / 2;
                bounds = sequence.Bounds;
            }

            // Example: bounds at Y 100 with height 20 have the middle at 110; a point at y 105
            // counts as above, and with a 6 pixel gap the line lies at y 97. A point at 115 gives
            // y 123.
            if (point.Y <= y)
            {
                hitAbove = true;
                return new PointF(bounds.X, bounds.Y - _offsetBetweenSequences.PixelValue / 2);                
            }
            else
            {
                hitAbove = false;
                return new PointF(bounds.X, bounds.Bottom + _offsetBetweenSequences.PixelValue / 2);
            }
        }

        /// <summary>
        /// Resets all drag state and repaints so the drop line disappears.
        /// </summary>
        private void ClearMouseFlags()
        {
            _draggableSource = null;
            _draggableSequences = null;
            _mouseDownPoint = Point.Empty;
            _localDragDrop = false;
            _hitInfo = null;
            Repaint();
        }

        /// <summary>
        /// Repaints synchronously; when called from a thread other than the UI thread it queues
        /// itself there with BeginInvoke and returns at once.
        /// </summary>
        private void Repaint()
        {
            if (_suspendRefresh)
            {
                return;
            }
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => { this.Repaint(); }));
                return;
            }
            this.Refresh();
        }

        /// <summary>
        /// Only flags a repaint for the timer tick; outside a running calculation the timer is
        /// stopped, so the flag waits until the next calculation starts.
        /// </summary>
        private void RepaintOnIdle()
        { 
            if (_suspendRefresh)
            {
                return;
            }
            
            _repaintFlag = true;
        }

        #endregion functions

        #region rendering

        /// <summary>
        /// Unhooks every handler wired in the constructor, disposes the timer, the owned task, the
        /// popup window and the restart button, and detaches from the manager by setting Manager to
        /// null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _repaintTimer.Tick -= _repaintTimer_Tick;
                _repaintTimer.Stop();
                _repaintTimer.Dispose();
                this.SequenceTask.EnableChanged -= this.SequenceTask_EnableChanged;

                this.Paint -= this.TaskSequenceControl_Paint;

                this.DragOver -= this.TaskSequenceControl_DragOver;
                this.DragDrop -= this.TaskSequenceControl_DragDrop;
                this.QueryContinueDrag -= this.TaskSequenceControl_QueryContinueDrag;
                this.MouseLeave -= new EventHandler(this.SequenceControl_MouseLeave);
                this.MouseDown -= this.TaskSequenceControl_MouseDown;
                this.MouseMove -= this.TaskSequenceControl_MouseMove;
                this.MouseDoubleClick -= TaskSequenceControl_MouseDoubleClick;
                this.MouseUp -= this.TaskSequenceControl_MouseUp;

                this.SequenceTask.StartingCalculation -= this.SequenceTask_StartingCalculation;
                this.SequenceTask.NextSequence -= this.SequenceTask_NextSequence;
                this.SequenceTask.RefreshView -= this.SequenceTask_RefreshView;
                this.SequenceTask.ErrorHappened -= this.SequenceTask_ErrorHappened;
                this.SequenceTask.Finished -= this.SequenceTask_Finished;
                this.SequenceTask.SequencesChanged -= this.SequenceTask_SequencesChanged;
                this.SequenceTask.WaitingForCalculations -= SequenceTask_WaitingForCalculations;
                this.SequenceTask.FinishedWaitingForCalculations -= SequenceTask_FinishedWaitingForCalculations;
                this.SequenceTask.Dispose();

                this._slidingWindow.PopupHolderClosing -= _slidingWindow_PopupHolderClosing;
                this._slidingWindow.Dispose();

                this._currentSelectedSequences.SuspendableListChanged -= _currentSelectedSequences_ListChanged;
                this.Manager = null;

                this._btRestartTask.Click -= this._btRestartTask_Click;
                this.Controls.Remove(_btRestartTask);
                this._btRestartTask.Dispose();
            }
            base.Dispose(disposing);
        }

        private void RenderBackground(Graphics g)
        {
            g.Clear(Color.White);
        }

        /// <summary>
        /// Draws the message in a light yellow box centred in the control, 1.5 times the text
        /// height tall and 10 DIP narrower than the control. Example: text 13 pixels high gives a
        /// 19.5 pixel tall box with the text centred inside.
        /// </summary>
        private void RenderMessage(Graphics g)
        {
            string message = this.Message;
            if (!string.IsNullOrEmpty(message))
            {
                SizeF measure = g.MeasureString(message, this.Font);

                float height = measure.Height * 1.5f;
                float width = this.Width - ((DIP)10).PixelValue;
                RectangleF bounds = new RectangleF((this.Width - width) / 2, this.Height / 2 - height / 2, width, height);
                RectangleF textBounds = DrawingHelper.AlignBounds(bounds, new RectangleF(0, 0, measure.Width, measure.Height), ContentAlignment.MiddleCenter);
                g.FillRectangle(Brushes.LightYellow, bounds);
                DrawingHelper.DrawRectangle(g, Pens.Black, bounds);
                g.DrawString(message, this.Font, Brushes.Black, textBounds);
            }
        }

        /// <summary>
        /// Draws the remote notice plus RemoteMfcText in the same centred box as RenderMessage;
        /// when RemoteMfcText is null or empty nothing is drawn.
        /// </summary>
        private void RenderRemoteMfcText(Graphics g)
        {
            string mfc = _sequenceTask.RemoteMfcText;
            string message = Resource.MeasurementFlowRunsRemotely + ":\r\n" + mfc;
            if (!string.IsNullOrEmpty(mfc))
            {
                SizeF measure = g.MeasureString(message, this.Font);

                float height = measure.Height * 1.5f;
                float width = this.Width - ((DIP)10).PixelValue;
                RectangleF bounds = new RectangleF((this.Width - width) / 2, this.Height / 2 - height / 2, width, height);
                RectangleF textBounds = DrawingHelper.AlignBounds(bounds, new RectangleF(0, 0, measure.Width, measure.Height), ContentAlignment.MiddleCenter);
                g.FillRectangle(Brushes.LightYellow, bounds);
                DrawingHelper.DrawRectangle(g, Pens.Black, bounds);
                g.DrawString(message, this.Font, Brushes.Black, textBounds);
            }
        }

        /// <summary>
        /// Draws from the top margin down; positions come from the bounds stored by CalculateBounds
        /// in the same paint, so this has to run after it.
        /// </summary>
        private void Render(Graphics g)
        {
            float offset = _yMargin.PixelValue;
            foreach (AbstractSequence sequence in this.Sequences)
            {
                this.Render(g, sequence, 0, ref offset);
            }
        }

        /// <summary>
        /// Lays out the full tree; width and height end as the largest right and bottom edge of any
        /// element, which Paint uses as the scroll area.
        /// </summary>
        private void CalculateBounds(Graphics g, ref float width, ref float height)
        {           
            float offset = _yMargin.PixelValue;
            foreach (AbstractSequence sequence in this.Sequences)
            {
                this.CalculateSequenceBounds(g, sequence, 0, ref offset, ref width, ref height);
            }
        }

        /// <summary>
        /// Lays out one sequence and its subtree: header, children one level deeper, each root
        /// sequence header at the same level followed by its children, then a closing element for
        /// blocks that are not root sequences. yOffset carries the next free y position through the
        /// whole recursion.
        /// </summary>
        private void CalculateSequenceBounds(Graphics g, AbstractSequence sequence, int level, ref float yOffset, ref float width, ref float height)
        {
            if (sequence == null)
            {
                return;
            }

            // Indentation grows by one level step per nesting depth. Example with the default
            // sizes: level 2 starts at 20 + 2 * 35 = 90 DIP.
            float x = _xMargin.PixelValue + level * _levelOffset.PixelValue; 

            int nextLevel = level + 1;

            this.CalculateRootSequenceBounds(g, sequence, level, ref yOffset);

            foreach (AbstractSequence child in sequence.Children)
            {
                CalculateSequenceBounds(g, child, nextLevel, ref yOffset, ref width, ref height);
            }

            foreach (AbstractSequence root in sequence.RootSequences)
            {
                this.CalculateRootSequenceBounds(g, root, level, ref yOffset);
                foreach (AbstractSequence child in root.Children)
                {
                    CalculateSequenceBounds(g, child, nextLevel, ref yOffset, ref width, ref height);
                }
            }

            // The closing element gets its own row, as tall as its text but at least the minimum
            // row height, followed by one gap.
            if (sequence.IsBlock && !sequence.IsRootSequence)
            {
                string text = sequence.RenderCloseElement();
                SizeF measure = GraphicsHelper.MeasureDisplayString(g, text, this.Font);

                float seqHeight = measure.Height;
                if (seqHeight < _minSequenceHeight.PixelValue)
                {
                    seqHeight = _minSequenceHeight.PixelValue;
                }
                RectangleF bounds = new RectangleF(x, yOffset, _sequenceWidth.PixelValue, seqHeight);

                sequence.BoundsOfCloseElement = bounds;

                yOffset += seqHeight + _offsetBetweenSequences.PixelValue;
            }

            // Both the element bounds and the closing element bounds extend the measured extent,
            // since either can be the lowest or widest part.
            if (width < sequence.Bounds.Right)
            {
                width = sequence.Bounds.Right;
            }

            if (height < sequence.Bounds.Bottom)
            {
                height = sequence.Bounds.Bottom;
            }

            if (width < sequence.BoundsOfCloseElement.Right)
            {
                width = sequence.BoundsOfCloseElement.Right;
            }

            if (height < sequence.BoundsOfCloseElement.Bottom)
            {
                height = sequence.BoundsOfCloseElement.Bottom;
            }
        }

        /// <summary>
        /// Lays out one header row: text bounds, the inline or popup editor, the error band with
        /// the restart button, and the edit button. Then yOffset moves below sequence.Bounds plus
        /// one gap.
        /// </summary>
        private void CalculateRootSequenceBounds(Graphics g, AbstractSequence sequence, int level, ref float yOffset)
        {
            float x = _xMargin.PixelValue + level * _levelOffset.PixelValue;

            SizeF measure = GraphicsHelper.MeasureDisplayString(g, sequence.Name, this.Font);
            float height = measure.Height;
            if (height < _minSequenceHeight.PixelValue)
            {
                height = _minSequenceHeight.PixelValue;
            }

            RectangleF bounds = new RectangleF(x, yOffset, _sequenceWidth.PixelValue, height);

            sequence.BoundsOfText = sequence.CalculateTextBounds(g, bounds, this.Font);
            // Error and restart areas are reset on every pass, so they vanish once the error has
            // been cleared.
            sequence.BoundsOfErrorText = RectangleF.Empty;
            sequence.BoundsOfErrorInfoText = RectangleF.Empty;
            sequence.BoundsOfRestartTaskButton = RectangleF.Empty;
            #region SettingConstraintRenderer
            try
            {
                // Inline editing: the editor is sized to its preferred size, added as child
                // control the first time, and the header is widened when the editor needs more
                // room than the normal width.
                if (!this.UsePopupWindowForEditing && _constraintRenderer != null && _constraintRenderer.Sequence.Equals(sequence))
                {
                    _constraintRenderer.SetToPreferredHeight();
                    _constraintRenderer.SetToPreferredWidth();
                    if (!this.Controls.Contains(_constraintRenderer))
                    {
                        this.Controls.Add(_constraintRenderer);
                    }

                    // Example: an editor 250 pixels wide with a 200 pixel element width gives 250
                    // + 2 * 5 = 260; an editor narrower than the element width keeps the element
                    // width.
                    float constraintWidth = _sequenceWidth.PixelValue < _constraintRenderer.Width ? _constraintRenderer.Width + 2 * _marginAroundConstraintRenderer.PixelValue : _sequenceWidth.PixelValue;

                    if (sequence.BoundsOfText.Width < constraintWidth)
                    {
                        sequence.BoundsOfText = new RectangleF(sequence.BoundsOfText.X, sequence.BoundsOfText.Y, constraintWidth, sequence.BoundsOfText.Height);
                    }

                    sequence.BoundsOfConstraintControl = new RectangleF(x,
                                    sequence.BoundsOfText.Bottom,
                                    constraintWidth,
                                    _constraintRenderer.Height + 2 * _marginAroundConstraintRenderer.PixelValue);
                }
                else
                {

                    sequence.BoundsOfConstraintControl = RectangleF.Empty;

                    // The popup is filled and shown only while it holds no controls, which is the
                    // first layout pass after StartEditing; later passes leave it as it is.
                    if (this.UsePopupWindowForEditing && _constraintRenderer != null && _slidingWindow.Controls.Count == 0 && _constraintRenderer.Sequence.Equals(sequence))
                    {
                        _slidingWindow.ShowStatusBar = _constraintRenderer.ShowStatusBar;
                        if (_constraintRenderer.ShowStatusBar)
                        {
                            _constraintRenderer.Dock = DockStyle.Fill;
                            _slidingWindow.MinimumSize = new System.Drawing.Size(200, 200);

                        }
                        else
                        {
                            _constraintRenderer.Dock = DockStyle.Fill;
                            _slidingWindow.MinimumSize = new Size(0, 0);
                            _constraintRenderer.BorderStyle = BorderStyle.FixedSingle;
                        }

                        _slidingWindow.Controls.Add(_constraintRenderer);

                        Size size = _constraintRenderer.GetPreferredTableSize();

                        _slidingWindow.Size = new System.Drawing.Size(size.Width, size.Height);
                        // The popup opens just below the header in screen coordinates;
                        // ControlHelper.AdaptPosition receives the header's top and bottom on
                        // screen together with the position, and the result is shifted by the
                        // scroll position before Show.
                        Point position = this.PointToScreen(new Point((int)x, (int)sequence.BoundsOfText.Bottom + 1));
                        int screenTop = this.PointToScreen(new Point((int)sequence.BoundsOfText.Top, (int)sequence.BoundsOfText.Top)).Y;
                        int screenBottom = this.PointToScreen(new Point((int)sequence.BoundsOfText.Bottom, (int)sequence.BoundsOfText.Bottom)).Y;
                        position = ControlHelper.AdaptPosition(screenTop, screenBottom, _slidingWindow, position);
                        position = this.PointShifted(position, false);
                        _slidingWindow.Show(position);
                    }
                }
            }
            catch (Exception)
            {
            }

            #endregion

            #region error rendering
            // Error band under the editor area when present, else under the header: as tall as the
            // wrapped error message and at least as tall as the icon plus 6 DIP. The info text
            // follows below it.
            if (_error != null && _error.ShowError && sequence.Equals(_error.Sequence))
            {
                StringFormat format = new StringFormat();
                format.FormatFlags |= StringFormatFlags.FitBlackBox;
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                format.LineAlignment = StringAlignment.Center;
                format.Alignment = StringAlignment.Center;

                Image warningImage = Resource.ErrorMfc_32x32;
                Size imageSize = warningImage.Size.ToPixels();                
                SizeF textMeasure = g.MeasureString(_error.ErrorMessage, this.Font, (int)Math.Round(sequence.BoundsOfText.Width - imageSize.Width - ((DIP)10).PixelValue), format);
                float errorBoundsHeight = textMeasure.Height  + ((DIP)6).PixelValue;
                if (errorBoundsHeight < imageSize.Height + ((DIP)6).PixelValue)
                {
                    errorBoundsHeight = imageSize.Height + ((DIP)6).PixelValue;
                }
                float yOffsetError =  sequence.BoundsOfConstraintControl != Rectangle.Empty ? sequence.BoundsOfConstraintControl.Bottom : sequence.BoundsOfText.Bottom;
                sequence.BoundsOfErrorText = new RectangleF(sequence.BoundsOfText.X, yOffsetError, sequence.BoundsOfText.Width, errorBoundsHeight);

                SizeF taskStoppedTextMeasure = g.MeasureString(Resource.TaskStoppedError, this.Font, (int)Math.Round(sequence.BoundsOfText.Width - ((DIP)10).PixelValue), format);
                float yOffsetInfo = yOffsetError + sequence.BoundsOfErrorText.Height;                
                sequence.BoundsOfErrorInfoText = new RectangleF(sequence.BoundsOfText.X, yOffsetInfo, sequence.BoundsOfText.Width, taskStoppedTextMeasure.Height);
                // The restart button is placed under the info text only while a calculation runs,
                // as a real child control sized to that area.
                if (this.IsCalculating)
                {                    
                    sequence.BoundsOfRestartTaskButton = new RectangleF(sequence.BoundsOfErrorText.X, sequence.BoundsOfErrorInfoText.Bottom, sequence.BoundsOfErrorText.Width, ((DIP)25).PixelValue);
                    _btRestartTask.Width = (int)sequence.BoundsOfRestartTaskButton.Width + 1;
                    _btRestartTask.Height = (int)sequence.BoundsOfRestartTaskButton.Height + 1;
                    _btRestartTask.Location = new Point((int)sequence.BoundsOfRestartTaskButton.X, (int)sequence.BoundsOfRestartTaskButton.Y + 1);
                    _btRestartTask.Enabled = true;
                    _btRestartTask.Text = Resource.RestartTask;
                    this.Controls.Add(_btRestartTask);
                }
            }
            #endregion error rendering

            #region edit button rendering

            // The edit button is a square as wide as the icon, right-aligned 5 DIP inside the
            // header and centred vertically on it; MouseDown and MouseMove hit-test against these
            // bounds.
            DIP editButtonSize = (DIP)Resource.Edit_16x16.Size.Width;
            DIP offsetEdit = (DIP)5;
            PointF centerText = DrawingHelper.GetCenter(sequence.BoundsOfText);
            sequence.BoundsOfEditButton = new RectangleF(sequence.BoundsOfText.Right - editButtonSize.PixelValue - offsetEdit.PixelValue, centerText.Y - editButtonSize.PixelValue / 2, editButtonSize.PixelValue, editButtonSize.PixelValue);

            #endregion

            // The next element starts below sequence.Bounds, not only below the header row
            // measured here.
            yOffset = sequence.Bounds.Bottom + _offsetBetweenSequences.PixelValue;
        }

        /// <summary>
        /// Draws one sequence and its subtree in the same order CalculateSequenceBounds lays them
        /// out, saving and restoring the graphics state around the subtree.
        /// </summary>
        private void Render(Graphics g, AbstractSequence sequence, int level, ref float yOffset)
        {
            if (sequence == null)
            {
                return;
            }

            GraphicsState state = g.Save();            
            try
            {
                this.RenderSequenceElement(g, sequence, false);

                int nextLevel = level + 1;
                foreach (AbstractSequence child in sequence.Children)
                {
                    this.Render(g, child, nextLevel, ref yOffset);
                }

                foreach (AbstractSequence root in sequence.RootSequences)
                {
                    this.RenderSequenceElement(g, root, false);
                    foreach (AbstractSequence child in root.Children)
                    {
                        this.Render(g, child, nextLevel, ref yOffset);
                    }
                }

                if (sequence.IsBlock && !sequence.IsRootSequence)
                {
                    this.RenderSequenceElement(g, sequence, true);

                    yOffset += sequence.BoundsOfCloseElement.Height + _offsetBetweenSequences.PixelValue;                    
                }
            }
            finally
            {
                g.Restore(state);
            }
        }

        #region round rectangles with error / warning
        /// <summary>
        /// Draws an erroneous block as three stacked figures: the header with rounded top corners
        /// and the height of the text bounds, a plain rectangle over the error text, and a part
        /// from the top of the info text down to the rounded bottom corners of Bounds. CornerRadius
        /// is used as arc width and height.
        /// </summary>
        private static void DrawRoundedRectangle(Graphics gfx, RectangleF Bounds, RectangleF textBounds, RectangleF errorTxtBounds, RectangleF errorInfoTxtBounds, int CornerRadius, Pen DrawPen, Brush sequenceBrush, Brush errorBrush, Brush errorInfoBrush)
        {
            if (DrawPen != null)
            {
                DrawPen.StartCap = DrawPen.EndCap = LineCap.Triangle;
            }

            GraphicsPath sequencePath = new GraphicsPath();            
            sequencePath.AddArc(Bounds.X, Bounds.Y, CornerRadius, CornerRadius, 180, 90);
            sequencePath.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y, CornerRadius, CornerRadius, 270, 90);
            float missingHeight = textBounds.Height - CornerRadius;
            sequencePath.AddLines(new PointF[] {
                new PointF(Bounds.Right, Bounds.Y + CornerRadius),
                new PointF(Bounds.Right, Bounds.Y + CornerRadius + missingHeight),
                new PointF(Bounds.Left, Bounds.Y + CornerRadius + missingHeight),
                new PointF(Bounds.Left, Bounds.Y + CornerRadius)                
            });

            sequencePath.CloseAllFigures();

            if (sequenceBrush != null)
            {
                gfx.FillPath(sequenceBrush, sequencePath);
            }

            if (DrawPen != null)
            {
                gfx.DrawPath(DrawPen, sequencePath);
            }

            GraphicsPath errorTextPath = new GraphicsPath();            
            errorTextPath.AddLines(new PointF[] {
                new PointF(errorTxtBounds.Left, errorTxtBounds.Top),
                new PointF(errorTxtBounds.Right, errorTxtBounds.Top),
                new PointF(errorTxtBounds.Right, errorTxtBounds.Bottom),
                new PointF(errorTxtBounds.Left, errorTxtBounds.Bottom)
            });

            errorTextPath.CloseAllFigures();

            if (errorBrush != null)
            {
                gfx.FillPath(errorBrush, errorTextPath);
            }

            if (DrawPen != null)
            {
                gfx.DrawPath(DrawPen, errorTextPath);
            }

            GraphicsPath taskStoppedPath = new GraphicsPath();
            taskStoppedPath.AddLines(new PointF[] { 
                new PointF(errorInfoTxtBounds.Left, errorInfoTxtBounds.Y),
                new PointF(errorInfoTxtBounds.Right, errorInfoTxtBounds.Y)
            });           

            taskStoppedPath.AddArc(Bounds.X + Bounds.Width - CornerRadius, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 0, 90);
            taskStoppedPath.AddArc(Bounds.X, Bounds.Y + Bounds.Height - CornerRadius, CornerRadius, CornerRadius, 90, 90);
            taskStoppedPath.CloseAllFigures();

            if (errorInfoBrush != null)
            {
                gfx.FillPath(errorInfoBrush, taskStoppedPath);
            }

            if (DrawPen != null)
            {
                gfx.DrawPath(DrawPen, taskStoppedPath);
            }

        }

        #endregion

        /// <summary>
        /// Draws either the header of a sequence or its closing element. Error, running step and
        /// default each get their own fill; selected items get an orange border instead of their
        /// border colour.
        /// </summary>
        private void RenderSequenceElement(Graphics g, AbstractSequence sequence, bool renderCloseElement)
        {
            string text = "";
            RectangleF bounds = RectangleF.Empty;
            RectangleF renderBounds = RectangleF.Empty;
            
            bool found = this.CurrentSelectedSequences.Contains(sequence);
            if (renderCloseElement)
            {                
                text = sequence.RenderCloseElement();                               
                bounds = sequence.BoundsOfCloseElement;
                renderBounds = bounds;
            }
            else
            {
                text = sequence.RenderText();
                bounds = sequence.BoundsOfText;
                renderBounds = sequence.Bounds;                
            }

            if (text == null)
            {
                text = "";
            }

            // True when the Remote rule applies and the sequence is not external; such sequences
            // are drawn with red text.
            bool isExternalSequence = this.Rule == TaskRule.Remote && !sequence.IsExternalSequence;
            using (Brush backBrush = new SolidBrush(sequence.BackgroundColor))
            using (Pen selPen = new Pen(Brushes.Orange, 1.0f))
            using (Brush textBrush = new SolidBrush(isExternalSequence ? Color.Red : sequence.TextColor))
            using (Pen borderPen = new Pen(sequence.BorderColor, 1.0f))
            {
                int roudCorner = _roundCorner.PixelValueInt;
                // Error drawing: a plain sequence gets a header fill, salmon error band and yellow
                // info band; a block header gets the three-part rounded shape; a closing element
                // gets a salmon rounded shape. The error message is then drawn next to the warning
                // icon, with the info text below.
                if (_error != null && _error.ShowError && sequence.Equals(_error.Sequence))
                {
                   

                    if (!sequence.IsBlock)
                    {
                        //error case
                        g.FillRectangle(backBrush, bounds);
                        g.FillRectangle(Brushes.LightSalmon, sequence.BoundsOfErrorText);
                        g.FillRectangle(Brushes.LightYellow, sequence.BoundsOfErrorInfoText);
                        g.DrawLine(!found ? borderPen : selPen, bounds.Left, bounds.Bottom, bounds.Right, bounds.Bottom);
                        g.DrawLine(!found ? borderPen : selPen, sequence.BoundsOfErrorInfoText.Left, sequence.BoundsOfErrorInfoText.Top, sequence.BoundsOfErrorInfoText.Right, sequence.BoundsOfErrorInfoText.Top);
                        g.DrawRectangle(!found ? borderPen : selPen, renderBounds.X, renderBounds.Y, renderBounds.Width, renderBounds.Height);
                    }
                    else if (!renderCloseElement)
                    {
                        //error block case
                        DrawRoundedRectangle(g, renderBounds, sequence.BoundsOfText, sequence.BoundsOfErrorText, sequence.BoundsOfErrorInfoText, roudCorner, 
                            !found ? borderPen : selPen, backBrush, Brushes.LightSalmon, Brushes.LightYellow);
                    }
                    else 
                    {
                        DrawingHelper.DrawRoundedRectangle(g, bounds, roudCorner, null, backBrush);
                        DrawingHelper.DrawRoundedRectangle(g, renderBounds, roudCorner, !found ? borderPen : selPen, Brushes.LightSalmon);
                    }

                    StringFormat format = new StringFormat();
                    format.FormatFlags = StringFormatFlags.FitBlackBox;
                    format.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;
                    format.LineAlignment = StringAlignment.Center;
                    format.Alignment = StringAlignment.Center;
                    
                    Image warningImage = Resource.ErrorMfc_32x32;
                    Size imageSize = warningImage.Size.ToPixels();
                    
                    SizeF textMeasure = g.MeasureString(_error.ErrorMessage, this.Font, (int)Math.Round(sequence.BoundsOfText.Width - imageSize.Width), format);                  
                    RectangleF errorInfoImage = new RectangleF(sequence.BoundsOfErrorText.X + imageSize.Width, sequence.BoundsOfErrorText.Y, sequence.BoundsOfErrorText.Width - imageSize.Width, sequence.BoundsOfErrorText.Height);
                    errorInfoImage = DrawingHelper.AlignBounds(errorInfoImage, new RectangleF(0, 0, textMeasure.Width, textMeasure.Height), ContentAlignment.MiddleCenter);
                    g.DrawString(_error.ErrorMessage, this.Font, Brushes.Black, errorInfoImage, format);
                    PointF errorCenter = DrawingHelper.GetCenterPoint(sequence.BoundsOfErrorText);
                    g.DrawImage(warningImage, new RectangleF(sequence.BoundsOfErrorText.X + ((DIP)10).PixelValue / 2, errorCenter.Y - imageSize.Height / 2, imageSize.Width, imageSize.Height));

                    g.DrawString(Resource.TaskStoppedError, this.Font, Brushes.Black, sequence.BoundsOfErrorInfoText, format);
                }
                else if (sequence.Equals(_currentSequence))
                {
                    //highlighted case
                    if (!sequence.IsBlock)
                    {
                        g.FillRectangle(Brushes.LightYellow, bounds);
                        g.DrawRectangle(!found ? borderPen : selPen, renderBounds.X, renderBounds.Y, renderBounds.Width, renderBounds.Height);
                    }
                    else
                    {
                        DrawingHelper.DrawRoundedRectangle(g, renderBounds, roudCorner, !found ? borderPen : selPen, Brushes.LightYellow);
                    }
                }
                else
                {
                    //default case
                    if (!sequence.IsBlock)
                    {
                        g.FillRectangle(backBrush, bounds);
                        g.DrawRectangle(!found ? borderPen : selPen, renderBounds.X, renderBounds.Y, renderBounds.Width, renderBounds.Height);
                    }
                    else
                    {
                        DrawingHelper.DrawRoundedRectangle(g, bounds, roudCorner, null, backBrush);
                        DrawingHelper.DrawRoundedRectangle(g, renderBounds, roudCorner, !found ? borderPen : selPen);
                    }
                }

                DrawingHelper.RenderText(g, text, this.Font, textBrush, bounds, sequence.TextAlignment, true, true);

                // The edit icon appears only when the sequence has parameters and the control is
                // editable and not running, matching the conditions under which a click on it is
                // handled.
                if (!this.ReadOnly && !this.IsCalculating && sequence.Parameters.Count > 0)
                {
                    if (_sequenceMouseOver != null && sequence.Equals(_sequenceMouseOver))
                    {
                        g.FillRectangle(Brushes.LightGray, sequence.BoundsOfEditButton);
                    }
                    g.DrawImageUnscaled(Resource.Edit_16x16, (int)sequence.BoundsOfEditButton.X, (int)sequence.BoundsOfEditButton.Y);
                }
            }

            // The inline editor is a real child control and uses client coordinates, so its
            // content position inside the constraint area (plus the margin) is shifted back by the
            // scroll position.
            if (!this.UsePopupWindowForEditing && _constraintRenderer != null && _constraintRenderer.Sequence.Equals(sequence))
            {
                RectangleF constraintRect = sequence.BoundsOfConstraintControl;                
                Point constraintPosition = new Point((int)(constraintRect.X + _marginAroundConstraintRenderer.PixelValue), (int)(constraintRect.Y + _marginAroundConstraintRenderer.PixelValue));
                constraintPosition = PointShifted(constraintPosition, false);
                _constraintRenderer.Location = constraintPosition;
            }
        }
               

        /// <summary>
        /// Drop line as wide as the hit sequence, at the point CalculateInsertPoint computed for
        /// the current drag.
        /// </summary>
        private void RenderDraggableLine(Graphics g)
        {
            if (_hitInfo != null)
            {
                PointF pt = _hitInfo.InsertPoint;
                g.DrawLine(Pens.Black, pt.X, pt.Y, pt.X + _hitInfo.HitSequence.Bounds.Width, pt.Y);
            }
        }

        /// <summary>
        /// Covers the visible area with translucent gray (alpha 100 of 255) while the task is
        /// disabled; the negated scroll position cancels the paint translation so the rectangle
        /// matches the client area.
        /// </summary>
        private void RenderEnableShadow(Graphics g)
        {
            if (!this.SequenceTask.Enabled)
            {
                using(Brush brush = new SolidBrush(Color.FromArgb(100, Color.Gray)))
                {
                    g.FillRectangle(brush, -this.AutoScrollPosition.X, -this.AutoScrollPosition.Y, this.Width, this.Height);
                }
            }
        }

        #endregion rendering
    }
}
