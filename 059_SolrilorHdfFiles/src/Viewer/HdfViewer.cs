/*
 * Windows Forms viewer that opens one measurement file, shows its structure as a tree and shows
 * the selected object's properties in a read-only PropertyGrid. SetFile picks the file class from
 * the extension and installs a single root HdfNode. The TreeListView then calls CanExpandGetter
 * and ChildrenGetter, which use HasChildren and OpenChildren to build deeper levels on demand.
 * Selecting a row puts the node's wrapped object into the grid, and the grid's change handler
 * marks every property read-only. The form owns the opened file and disposes it when a new file is
 * loaded or the form is disposed.
 */
using Solrilor.HdfFiles.FileTypes;
using Solrilor.HdfFiles.FileStructure;
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using BrightIdeasSoftware;
using System.Collections.Generic;

namespace Solrilor.HdfFiles.Viewer
{
	public class HdfViewer : Form
	{
        /// <summary>
        /// File currently shown; the form owns it, and SetFile and Dispose dispose it.
        /// </summary>
        private ITpc5File _info;
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private TreeListView listView;
        private OLVColumn olvColumn1;

        #region inner class
        /// <summary>
        /// Tree row wrapping a file, measurement, channel or block; its children are built once, on
        /// first expansion, and then cached.
        /// </summary>
        public class HdfNode
        {
            private object _nodeObject;
            private ArrayList _children;
            private string _name;

            public HdfNode(object nodeObject)
            {
                _nodeObject = nodeObject;
            }

            public HdfNode(object nodeObject, string name)
                : this(nodeObject)
            {
                _name = name;
            }

            public object NodeObject
            {
                get { return _nodeObject; }
            }

            public ArrayList Children
            {
                get { return _children; }
            }

            /// <summary>
            /// Until OpenChildren runs, files, measurements and channels report children without
            /// checking. Once it has run, an empty list turns expansion off. Block nodes and other
            /// objects report none.
            /// </summary>
            public bool HasChildren
            {
                get
                {
                    if (_nodeObject == null)
                        return false;

                    if ((_children != null) && (_children.Count == 0))
                        return false;

                    if ((_nodeObject is ITpc5File) ||
                        (_nodeObject is IMeasurement) ||
                        (_nodeObject is IChannel))
                        return true;

                    return false;
                }
            }

            public void OpenChildren()
            {
                // Already filled
                if (_children != null)
                    return;

                _children = new ArrayList();

                // Each level goes one step down: a file to its measurements, a measurement to its
                // channels, a channel to its blocks.
                if (_nodeObject is ITpc5File)
                {
                    ITpc5File file = (ITpc5File)_nodeObject;
                    foreach (IMeasurement m in file.Measurements)
                    {
                        _children.Add(new HdfNode(m));
                    }
                }
                else if (_nodeObject is IMeasurement)
                {
                    IMeasurement meas = (IMeasurement)_nodeObject;
                    foreach (IChannel ch in meas.Channels)
                    {
                        _children.Add(new HdfNode(ch));
                    }
                }
                else if (_nodeObject is IChannel)
                {
                    IChannel ch = (IChannel)_nodeObject;
                    for (int i = 0; i < ch.Blocks.Count; i++)
                    {
                        IBlock block = ch.Blocks[i];
                        // Blocks are named by position, zero-padded to four digits: index 7
                        // becomes "Block 0007", and index 12345 stays "Block 12345".
                        _children.Add(new HdfNode(block, string.Format("Block {0:0000}", i)));
                    }
                }
            }

            public string Name
            {
                get
                {
                    // A name given at construction wins. Otherwise the name comes from the wrapped
                    // object, using only the file-name part of a file's path; unsupported object
                    // types throw ArgumentException.
                    if (!string.IsNullOrEmpty(_name))
                        return _name;

                    if (_nodeObject is ITpc5File)
                    {
                        ITpc5File file = (ITpc5File)_nodeObject;
                        return Path.GetFileName(file.FilePath);
                    }
                    else if (_nodeObject is IMeasurement)
                    {
                        IMeasurement meas = (IMeasurement)_nodeObject;
                        return meas.Name;
                    }
                    else if (_nodeObject is IChannel)
                    {
                        IChannel ch = (IChannel)_nodeObject;
                        return ch.Name;
                    }
                    else
                        throw new ArgumentException("This HdfNode type is not supported");
                }
            }

        }
        #endregion

