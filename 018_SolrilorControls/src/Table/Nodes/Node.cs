/*
 * Represents one row of a tree-shaped table. Each Node holds its child rows in an event-raising
 * list, and adding a child to that list is what sets the child's Parent, Level and owning
 * TableControl. The table reference flows downward through the Parent and Control setters. Most
 * visual property changes end in Refresh, which redraws the table panel unless drawing is
 * suspended. Subclasses customize measuring, painting, input and lifecycle through empty virtual
 * hooks. Dispose tears a node down: children first, then detachment from its parent or the table,
 * the hosted WinForms control, event subscriptions and the bound model value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;
namespace Solrilor.Controls.Table.Nodes
{
    public class Node : ISuspendDrawing, IDisposable
    {
        private float _width;
        private float _x;
        private float _y;
        private TableControl _control;
        private bool _rowEdit;
        private bool _pinNode;
        private List<object> _bindableCellItems;
        /// <summary>
        /// The constructor subscribes to this list's change events, and those events drive
        /// parenting and selection cleanup.
        /// </summary>
        private Solrilor.Utils.Collections.ListWithEvents<Node> _children = new Solrilor.Utils.Collections.ListWithEvents<Node>();
        /// <summary>
        /// Stored as a DIP value; Height and Bounds read and write its PixelValue.
        /// </summary>
        private DIP _height = 15f;
        private RectangleF _bounds = RectangleF.Empty;
        private List<RectangleF> _cellBounds = new List<RectangleF>();
        private bool _visible = true;
        private object _bindableObjectValue;
        private ContentAlignment _contentAlignment = ContentAlignment.MiddleLeft;
        private bool _autoFit;
        private Color _backColor = Color.Transparent;
        private string _text;

        private RectangleF _checkBoxBounds = RectangleF.Empty;
        /// <summary>
        /// Depth in the tree. It is 0 for a node that has never had a parent, and each Parent
        /// assignment makes it the parent's Level + 1, e.g. root 0, child 1, grandchild 2.
        /// </summary>
        private int _level;
        private bool _assignAssociatedColumns;

        /// <summary>
        /// DisposeEvents removes this subscription again. The height stays 15 DIP.
        /// </summary>
        public Node()
        {
            Children.SuspendableListChanged += Children_ListChanged;
        }

        public Node(float height)
            : this()
        {
            Height = height;
        }

        public Node(string text, float height)
            : this(height)
        {
            _text = text;
        }

        public Node(string text, float height, Node parent)
            : this(text, height)
        {
            Parent = parent;
        }

        protected virtual void DisposeEvents()
        {
            Children.SuspendableListChanged -= Children_ListChanged;
        }

        /// <summary>
        /// Raised at the end of every Parent assignment, including when the same parent is assigned
        /// again.
        /// </summary>
        public event EventHandler ParentChanged;
        /// <summary>
        /// Raised near the start of Dispose, before the node leaves its parent or the table.
        /// </summary>
        public event EventHandler Disposing;

        protected void RaiseParentChangedEventArgs()
        {
            var handler = ParentChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected void RaiseDisposingEventArgs()
        {
            var handler = Disposing;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Keeps the tree consistent with the child list. Every node that enters the list,
        /// including a replacement item, goes through NodeAddedOrInserted and so gets this node as
        /// its Parent. Move operations change no parents and need nothing.
        /// </summary>
        private void Children_ListChanged(object sender, Solrilor.Utils.Collections.ListChangedEventArgs<Node> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.ItemAdded:
                    NodeAddedOrInserted(e.Item);
                    break;
                case ChangeType.AddItemRange:
                    foreach (var node in e.Items)
                        NodeAddedOrInserted(node);
                    break;
                case ChangeType.ItemInserted:
                    NodeAddedOrInserted(e.Item);
                    break;
                case ChangeType.ChangedItem:
                    NodeAddedOrInserted(e.Item);
                    break;
                case ChangeType.MoveLeft:
                case ChangeType.MoveRight:
                    break;
                case ChangeType.ItemRemoved:
                case ChangeType.RemoveItemRange:
                case ChangeType.ClearItems:
                    {
                        // Removed nodes are dropped from the table's selection, so SelectedNodes
                        // does not keep rows that left this list. Only the removed nodes
                        // themselves are checked, not their descendants. Matches are collected
                        // first, then removed with the selection's events suspended. The finally
                        // block resumes events even if a removal throws.
                        if (Control != null)
                        {
                            List<Node> selectedNodes = new List<Node>();
                            foreach (Node node in e.Items)
                                if (Control.SelectedNodes.Contains(node))
                                    selectedNodes.Add(node);
                            Control.SelectedNodes.SuspendEvents();
                            try
                            {
                                foreach (Node node in selectedNodes)
                                    Control.SelectedNodes.Remove(node);
                            }
                            finally
                            {
                                Control.SelectedNodes.ResumeEvents(true);
                            }
                        }
                        Refresh();
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Assigning Parent derives the child's Level and table from its ancestors. When this node
        /// is attached to a table, the child is also given the same table, and the table is
        /// redrawn.
        /// </summary>
        protected virtual void NodeAddedOrInserted(Node node)
        {
            node.Parent = this;
            if (Control != null)
            {
                node.Control = Control;
                Refresh();
            }
        }

        private bool _isDisposed;

        public bool IsDisposed
        {
            get { return _isDisposed; }
            private set { _isDisposed = value; }
        }

        public bool AutoFit
        {
            get { return _autoFit; }
            set { _autoFit = value; }
        }

        public virtual string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// Changes only through the Parent setter. An unchanged value returns early to avoid a
        /// redraw.
        /// </summary>
        public int Level
        {
            get { return _level; }
            private set
            {
                if (_level == value)
                    return;
                _level = value;
                Refresh();
            }
        }

        /// <summary>
        /// Turning this on runs the column lookup at once if a table is attached; the Control
        /// setter runs the lookup again on every table change.
        /// </summary>
        public bool AssignAssociatedColumns
        {
            get { return _assignAssociatedColumns; }
            set
            {
                _assignAssociatedColumns = value;
                if (_assignAssociatedColumns)
                    AssignColumns();
            }
        }

        /// <summary>
        /// Matches the table's column sets by NodeBindingType, ignoring case. It tries the full
        /// type name first and falls back to the short name. Example: a node of type Foo.Bar.MyNode
        /// first looks for "foo.bar.mynode", then for "mynode". If neither matches,
        /// AssociatedColumns becomes null.
        /// </summary>
        private void AssignColumns()
        {
            if (Control != null && AssignAssociatedColumns)
            {
                Type type = GetType();
                var typeAssemblyQualifiedName = type.FullName;
                var typeOnlyName = type.Name;
                AssociatedColumns = Control.AssociatedColumns.Find(associatedCols => associatedCols.NodeBindingType.ToLower().Equals(typeAssemblyQualifiedName.ToLower()));
                if (AssociatedColumns == null)
                    AssociatedColumns = Control.AssociatedColumns.Find(associatedCols => associatedCols.NodeBindingType.ToLower().Equals(typeOnlyName.ToLower()));
            }
        }

        /// <summary>
        /// Non-null by default, so a node outside any table still has a column set.
        /// </summary>
        private AssociatedColumns _associatedColumns = new AssociatedColumns();

        /// <summary>
        /// The column-visibility subscription moves from the old set to the new one, so only the
        /// current set reports to this node. The new set receives this node's Level.
        /// </summary>
        public AssociatedColumns AssociatedColumns
        {
            get { return _associatedColumns; }
            set
            {
                if (_associatedColumns != null)
                    _associatedColumns.ColumnVisibilityChanged -= _associatedColumns_ColumnVisibilityChanged;
                _associatedColumns = value;
                if (_associatedColumns != null)
                {
                    _associatedColumns.Level = Level;
                    _associatedColumns.ColumnVisibilityChanged += _associatedColumns_ColumnVisibilityChanged;
                }
                Refresh();
            }
        }

        private Node _parent;

        /// <summary>
        /// If the node moves to a different parent, it is first removed from the old parent's
        /// children; the same parent is not removed. The table is then taken from the nearest
        /// ancestor that has one. Re-assigning each child's Parent pushes the new Level and table
        /// down through the whole subtree.
        /// </summary>
        public Node Parent
        {
            get { return _parent; }
            protected set
            {
                if (_parent != null && !_parent.Equals(value))
                    _parent.Children.Remove(this);
                _parent = value;
                if (_parent != null)
                    Level = _parent.Level + 1;
                Control = GetParentControl(Parent);
                foreach (var child in Children)
                    child.Parent = this;

                RaiseParentChangedEventArgs();
            }
        }

        /// <summary>
        /// Walks up the ancestors and returns the first table found, or null if none of them has
        /// one.
        /// </summary>
        private TableControl GetParentControl(Node parent)
        {
            if (parent == null)
                return null;
            if (parent.Control != null)
                return parent.Control;
            return GetParentControl(parent.Parent);
        }

        public Solrilor.Utils.Collections.ListWithEvents<Node> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Setting the current value is ignored; any other value redraws the table.
        /// </summary>
        public float Height
        {
            get { return _height.PixelValue; }
            set
            {
                if (_height.PixelValue == value)
                    return;
                _height.PixelValue = value;
                Refresh();
            }
        }

        public float Width
        {
            get { return _width; }
            private set { _width = value; }
        }

        /// <summary>
        /// The position lives in _x and _y, and the size comes from Width and _height. The internal
        /// setter ignores identical rectangles. It writes _height directly, which bypasses the
        /// Refresh in Height, then moves the hosted control and calls OnBoundsChanged.
        /// </summary>
        public virtual RectangleF Bounds
        {
            get
            {
                return new RectangleF(_x, _y, Width, Height);
            }
            internal set
            {
                if (_x == value.X && _y == value.Y && Width == value.Width && Height == value.Height)
                    return;
                _x = value.X;
                _y = value.Y;
                Width = value.Width;
                _height.PixelValue = value.Height;
                SetLocationUserControl();
                OnBoundsChanged(Bounds);
            }
        }

        /// <summary>
        /// One rectangle per cell, in cell order. CellIndex hit-tests against these, and
        /// InvalidateChildren clears them.
        /// </summary>
        public List<RectangleF> CellBounds
        {
            get { return _cellBounds; }
        }

        public RectangleF CheckBoxBounds
        {
            get { return _checkBoxBounds; }
            internal set { _checkBoxBounds = value; }
        }

        private bool _checked;

        /// <summary>
        /// Needs Control to be set. With LinkCheckboxStateToSelection, the check state is the
        /// node's membership in the table's SelectedNodes: reading tests membership, and setting
        /// adds or removes the node. Otherwise the state is the _checked field, and only a real
        /// change redraws and calls OnCheckedChanged.
        /// </summary>
        public bool CheckboxChecked
        {
            get
            {
                if (Control.LinkCheckboxStateToSelection)
                {
                    Node result = Control.SelectedNodes.Find(item => item.Equals(this));
                    return result != null;
                }
                return _checked;
            }
            set
            {
                if (Control.LinkCheckboxStateToSelection)
                {
                    Node result = Control.SelectedNodes.Find(item => item.Equals(this));
                    if (value && result == null)
                    {
                        Control.SelectedNodes.Add(this);
                        return;
                    }
                    if (!value && result != null)
                    {
                        Control.SelectedNodes.Remove(this);
                        return;
                    }
                }
                else
                {
                    if (_checked == value)
                        return;

                    _checked = value;
                    Refresh();
                    OnCheckedChanged();
                }
            }
        }

        /// <summary>
        /// BeforeControlChanged receives the old table. The new table is then given to the hosted
        /// user control, to every child through SetControls, to the column lookup, and to each
        /// associated column as its table panel.
        /// </summary>
        public TableControl Control
        {
            get { return _control; }
            internal set
            {
                BeforeControlChanged(_control);
                _control = value;
                if (_control != null)
                    AddUserControl();
                SetControls();
                AssignColumns();
                if (AssociatedColumns != null)
                {
                    AssociatedColumns.TableControl = _control;
                    if (_control != null)
                        foreach (var column in AssociatedColumns.Columns)
                            column.Control = _control.Table;
                }
                OnControlChanged(_control);
            }
        }

        /// <summary>
        /// Null whenever the node has no table; drawing and user-control code check this before
        /// touching the panel.
        /// </summary>
        public TableControl.TablePanel TablePanel
        {
            get
            {
                if (Control != null)
                    return Control.Table;
                return null;
            }
        }

        /// <summary>
        /// Besides redrawing, this also shows or hides the hosted user control.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                    return;
                _visible = value;
                Refresh();
                if (UserControl != null)
                    UserControl.Visible = _visible;
                OnVisibilityChanged();
            }
        }

        public bool RowEdit
        {
            get { return _rowEdit; }
            set { _rowEdit = value; }
        }

        public bool PinNode
        {
            get { return _pinNode; }
            set { _pinNode = value; }
        }

        internal List<object> BindableCellItems
        {
            get { return _bindableCellItems; }
            set { _bindableCellItems = value; }
        }

        /// <summary>
        /// The node owns its bound value: replacing it disposes the previous value if it is
        /// IDisposable. Dispose sets it to null, which disposes the last value.
        /// </summary>
        public object BindableModelValue
        {
            get { return _bindableObjectValue; }
            set
            {
                var disposable = _bindableObjectValue as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
                _bindableObjectValue = value;
                OnBindableCellItemsChanged();
            }
        }

        public ContentAlignment ContentAlignment
        {
            get { return _contentAlignment; }
            set
            {
                if (_contentAlignment == value)
                    return;
                _contentAlignment = value;
                Refresh();
            }
        }

        public Color BackColor
        {
            get { return _backColor; }
            set
            {
                if (_backColor == value)
                    return;
                _backColor = value;
                Refresh();
            }
        }

        public virtual bool HasChildren
        {
            get { return Children.Count > 0; }
        }

        /// <summary>
        /// Forwards column visibility changes from the current column set to the overridable hook.
        /// </summary>
        private void _associatedColumns_ColumnVisibilityChanged(object sender, ColumnEventArgs e)
        {
            OnColumnVisibilityChanged(e.Column);
        }

        /// <summary>
        /// Dispose already detaches the node from its parent or from the table's top-level list.
        /// </summary>
        public void Remove()
        {
            Dispose();
            Refresh();
        }

        /// <summary>
        /// Works depth-first through all descendants. It clears their cached cell rectangles and
        /// bounds so layout recomputes them. Each descendant gets OnExpanded or OnCollapsed after
        /// its own subtree has been handled.
        /// </summary>
        protected virtual void InvalidateChildren(Node node, bool isExpanded)
        {
            foreach (var childNode in node.Children)
            {
                childNode.CellBounds.Clear();
                childNode.Bounds = RectangleF.Empty;
                InvalidateChildren(childNode, isExpanded);
                if (isExpanded)
                    childNode.OnExpanded();
                else
                    childNode.OnCollapsed();
            }
        }

        /// <summary>
        /// Recursively find the first Node who matches the Predicate. Returns null if not found.
        /// </summary>
        public static Node FindNode(IList<Node> nodes, Predicate<Node> predicate)
        {
            if (nodes == null)
                return null;
            foreach (Node node in nodes)
            {
                if (predicate(node))
                    return node;
                // Pre-order search: a node is tested before its children, and its whole subtree is
                // searched before its next sibling.
                Node foundNode = FindNode(node.Children, predicate);
                if (foundNode != null)
                    return foundNode;
            }
            return null;
        }

        protected virtual void OnCheckedChanged()
        {
        }

        protected virtual void OnBindableCellItemsChanged()
        {
        }

        protected virtual void BeforeControlChanged(TableControl control)
        {
        }

        protected virtual void OnControlChanged(TableControl control)
        {
        }

        protected virtual void OnBoundsChanged(RectangleF bounds)
        {
        }

        protected virtual void OnDisposing()
        {
        }

        protected virtual void BeforeExpand()
        {
        }

        protected virtual void OnExpanded()
        {
        }

        protected virtual void BeforeCollapse()
        {
        }

        protected virtual void OnCollapsed()
        {
        }

        protected virtual void OnColumnVisibilityChanged(Column column)
        {
        }

        protected virtual void OnVisibilityChanged()
        {
        }

        public virtual void OnMouseDown(MouseEventArgs e)
        {
        }

        public virtual void OnMouseMove(MouseEventArgs e)
        {
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
        }

        public virtual void OnMouseLeave(MouseEventArgs e)
        {
        }

        public virtual void OnMouseClick(MouseEventArgs e)
        {
        }

        public virtual void OnDragOver(DragEventArgs e)
        {
        }

        public virtual void OnDragDrop(DragEventArgs e)
        {
        }

        public virtual void OnDragLeave()
        {
        }

        /// <summary>
        /// Does nothing while the node has no table or while drawing is suspended. Off the UI
        /// thread, the redraw is posted with BeginInvoke, and the panel is checked again when it
        /// runs because the node may have left the table in between.
        /// </summary>
        protected void Refresh()
        {
            if (TablePanel != null)
            {
                if (TablePanel.DrawingSuspended)
                    return;
                if (TablePanel.InvokeRequired)
                {
                    TablePanel.BeginInvoke(new Action(() =>
                    {
                        if (TablePanel != null)
                            TablePanel.Refresh();
                    }));
                    return;
                }
                TablePanel.Refresh();
            }
        }

        /// <summary>
        /// Only direct children are assigned here; each child's Control setter calls SetControls in
        /// turn, so the table reaches all descendants.
        /// </summary>
        private void SetControls()
        {
            foreach (var node in Children)
                node.Control = Control;
        }

        private void SetControls(Node node)
        {
            node.Control = Control;
            foreach (var child in Children)
                SetControls(child);
        }

        /// <summary>
        /// Relies on a subclass overriding GetCellValues, because the base version returns null.
        /// </summary>
        public virtual object GetCellValue(int columnIndex)
        {
            var bindingValues = GetCellValues();
            if (bindingValues.WithinRange(columnIndex))
                return bindingValues[columnIndex];
            return null;
        }

        public virtual List<object> GetCellValues()
        {
            return null;
        }

        /// <summary>
        /// The base version keeps the given size, so cells are not resized unless a subclass
        /// overrides this.
        /// </summary>
        public virtual SizeF MeasureCellSize(TableGraphicContext ctx, SizeF size, int index, object value)
        {
            return size;
        }

        /// <summary>
        /// The table measures each cell through this overload; by default it hands on to the one
        /// that takes only the cell size.
        /// </summary>
        public virtual SizeF MeasureCellSize(TableGraphicContext ctx, RectangleF cellBound, Column column, int index, object value)
        {
            return MeasureCellSize(ctx, cellBound.Size, index, value);
        }

        public virtual SizeF MeasureSize(TableGraphicContext ctx, SizeF size)
        {
            return size;
        }

        /// <summary>
        /// The base version returns true and paints nothing itself.
        /// </summary>
        public virtual bool PaintExpander(TableGraphicContext ctx, RectangleF bounds)
        {
            return true;
        }

        public virtual bool PaintCell(TableGraphicContext ctx, RectangleF cellBounds, int index, object value)
        {
            return true;
        }

        /// <summary>
        /// The table paints each cell through this overload; by default it hands on to the one
        /// without the column. True lets the table draw the value as text afterwards.
        /// </summary>
        public virtual bool PaintCell(TableGraphicContext ctx, RectangleF cellBounds, Column column, int index, object value)
        {
            return PaintCell(ctx, cellBounds, index, value);
        }

        /// <summary>
        /// How a click selects this node; null takes the table's way (Ctrl and Shift select more).
        /// </summary>
        public virtual TableSelectionMode? GetSelectionMode()
        {
            return null;
        }

        public virtual void PaintBackground(TableGraphicContext ctx, RectangleF bounds, int index)
        {
        }

        /// <summary>
        /// Searches every descendant: direct children first, then each child's subtree recursively.
        /// A null argument returns false.
        /// </summary>
        public bool ContainsNode(Node node)
        {
            if (node == null)
                return false;
            var result = Children.Contains(node);
            if (result)
                return true;
            foreach (var child in Children)
                if (ContainsNode(child, node))
                    return true;
            return false;
        }

        private bool ContainsNode(Node node, Node nodeToFind)
        {
            if (node == null)
                return false;
            var result = node.Children.Contains(nodeToFind);
            if (result)
                return true;
            foreach (var child in node.Children)
                if (ContainsNode(child, nodeToFind))
                    return true;
            return false;
        }

        /// <summary>
        /// Copies row settings and the table onto an existing node. Children and the bound value
        /// are not copied; the public Copy passes Text through the constructor.
        /// </summary>
        protected virtual Node Copy(Node node)
        {
            node.Height = Height;
            node.PinNode = PinNode;
            node.RowEdit = RowEdit;
            node.Control = Control;
            return node;
        }

        public virtual Node Copy()
        {
            var node = new Node(Text, Height);
            return Copy(node);
        }

        /// <summary>
        /// The disposed flag is set first, so a second call, including one re-entered from removal
        /// events, returns at once. Exceptions from OnDisposing are swallowed, so cleanup of the
        /// user control, event subscriptions, table and bound value still runs.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            RaiseDisposingEventArgs();
            Children.Clear(true);
            if (Parent != null)
                Parent.Children.Remove(this);
            else if (Control != null)
                Control.Nodes.Remove(this);
            try
            {
                OnDisposing();
            }
            catch (Exception)
            {
            }
            if (UserControl != null && TablePanel != null)
            {
                TablePanel.Controls.Remove(UserControl);
                UserControl.Dispose();
                UserControl = null;
            }
            DisposeEvents();
            if (_associatedColumns != null)
                _associatedColumns.ColumnVisibilityChanged -= _associatedColumns_ColumnVisibilityChanged;
            Control = null;
            BindableModelValue = null;
        }

        /// <summary>
        /// Returns the position of the first cell whose rectangle contains the point, after the
        /// rectangle is stretched up and down by the table's TouchNodeOffset. Example: a cell at y
        /// 10 with height 20 and offset 5 accepts y from 5 to 35. Returns -1 without a table or
        /// when no cell matches.
        /// </summary>
        public int CellIndex(int x, int y)
        {
            var index = 0;
            if (_control == null)
                return -1;
            foreach (var cellBound in CellBounds)
            {
                var inflatedBounds = cellBound;
                inflatedBounds.Inflate(0f, _control.TouchNodeOffset);
                if (inflatedBounds.Contains(x, y))
                    return index;
                index += 1;
            }

            return -1;
        }

        private Control _userControl;

        /// <summary>
        /// A previous control is removed from the panel, unsubscribed and disposed only if it has a
        /// parent. A new control's size changes then drive the row Height.
        /// </summary>
        public Control UserControl
        {
            get { return _userControl; }
            set
            {
                if (_userControl != null && _userControl.Parent != null)
                {
                    TablePanel.Controls.Remove(_userControl);
                    _userControl.SizeChanged -= _userControl_SizeChanged;
                    _userControl.Dispose();
                    _userControl = null;
                }
                _userControl = value;
                if (_userControl != null)
                    _userControl.SizeChanged += _userControl_SizeChanged;
                AddUserControl();
            }
        }

        /// <summary>
        /// Keeps the row exactly as tall as the hosted control.
        /// </summary>
        private void _userControl_SizeChanged(object sender, EventArgs e)
        {
            Height = UserControl.Height;
        }

        /// <summary>
        /// Adds the control only once, since it must not have a parent yet, and only when a panel
        /// exists. The Control setter calls this again, so a control assigned before the node joins
        /// a table is added later.
        /// </summary>
        private void AddUserControl()
        {
            if (UserControl != null && UserControl.Parent == null && TablePanel != null)
            {
                SetLocationUserControl();
                TablePanel.Controls.Add(UserControl);
            }
        }

        /// <summary>
        /// Converts content coordinates to panel client coordinates by adding AutoScrollPosition,
        /// which is negative when scrolled. Example: Bounds.Y 200 with scroll Y -150 places the
        /// control at y 50.
        /// </summary>
        private void SetLocationUserControl()
        {
            if (UserControl != null)
            {
                var x = (int)(Bounds.X + TablePanel.AutoScrollPosition.X);
                var y = (int)(Bounds.Y + TablePanel.AutoScrollPosition.Y);
                UserControl.Location = new Point(x, y);
            }
        }

        /// <summary>
        /// Siblings are the parent's children, or else the table's filtered or full top-level list.
        /// For the first sibling the parent is returned, which is null at the top level.
        /// </summary>
        public Node PreviousNode
        {
            get
            {
                IList<Node> parentNodes;
                if (Parent != null)
                    parentNodes = Parent.Children;
                else if (Control != null)
                    parentNodes = Control.GetFilteredNodesOrAllNodes();
                else
                    parentNodes = new List<Node>();
                if (parentNodes == null)
                    parentNodes = new List<Node>();
                var index = parentNodes.IndexOf(this);
                if (index <= 0)
                    return Parent;
                return parentNodes[index - 1];
            }
        }

        /// <summary>
        /// Uses the same sibling list as PreviousNode. For the last sibling it returns null.
        /// </summary>
        public Node NextNode
        {
            get
            {
                IList<Node> parentNodes;
                if (Parent != null)
                    parentNodes = Parent.Children;
                else if (Control != null)
                    parentNodes = Control.GetFilteredNodesOrAllNodes();
                else
                    parentNodes = new List<Node>();
                if (parentNodes == null)
                    parentNodes = new List<Node>();
                var index = parentNodes.IndexOf(this);
                if (index >= parentNodes.Count - 1)
                    return null;
                return parentNodes[index + 1];
            }
        }

        /// <summary>
        /// While drawing is suspended, Refresh returns without redrawing.
        /// </summary>
        public void SuspendDrawing()
        {
            if (TablePanel != null)
                TablePanel.SuspendDrawing();
        }

        public void ResumeDrawing()
        {
            ResumeDrawing(true);
        }

        public void ResumeDrawing(bool refresh)
        {
            if (TablePanel != null) TablePanel.ResumeDrawing(refresh);
        }
    }
}
