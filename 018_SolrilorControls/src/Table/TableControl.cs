using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Solrilor.Controls.Table.Nodes;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;

namespace Solrilor.Controls.Table
{
    /// <summary>
    /// Tree grid: root Nodes with their Children, one row per visible node. The cells of a row
    /// follow the node's AssociatedColumns; a node whose type is named by one of the table's
    /// AssociatedColumns (NodeBindingType) takes that set. A cell shows the node's GetCellValues
    /// entry, else the property named by the column's DataPropertyName (of the bound
    /// BindableModelValue, or of the node itself), else the values of the node's [Column]
    /// properties; a node without columns shows its Text. Groups get an expander, rows are
    /// indented by level, the main column set can show a header that sorts and resizes. Rows are
    /// selected with the mouse (Ctrl and Shift for more) and the keys, double-clicking a cell raises
    /// CellDoubleClick, and a control a handler puts into its arguments edits the cell.
    /// </summary>
    public partial class TableControl : UserControl
    {
        private const float IndentDip = 16f;
        private const int CellPadding = 3;

        private readonly TablePanel _table;
        private readonly ListWithEvents<Node> _nodes = new ListWithEvents<Node>();
        private readonly ListWithEvents<Node> _selectedNodes = new ListWithEvents<Node>();
        private readonly ListWithEvents<AssociatedColumns> _associatedColumns = new ListWithEvents<AssociatedColumns>();
        /// <summary>
        /// Display order of the columns of a set where the reorder dialog changed it. Cell indexes
        /// stay the positions in AssociatedColumns.Columns, so nodes keep their meaning.
        /// </summary>
        private readonly Dictionary<AssociatedColumns, List<Column>> _displayOrder = new Dictionary<AssociatedColumns, List<Column>>();
        private readonly Timer _refreshTimer = new Timer();
        private List<Type> _selectOnlyThisType = new List<Type>();
        private List<Node> _filterNodes;
        private AssociatedColumns _mainAssociatedColumns;
        private DIP _nodeHeight = 20f;
        private DIP _topOffset = 0f;
        private double _refreshTime = 1d;
        private bool _enableRefreshTimer;
        private bool _enableMainColumnHeader;
        private bool _showCollapseLines = true;
        private bool _autoSizeHorizontally;
        private string _textForNoData = "";
        private object _dataSource;
        private string _dataMember;
        private IList _boundList;
        private readonly List<Node> _boundNodes = new List<Node>();

        public TableControl()
        {
            _table = new TablePanel(this);
            _table.Dock = DockStyle.Fill;
            Controls.Add(_table);
            _nodes.ListChanged += Nodes_ListChanged;
            _selectedNodes.CanNotAddSameObject = true;
            _selectedNodes.SuspendableListChanged += SelectedNodes_SuspendableListChanged;
            _associatedColumns.ListChanged += AssociatedColumns_ListChanged;
            _refreshTimer.Tick += RefreshTimer_Tick;
        }

        #region Events

        public event EventHandler SelectionChanged;
        public event EventHandler<CellEventArgs> CellDoubleClick;
        public event EventHandler<DragDropDataEventArgs> CollectDragDropData;
        public event EventHandler<MenuOpeningEventArgs> ContextMenuOpening;
        public event EventHandler<ReorderingEventArgs> StartReordering;

        #endregion

        #region Properties

