/*
 * Lets users reorder the child controls of a flow layout by dragging them with the left mouse
 * button, and offers per-child CanDrag and CanDrop extender properties. Mouse handlers are hooked
 * onto the panel and, recursively, onto every added child, so a press anywhere inside an item
 * records that item as the source. Once the pointer has moved far enough, a drag starts that
 * carries a DragDropInfo. DragOver tracks the destination item, and DragDrop moves the source to
 * the destination's child index. The source, the destination and the drag flag are shared state:
 * Paint uses them to draw a highlight behind the items and ResetDragDrop clears them. The panel
 * also draws EmptyText when it has no children and can stretch children across the flow axis.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Solrilor.Utils;

namespace Solrilor.Controls.Containers {
    [ProvideProperty("CanDrop", typeof(Control))]
    [ProvideProperty("CanDrag", typeof(Control))]
    public class ReorderingFlowLayoutPanel : FlowLayoutPanel, IExtenderProvider {
        /// <summary>
        /// Set when DoDragDrop starts and cleared by ResetDragDrop. Paint draws highlights only
        /// while it is true, and ResetDragDrop does nothing while it is false, so ordinary clicks
        /// cause no repaint.
        /// </summary>
        private bool _startDragDrop = false;
        private Control _sourceControl;
        private Control _destinationControl;
        private bool _enableAutomaticStretching;
        /// <summary>
        /// Full spacing between items. Each child and the panel get half of it (3) on every side
        /// through Margin, while FindControl and Paint inflate item bounds by the whole 6, so a
        /// point in the gap between items still hits an item and the highlight covers the gap.
        /// </summary>
        private int _margin = 3 * 2;

        /// <summary>
        /// Screen position of the last press, which MouseMove compares against to decide when a
        /// drag begins. Screen coordinates keep it comparable when the press and the later moves
        /// are reported by different child controls.
        /// </summary>
        private Point _currentMouseLocation = Point.Empty;

        /// <summary>
        /// Holds one entry per control with its extender values. ControlAdded creates an entry for
        /// each added child, and the CanDrag/CanDrop accessors create one on demand.
        /// </summary>
        private List<ProvideReorderingItem> _providedPropertyToControls =
                new List<ProvideReorderingItem>();

        private string _emptyText = "";
        private bool _enableReordering = true;
        private Color _selectionColor = Color.Orange;

        public ReorderingFlowLayoutPanel() {
            ControlAdded += ReorderingFlowLayoutPanel_ControlAdded;
            ControlRemoved += ReorderingFlowLayoutPanel_ControlRemoved;

            AllowDrop = true;
            DragOver += ReorderingFlowLayoutPanel_DragOver;
            DragDrop += ReorderingFlowLayoutPanel_DragDrop;
            QueryContinueDrag += ReorderingFlowLayoutPanel_QueryContinueDrag;

            MouseDown += ReorderingFlowLayoutPanel_MouseDown;
            MouseMove += ReorderingFlowLayoutPanel_MouseMove;
            MouseUp += ReorderingFlowLayoutPanel_MouseUp;
            Paint += ReorderingFlowLayoutPanel_Paint;

            Margin = new Padding(_margin / 2);

            DoubleBuffered = true;

            Click += ReorderingFlowLayoutPanel_Click;
        }

        private void ReorderingFlowLayoutPanel_Click(object sender, EventArgs e) {
            UpdateStretching();
        }

        [Browsable(true)]
        [DefaultValue("Orange")]
        public Color SelectionColor {
            get {
                return _selectionColor;
            }

            set {
                if(_selectionColor.Equals(value)) {
                    return;
                }

                _selectionColor = value;
                Refresh();
            }
        }

        /// <summary>
        /// Assigning a new item repaints, so the highlight follows the pointer during DragOver.
        /// Reassigning the same non-null item skips the repaint that would otherwise happen on
        /// every DragOver event.
        /// </summary>
        private Control DestinationControl {
            get {
                return _destinationControl;
            }

            set {
                if(_destinationControl != null && _destinationControl.Equals(value)) {
                    return;
                }

                _destinationControl = value;
                Refresh();
            }
        }

        private Control SourceControl {
            get {
                return _sourceControl;
            }

            set {
                if(_sourceControl != null && _sourceControl.Equals(value)) {
                    return;
                }

                _sourceControl = value;
                Refresh();
            }
        }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool EnableAutomaticStretching {
            get {
                return _enableAutomaticStretching;
            }

            // Turning this on resizes the children right away, but UpdateStretching does nothing
            // while WrapContents is true.
            set {
                if(_enableAutomaticStretching == value) {
                    return;
                }

                _enableAutomaticStretching = value;
                UpdateStretching();
                Refresh();
            }
        }

        [Browsable(true)]
        [DefaultValue("")]
        [Localizable(true)]
        public string EmptyText {
            get {
                return _emptyText;
            }

            set {
                // Skips the repaint when StringHelper.CompareString reports the text as unchanged.
                if(StringHelper.CompareString(_emptyText, value)) {
                    return;
                }

                _emptyText = value;
                Refresh();
            }
        }

        [Browsable(true)]
        [DefaultValue(true)]
        public bool EnableReordering {
            get {
                return _enableReordering;
            }

            // Only MouseDown and MouseMove read this, so turning it off stops new drags from
            // starting but leaves every handler subscription in place.
            set {
                _enableReordering = value;
            }
        }

        /// <summary>
        /// Every added child gets an extender entry, the mouse hooks on itself and its descendants,
        /// the half-spacing margin and a stretch pass.
        /// </summary>
        private void ReorderingFlowLayoutPanel_ControlAdded(object sender, ControlEventArgs e) {
            _providedPropertyToControls.Add(new ProvideReorderingItem(e.Control));

            var control = e.Control;
            RegisterEvents(control);
            control.Margin = new Padding(_margin / 2);
            UpdateStretching();
        }

        private void ReorderingFlowLayoutPanel_ControlRemoved(object sender, ControlEventArgs e) {
            var control = e.Control;

            UnregisterEvents(control);

            // The entry is matched with Equals on the control and then dropped, so the list does
            // not keep removed controls.
            var providedReorderingItem = _providedPropertyToControls.Find(item => item.Control.Equals(control));

            if(providedReorderingItem != null) {
                _providedPropertyToControls.Remove(providedReorderingItem);
            }

            // Repaints only when the last child leaves, because that is when Paint starts drawing
            // EmptyText.
            if(Controls.Count == 0) {
                Refresh();
            }
        }

        /// <summary>
        /// Walks a control tree and hooks the panel's mouse handlers onto it. The nearest
        /// IReorderingDragDrop (the control itself or an ancestor) is passed down. Any control in
        /// its ExcludedDragDropControls is skipped together with its whole subtree, so presses
        /// there never start a drag.
        /// </summary>
        private void RegisterEvents(Control control, IReorderingDragDrop reorderingDragDrop = null) {
            if(control is IReorderingDragDrop) {
                reorderingDragDrop = (IReorderingDragDrop)control;
            }

            if(reorderingDragDrop != null && reorderingDragDrop.ExcludedDragDropControls.Contains(control)) {
                return;
            }

            control.MouseDown += ReorderingFlowLayoutPanel_MouseDown;
            control.MouseMove += ReorderingFlowLayoutPanel_MouseMove;
            control.MouseUp += ReorderingFlowLayoutPanel_MouseUp;

            foreach(Control childControl in control.Controls) {
                RegisterEvents(childControl, reorderingDragDrop);
            }
        }

        /// <summary>
        /// Unhooks the whole subtree without the exclusion check. Removing a handler that was never
        /// added has no effect on a .NET event, so excluded controls cause no error here.
        /// </summary>
        private void UnregisterEvents(Control control) {
            control.MouseDown -= ReorderingFlowLayoutPanel_MouseDown;
            control.MouseMove -= ReorderingFlowLayoutPanel_MouseMove;
            control.MouseUp -= ReorderingFlowLayoutPanel_MouseUp;

            foreach(Control childControl in control.Controls) {
                UnregisterEvents(childControl);
            }
        }

        /// <summary>
        /// Records the press in screen coordinates. For the left button it converts the press to
        /// panel client coordinates, so FindControl returns the top-level item even when the press
        /// landed on a nested child. The field is set directly, so no repaint happens yet.
        /// </summary>
        private void ReorderingFlowLayoutPanel_MouseDown(object sender, MouseEventArgs e) {
            if(!EnableReordering) {
                return;
            }

            var currentControl = (Control)sender;
            _currentMouseLocation = currentControl.PointToScreen(e.Location);

            if(e.Button == MouseButtons.Left) {
                Point point = PointToClient(currentControl.PointToScreen(e.Location));

                _sourceControl = FindControl(point);
            }
        }

        /// <summary>
        /// Euclidean distance truncated to an int: (0,0) to (3,4) gives 5, and (0,0) to (4,4) gives
        /// sqrt(32) = 5.66, which truncates to 5.
        /// </summary>
        private int Distance(Point p1, Point p2) {
            return (int)Math.Sqrt(Math.Pow(p1.X - p2.X, 2) + Math.Pow(p1.Y - p2.Y, 2));
        }

        private void ReorderingFlowLayoutPanel_MouseMove(object sender, MouseEventArgs e) {
            Control currentControl = (Control)sender;
            Point currentLocation = currentControl.PointToScreen(e.Location);

            // A drag starts only with the left button held and the pointer more than 5 pixels from
            // the press. A move of (4,4) truncates to 5 and is ignored, while a move of (4,5)
            // gives 6 and starts the drag.
            if(!EnableReordering || e.Button != MouseButtons.Left ||
                    Distance(_currentMouseLocation, currentLocation) <= 5) {
                return;
            }

            // CanDrag is looked up for the item under the press point, so nested children follow
            // their item; with no entry, dragging falls back to allowed.
            var reorderingItem = _providedPropertyToControls.Find(item => item.Control.Equals(_sourceControl));

            var canDrag = true;

            if(reorderingItem != null) {
                canDrag = reorderingItem.GetProperty("CanDrag", true);
            }

            if(canDrag) {
                _startDragDrop = true;
                // DoDragDrop runs its own loop and returns only when the drag ends, so DragOver,
                // DragDrop and QueryContinueDrag all run before it returns. The payload names this
                // panel as parent so that other panels can refuse it.
                DoDragDrop(new DragDropInfo(this, _sourceControl), DragDropEffects.Move);
            }
        }

        private void ReorderingFlowLayoutPanel_MouseUp(object sender, MouseEventArgs e) {
            // Clears the drag state on a left-button release. ResetDragDrop returns at once if no
            // drag was started.
            if(e.Button == MouseButtons.Left) {
                ResetDragDrop();
            }
        }

        private void ReorderingFlowLayoutPanel_DragOver(object sender, DragEventArgs e) {
            // Data that carries no DragDropInfo is ignored.
            if(!e.Data.GetDataPresent(typeof(DragDropInfo))) {
                return;
            }

            DragDropInfo dragDropInfo = (DragDropInfo)e.Data.GetData(typeof(DragDropInfo));

            // Items dragged out of another panel are refused, so reordering stays within one
            // panel.
            if(!dragDropInfo.Parent.Equals(this)) {
                e.Effect = DragDropEffects.None;
                return;
            }

            Control currentControl = dragDropInfo.Control;

            // DragEventArgs X and Y are screen coordinates and must be made client-relative before
            // hit-testing. Assigning through the property repaints the highlight when the item
            // under the pointer changes, and the item is null over empty space.
            Point screenCurrent = PointToClient(new Point(e.X, e.Y));
            DestinationControl = FindControl(screenCurrent);

            var reorderingItem = _providedPropertyToControls
                .Find(item => item.Control.Equals(DestinationControl));

            // Dropping is allowed when the item has no entry, or when its entry has no CanDrop
            // value recorded.
            var canDrop = true;

            if(reorderingItem != null) {
                canDrop = reorderingItem.GetProperty("CanDrop", true);
            }

            if(canDrop) {
                e.Effect = DragDropEffects.Move;
            } else {
                e.Effect = DragDropEffects.None;
            }
        }

        private void ReorderingFlowLayoutPanel_DragDrop(object sender, DragEventArgs e) {
            if(!e.Data.GetDataPresent(typeof(DragDropInfo))) {
                return;
            }

            DragDropInfo dragDropInfo = (DragDropInfo)e.Data.GetData(typeof(DragDropInfo));
            Control currentControl = dragDropInfo.Control;

            if(currentControl == null) {
                return;
            }

            // Moving the source to the destination's index reorders the flow. With A, B, C, D,
            // dropping A on C sets A to index 2, which gives B, C, A, D.
            int destinationIndex = Controls.IndexOf(_destinationControl);

            Controls.SetChildIndex(currentControl, destinationIndex);
            ResetDragDrop();
        }

        /// <summary>
        /// A drop released outside the client area never reaches DragDrop, so the drag state and
        /// the highlight are cleared here instead.
        /// </summary>
        private void ReorderingFlowLayoutPanel_QueryContinueDrag(object sender, QueryContinueDragEventArgs e) {
            if(e.Action == DragAction.Drop) {
                Point position = Control.MousePosition;
                Point controlStart = PointToClient(position);

                if(!ClientRectangle.Contains(controlStart)) {
                    ResetDragDrop();
                }
            }
        }

        private void ReorderingFlowLayoutPanel_Paint(object sender, PaintEventArgs e) {
            Graphics graphics = e.Graphics;

            // EmptyText is drawn centred, and only when the panel has no children.
            if(Controls.Count == 0 && !String.IsNullOrEmpty(EmptyText)) {
                DrawingHelper.RenderText(graphics,
                        EmptyText,
                        Font,
                        Brushes.Black,
                        new RectangleF(0, 0, Width, Height),
                        ContentAlignment.MiddleCenter);
            }

            // The highlight fills the inflated bounds on the panel surface behind the children, so
            // it shows as a border in the gap around the item. The destination takes precedence,
            // and the source is drawn only while no destination is set.
            using(SolidBrush brush = new SolidBrush(SelectionColor)) {
                if(_startDragDrop) {
                    if(_destinationControl != null) {
                        Rectangle bounds = _destinationControl.Bounds;
                        bounds.Inflate(_margin, _margin);
                        graphics.FillRectangle(brush, bounds);
                        return;
                    } else if(_sourceControl != null) {
                        Rectangle bounds = _sourceControl.Bounds;
                        bounds.Inflate(_margin, _margin);
                        graphics.FillRectangle(brush, bounds);
                    }
                }
            }
        }

        protected override void Dispose(bool disposing) {
            if(disposing) {
                ControlAdded -= ReorderingFlowLayoutPanel_ControlAdded;
                ControlRemoved -= ReorderingFlowLayoutPanel_ControlRemoved;

                DragOver -= ReorderingFlowLayoutPanel_DragOver;
                DragDrop -= ReorderingFlowLayoutPanel_DragDrop;
                QueryContinueDrag -= ReorderingFlowLayoutPanel_QueryContinueDrag;

                MouseDown -= ReorderingFlowLayoutPanel_MouseDown;
                MouseMove -= ReorderingFlowLayoutPanel_MouseMove;
                MouseUp -= ReorderingFlowLayoutPanel_MouseUp;
                Paint -= ReorderingFlowLayoutPanel_Paint;

                // Also unhooks the mouse handlers from every remaining child subtree.
                UnregisterEvents(this);
            }

            base.Dispose(disposing);
        }

        private void ResetDragDrop() {
            if(_startDragDrop) {
                _startDragDrop = false;
                _sourceControl = null;
                _destinationControl = null;
                Refresh();
            }
        }

        /// <summary>
        /// Returns the first child, in Controls order, whose bounds grown by 6 pixels on each side
        /// contain the point. With 3-pixel margins the grown areas of neighbouring items overlap,
        /// so in the gap the earlier item wins. Returns null over empty space.
        /// </summary>
        private Control FindControl(Point point) {
            foreach(Control itemControl in Controls) {
                Rectangle itemBounds = itemControl.Bounds;
                itemBounds.Inflate(_margin, _margin);

                if(itemBounds.Contains(point)) {
                    return itemControl;
                }
            }

            return null;
        }

        /// <summary>
        /// Works only without wrapping. A vertical flow sets each child's width to the panel width
        /// minus its horizontal margins and minus 1.1 times the scrollbar width rounded up, for
        /// example 200 - 3 - 3 - ceil(17 * 1.1 = 18.7) = 175, clamped at 0. A horizontal flow does
        /// the same with heights. The cross-axis scrollbar is hidden, and layout is suspended so
        /// that all children resize in one pass.
        /// </summary>
        private void UpdateStretching() {
            if(EnableAutomaticStretching && !WrapContents) {
                switch(FlowDirection) {
                    case FlowDirection.TopDown:
                    case FlowDirection.BottomUp:
                        SuspendLayout();

                        foreach(Control control in Controls) {
                            int width = Width - control.Margin.Left - control.Margin.Right -
                                (int)Math.Ceiling(SystemInformation.VerticalScrollBarWidth * 1.1);

                            control.Width = (width >= 0) ? width : 0;
                        }

                        HorizontalScroll.Visible = false;
                        ResumeLayout();
                        break;

                    case FlowDirection.LeftToRight:
                    case FlowDirection.RightToLeft:
                        SuspendLayout();

                        foreach(Control control in Controls) {
                            int height = Height - control.Margin.Top - control.Margin.Bottom -
                                (int)Math.Ceiling(SystemInformation.HorizontalScrollBarHeight * 1.1);

                            control.Height = (height >= 0) ? height : 0;
                        }

                        VerticalScroll.Visible = false;
                        ResumeLayout();
                        break;
                }
            }
        }

        /// <summary>
        /// Restretches the children before the base call raises SizeChanged, so handlers of that
        /// event see the new child sizes.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e) {
            UpdateStretching();
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// CanDrag and CanDrop are offered only for direct children of this panel.
        /// </summary>
        public Boolean CanExtend(object extendee) {
            Control control = extendee as Control;
            return (control != null) && (control.Parent == this);
        }

        #region Helper classes

        /// <summary>
        /// Drag payload: the originating panel, which DragOver checks to refuse foreign drags, and
        /// the control being moved.
        /// </summary>
        private class DragDropInfo {
            private Control _parent;
            private Control _control;

            public DragDropInfo(Control parent, Control control) {
                Parent = parent;
                Control = control;
            }

            public Control Parent {
                get {
                    return _parent;
                }

                set {
                    _parent = value;
                }
            }

            public Control Control {
                get {
                    return _control;
                }

                set {
                    _control = value;
                }
            }
        }
        #endregion

    #region Provide properties

        /// <summary>
        /// When the control has no entry, reading creates and stores one with the default true, so
        /// even a read adds to the list.
        /// </summary>
        [DefaultValue(true)]
        [DisplayName("CanDrag")]
        [Category("Behavior")]
        public bool GetCanDrag(Control control) {
            var reorderingItem = _providedPropertyToControls.Find(item => item.Control.Equals(control));

            if(reorderingItem == null) {
                reorderingItem = new ProvideReorderingItem(control);
                _providedPropertyToControls.Add(reorderingItem);
            }

            return reorderingItem.GetProperty("CanDrag", true);
        }

        public void SetCanDrag(Control control, bool canDrag) {
            var reorderingItem = _providedPropertyToControls.Find(item => item.Control.Equals(control));

            if(reorderingItem == null) {
                reorderingItem = new ProvideReorderingItem(control);
                _providedPropertyToControls.Add(reorderingItem);
            }

            reorderingItem.SetProperty("CanDrag", canDrag);
        }

        [DefaultValue(true)]
        [DisplayName("CanDrop")]
        [Category("Behavior")]
        public bool GetCanDrop(Control control) {
            var reorderingItem = _providedPropertyToControls.Find(item => item.Control.Equals(control));

            if(reorderingItem == null) {
                reorderingItem = new ProvideReorderingItem(control);
                _providedPropertyToControls.Add(reorderingItem);
            }

            return reorderingItem.GetProperty("CanDrop", true);
        }

        /// <summary>
        /// Uses the same lookup-or-create step as the other accessors and stores the value under
        /// CanDrop.
        /// </summary>
        public void SetCanDrop(Control control, bool canDrag) {
            var reorderingItem = _providedPropertyToControls.Find(item => item.Control.Equals(control));

            if(reorderingItem == null) {
                reorderingItem = new ProvideReorderingItem(control);
                _providedPropertyToControls.Add(reorderingItem);
            }

            reorderingItem.SetProperty("CanDrop", canDrag);
        }
    #endregion
    }

    /// <summary>
    /// Holds the extender values of one control in a dictionary of boxed values keyed by name.
    /// </summary>
    public class ProvideReorderingItem {
        private Control _control;
        private Dictionary<string, object> _properties = new Dictionary<string, object>();

        public ProvideReorderingItem(Control control) {
            Control = control;
        }

        public Control Control {
            get {
                return _control;
            }

            private set {
                _control = value;
            }
        }

        private Dictionary<string, object> Properties {
            get {
                return _properties;
            }

            set {
                _properties = value;
            }
        }

        /// <summary>
        /// A missing name is stored with the given default on its first read, so later reads return
        /// that stored value even if a different default is passed. The cast throws if the stored
        /// value has another type.
        /// </summary>
        public T GetProperty<T>(String propertyName, T defaultValue) {
            if(_properties.ContainsKey(propertyName)) {
                return (T)_properties[propertyName];
            } else {
                _properties.Add(propertyName, defaultValue);

                return defaultValue;
            }
        }

        /// <summary>
        /// Adds the value under the name, or overwrites the value already stored there.
        /// </summary>
        public void SetProperty<T>(String propertyName, T value) {
            if(_properties.ContainsKey(propertyName)) {
                _properties[propertyName] = value;
            } else {
                _properties.Add(propertyName, value);
            }
        }
    }
}
