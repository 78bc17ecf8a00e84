// Stand-in for Crownwood.DotNetMagic.Controls.TabbedGroups: a workspace of tab controls arranged
// by a tree of sequences and leaves (see TabGroups.cs). One leaf is active; its selected page is
// the active page. Bars between the groups resize them, a tab's context menu closes the page or
// moves it into a new group, and the arrangement with its pages' names and titles is saved to and
// loaded from an XML byte array.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Controls
{
    public class TabbedGroups : UserControl, ISupportInitialize
    {
        public delegate void TabControlCreatedHandler(TabbedGroups tg, TabControl tc);

        public delegate void PageChangeHandler(TabbedGroups tg, TabPage tp);

        public delegate void PageCloseRequestHandler(TabbedGroups tg, TGCloseRequestEventArgs e);

        public delegate void PageContextMenuHandler(TabbedGroups tg, TGContextMenuEventArgs e);

        private const int BarWidth = 4;

        private readonly TabGroupSequence _root;
        private TabGroupLeaf _activeLeaf;
        private TabPage _activePage;
        private TabGroupLeaf _prominentLeaf;
        private int _initCount;
        private bool _detaching;
        private bool _atLeastOneLeaf = true;
        private Color _resizeBarColor = SystemColors.Control;

        public TabbedGroups()
        {
            _root = new TabGroupSequence(this, LayoutDirection.Horizontal);
            _root.GroupControl.Dock = DockStyle.Fill;
            Controls.Add(_root.GroupControl);
            _activeLeaf = _root.AddNewLeaf();
        }

        public event TabControlCreatedHandler TabControlCreated;

        /// <summary>Raised before the active page changes, with the page being left.</summary>
        public event PageChangeHandler PageChanging;

        /// <summary>Raised after the active page changed, with the new active page.</summary>
        public event PageChangeHandler PageChanged;

        /// <summary>Raised when a page's tab is clicked.</summary>
        public event PageChangeHandler PageClicked;

        /// <summary>Raised before a page is closed; setting Cancel keeps it.</summary>
        public event PageCloseRequestHandler PageCloseRequest;

        /// <summary>Raised before a tab's context menu opens; handlers may add items.</summary>
        public event PageContextMenuHandler PageContextMenu;

        public event TabControl.DoubleClickTabHandler PageDoubleClick;

        /// <summary>Raised when a page comes into one of the groups.</summary>
        public event EventHandler<TabPage.TabPageEvent> TabPageCreated;

        /// <summary>Raised when the Control of one of the pages changes.</summary>
        public event EventHandler<TabPage.TabPageEvent> TabPageControlChanged;

        public TabGroupSequence RootSequence
        {
            get { return _root; }
        }

        /// <summary>The leaf whose selected page is the active page.</summary>
        public TabGroupLeaf ActiveLeaf
        {
            get { return _activeLeaf; }
            set
            {
                if (_activeLeaf == value)
                    return;
                TabGroupLeaf old = _activeLeaf;
                _activeLeaf = value;
                old?.TabControl?.Invalidate();
                value?.TabControl?.Invalidate();
                UpdateActivePage();
            }
        }

        /// <summary>The selected page of the active leaf; setting null leaves no leaf active.</summary>
        public TabPage ActiveTabPage
        {
            get { return _activeLeaf?.TabControl?.SelectedTab; }
            set
            {
                if (value == null)
                {
                    ActiveLeaf = null;
                    return;
                }
                TabGroupLeaf leaf = LeafForPage(value);
                if (leaf == null)
                    return;
                leaf.TabControl.SelectedTab = value;
                ActiveLeaf = leaf;
            }
        }

        /// <summary>Every page of every leaf, leaf by leaf.</summary>
        public IEnumerable<TabPage> AllTabPages
        {
            get
            {
                foreach (TabGroupLeaf leaf in Leaves())
                {
                    foreach (TabPage page in leaf.TabPages)
                        yield return page;
                }
            }
        }

        /// <summary>Whether an empty leaf is kept when it is the only one.</summary>
        public bool AtLeastOneLeaf
        {
            get { return _atLeastOneLeaf; }
            set
            {
                _atLeastOneLeaf = value;
                Compact();
            }
        }

        /// <summary>A leaf shown alone over the whole area (null shows all).</summary>
        public TabGroupLeaf ProminentLeaf
        {
            get { return _prominentLeaf; }
            set
            {
                _prominentLeaf = value;
                ArrangeGroups();
            }
        }

        public Color ResizeBarColor
        {
            get { return _resizeBarColor; }
            set
            {
                _resizeBarColor = value;
                ArrangeGroups();
            }
        }

        /// <summary>Whether the pages' controls are saved with the layout; pages are saved by name and title only.</summary>
        public bool SaveControls { get; set; } = true;

        public OfficeStyle OfficeStyleNormal { get; set; }

        public OfficeStyle OfficeStyleSelected { get; set; }

        public DisplayTabModes DisplayTabMode { get; set; }

        public VisualStyle Style { get; set; }

        public void BeginInit()
        {
            _initCount++;
        }

        public void EndInit()
        {
            if (_initCount > 0)
                _initCount--;
            ArrangeGroups();
        }

        public TabGroupLeaf FirstLeaf()
        {
            foreach (TabGroupLeaf leaf in Leaves())
                return leaf;
            return null;
        }

        public TabGroupLeaf NextLeaf(TabGroupLeaf current)
        {
            bool found = false;
            foreach (TabGroupLeaf leaf in Leaves())
            {
                if (found)
                    return leaf;
                found = leaf == current;
            }
            return null;
        }

        public TabGroupLeaf LeafForPage(TabPage page)
        {
            foreach (TabGroupLeaf leaf in Leaves())
            {
                if (page != null && leaf.TabPages.Contains(page))
                    return leaf;
            }
            return null;
        }

        private IEnumerable<TabGroupLeaf> Leaves()
        {
            var stack = new Stack<TabGroupBase>();
            stack.Push(_root);
            while (stack.Count > 0)
            {
                TabGroupBase node = stack.Pop();
                if (node.IsLeaf)
                {
                    yield return (TabGroupLeaf)node;
                    continue;
                }
                var children = ((TabGroupSequence)node).Children;
                for (int i = children.Count - 1; i >= 0; i--)
                    stack.Push(children[i]);
            }
        }

        #region Save and load

        /// <summary>
        /// The arrangement as UTF-8 XML: nested Sequence (Direction, Space) and Leaf (Space, Active)
        /// elements whose Page elements carry UniqueName, Title, ToolTip and Selected.
        /// </summary>
        public byte[] GetTabPagesLayout()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
                {
                    writer.WriteStartElement("TabbedGroups");
                    WriteNode(writer, _root);
                    writer.WriteEndElement();
                }
                return stream.ToArray();
            }
        }

        private void WriteNode(XmlWriter writer, TabGroupBase node)
        {
            if (node.IsSequence)
            {
                var sequence = (TabGroupSequence)node;
                writer.WriteStartElement("Sequence");
                writer.WriteAttributeString("Direction", sequence.Direction.ToString());
                writer.WriteAttributeString("Space", node.Space.ToString(CultureInfo.InvariantCulture));
                foreach (TabGroupBase child in sequence.Children)
                    WriteNode(writer, child);
                writer.WriteEndElement();
                return;
            }
            var leaf = (TabGroupLeaf)node;
            writer.WriteStartElement("Leaf");
            writer.WriteAttributeString("Space", node.Space.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Active", (leaf == _activeLeaf).ToString());
            foreach (TabPage page in leaf.TabPages)
            {
                writer.WriteStartElement("Page");
                writer.WriteAttributeString("UniqueName", page.UniqueName ?? string.Empty);
                writer.WriteAttributeString("Title", page.Title ?? string.Empty);
                if (!string.IsNullOrEmpty(page.ToolTip))
                    writer.WriteAttributeString("ToolTip", page.ToolTip);
                writer.WriteAttributeString("Selected", page.Selected.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>Replaces all groups and pages by those saved in data (see GetTabPagesLayout); the pages come without controls.</summary>
        public void LoadConfigFromArray(byte[] data)
        {
            var doc = new XmlDocument();
            using (var stream = new MemoryStream(data))
                doc.Load(stream);
            XmlElement rootElement = doc.DocumentElement["Sequence"];
            if (rootElement == null)
                throw new ArgumentException("The data holds no tabbed groups layout.", nameof(data));

            BeginInit();
            try
            {
                _root.Clear();
                _root.Direction = ParseDirection(rootElement);
                TabGroupLeaf active = null;
                ReadChildren(rootElement, _root, ref active);
                _root.Normalize();
                if (active == null)
                    active = FirstLeaf();
                ActiveLeaf = active;
            }
            finally
            {
                EndInit();
            }
            UpdateActivePage();
        }

        private void ReadChildren(XmlElement element, TabGroupSequence sequence, ref TabGroupLeaf active)
        {
            foreach (XmlNode node in element.ChildNodes)
            {
                var child = node as XmlElement;
                if (child == null)
                    continue;
                decimal space = decimal.Parse(child.GetAttribute("Space"), CultureInfo.InvariantCulture);
                if (child.Name == "Sequence")
                {
                    var inner = new TabGroupSequence(this, ParseDirection(child));
                    sequence.Append(inner, space);
                    ReadChildren(child, inner, ref active);
                }
                else if (child.Name == "Leaf")
                {
                    TabGroupLeaf leaf = CreateLeaf();
                    sequence.Append(leaf, space);
                    TabPage selected = null;
                    foreach (XmlElement pageElement in child.GetElementsByTagName("Page"))
                    {
                        var page = new TabPage(pageElement.GetAttribute("Title")) { UniqueName = pageElement.GetAttribute("UniqueName") };
                        if (pageElement.HasAttribute("ToolTip"))
                            page.ToolTip = pageElement.GetAttribute("ToolTip");
                        leaf.TabPages.Add(page);
                        if (pageElement.GetAttribute("Selected") == bool.TrueString)
                            selected = page;
                    }
                    if (selected != null)
                        leaf.TabControl.SelectedTab = selected;
                    if (child.GetAttribute("Active") == bool.TrueString)
                        active = leaf;
                }
            }
            sequence.Normalize();
        }

        private static LayoutDirection ParseDirection(XmlElement element)
        {
            return (LayoutDirection)Enum.Parse(typeof(LayoutDirection), element.GetAttribute("Direction"));
        }

        #endregion

        #region Tree changes

        internal TabGroupLeaf CreateLeaf()
        {
            var tabControl = new TabControl { Visible = false };
            var leaf = new TabGroupLeaf(this, tabControl);
            tabControl.DoubleClickTab += (sender, page) => PageDoubleClick?.Invoke(sender, page);
            TabControlCreated?.Invoke(this, tabControl);
            return leaf;
        }

        /// <summary>Takes node out of the control: its tab controls are disposed with the controls of the pages still on them.</summary>
        internal void Detach(TabGroupBase node)
        {
            if (node.IsSequence)
            {
                foreach (TabGroupBase child in ((TabGroupSequence)node).Children)
                    Detach(child);
                if (node != _root)
                    DisposeGroupControl((TabGroupSequence)node);
                return;
            }
            var leaf = (TabGroupLeaf)node;
            TabControl tabControl = leaf.TabControl;
            if (tabControl == null)
                return;
            var pageControls = new List<Control>();
            foreach (TabPage page in tabControl.TabPages)
                if (page.Control != null)
                    pageControls.Add(page.Control);
            _detaching = true;
            try
            {
                tabControl.Leaf = null;
                tabControl.TabPages.Clear();
            }
            finally
            {
                _detaching = false;
            }
            leaf.TabControl = null;
            // The tab control may be handling the click that emptied it: it lets the mouse go
            // and is disposed once that click is done.
            tabControl.Capture = false;
            tabControl.Parent?.Controls.Remove(tabControl);
            MethodInvoker dispose = () =>
            {
                tabControl.Dispose();
                pageControls.ForEach(c => c.Dispose());
            };
            if (IsHandleCreated)
                BeginInvoke(dispose);
            else
                dispose();
            if (_activeLeaf == leaf)
                _activeLeaf = null;
            if (_prominentLeaf == leaf)
                _prominentLeaf = null;
        }

        /// <summary>Lays out again and keeps the active page in step after the tree changed.</summary>
        internal void OnTreeChanged()
        {
            ArrangeGroups();
            UpdateActivePage();
        }

        /// <summary>
        /// Removes empty leaves (keeping one when AtLeastOneLeaf), empty sequences, and sequences
        /// with a single child, which takes their place.
        /// </summary>
        private void Compact()
        {
            CompactSequence(_root);
            if (_atLeastOneLeaf && FirstLeaf() == null)
                _root.AddNewLeaf();
            if (_activeLeaf == null || _activeLeaf.TabControl == null)
                _activeLeaf = FirstLeaf();
            OnTreeChanged();
        }

        private void CompactSequence(TabGroupSequence sequence)
        {
            for (int i = sequence.Children.Count - 1; i >= 0; i--)
            {
                TabGroupBase child = sequence.Children[i];
                if (child.IsSequence)
                {
                    var inner = (TabGroupSequence)child;
                    CompactSequence(inner);
                    if (inner.Children.Count == 0)
                    {
                        sequence.Remove(inner);
                        DisposeGroupControl(inner);
                    }
                    else if (inner.Children.Count == 1)
                    {
                        TabGroupBase only = inner.Children[0];
                        inner.Children.RemoveAt(0);
                        only.Parent = sequence;
                        only.SetSpace(inner.Space);
                        sequence.Children[i] = only;
                        DisposeGroupControl(inner);
                    }
                }
                else
                {
                    var leaf = (TabGroupLeaf)child;
                    bool lastLeaf = FirstLeaf() == leaf && NextLeaf(leaf) == null;
                    if (leaf.TabPages.Count == 0 && !(_atLeastOneLeaf && lastLeaf))
                    {
                        Detach(leaf);
                        sequence.Remove(leaf);
                    }
                }
            }
        }

        /// <summary>Disposes the control of a sequence that left the tree, keeping the controls of its former children.</summary>
        private static void DisposeGroupControl(TabGroupSequence sequence)
        {
            Control host = sequence.GroupControl;
            for (int i = host.Controls.Count - 1; i >= 0; i--)
            {
                if (!(host.Controls[i] is ResizeBar))
                    host.Controls.RemoveAt(i);
            }
            host.Parent?.Controls.Remove(host);
            host.Dispose();
        }

        /// <summary>Moves the selected page of source into a new leaf beside target (see TabGroupLeaf).</summary>
        internal void NewGroup(TabGroupLeaf target, TabGroupLeaf source, bool before, LayoutDirection direction)
        {
            TabPage page = source.TabControl?.SelectedTab;
            TabGroupSequence parent = target.Parent;
            if (page == null || parent == null)
                return;
            if (parent.Children.Count == 1)
                parent.Direction = direction;

            TabGroupLeaf leaf = CreateLeaf();
            int index = parent.Children.IndexOf(target);
            if (parent.Direction == direction)
            {
                decimal half = target.Space / 2;
                target.SetSpace(half);
                leaf.SetSpace(half);
                leaf.Parent = parent;
                parent.Children.Insert(before ? index : index + 1, leaf);
            }
            else
            {
                // The target's place goes to a new sequence in the wanted direction holding both.
                var sequence = new TabGroupSequence(this, direction);
                sequence.SetSpace(target.Space);
                sequence.Parent = parent;
                parent.Children[index] = sequence;
                target.Parent = sequence;
                leaf.Parent = sequence;
                target.SetSpace(50m);
                leaf.SetSpace(50m);
                sequence.Children.Add(before ? leaf : target);
                sequence.Children.Add(before ? target : leaf);
            }

            // A source left empty is taken out by the Compact below, once the page stands in the new leaf.
            _detaching = true;
            source.TabPages.Remove(page);
            _detaching = false;
            page.Selected = true;
            leaf.TabPages.Add(page);
            _activeLeaf = leaf;
            Compact();
        }

        #endregion

        #region Layout

        /// <summary>Gives every leaf's tab control and resize bar its place.</summary>
        internal void ArrangeGroups()
        {
            if (_initCount > 0 || _root == null)
                return;
            SuspendLayout();
            if (_prominentLeaf != null && _prominentLeaf.TabControl != null)
            {
                _root.GroupControl.Visible = false;
                TabControl tabControl = _prominentLeaf.TabControl;
                if (tabControl.Parent != this)
                    Controls.Add(tabControl);
                tabControl.Bounds = ClientRectangle;
                tabControl.Visible = true;
                tabControl.BringToFront();
            }
            else
            {
                _root.GroupControl.Visible = true;
                Arrange(_root);
            }
            ResumeLayout(false);
        }

        private static Control ControlOf(TabGroupBase node)
        {
            return node.IsLeaf ? ((TabGroupLeaf)node).TabControl : ((TabGroupSequence)node).GroupControl;
        }

        /// <summary>Lays out the children of sequence (and bars between them) in its GroupControl.</summary>
        private void Arrange(TabGroupSequence sequence)
        {
            Control host = sequence.GroupControl;
            Rectangle bounds = host.ClientRectangle;
            var wanted = new HashSet<Control>();
            var bars = new List<ResizeBar>();
            foreach (Control c in host.Controls)
            {
                if (c is ResizeBar)
                    bars.Add((ResizeBar)c);
            }

            int count = sequence.Children.Count;
            bool horizontal = sequence.Direction == LayoutDirection.Horizontal;
            int length = SequenceLength(sequence);
            int position = horizontal ? bounds.X : bounds.Y;
            int end = position + length + BarWidth * Math.Max(0, count - 1);
            for (int i = 0; i < count; i++)
            {
                TabGroupBase child = sequence.Children[i];
                Control control = ControlOf(child);
                if (control == null)
                    continue;
                int size = i == count - 1 ? end - position : (int)(length * child.Space / 100m);
                if (control.Parent != host)
                    host.Controls.Add(control);
                control.Bounds = horizontal
                    ? new Rectangle(position, bounds.Y, size, bounds.Height)
                    : new Rectangle(bounds.X, position, bounds.Width, size);
                control.Visible = true;
                wanted.Add(control);
                if (child.IsSequence)
                    Arrange((TabGroupSequence)child);
                position += size;
                if (i < count - 1)
                {
                    ResizeBar bar = i < bars.Count ? bars[i] : new ResizeBar(this);
                    if (bar.Parent != host)
                        host.Controls.Add(bar);
                    bar.BackColor = _resizeBarColor;
                    bar.Set(sequence, i, horizontal ? new Rectangle(position, bounds.Y, BarWidth, bounds.Height) : new Rectangle(bounds.X, position, bounds.Width, BarWidth));
                    wanted.Add(bar);
                    position += BarWidth;
                }
            }

            for (int i = host.Controls.Count - 1; i >= 0; i--)
            {
                Control c = host.Controls[i];
                if (wanted.Contains(c))
                    continue;
                host.Controls.RemoveAt(i);
                if (c is ResizeBar)
                    c.Dispose();
            }
        }

        /// <summary>The pixel length the children of sequence share (its length less the bars).</summary>
        internal int SequenceLength(TabGroupSequence sequence)
        {
            Control host = sequence.GroupControl;
            int bars = BarWidth * Math.Max(0, sequence.Children.Count - 1);
            return Math.Max(0, (sequence.Direction == LayoutDirection.Horizontal ? host.ClientSize.Width : host.ClientSize.Height) - bars);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            ArrangeGroups();
        }

        /// <summary>The bar between two children of a sequence; dragging it moves space between them.</summary>
        private sealed class ResizeBar : Control
        {
            private readonly TabbedGroups _owner;
            private TabGroupSequence _sequence;
            private int _index;
            private int _dragStart = -1;

            public ResizeBar(TabbedGroups owner)
            {
                _owner = owner;
            }

            public void Set(TabGroupSequence sequence, int index, Rectangle bounds)
            {
                _sequence = sequence;
                _index = index;
                Bounds = bounds;
                Cursor = sequence.Direction == LayoutDirection.Horizontal ? Cursors.VSplit : Cursors.HSplit;
                Visible = true;
                BringToFront();
            }

            private int Coordinate(MouseEventArgs e)
            {
                Point p = Parent.PointToClient(PointToScreen(e.Location));
                return _sequence.Direction == LayoutDirection.Horizontal ? p.X : p.Y;
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                if (e.Button == MouseButtons.Left)
                    _dragStart = Coordinate(e);
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                if (_dragStart < 0)
                    return;
                int delta = Coordinate(e) - _dragStart;
                _dragStart = -1;
                int length = _owner.SequenceLength(_sequence);
                if (length <= 0 || delta == 0 || _index + 1 >= _sequence.Children.Count)
                    return;
                TabGroupBase first = _sequence.Children[_index];
                TabGroupBase second = _sequence.Children[_index + 1];
                decimal change = delta * 100m / length;
                change = Math.Max(change, 2m - first.Space);
                change = Math.Min(change, second.Space - 2m);
                first.SetSpace(first.Space + change);
                second.SetSpace(second.Space - change);
                _owner.ArrangeGroups();
            }
        }

        #endregion

        #region Notifications from the leaves' tab controls

        internal void OnPageAdded(TabPage page)
        {
            TabPageCreated?.Invoke(this, new TabPage.TabPageEvent(page));
        }

        internal void OnPageRemoved(TabGroupLeaf leaf)
        {
            if (_detaching)
                return;
            if (leaf.TabPages.Count == 0)
                Compact();
            else
                UpdateActivePage();
        }

        internal void OnSelectionChanged(TabGroupLeaf leaf)
        {
            if (leaf == _activeLeaf)
                UpdateActivePage();
        }

        internal void OnTabPageControlChanged(TabPage page)
        {
            TabPageControlChanged?.Invoke(this, new TabPage.TabPageEvent(page));
        }

        internal void OnLeafActivated(TabGroupLeaf leaf)
        {
            ActiveLeaf = leaf;
        }

        internal void OnPageClicked(TabPage page)
        {
            PageClicked?.Invoke(this, page);
        }

        /// <summary>Asks PageCloseRequest and closes the page unless a handler cancels.</summary>
        internal void RequestClose(TabControl tabControl, TabPage page, bool force)
        {
            var e = new TGCloseRequestEventArgs(tabControl, page, force);
            PageCloseRequest?.Invoke(this, e);
            if (!e.Cancel && tabControl.TabPages.Contains(page))
                tabControl.TabPages.Remove(page);
        }

        /// <summary>Opens the context menu of a tab: close, new groups, plus what handlers add.</summary>
        internal void ShowPageContextMenu(TabControl tabControl, TabPage page, Point location)
        {
            TabGroupLeaf leaf = tabControl.Leaf;
            var menu = new ContextMenuStrip();
            menu.Items.Add("Close", null, (s, a) => RequestClose(tabControl, page, false));
            bool canSplit = leaf != null && leaf.TabPages.Count > 1;
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(new ToolStripMenuItem("New Horizontal Group", null, (s, a) => leaf.NewHorizontalGroup(leaf, false)) { Enabled = canSplit });
            menu.Items.Add(new ToolStripMenuItem("New Vertical Group", null, (s, a) => leaf.NewVerticalGroup(leaf, false)) { Enabled = canSplit });
            var e = new TGContextMenuEventArgs(tabControl, page, menu);
            PageContextMenu?.Invoke(this, e);
            if (e.Cancel)
            {
                menu.Dispose();
                return;
            }
            menu.Closed += (s, a) => BeginInvoke((MethodInvoker)menu.Dispose);
            menu.Show(tabControl, location);
        }

        private void UpdateActivePage()
        {
            if (_initCount > 0)
                return;
            TabPage page = ActiveTabPage;
            if (page == _activePage)
                return;
            PageChanging?.Invoke(this, _activePage);
            _activePage = page;
            PageChanged?.Invoke(this, page);
        }

        #endregion
    }

    /// <summary>Data of PageCloseRequest: the page, its tab control, and whether it must close.</summary>
    public class TGCloseRequestEventArgs : CancelEventArgs
    {
        public TGCloseRequestEventArgs(TabControl tabControl, TabPage tabPage, bool forceClosing)
        {
            TabControl = tabControl;
            TabPage = tabPage;
            ForceClosing = forceClosing;
        }

        public TabControl TabControl { get; private set; }

        public TabPage TabPage { get; private set; }

        /// <summary>True when the page is closed by code (TabPage.Close(true)) rather than asked for.</summary>
        public bool ForceClosing { get; private set; }
    }

    /// <summary>Data of PageContextMenu: the page, its tab control and the menu about to open.</summary>
    public class TGContextMenuEventArgs : CancelEventArgs
    {
        public TGContextMenuEventArgs(TabControl tabControl, TabPage tabPage, ContextMenuStrip contextMenuStrip)
        {
            TabControl = tabControl;
            TabPage = tabPage;
            ContextMenuStrip = contextMenuStrip;
        }

        public TabControl TabControl { get; private set; }

        public TabPage TabPage { get; private set; }

        public ContextMenuStrip ContextMenuStrip { get; private set; }
    }
}