        /// <summary>
        /// The scrolling panel the rows are drawn on; hosted controls of nodes are its children.
        /// </summary>
        [Browsable(false)]
        public TablePanel Table
        {
            get { return _table; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ListWithEvents<Node> Nodes
        {
            get { return _nodes; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ListWithEvents<Node> SelectedNodes
        {
            get { return _selectedNodes; }
        }

        /// <summary>
        /// The first selected node. Setting it makes that node the only selected one (null clears
        /// the selection) and raises SelectionChanged once.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Node SelectedNode
        {
            get { return _selectedNodes.Count > 0 ? _selectedNodes[0] : null; }
            set { SelectOnly(value); }
        }

        /// <summary>
        /// The column sets of the table. A node takes the set whose NodeBindingType names its type;
        /// with data binding, an item takes the set whose AssociatedType names its type.
        /// </summary>
        [Category("Data")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ListWithEvents<AssociatedColumns> AssociatedColumns
        {
            get { return _associatedColumns; }
        }

        /// <summary>
        /// The set shown in the header; an AssociatedColumns with IsMainColumn puts itself here.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AssociatedColumns MainAssociatedColumns
        {
            get { return _mainAssociatedColumns; }
            set
            {
                _mainAssociatedColumns = value;
                _table.Refresh();
            }
        }

        /// <summary>
        /// Default row height in pixels for new nodes (20 DIP).
        /// </summary>
        [Browsable(false)]
        public float NodeHeight
        {
            get { return _nodeHeight.PixelValue; }
            set { _nodeHeight.PixelValue = value; }
        }

        /// <summary>
        /// Empty space above the first row.
        /// </summary>
        public DIP TopOffset
        {
            get { return _topOffset; }
            set
            {
                _topOffset = value ?? new DIP();
                _table.Refresh();
            }
        }

        /// <summary>
        /// Text shown in the middle of the table while it has no rows.
        /// </summary>
        [Localizable(true)]
        public string TextForNoData
        {
            get { return _textForNoData; }
            set
            {
                _textForNoData = value;
                _table.Refresh();
            }
        }

        [DefaultValue(true)]
        public bool ShowCollapseLines
        {
            get { return _showCollapseLines; }
            set
            {
                _showCollapseLines = value;
                _table.Refresh();
            }
        }

        [DefaultValue(false)]
        public bool EnableMainColumnHeader
        {
            get { return _enableMainColumnHeader; }
            set
            {
                _enableMainColumnHeader = value;
                _table.Refresh();
            }
        }

        /// <summary>
        /// Right-click raises ContextMenuOpening and shows the items the handlers add; a right-click
        /// on the header opens the column dialog.
        /// </summary>
        [DefaultValue(true)]
        public bool EnableContextMenu { get; set; } = true;

        /// <summary>
        /// Dragging selected rows starts a drag-and-drop; dropping rows of this table on a row of
        /// the same parent moves them there.
        /// </summary>
        [DefaultValue(false)]
        public bool EnableDragDrop { get; set; }

        /// <summary>
        /// Dragging over the rows from a cell at or after the set's MouseSelectionStartsFrom selects
        /// the rows passed over instead of starting a drag-and-drop.
        /// </summary>
        [DefaultValue(false)]
        public bool EnableMouseSelection { get; set; }

        /// <summary>
        /// Repaints the table every RefreshTime seconds, for cells that show live values.
        /// </summary>
        [DefaultValue(false)]
        public bool EnableRefreshTimer
        {
            get { return _enableRefreshTimer; }
            set
            {
                _enableRefreshTimer = value;
                UpdateRefreshTimer();
            }
        }

        /// <summary>
        /// Seconds between repaints while EnableRefreshTimer is set.
        /// </summary>
        [DefaultValue(1d)]
        public double RefreshTime
        {
            get { return _refreshTime; }
            set
            {
                _refreshTime = value;
                UpdateRefreshTimer();
            }
        }

        /// <summary>
        /// The table takes the width of its rows.
        /// </summary>
        [DefaultValue(false)]
        public bool AutoSizeHorizontally
        {
            get { return _autoSizeHorizontally; }
            set
            {
                _autoSizeHorizontally = value;
                _table.Refresh();
            }
        }

        /// <summary>
        /// A click beside the rows or a Ctrl-click on the last selected row keeps that row
        /// selected.
        /// </summary>
        [DefaultValue(false)]
        public bool AlwaysSelectOneNode { get; set; }

        /// <summary>
        /// When not empty, selecting more rows (Ctrl, Shift, mouse sweep, Ctrl+A) adds only nodes
        /// of these types; a plain click still selects any row. Setting null keeps the list.
        /// </summary>
        [Browsable(false)]
        public List<Type> SelectOnlyThisType
        {
            get { return _selectOnlyThisType; }
            set
            {
                if (value != null)
                    _selectOnlyThisType = value;
            }
        }

        /// <summary>
        /// Root nodes shown instead of Nodes while not null.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<Node> FilterNodes
        {
            get { return _filterNodes; }
            set
            {
                _filterNodes = value;
                _table.Refresh();
            }
        }

        /// <summary>
        /// Checking a node's checkbox selects it, and its checkbox shows whether it is selected.
        /// </summary>
        [DefaultValue(false)]
        public bool LinkCheckboxStateToSelection { get; set; }

        /// <summary>
        /// Extra pixels above and below a row that still hit it, for touch input.
        /// </summary>
        [DefaultValue(0f)]
        public float TouchNodeOffset { get; set; }

        /// <summary>
        /// No cell editing; button rows do not react.
        /// </summary>
        [DefaultValue(false)]
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Height the table needs to show all rows without scrolling.
        /// </summary>
        [Browsable(false)]
        public int PreferredHeight
        {
            get { return _table.ContentHeight + Height - ClientSize.Height; }
        }

        /// <summary>
        /// A list (or a list source such as a BindingSource) whose items become root nodes. Each
        /// item takes the set whose AssociatedType names its type and a node of the set's
        /// NodeBindingType; item properties whose type another set names become child nodes.
        /// Changes of an IBindingList are followed.
        /// </summary>
        [Category("Data")]
        [DefaultValue(null)]
        [AttributeProvider(typeof(IListSource))]
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                Rebind();
            }
        }

        [Category("Data")]
        [DefaultValue(null)]
        public string DataMember
        {
            get { return _dataMember; }
            set
            {
                _dataMember = value;
                Rebind();
            }
        }

        private float Indent
        {
            get { return DIP.ToPixelsF(IndentDip); }
        }

        #endregion

        #region Nodes and selection

        public IList<Node> GetFilteredNodesOrAllNodes()
        {
            if (_filterNodes != null)
                return _filterNodes;
            return _nodes;
        }

        private void Nodes_ListChanged(object sender, ListChangedEventArgs<Node> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.AddItem:
                case ChangeType.AddItemRange:
                case ChangeType.InsertItem:
                case ChangeType.InsertItemRange:
                case ChangeType.ChangedItem:
                    foreach (Node node in e.Items)
                        if (node != null)
                            node.Control = this;
                    break;
                case ChangeType.RemoveItem:
                case ChangeType.RemoveItemRange:
                case ChangeType.RemoveAll:
                case ChangeType.ClearItems:
                    if (e.Items != null)
                        Unselect(e.Items);
                    break;
            }
            _table.Refresh();
        }

        /// <summary>
        /// Removes the nodes and their descendants from the selection, raising SelectionChanged
        /// once.
        /// </summary>
        private void Unselect(IEnumerable<Node> nodes)
        {
            List<Node> toRemove = new List<Node>();
            foreach (Node node in nodes)
                foreach (Node selected in _selectedNodes)
                    if (selected == node || (node != null && node.ContainsNode(selected)))
                        toRemove.Add(selected);
            if (toRemove.Count == 0)
                return;
            _selectedNodes.SuspendEvents();
            try
            {
                foreach (Node node in toRemove)
                    _selectedNodes.Remove(node);
            }
            finally
            {
                _selectedNodes.ResumeEvents(true);
            }
        }

        private void SelectedNodes_SuspendableListChanged(object sender, ListChangedEventArgs<Node> e)
        {
            _table.Refresh();
            if (SelectionChanged != null)
                SelectionChanged(this, EventArgs.Empty);
        }

        private void SelectOnly(Node node)
        {
            _selectedNodes.SuspendEvents();
            try
            {
                _selectedNodes.Clear();
                if (node != null)
                    _selectedNodes.Add(node);
            }
            finally
            {
                _selectedNodes.ResumeEvents(true);
            }
        }

        private void SelectRange(IEnumerable<Node> nodes, bool keepSelection)
        {
            _selectedNodes.SuspendEvents();
            try
            {
                if (!keepSelection)
                    _selectedNodes.Clear();
                foreach (Node node in nodes)
                    if (IsSelectableInMultiSelection(node))
                        _selectedNodes.Add(node);
            }
            finally
            {
                _selectedNodes.ResumeEvents(true);
            }
        }

        private bool IsSelectableInMultiSelection(Node node)
        {
            if (node.GetSelectionMode() == TableSelectionMode.None)
                return false;
            if (_selectOnlyThisType.Count == 0)
                return true;
            foreach (Type type in _selectOnlyThisType)
                if (type.IsInstanceOfType(node))
                    return true;
            return false;
        }

        /// <summary>
        /// First node the predicate accepts, with its index in the list it stands in; nodes is the
        /// list to search (null: Nodes), recursive also searches the children. Null if none.
        /// </summary>
        public NodeIndex FindNodeIndex(Predicate<Node> predicate, bool recursive, IList<Node> nodes)
        {
            if (nodes == null)
                nodes = _nodes;
            for (int i = 0; i < nodes.Count; i++)
            {
                if (predicate(nodes[i]))
                    return new NodeIndex(nodes[i], i);
                if (recursive)
                {
                    NodeIndex found = FindNodeIndex(predicate, true, nodes[i].Children);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        #endregion

        #region Columns

        private void AssociatedColumns_ListChanged(object sender, ListChangedEventArgs<AssociatedColumns> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.AddItem:
                case ChangeType.AddItemRange:
                case ChangeType.InsertItem:
                case ChangeType.InsertItemRange:
                case ChangeType.ChangedItem:
                    foreach (AssociatedColumns columns in e.Items)
                    {
                        columns.TableControl = this;
                        columns.ColumnVisibilityChanged += Columns_Changed;
                        columns.ColumnSortingTypeChanged += Columns_Changed;
                    }
                    break;
                case ChangeType.RemoveItem:
                case ChangeType.RemoveItemRange:
                case ChangeType.RemoveAll:
                case ChangeType.ClearItems:
                    if (e.Items != null)
                        foreach (AssociatedColumns columns in e.Items)
                        {
                            columns.ColumnVisibilityChanged -= Columns_Changed;
                            columns.ColumnSortingTypeChanged -= Columns_Changed;
                            _displayOrder.Remove(columns);
                        }
                    break;
            }
            _table.Refresh();
        }

        private void Columns_Changed(object sender, ColumnEventArgs e)
        {
            _table.Refresh();
        }

        /// <summary>
        /// The columns of a set in the order they are shown.
        /// </summary>
        internal IList<Column> GetDisplayColumns(AssociatedColumns columns)
        {
            List<Column> order;
            if (_displayOrder.TryGetValue(columns, out order) && order.Count == columns.Columns.Count && order.All(columns.Columns.Contains))
                return order;
            return columns.Columns;
        }

        /// <summary>
        /// Widths of the columns of every set, one description per set named like it.
        /// </summary>
        public TableColumnWidths GetColumnWidths()
        {
            TableColumnWidths widths = new TableColumnWidths();
            foreach (AssociatedColumns columns in _associatedColumns)
                widths.ColumnWidths.Add(new ColumnWidthDescriptions(columns.Name, columns.Columns.Select(column => new DIP(column.Width.DIPValue)).ToList()));
            return widths;
        }

        /// <summary>
        /// Gives the columns of each set named in the descriptions their widths, by position.
        /// </summary>
        public void SetColumnWidths(TableColumnWidths widths)
        {
            if (widths == null || widths.ColumnWidths == null)
                return;
            foreach (ColumnWidthDescriptions description in widths.ColumnWidths)
            {
                AssociatedColumns columns = _associatedColumns.Find(item => item.Name == description.Description);
                if (columns == null || description.Dips == null)
                    continue;
                for (int i = 0; i < description.Dips.Count && i < columns.Columns.Count; i++)
                    columns.Columns[i].Width = description.Dips[i];
            }
            _table.Refresh();
        }

        /// <summary>
        /// The column sets with their columns in display order (onlyMainAssociatedColumns: only
        /// the header set).
        /// </summary>
        public TableControlLayout GetLayout(bool onlyMainAssociatedColumns)
        {
            TableControlLayout layout = new TableControlLayout();
            foreach (AssociatedColumns columns in _associatedColumns)
            {
                if (onlyMainAssociatedColumns && columns != _mainAssociatedColumns)
                    continue;
                AssociatedColumnsDescription description = new AssociatedColumnsDescription();
                description.Name = columns.Name;
                foreach (Column column in GetDisplayColumns(columns))
                    description.Columns.Add(new TableColumnDescription { Identifier = column.Name, Width = new DIP(column.Width.DIPValue), Visible = column.Visible, SortType = column.SortType });
                layout.AssociatedColumns.Add(description);
            }
            return layout;
        }

        /// <summary>
        /// Applies a layout from GetLayout: display order, width, visibility and sorting of the
        /// columns, matched by set name and column name.
        /// </summary>
        public void SetLayout(TableControlLayout layout)
        {
            foreach (AssociatedColumnsDescription description in layout.AssociatedColumns)
            {
                AssociatedColumns columns = _associatedColumns.Find(item => item.Name == description.Name);
                if (columns == null)
                    continue;
                List<Column> order = new List<Column>();
                foreach (TableColumnDescription columnDescription in description.Columns)
                {
                    Column column = columns.Columns.Find(item => item.Name == columnDescription.Identifier && !order.Contains(item));
                    if (column == null)
                        continue;
                    order.Add(column);
                    if (columnDescription.Width != null)
                        column.Width = columnDescription.Width;
                    column.Visible = columnDescription.Visible;
                    if (columnDescription.SortType != SortType.None)
                        column.SortType = columnDescription.SortType;
                }
                foreach (Column column in columns.Columns)
                    if (!order.Contains(column))
                        order.Add(column);
                _displayOrder[columns] = order;
            }
            _table.Refresh();
        }

        /// <summary>
        /// Opens the column dialog for the header set and applies what it returns.
        /// </summary>
        internal void ShowReorderColumnDialog()
        {
            if (_mainAssociatedColumns == null)
                return;
            using (ReorderColumnDialog dialog = new ReorderColumnDialog())
            {
                dialog.TableControl = this;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    SetLayout(dialog.GetLayout());
            }
        }

        /// <summary>
        /// Sets every column that is not FixedSize to the width of its widest cell text among the
        /// shown rows (and of its header text), at least its MinColumnWidth.
        /// </summary>
        public void AutoFitColumns()
        {
            using (Graphics g = _table.CreateGraphics())
            {
                foreach (AssociatedColumns columns in UsedColumnSets())
                    for (int i = 0; i < columns.Columns.Count; i++)
                        if (!columns.Columns[i].FixedSize)
                            FitColumn(g, columns, i);
            }
            _table.Refresh();
        }

        private IEnumerable<AssociatedColumns> UsedColumnSets()
        {
            List<AssociatedColumns> sets = new List<AssociatedColumns>(_associatedColumns);
            foreach (Node row in _table.Rows)
                if (row.AssociatedColumns != null && !sets.Contains(row.AssociatedColumns))
                    sets.Add(row.AssociatedColumns);
            return sets;
        }

        private void FitColumn(Graphics g, AssociatedColumns columns, int index)
        {
            Column column = columns.Columns[index];
            float width = columns == _mainAssociatedColumns && column.DrawHeader ? g.MeasureString(column.Name, Font).Width : 0f;
            foreach (Node row in _table.Rows)
            {
                if (row.AssociatedColumns != columns)
                    continue;
                object value = GetCellValue(row, index);
                if (value != null)
                    width = Math.Max(width, g.MeasureString(value.ToString(), Font).Width);
            }
            width += 2 * CellPadding;
            column.SuspendEvents();
            column.Width = DIP.FromPixels(Math.Max(width, column.MinColumnWidth.PixelValue));
            column.ResumeEvents();
        }

        #endregion

        #region Cell values

        /// <summary>
        /// The values of a row's cells: the node's own GetCellValues, else the bound values (kept
        /// in BindableCellItems).
        /// </summary>
        internal List<object> GetCellValues(Node node)
        {
            List<object> values = node.GetCellValues();
            if (values != null)
                return values;
            node.BindableCellItems = CollectBindableCellItems(node);
            return node.BindableCellItems;
        }

        internal object GetCellValue(Node node, int index)
        {
            List<object> values = GetCellValues(node);
            return index >= 0 && index < values.Count ? values[index] : null;
        }

        /// <summary>
        /// One value per column: the property named by DataPropertyName (of BindableModelValue, or
        /// of the node without one), else the next value of the node's [Column] properties, where
        /// an array gives one value per element.
        /// </summary>
        private static List<object> CollectBindableCellItems(Node node)
        {
            List<object> result = new List<object>();
            if (node.AssociatedColumns == null)
                return result;
            List<object> attributed = null;
            object target = node.BindableModelValue ?? node;
            foreach (Column column in node.AssociatedColumns.Columns)
            {
                if (!string.IsNullOrEmpty(column.DataPropertyName))
                {
                    if (column.PropertyDescriptor == null || !column.PropertyDescriptor.ComponentType.IsInstanceOfType(target))
                        column.PropertyDescriptor = TypeDescriptor.GetProperties(target)[column.DataPropertyName];
                    result.Add(column.PropertyDescriptor == null ? null : column.PropertyDescriptor.GetValue(target));
                    continue;
                }
                if (attributed == null)
                    attributed = CollectColumnAttributeValues(node);
                result.Add(result.Count < attributed.Count ? attributed[result.Count] : null);
            }
            return result;
        }

        private static List<object> CollectColumnAttributeValues(Node node)
        {
            List<object> values = new List<object>();
            foreach (PropertyInfo property in node.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.IsDefined(typeof(ColumnAttribute), true) || property.GetIndexParameters().Length > 0)
                    continue;
                object value = property.GetValue(node, null);
                IEnumerable items = value as IEnumerable;
                if (items != null && !(value is string))
                    foreach (object item in items)
                        values.Add(item);
                else
                    values.Add(value);
            }
            return values;
        }

        /// <summary>
        /// The siblings in display order: sorted by the first sorted column of their column set,
        /// numbers by value and text ignoring case.
        /// </summary>
        internal IList<Node> SortForDisplay(IList<Node> nodes)
        {
            if (nodes.Count < 2)
                return nodes;
            AssociatedColumns columns = nodes[0].AssociatedColumns;
            if (columns == null)
                return nodes;
            int index = columns.Columns.FindIndex(column => column.SortType != SortType.None);
            if (index < 0)
                return nodes;
            Comparison<Node> compare = (a, b) => CompareCellValues(GetCellValue(a, index), GetCellValue(b, index));
            List<Node> sorted = nodes.OrderBy(node => node, Comparer<Node>.Create(compare)).ToList();
            if (columns.Columns[index].SortType == SortType.Descending)
                sorted.Reverse();
            return sorted;
        }

        private static int CompareCellValues(object a, object b)
        {
            string textA = a == null ? "" : a.ToString();
            string textB = b == null ? "" : b.ToString();
            double numberA, numberB;
            if (double.TryParse(textA, out numberA) && double.TryParse(textB, out numberB))
                return numberA.CompareTo(numberB);
            return string.Compare(textA, textB, StringComparison.CurrentCultureIgnoreCase);
        }

        #endregion

        #region Data binding

        private void Rebind()
        {
            IBindingList oldList = _boundList as IBindingList;
            if (oldList != null)
                oldList.ListChanged -= BoundList_ListChanged;
            foreach (Node node in _boundNodes)
                _nodes.Remove(node, true);
            _boundNodes.Clear();
            _boundList = _dataSource == null ? null : ListBindingHelper.GetList(_dataSource, _dataMember) as IList;
            if (_boundList == null)
                return;
            IBindingList newList = _boundList as IBindingList;
            if (newList != null)
                newList.ListChanged += BoundList_ListChanged;
            for (int i = 0; i < _boundList.Count; i++)
                InsertBoundNode(i);
        }

        private void BoundList_ListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    InsertBoundNode(e.NewIndex);
                    break;
                case ListChangedType.ItemDeleted:
                    if (e.NewIndex >= 0 && e.NewIndex < _boundNodes.Count)
                    {
                        Node node = _boundNodes[e.NewIndex];
                        _boundNodes.RemoveAt(e.NewIndex);
                        _nodes.Remove(node, true);
                    }
                    break;
                case ListChangedType.ItemChanged:
                    _table.Refresh();
                    break;
                default:
                    Rebind();
                    break;
            }
        }

        private void InsertBoundNode(int index)
        {
            Node node = CreateBoundNode(_boundList[index]);
            int position = index < _boundNodes.Count ? _nodes.IndexOf(_boundNodes[index]) : -1;
            _boundNodes.Insert(index, node);
            if (position < 0)
                _nodes.Add(node);
            else
                _nodes.Insert(position, node);
        }

        private AssociatedColumns FindColumnsForType(Type type)
        {
            return _associatedColumns.Find(columns => !string.IsNullOrEmpty(columns.AssociatedType)
                && (string.Equals(columns.AssociatedType, type.FullName, StringComparison.OrdinalIgnoreCase) || string.Equals(columns.AssociatedType, type.Name, StringComparison.OrdinalIgnoreCase)));
        }

        private Node CreateBoundNode(object item)
        {
            AssociatedColumns columns = item == null ? null : FindColumnsForType(item.GetType());
            Node node = CreateNode(columns);
            if (columns != null)
                node.AssociatedColumns = columns;
            node.BindableModelValue = item;
            if (item == null)
                return node;
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(item))
            {
                if (property.Attributes[typeof(IgnorePropertyAttribute)] != null || FindColumnsForType(property.PropertyType) == null)
                    continue;
                object value = property.GetValue(item);
                if (value != null)
                    node.Children.Add(CreateBoundNode(value));
            }
            return node;
        }