        public HdfViewer()
		{
			InitializeComponent();

            // Keeps the selected row highlighted when focus moves to the property grid.
            listView.HideSelection = false;

            // Objects that are not HdfNode rows are never expandable.
            listView.CanExpandGetter = delegate(object x) { return (x as HdfNode == null) ? false : ((HdfNode)x).HasChildren; };
            // Fills the node on first expansion. An UnauthorizedAccessException shows a warning
            // and yields no children; any other exception leaves the delegate.
            listView.ChildrenGetter = delegate(object x)
            {
                try
                {
                    HdfNode nd = (HdfNode)x;
                    nd.OpenChildren();
                    return nd.Children;
                }
                catch (UnauthorizedAccessException e)
                {
                    MessageBox.Show(this, e.Message, "ObjectListView", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return new ArrayList();
                }
            };
		}

        private void listView_SelectionChanged(object sender, EventArgs e)
        {
            // Ignores an empty selection, so the grid keeps showing the last selected object.
            if (listView.SelectedObject == null)
                return;
            HdfNode node = (HdfNode)listView.SelectedObject;
            propertyGrid.SelectedObject = node.NodeObject;
        }

        private void propertyGrid_SelectedObjectsChanged(object sender, EventArgs e)
        {
            var item = propertyGrid.SelectedObject;
            if (item != null)
            {
                // Marks each property descriptor of the selected object read-only through
                // SetReadOnlyAttribute.
                var property = System.ComponentModel.TypeDescriptor.GetProperties(item);
                foreach (System.ComponentModel.PropertyDescriptor p in property)
                {
                    p.SetReadOnlyAttribute(true);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The file is disposed only on an explicit dispose with components present; components
            // is created by InitializeComponent.
            if (disposing && components != null)
            {
                if (_info != null)
                    _info.Dispose();
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public void SetFile(string filepath)
        {
            HdfNode nd = null;
            try
            {
                // An empty path returns before anything is disposed, so the current file stays
                // shown.
                if (string.IsNullOrEmpty(filepath))
                    return;

                // The previous file is disposed and the list cleared before the new one opens. A
                // path without an extension returns right after this and leaves the tree empty.
                if (_info != null)
                    _info.Dispose();
                listView.ClearObjects();

                string fileExtension = Path.GetExtension(filepath);
                if (string.IsNullOrEmpty(fileExtension))
                    return;

                // Lower-casing makes the match case-insensitive: "DATA.TPC5" gives ".tpc5".
                // Unknown extensions fall back to Tpc5File.
                fileExtension = fileExtension.ToLower();
                switch (fileExtension)
                {
                    case ".tpc5":
                        _info = new Tpc5File(filepath, FileMode.Open, FileAccess.Read);
                        break;
                    case ".tps5":
                        _info = new Tps5File(filepath, FileMode.Open, FileAccess.Read);
                        break;
                    case ".tdp":
                        _info = new Tdp5File(filepath, FileMode.Open, FileAccess.Read);
                        break;

                    case ".bdf":
                        _info = new BdfFile(filepath);
                        break;

                    default:
                        _info = new Tpc5File(filepath, FileMode.Open, FileAccess.Read);
                        break;
                }
                this.Text = Resource.HdfViewer + " - " + filepath;
                // A file without measurements leaves the tree empty and nd null, so nothing is
                // expanded below.
                if (_info.Measurements.Count > 0)
                {
                    ArrayList hdfNodes = new ArrayList();
                    HdfNode root = new HdfNode(_info);
                    hdfNodes.Add(root);
                    listView.Objects = hdfNodes;
                    if (nd == null)
                        nd = root;
                }
            }
            catch (Exception)
            {
                // A failure before the root is added leaves an empty tree and nd null, so the
                // expansion below is skipped.
                listView.ClearObjects();
            }

            if (nd != null)
            {
                // Expands the root, then each measurement row, so channels are visible without
                // clicking. OpenChildren is called so that Children is filled before the loop
                // reads it.
                listView.Expand(nd);
                nd.OpenChildren();
                foreach (HdfNode child in nd.Children)
                {
                    listView.Expand(child);
                }
            }
        }

        private void HdfViewer_Shown(object sender, EventArgs e)
        {
            // Once the form is first shown, selects the first row, which is the file root when a
            // file is loaded.
            listView.SelectedIndex = 0;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HdfViewer));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.listView = new BrightIdeasSoftware.TreeListView();
            this.olvColumn1 = new BrightIdeasSoftware.OLVColumn();
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listView)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.listView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.propertyGrid);
            this.splitContainer1.Size = new System.Drawing.Size(615, 381);
            this.splitContainer1.SplitterDistance = 205;
            this.splitContainer1.TabIndex = 0;
            // 
            // listView
            // 
            this.listView.AllColumns.Add(this.olvColumn1);
            this.listView.CellEditUseWholeCell = false;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.olvColumn1});
            this.listView.Cursor = System.Windows.Forms.Cursors.Default;
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
                                                         0);
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.SelectColumnsOnRightClickBehaviour =
                ObjectListView.ColumnSelectBehaviour.Submenu;
            this.listView.ShowGroups = false;
            this.listView.Size = new System.Drawing.Size(205, 381);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.UseHotItem = true;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.VirtualMode = true;
            this.listView.SelectionChanged += new System.EventHandler(this.listView_SelectionChanged);
            // 
            // olvColumn1
            // 
            this.olvColumn1.AspectName = "Name";
            this.olvColumn1.IsTileViewColumn = true;
            this.olvColumn1.Sortable = false;
            this.olvColumn1.Text = "File Structure";
            this.olvColumn1.UseInitialLetterForGroup = true;
            this.olvColumn1.Width = 200;
            // 
            // propertyGrid
            // 
            // Set through reflection: Mono's PropertyGrid has no DisabledItemForeColor.
            typeof(System.Windows.Forms.PropertyGrid).GetProperty("DisabledItemForeColor")?.SetValue(this.propertyGrid, System.Drawing.Color.FromArgb(((byte)(127)), ((byte)(1)), ((byte)(0)), ((byte)(0))));
            this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid.Location = new System.Drawing.Point(0, 0);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(406, 381);
            this.propertyGrid.TabIndex = 0;
            this.propertyGrid.ViewForeColor = System.Drawing.Color.FromArgb(((byte)(0x01)), ((byte)(0x00)), ((byte)(0x00)));
            this.propertyGrid.SelectedObjectsChanged += new System.EventHandler(this.propertyGrid_SelectedObjectsChanged);
            // 
            // HdfViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(615, 381);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "HdfViewer";
            this.Text = "HDF Viewer";
            this.Shown += new System.EventHandler(this.HdfViewer_Shown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.listView)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
