/*
 * Hosts child controls on a virtual canvas larger than the visible area and scrolls through them
 * with its own pair of scroll bars. Each child's canvas position is stored in a ControlLocation
 * and computed in list order, either side by side or stacked, from its predecessor's position and
 * size. Scrolling or resizing recomputes the virtual extent, reconfigures the scroll bars and then
 * repositions only the children near the viewport, hiding the rest. Size changes are debounced by
 * a 50 ms timer and scroll-bar drags by 25 ms timers, so bursts of events cause one relayout.
 */
using Solrilor.Documentation.Design;
using Solrilor.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Documentation
{
    public class ExtendedScrollableControl : System.Windows.Forms.Control
    {
        #region ControlLocation Class

        /// <summary>
        /// Pairs a child control with its position in canvas coordinates, before the scroll offset
        /// is subtracted; -1 means not yet placed.
        /// </summary>
        public class ControlLocation
        {
            Control _control = null;
            int _xPos = -1;
            int _yPos = -1;

            public ControlLocation(Control control, int xPos, int yPos)
            {
                _control = control;
                _xPos = xPos;
                _yPos = yPos;
            }

            public Control Control
            {
                get { return _control; }
                set { _control = value; }
            }

            public int XPos
            {
                get { return _xPos; }
                set { _xPos = value; }
            }

            public int YPos
            {
                get { return _yPos; }
                set { _yPos = value; }
            }

            public override string ToString()
            {
                // Calls Control.ToString, so a null Control throws here.
                return string.Format("{0} | XPos: {1} , YPos: {2}", Control.ToString(), XPos, YPos);
            }
        }


        #endregion
        #region ViewType Enum
        /// <summary>
        /// LeftToRight lays children out in one row, centred vertically; TopBottom stacks them in
        /// one column, centred horizontally.
        /// </summary>
        public enum ViewType
        {
            LeftToRight,
            TopBottom
        }
        #endregion
        #region Fields

        /// <summary>
        /// Set by the first paint message so that scrolling is configured once the control is
        /// actually shown.
        /// </summary>
        bool _fullyPainted = false;


        HScrollBar _hScroll;
        VScrollBar _vScroll;

        Control _mainControl;
        TableLayoutPanel _table;

        ViewType _view = ViewType.LeftToRight;

        int _scrollInterval = 25;

        Timer _timerVScroll = new Timer();
        Timer _timerHScroll = new Timer();


        /// <summary>
        /// Subset of _controls found inside the tolerance band at the last repositioning;
        /// CurrentPageNr searches only this list.
        /// </summary>
        List<ControlLocation> _cachedCtrls = new List<ControlLocation>();

        bool _multiplePagesStacked = true;
        #endregion
        #region Constructor

        public ExtendedScrollableControl()
        {
            // A 2x2 table holds the content in the top-left cell, the horizontal bar below it and
            // the vertical bar to its right; the bottom-right cell stays empty.
            DoubleBuffered = true;

            _mainControl = new Control();
            _mainControl.Dock = DockStyle.Fill;
            _mainControl.SizeChanged += new EventHandler(_mainControl_SizeChanged);

            _mainControl.ControlAdded += new ControlEventHandler(_mainControl_ControlAdded);
            _mainControl.ControlRemoved += new ControlEventHandler(_mainControl_ControlRemoved);

            _mainControl.Click += _mainControl_Click;

            _hScroll = new HScrollBar();
            _hScroll.Dock = DockStyle.Fill;
            _hScroll.Scroll += new ScrollEventHandler(_hScroll_Scroll);
            // LargeChange also serves as the page size in the Maximum formula of ConfigureHScroll
            // and ConfigureVScroll.
            _hScroll.LargeChange = 500;
            _hScroll.SmallChange = 20;

            _vScroll = new VScrollBar();
            _vScroll.Dock = DockStyle.Fill;
            _vScroll.Scroll += new ScrollEventHandler(_vScroll_Scroll);
            _vScroll.LargeChange = 500;
            _vScroll.SmallChange = 20;

            _table = new TableLayoutPanel();
            _table.Dock = DockStyle.Fill;
            _table.RowCount = 2;
            _table.ColumnCount = 2;

            _table.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            _table.RowStyles.Add(new RowStyle(SizeType.Absolute, SystemInformation.HorizontalScrollBarHeight));

            _table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            _table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, SystemInformation.VerticalScrollBarWidth));

            _table.Controls.Add(_hScroll);
            _table.SetRow(_hScroll, 1);
            _table.SetRowSpan(_hScroll, 1);
            _table.SetColumn(_hScroll, 0);
            _table.SetColumnSpan(_hScroll, 1);


            _table.Controls.Add(_vScroll);
            _table.SetRow(_vScroll, 0);
            _table.SetRowSpan(_vScroll, 1);
            _table.SetColumn(_vScroll, 1);
            _table.SetColumnSpan(_vScroll, 1);

            _table.Controls.Add(_mainControl);
            _table.SetRow(_mainControl, 0);
            _table.SetRowSpan(_mainControl, 1);
            _table.SetColumn(_mainControl, 0);
            _table.SetColumnSpan(_mainControl, 1);

            Controls.Add(_table);

            _timerVScroll.Interval = _scrollInterval;
            _timerVScroll.Tick += new EventHandler(_timerVScroll_Tick);

            _timerHScroll.Interval = _scrollInterval;
            _timerHScroll.Tick += new EventHandler(_timerHScroll_Tick);

            _delaySizeChanged.Interval = 50;
            _delaySizeChanged.Tick += new EventHandler(_delaySizeChanged_Tick);

            SizeChanged += new EventHandler(ExtendedScrollableControl_SizeChanged);

            MouseWheel += new MouseEventHandler(ExtendedScrollableControl_MouseWheel);
        }

        #endregion
        #region Properties

        public HScrollBar HorizontalScroll { get { return _hScroll; } }
        public VScrollBar VerticalScroll { get { return _vScroll; } }

        /// <summary>
        /// All hosted children in layout order; each entry's position depends on the one before it.
        /// </summary>
        List<ControlLocation> _controls = new List<ControlLocation>();

        Timer _delaySizeChanged = new Timer();

        /// <summary>
        /// Largest child size and the canvas extent, recomputed by EvaluateVirtualDimensions; -1
        /// while there are no children.
        /// </summary>
        int _maxControlWidth = -1;
        int _maxControlHeight = -1;
        int _virtualWidth = -1;
        int _virtualHeight = -1;
        #endregion
        #region Methods

        public int CurrentPageNr
        {
            // Probes the canvas 5 pixels past the current scroll offset and returns the 1-based
            // page number of the cached PaperControl covering that point. It returns 0 when no
            // cached control covers the point or that control is not a PaperControl.
            get
            {
                float middle = 0;
                ControlLocation middleControl = null;

                switch (View)
                {
                    case ViewType.LeftToRight:

                        middle = _hScroll.Value + 5;

                        middleControl = _cachedCtrls.Find(new Predicate<ControlLocation>(
                            item => item.XPos <= middle && middle <= item.XPos + item.Control.Width));

                        break;

                    case ViewType.TopBottom:

                        middle = _vScroll.Value + 5;
                        middleControl = _cachedCtrls.Find(new Predicate<ControlLocation>(
                            item => item.YPos <= middle && middle <= item.YPos + item.Control.Height));

                        break;
                }

                if (middleControl == null)
                    return 0;

                var paperControl = middleControl.Control as PaperControl;

                if (paperControl == null) return 0;

                return paperControl.PageNumber + 1;
            }
            // Looks up the page whose PageNumber equals value - 1 (page 3 matches PageNumber 2)
            // and scrolls its leading edge to the start of the viewport, capped at the bar's
            // Maximum. An unknown page leaves the position unchanged.
            set
            {
                try
                {
                    ControlLocation item = null;

                    foreach (var control in _controls)
                    {
                        var paperControl = control.Control as PaperControl;

                        // Every child is cast to PaperControl here; any exception from this loop
                        // or the scroll update is swallowed by the catch below.
                        if (paperControl.PageNumber == value - 1)
                        {
                            item = control;

                            break;
                        }
                    }

                    if (item == null) return;

                    switch (View)
                    {
                        case ViewType.LeftToRight:

                            var xPos = item.XPos;

                            if (_hScroll.Maximum < xPos) xPos = _hScroll.Maximum;

                            _hScroll.Value = xPos;

                            break;

                        case ViewType.TopBottom:

                            var yPos = item.YPos;

                            if (_vScroll.Maximum < yPos) yPos = _vScroll.Maximum;

                            _vScroll.Value = yPos;

                            break;
                    }

                    UpdateScrolling();
                }
                catch (Exception)
                {

                }
            }

        }

        public ViewType View
        {
            get { return _view; }
            // Scroll values are reset before the relayout because the old offsets refer to the
            // previous arrangement. The relayout itself is only scheduled, so it runs after
            // ViewChanged has been raised.
            set
            {
                if (_view == value) return;

                _view = value;

                _hScroll.Value = 0;
                _vScroll.Value = 0;

                UpdateControlLayout();
                RaiseViewChangedEvent();
            }
        }

        public Point ScrollPosition
        {
            get { return new Point(_hScroll.Value, _vScroll.Value); }
            // A coordinate above Maximum is pulled back to Maximum - LargeChange + 1, and one
            // below Minimum is raised to Minimum. Children are repositioned directly, without the
            // AfterScrolling event.
            set
            {
                Point val = value;

                if (value.X > _hScroll.Maximum)
                    val = new Point(_hScroll.Maximum - _hScroll.LargeChange + 1, val.Y);

                if (value.X < _hScroll.Minimum)
                    val = new Point(_hScroll.Minimum, val.Y);

                if (value.Y > _vScroll.Maximum)
                    val = new Point(val.X, _vScroll.Maximum - _vScroll.LargeChange + 1);

                if (value.Y < _vScroll.Minimum)
                    val = new Point(val.X, _vScroll.Minimum);

                _hScroll.Value = val.X;
                _vScroll.Value = val.Y;

                SetXYControlPosition();
            }
        }

        public bool MultiplePagesStacked
        {
            get { return _multiplePagesStacked; }
            set
            {
                // Changing the flag resets both scroll positions and schedules a relayout.
                if (_multiplePagesStacked == value) return;

                _multiplePagesStacked = value;
                _hScroll.Value = 0;
                _vScroll.Value = 0;

                UpdateControlLayout();
            }
        }

        /// <summary>
        /// Clicks on the inner content control are forwarded as clicks on this control.
        /// </summary>
        private void _mainControl_Click(object sender, EventArgs e)
        {
            OnClick(e);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing a freshly created delegate works because delegates compare equal by
                // target and method.
                _mainControl.SizeChanged -= new EventHandler(_mainControl_SizeChanged);

                _mainControl.ControlAdded -= new ControlEventHandler(_mainControl_ControlAdded);
                _mainControl.ControlRemoved -= new ControlEventHandler(_mainControl_ControlRemoved);
                _mainControl.Click -= _mainControl_Click;

                _mainControl.Dispose();

                _hScroll.Scroll -= new ScrollEventHandler(_hScroll_Scroll);
                _vScroll.Scroll -= new ScrollEventHandler(_vScroll_Scroll);

                _timerVScroll.Tick -= new EventHandler(_timerVScroll_Tick);
                _timerVScroll.Dispose();
                _timerHScroll.Tick -= new EventHandler(_timerHScroll_Tick);
                _timerHScroll.Dispose();

                _delaySizeChanged.Tick -= new EventHandler(_delaySizeChanged_Tick);
                _delaySizeChanged.Dispose();

                SizeChanged -= new EventHandler(ExtendedScrollableControl_SizeChanged);

                MouseWheel -= new MouseEventHandler(ExtendedScrollableControl_MouseWheel);
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Delta is positive when the wheel turns away from the user, so subtracting it moves
        /// toward the start. The wheel scrolls along the layout direction only.
        /// </summary>
        void ExtendedScrollableControl_MouseWheel(object sender, MouseEventArgs e)
        {
            if (View == ViewType.LeftToRight)
            {
                HScrollValue -= e.Delta;
            }
            else
            {
                VScrollValue -= e.Delta;
            }
        }

        public int HScrollValue
        {
            get { return _hScroll.Value; }
            // The upper clamp is Maximum - LargeChange, the canvas width minus the viewport.
            // Example: canvas 3000, viewport 800 gives Maximum 2700 and a top value of 2200, where
            // the last child's right edge meets the viewport edge.
            set
            {
                if (value > _hScroll.Maximum - _hScroll.LargeChange) value = _hScroll.Maximum - _hScroll.LargeChange;
                if (value < _hScroll.Minimum) value = _hScroll.Minimum;

                // Unchanged values return early so no relayout or AfterScrolling event is
                // triggered.
                if (value == _hScroll.Value) return;
                _hScroll.Value = value;

                UpdateScrolling();
            }
        }

        public int VScrollValue
        {
            get { return _vScroll.Value; }
            set
            {
                if (value > _vScroll.Maximum - _vScroll.LargeChange) value = _vScroll.Maximum - _vScroll.LargeChange;
                if (value < _vScroll.Minimum) value = _vScroll.Minimum;

                if (value == _vScroll.Value) return;
                _vScroll.Value = value;

                UpdateScrolling();

            }
        }

        void ExtendedScrollableControl_SizeChanged(object sender, EventArgs e)
        {
            UpdateControlLayout();
        }

        /// <summary>
        /// Disabling and re-enabling restarts the 50 ms countdown, so a burst of size changes
        /// produces a single relayout tick.
        /// </summary>
        protected void UpdateControlLayout()
        {
            if (_delaySizeChanged.Enabled) _delaySizeChanged.Enabled = false;

            _delaySizeChanged.Enabled = true;
        }

        /// <summary>
        /// Recomputes positions in list order, because each child's position reads its
        /// predecessor's. Scrolling is then updated immediately rather than through the debounce
        /// timer.
        /// </summary>
        void _snapping_ZoomLevelChanged(object sender, EventArgs e)
        {
            for (int currIndex = 0; currIndex < _controls.Count; currIndex++)
            {
                var item = _controls[currIndex];

                SetControlLocation(item, currIndex, false);
            }

            UpdateScrolling();
        }

        /// <summary>
        /// These hide the base methods rather than override them, so calls made through a Control
        /// reference skip the inner controls.
        /// </summary>
        public new void SuspendLayout()
        {
            base.SuspendLayout();

            _vScroll.SuspendLayout();
            _hScroll.SuspendLayout();
            _mainControl.SuspendLayout();
        }

        public new void ResumeLayout()
        {
            base.ResumeLayout();

            _vScroll.ResumeLayout();
            _hScroll.ResumeLayout();
            _mainControl.ResumeLayout();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            // 0x0F is WM_PAINT; the first one triggers a full scroll update now that real sizes
            // are known.
            if (m.Msg == 0x0F && _fullyPainted == false)
            {
                _fullyPainted = true;
                UpdateScrolling();
            }
        }

        #region AfterScrolling

        /// <summary>
        /// The empty default handler lets the event be raised without a null check.
        /// </summary>
        public event EventHandler AfterScrolling = delegate { };
        protected void RaiseAfterScrollingEvent()
        {
            AfterScrolling(this, EventArgs.Empty);

        }
        #endregion

        /// <summary>
        /// One-shot: repositions the children for the new horizontal offset, notifies listeners and
        /// stops the timer.
        /// </summary>
        void _timerHScroll_Tick(object sender, EventArgs e)
        {
            SetXYControlPosition();
            RaiseAfterScrollingEvent();

            _timerHScroll.Enabled = false;
        }

        /// <summary>
        /// One-shot counterpart for the vertical bar.
        /// </summary>
        void _timerVScroll_Tick(object sender, EventArgs e)
        {
            SetXYControlPosition();
            RaiseAfterScrollingEvent();

            _timerVScroll.Enabled = false;
        }

        void _mainControl_SizeChanged(object sender, EventArgs e)
        {
            UpdateScrolling();
        }


        /// <summary>
        /// The bar is shown only when the canvas is wider than the viewport. Maximum is set so the
        /// highest reachable value, Maximum - LargeChange + 1, lies one past the canvas overhang.
        /// When the current value is at or past the new Maximum, it steps back one LargeChange,
        /// floored at 0. A hidden bar's row is switched to AutoSize so the content cell can use
        /// that height.
        /// </summary>
        private void ConfigureHScroll()
        {
            _hScroll.Visible = _virtualWidth > _mainControl.Width;

            if (_hScroll.Visible)
            {

                _hScroll.Minimum = 0;
                _hScroll.Maximum = _virtualWidth - _mainControl.Width + _hScroll.LargeChange;

                if (_hScroll.Value >= _hScroll.Maximum)
                {
                    var newValue = _hScroll.Value - _hScroll.LargeChange;

                    if (newValue < 0) newValue = 0;

                    _hScroll.Value = newValue;
                }

                _table.RowStyles[1].SizeType = SizeType.Absolute;
            }
            else
            {
                _hScroll.Value = 0;
                _table.RowStyles[1].SizeType = SizeType.AutoSize;
            }
        }

        /// <summary>
        /// Vertical counterpart of ConfigureHScroll. It compares the canvas height with the
        /// viewport height and collapses the bar's column when the bar is hidden.
        /// </summary>
        private void ConfigureVScroll()
        {
            _vScroll.Visible = _virtualHeight > _mainControl.Height;

            if (_vScroll.Visible)
            {

                _vScroll.Minimum = 0;
                _vScroll.Maximum = _virtualHeight - _mainControl.Height + _vScroll.LargeChange;

                if (_vScroll.Value >= _vScroll.Maximum)
                {
                    var newValue = _vScroll.Value - _vScroll.LargeChange;

                    if (newValue < 0) newValue = 0;

                    _vScroll.Value = newValue;
                }

                _table.ColumnStyles[1].SizeType = SizeType.Absolute;
            }
            else
            {
                _vScroll.Value = 0;
                _table.ColumnStyles[1].SizeType = SizeType.AutoSize;
            }
        }

        /// <summary>
        /// Only starts the timer; repositioning happens on the tick, so rapid scroll events are
        /// batched.
        /// </summary>
        void _vScroll_Scroll(object sender, ScrollEventArgs e)
        {
            _timerVScroll.Enabled = true;
        }


        /// <summary>
        /// Works in canvas coordinates. The visible window is widened on each side by four times
        /// the larger of the biggest child and the viewport. Example: offset 1000, viewport 800,
        /// biggest child 600 gives a band of -2200 to 5000. Children outside the band stay hidden,
        /// which limits how many are shown at once.
        /// </summary>
        void SetXYControlPosition()
        {
            _mainControl.SuspendLayout();

            int xMin = _hScroll.Value;
            int xMax = xMin + _mainControl.Width;

            int yMin = _vScroll.Value;
            int yMax = yMin + _mainControl.Height;

            int cMaxW = _maxControlWidth;
            int cMaxH = _maxControlHeight;

            if (_mainControl.Width > _maxControlWidth) cMaxW = _mainControl.Width;
            if (_mainControl.Height > _maxControlHeight) cMaxH = _mainControl.Height;


            int xTol = xMin - 4 * cMaxW;
            int xTolMax = xMax + 4 * cMaxW;

            int yTol = yMin - 4 * cMaxH;
            int yTolMax = yMax + 4 * cMaxH;


            // A previously cached child is hidden if any of its edges falls outside the band; if
            // it still qualifies below, it is shown again.
            foreach (var item in _cachedCtrls)
            {
                var width = item.XPos + item.Control.Width;
                var height = item.YPos + item.Control.Height;

                if (xTol > width || width > xTolMax || xTol > item.XPos || item.XPos > xTolMax ||
                    yTol > height || height > yTolMax || yTol > item.YPos || item.YPos > yTolMax)
                {
                    item.Control.Visible = false;
                }
            }

            _cachedCtrls.Clear();

            foreach (var item in _controls)
            {
                var width = item.XPos + item.Control.Width;
                var height = item.YPos + item.Control.Height;

                // A child qualifies when at least one horizontal edge and one vertical edge lie
                // inside the band.
                if (((xTol <= width && width <= xTolMax) || (xTol <= item.XPos && item.XPos <= xTolMax)) &&
                    ((yTol <= height && height <= yTolMax) || (yTol <= item.YPos && item.YPos <= yTolMax)))
                {
                    _cachedCtrls.Add(item);
                }
            }


            foreach (var item in _cachedCtrls)
            {
                // Screen position is the canvas position minus the scroll offset.
                item.Control.Left = item.XPos - xMin;
                item.Control.Top = item.YPos - yMin;
                item.Control.Visible = true;
            }

            _mainControl.ResumeLayout();
        }

        /// <summary>
        /// Events that do not change the value are ignored.
        /// </summary>
        void _hScroll_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.OldValue == e.NewValue) return;

            _timerHScroll.Enabled = true;
        }

        #region View

        public event EventHandler ViewChanged = delegate { };
        protected void RaiseViewChangedEvent()
        {
            ViewChanged(this, EventArgs.Empty);

        }
        #endregion
        /// <summary>
        /// The location is computed before the item is appended, so index _controls.Count makes the
        /// current last item its predecessor. Adding to the content control subscribes to the
        /// child's SizeChanged through ControlAdded.
        /// </summary>
        public void AddControl(Control control)
        {
            var item = new ControlLocation(control, 0, 0);

            SetControlLocation(item, _controls.Count, false);

            _controls.Add(item);

            _mainControl.Controls.Add(control);
            UpdateScrolling();
        }

        /*
         * Insert paper page at given index
         */
        public virtual void InsertAt(PaperControl control, int index)
        {
            // An existing child is moved to the new index, and a new one is inserted there. The
            // index is also applied as the child's z-order. Positions are not computed here; the
            // debounced tick recomputes every child from index 0.
            var item = _controls.Find(location => location.Control.Equals(control));

            if (item != null) //control is already added
            {
                _controls.Remove(item);
                _controls.Insert(index, item);
                _mainControl.Controls.SetChildIndex(control, index);
            }
            else
            {
                item = new ControlLocation(control, 0, 0);

                _controls.Insert(index, item);

                _mainControl.Controls.Add(control);
                _mainControl.Controls.SetChildIndex(control, index);
            }

            UpdateControlLayout();
        }


        /// <summary>
        /// Requires the entries before index to be placed already, since only the predecessor is
        /// read. The child is hidden first; SetXYControlPosition shows it again if it falls near
        /// the viewport. Example for LeftToRight: a predecessor at XPos 10, width 600 and right
        /// margin 10, plus a left margin of 10, gives XPos 630.
        /// </summary>
        void SetControlLocation(ControlLocation control, int index, bool updateScrolling)
        {
            if (control == null) return;

            control.Control.Visible = false;
            var currLoc = new Point(0, 0);

            switch (View)
            {
                case ViewType.LeftToRight:
                    if (index > 0)
                    {
                        var prevControl = _controls[index - 1];
                        var prevControlWidth = prevControl.Control.Width;
                        var prevControlHeight = prevControl.Control.Height;

                        currLoc = new Point(prevControl.XPos + prevControlWidth + prevControl.Control.Margin.Right, prevControl.YPos);
                    }


                    // Centres the child vertically in the viewport. A child taller than the
                    // viewport would get a negative offset, so it is pinned to 0.
                    var middleHeight = (int)((_mainControl.Height / 2f) - (control.Control.Height / 2f));

                    if (middleHeight < 0) middleHeight = 0;

                    control.XPos = currLoc.X + control.Control.Margin.Left;
                    control.YPos = middleHeight;

                    break;

                case ViewType.TopBottom:
                    if (index > 0)
                    {
                        var prevControl = _controls[index - 1];
                        var prevControlWidth = prevControl.Control.Width;
                        var prevControlHeight = prevControl.Control.Height;

                        currLoc = new Point(prevControl.XPos, prevControl.YPos + prevControlHeight + prevControl.Control.Margin.Bottom);
                    }

                    // Centres horizontally, pinned to 0 for children wider than the viewport.
                    var middleWidth = (int)((_mainControl.Width / 2f) - (control.Control.Width / 2f));

                    if (middleWidth < 0) middleWidth = 0;

                    control.XPos = middleWidth;
                    control.YPos = currLoc.Y + control.Control.Margin.Top;


                    break;
            }

            if (updateScrolling)
                UpdateScrolling();
        }

        internal void UpdateScrolling()
        {
            // Reads the non-public Control.IsLayoutSuspended by reflection (Mono: the count
            // layout_suspended), so nothing is recalculated while SuspendLayout is in effect.
            var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            var property = typeof(ExtendedScrollableControl).GetProperty("IsLayoutSuspended", flags);
            var val = property != null ? (bool)property.GetValue(this, null) : (int)typeof(Control).GetField("layout_suspended", flags).GetValue(this) > 0;

            if (val == false)
            {
                // The order matters: the extent must be known before the bars are sized, and the
                // bars clamp their values before the children are positioned from them.
                EvaluateVirtualDimensions();
                ConfigureHScroll();
                ConfigureVScroll();
                SetXYControlPosition();
                RaiseAfterScrollingEvent();
            }
        }

        void _mainControl_ControlAdded(object sender, ControlEventArgs e)
        {
            // A child's size change shifts every later child, so it schedules a full relayout.
            e.Control.SizeChanged += new EventHandler(Control_SizeChanged);
        }

        void Control_SizeChanged(object sender, EventArgs e)
        {
            UpdateControlLayout();
        }

        /// <summary>
        /// One-shot: stops the timer, recomputes every position in list order, refreshes scrolling
        /// and repaints the children.
        /// </summary>
        void _delaySizeChanged_Tick(object sender, EventArgs e)
        {
            _delaySizeChanged.Enabled = false;

            for (int currIndex = 0; currIndex < _controls.Count; currIndex++)
            {
                var item = _controls[currIndex];

                SetControlLocation(item, currIndex, false);
            }

            UpdateScrolling();
            Invalidate(true);
        }

        /// <summary>
        /// The removed control is disposed here, so the caller must not reuse it.
        /// </summary>
        public void RemoveControl(Control control)
        {
            _mainControl.Controls.Remove(control);

            var item = _controls.Find(new Predicate<ControlLocation>(location => location.Control.Equals(control)));

            _controls.Remove(item);

            control.Dispose();

            UpdateScrolling();
        }



        void _mainControl_ControlRemoved(object sender, ControlEventArgs e)
        {
            e.Control.SizeChanged -= new EventHandler(Control_SizeChanged);
        }
        /// <summary>
        /// Extent is the largest right and bottom edge over all children. With no children
        /// everything stays -1, so both scroll bars are hidden and the band in SetXYControlPosition
        /// is sized by the viewport alone.
        /// </summary>
        void EvaluateVirtualDimensions()
        {
            _virtualWidth = -1;
            _virtualHeight = -1;
            _maxControlWidth = -1;
            _maxControlHeight = -1;

            foreach (var item in _controls)
            {
                var width = item.XPos + item.Control.Width;
                var height = item.YPos + item.Control.Height;

                if (_virtualWidth < width) _virtualWidth = width;
                if (_virtualHeight < height) _virtualHeight = height;
                if (_maxControlWidth < item.Control.Width) _maxControlWidth = item.Control.Width;
                if (_maxControlHeight < item.Control.Height) _maxControlHeight = item.Control.Height;
            }
        }

        #endregion
    }
}