        /// <summary>
        /// A node of the set's NodeBindingType (from NodeBindingAssembly), built with the row
        /// height; a plain Node where that type is not found.
        /// </summary>
        private Node CreateNode(AssociatedColumns columns)
        {
            Type type = null;
            if (columns != null && !string.IsNullOrEmpty(columns.NodeBindingType))
            {
                type = Type.GetType(columns.NodeBindingType + ", " + columns.NodeBindingAssembly, false);
                if (type == null)
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        type = assembly.GetType(columns.NodeBindingType, false);
                        if (type != null)
                            break;
                    }
            }
            if (type != null && typeof(Node).IsAssignableFrom(type) && type.GetConstructor(new[] { typeof(float) }) != null)
                return (Node)Activator.CreateInstance(type, NodeHeight);
            return new Node(NodeHeight);
        }

        #endregion

        #region Raising events

        internal void RaiseCellDoubleClick(CellEventArgs e)
        {
            if (CellDoubleClick != null)
                CellDoubleClick(this, e);
        }

        internal DragDropDataEventArgs RaiseCollectDragDropData()
        {
            DragDropDataEventArgs e = new DragDropDataEventArgs(new List<Node>(_selectedNodes));
            if (CollectDragDropData != null)
                CollectDragDropData(this, e);
            return e;
        }

