// Stand-in for WRM.Windows.Forms.PropertyTree: a tree of property panes on the left; the pane of
// the selected node is shown on the right under a header with its title.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WRM.Windows.Forms
{
    public class PropertyTree : UserControl, ISupportInitialize
    {
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Left, HideSelection = false };
        private readonly Splitter _splitter = new Splitter { Dock = DockStyle.Left, Width = 4 };
        private readonly Label _header = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
        private readonly Panel _content = new Panel { Dock = DockStyle.Fill };
        private Color _paneHeaderLeftColor = SystemColors.ControlDark;

        public PropertyTree()
        {
            PaneNodes = new PaneNodeCollection(this, _tree.Nodes);
            _content.Controls.Add(_header);
            Controls.Add(_content);
            Controls.Add(_splitter);
            Controls.Add(_tree);
            _header.Paint += PaintHeader;
            _tree.AfterSelect += (s, e) => ShowPane(e.Node == null ? null : (PropertyPane)e.Node.Tag);
        }

        /// <summary>The panes shown as nodes of the tree.</summary>
        public PaneNodeCollection PaneNodes { get; private set; }

        public ImageList ImageList
        {
            get { return _tree.ImageList; }
            set { _tree.ImageList = value; }
        }

        public int Indent
        {
            get { return _tree.Indent; }
            set { _tree.Indent = value; }
        }

        public int SelectedImageIndex
        {
            get { return _tree.SelectedImageIndex; }
            set { _tree.SelectedImageIndex = value; }
        }

        public bool ShowLines
        {
            get { return _tree.ShowLines; }
            set { _tree.ShowLines = value; }
        }

        public bool ShowPlusMinus
        {
            get { return _tree.ShowPlusMinus; }
            set { _tree.ShowPlusMinus = value; }
        }

        public bool ShowRootLines
        {
            get { return _tree.ShowRootLines; }
            set { _tree.ShowRootLines = value; }
        }

        /// <summary>The colour at the left of the pane header, fading to the back colour.</summary>
        public Color PaneHeaderLeftColor
        {
            get { return _paneHeaderLeftColor; }
            set { _paneHeaderLeftColor = value; _header.Invalidate(); }
        }

        public Color SplitterColor
        {
            get { return _splitter.BackColor; }
            set { _splitter.BackColor = value; }
        }

        /// <summary>The width of the tree, i.e. where the splitter stands.</summary>
        public int SplitterLeft
        {
            get { return _tree.Width; }
            set { _tree.Width = value; }
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
            if (_tree.SelectedNode == null && _tree.Nodes.Count > 0)
                _tree.SelectedNode = _tree.Nodes[0];
        }

        private void ShowPane(PropertyPane pane)
        {
            _content.SuspendLayout();
            foreach (TreeNode node in PaneNodes.AllNodes())
                ((PropertyPane)node.Tag).Visible = node.Tag == pane;
            _header.Text = pane == null ? string.Empty : pane.Text;
            if (pane != null)
                pane.BringToFront();
            _content.ResumeLayout();
        }

        internal void AttachPane(PropertyPane pane)
        {
            pane.Dock = DockStyle.Fill;
            pane.Visible = false;
            _content.Controls.Add(pane);
            pane.TextChanged += (s, e) =>
            {
                foreach (TreeNode node in PaneNodes.AllNodes())
                {
                    if (node.Tag == pane)
                        node.Text = pane.Text;
                }
                if (_tree.SelectedNode != null && _tree.SelectedNode.Tag == pane)
                    _header.Text = pane.Text;
            };
        }

        private void PaintHeader(object sender, PaintEventArgs e)
        {
            Rectangle r = _header.ClientRectangle;
            if (r.Width <= 0 || r.Height <= 0)
                return;
            using (var brush = new LinearGradientBrush(r, _paneHeaderLeftColor, BackColor, LinearGradientMode.Horizontal))
                e.Graphics.FillRectangle(brush, r);
            using (var bold = new Font(Font, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, _header.Text, bold, new Rectangle(r.X + 4, r.Y, r.Width - 4, r.Height),
                    SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }
    }

    /// <summary>The panes of a PropertyTree, each as one tree node.</summary>
    public class PaneNodeCollection
    {
        private readonly PropertyTree _owner;
        private readonly TreeNodeCollection _nodes;

        internal PaneNodeCollection(PropertyTree owner, TreeNodeCollection nodes)
        {
            _owner = owner;
            _nodes = nodes;
        }

        /// <summary>Adds pane as a node at position index with the given images.</summary>
        public TreeNode Add(PropertyPane pane, int index, int imageIndex, int selectedImageIndex)
        {
            var node = new TreeNode(pane.Text) { Tag = pane, ImageIndex = imageIndex, SelectedImageIndex = selectedImageIndex };
            _nodes.Insert(Math.Max(0, Math.Min(index, _nodes.Count)), node);
            _owner.AttachPane(pane);
            return node;
        }

        internal TreeNodeCollection AllNodes()
        {
            return _nodes;
        }
    }
}