        internal MenuOpeningEventArgs RaiseContextMenuOpening(Node node)
        {
            MenuOpeningEventArgs e = new MenuOpeningEventArgs();
            e.SelectedNode = node;
            if (ContextMenuOpening != null)
                ContextMenuOpening(this, e);
            return e;
        }

        internal ReorderingEventArgs RaiseStartReordering(DragEventArgs dragEventArgs, IList<Node> sourceNodes, Node targetNode)
        {
            ReorderingEventArgs e = new ReorderingEventArgs(dragEventArgs, sourceNodes, targetNode);
            if (StartReordering != null)
                StartReordering(this, e);
            return e;
        }

        internal void RaiseMouseEvent(MouseEventArgs e, Action<MouseEventArgs> raise)
        {
            raise(new MouseEventArgs(e.Button, e.Clicks, e.X + _table.Left, e.Y + _table.Top, e.Delta));
        }

        internal void RaiseKeyDown(KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        internal void RaiseKeyUp(KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        internal void RaiseDragEnter(DragEventArgs e)
        {
            OnDragEnter(e);
        }

        internal void RaiseDragOver(DragEventArgs e)
        {
            OnDragOver(e);
        }

        internal void RaiseDragDrop(DragEventArgs e)
        {
            OnDragDrop(e);
        }

        internal void RaiseDragLeave(EventArgs e)
        {
            OnDragLeave(e);
        }

        #endregion

        #region Refresh timer and sizing

        private void UpdateRefreshTimer()
        {
            _refreshTimer.Interval = Math.Max(1, (int)(_refreshTime * 1000));
            _refreshTimer.Enabled = _enableRefreshTimer && !DesignMode;
        }

        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            if (!_table.DrawingSuspended)
                _table.Invalidate();
        }

        public override bool AllowDrop
        {
            get { return base.AllowDrop; }
            set
            {
                base.AllowDrop = value;
                _table.AllowDrop = value;
            }
        }

        /// <summary>
        /// With AutoSizeHorizontally the table is as wide as its rows plus its frame.
        /// </summary>
        internal void ContentSizeChanged()
        {
            if (!_autoSizeHorizontally || Dock == DockStyle.Fill)
                return;
            int scrollBar = _table.VerticalScroll.Visible ? SystemInformation.VerticalScrollBarWidth : 0;
            int width = _table.ContentWidth + Width - ClientSize.Width + scrollBar;
            if (width != Width)
                Width = width;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _refreshTimer.Tick -= RefreshTimer_Tick;
                _refreshTimer.Dispose();
                IBindingList boundList = _boundList as IBindingList;
                if (boundList != null)
                    boundList.ListChanged -= BoundList_ListChanged;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
