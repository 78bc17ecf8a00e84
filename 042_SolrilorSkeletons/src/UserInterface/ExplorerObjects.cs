/*
 * Provides the tree-table nodes of a file explorer: FolderNode for a directory and
 * ExperimentSetFileNode for one qualifying experiment-set zip archive. A FolderNode scans its
 * subdirectories and archives on the first HasChildren query and caches the results. BeforeExpand
 * then turns those caches into child nodes, folders first. Both node types draw an icon in column
 * 0 and grow that row to fit it. ExperimentSetFileNode also keeps expander space only when a
 * FolderNode sits beside it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Solrilor.Controls.Table;
using Solrilor.Controls.Table.Nodes;
using Solrilor.Utils;
using Solrilor.Utils.GDI;
using Solrilor.Utils.Collections;
using Solrilor.Experiment;
using Solrilor.Utils.Compression;

namespace Solrilor.Skeletons.UserInterface {
    public class FolderNode : Group {

        /// <summary>
        /// Shared by every folder node and used by both MeasureCellSize and PaintCell.
        /// </summary>
        private static Icon _folderIcon = SkeletonsResources.Folder_22x16;
        public string Icon { get; } = "";
        /// <summary>
        /// Set once HasChildren has scanned the directory. The two caches below are never refreshed
        /// after that, so later changes on disk do not appear in this node.
        /// </summary>
        private bool _evaluatedChildren;
        private string[] _evaluatedDirectories;
        private List<ExperimentSetInfo> _checkedExperimentSetFiles = new List<ExperimentSetInfo>();
        public FolderNode(string path, float height) : base(height) {
            Path = path;
            AssignAssociatedColumns = true;
        }

        public string Name { get { return System.IO.Path.GetFileNameWithoutExtension(Path); } }
        public string Path { get; set; }

        /// <summary>
        /// Scans Path on first access only and answers later calls from the caches. Returns true
        /// when at least one subdirectory or one qualifying archive exists. Exceptions from the
        /// scan are not caught here.
        /// </summary>
        public override bool HasChildren {
            get {
                if (!_evaluatedChildren)
                {
                    _evaluatedChildren = true;
                    _evaluatedDirectories = Directory.GetDirectories(Path);
                    _checkedExperimentSetFiles = GetExperimentSetFiles(Path);
                }
                return _evaluatedDirectories.Length != 0 || _checkedExperimentSetFiles.Count > 0;
            }
        }

        /// <summary>
        /// Keeps the .zip files directly in path that open as healthy experiment sets whose creator
        /// equals the application's product name, ignoring case. A file that throws while being
        /// opened or read is skipped silently. Each kept file gets a description in the current
        /// thread's culture.
        /// </summary>
        public static List<ExperimentSetInfo> GetExperimentSetFiles(string path)
        {
            string[] allZipFiles = Directory.GetFiles(path, "*.zip");
            List<ExperimentSetInfo> checkedZipFiles = new List<ExperimentSetInfo>();
            // Index of the last kept file whose name ends with Empty.zip, or -1 when there is
            // none. In that case the list keeps the order that Directory.GetFiles returned.
            int emptyIndex = -1;
            foreach(var zipFile in allZipFiles) {
                try
                {
                    bool hasFiles;
                    using (var experimentSet = ExperimentSet.OpenExperimentSet(zipFile, FileAccess.ReadWrite, null, true, out hasFiles))
                    {
                        if (experimentSet.IsHealthy && experimentSet.Settings.Creator.Equals(Solrilor.Utils.ApplicationInfo.AssemblyProduct, StringComparison.OrdinalIgnoreCase))
                        {
                            ExperimentSetInfo esi = new ExperimentSetInfo(zipFile, experimentSet.Settings.GetDescription(System.Threading.Thread.CurrentThread.CurrentCulture));
                            checkedZipFiles.Add(esi);
                            // Any name ending in Empty.zip matches, so OldEmpty.zip counts too. If
                            // several files match, the last one wins.
                            if (zipFile.EndsWith("Empty.zip", StringComparison.OrdinalIgnoreCase))
                            {
                                emptyIndex = checkedZipFiles.Count - 1;
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
            // if the empty experiment is available, place it at the top
            if(emptyIndex >= 0)
            {
                // Example: kept files A.zip, Empty.zip and B.zip give emptyIndex 1, and moving
                // that entry to 0 yields Empty.zip, A.zip, B.zip.
                ExperimentSetInfo empty = checkedZipFiles[emptyIndex];
                checkedZipFiles.RemoveAt(emptyIndex);
                checkedZipFiles.Insert(0, empty);
            }
            return checkedZipFiles;
        }
        /// <summary>
        /// Reading HasChildren fills the caches if needed. Children are added only while the list
        /// is empty, so expanding again does not duplicate them.
        /// </summary>
        protected override void BeforeExpand() {
            if (HasChildren && Children.Count == 0) {
                // add the children here
                foreach (string directory in _evaluatedDirectories) {
                    FolderNode child = new FolderNode(directory, Control.NodeHeight);
                    Children.Add(child);
                }
                
                foreach (ExperimentSetInfo info in _checkedExperimentSetFiles) {
                    ExperimentSetFileNode esFile = new ExperimentSetFileNode(info, Control.NodeHeight);
                    Children.Add(esFile);
                }
            }
            base.BeforeExpand();
        }
        #region Node members

        /// <summary>
        /// Only column 0 changes: its height is raised to the icon height given by DIP.ToPixels
        /// with a 96 DPI reference, and the width stays. Example: a base height of 12 with an icon
        /// height of 16 gives 16, while a base of 20 stays 20. An exception keeps the base size.
        /// </summary>
        public override SizeF MeasureCellSize(TableGraphicContext ctx, SizeF size, int index, object value) {
            size = base.MeasureCellSize(ctx, size, index, value);
            try {
                if (index == 0) {
                    Icon icon = _folderIcon;
                    Size s = DIP.ToPixels(icon.Size, 96f);
                    SizeF s2 = size;
                    if (size.Height < s.Height) {
                        s2 = new SizeF(size.Width, s.Height);
                    }
                    size = s2;
                }
            }
            catch (Exception) { }


            return size;
        }

        /// <summary>
        /// Column 0 shows only the icon, centered in the cell with its bounds truncated to whole
        /// pixels, and returns false. Other columns go to the base painter.
        /// </summary>
        public override bool PaintCell(TableGraphicContext ctx, RectangleF cellBounds, int index, object value) {
            Graphics g = ctx.Graphics;
            if (index == 0) {
                Size s = DIP.ToPixels(_folderIcon.Size, 96f);
                RectangleF iconBounds = DrawingHelper.AlignBounds(cellBounds, new Rectangle(0, 0, s.Width, s.Height), ContentAlignment.MiddleCenter);
                System.Drawing.Rectangle iconBounds2 = new System.Drawing.Rectangle((int)iconBounds.X, (int)iconBounds.Y, (int)iconBounds.Width, (int)iconBounds.Height);
                g.DrawIcon(_folderIcon, iconBounds2);
                return false;
            }
            else
                return base.PaintCell(ctx, cellBounds, index, value);
        }

        public override string ToString() {
            return Name;
        }

        #endregion
    }

    /// <summary>
    /// Node for one archive kept by GetExperimentSetFiles. It measures and paints its Layout_22x16
    /// icon the same way FolderNode does.
    /// </summary>
    public class ExperimentSetFileNode : Group {

        private static Icon _folderIcon = SkeletonsResources.Layout_22x16;
        public string Icon { get; } = "";
        public ExperimentSetFileNode(ExperimentSetInfo info, float height) : base(height) {
            Info = info;
            AssignAssociatedColumns = true;
        }

        public ExperimentSetInfo Info { get; }
        public string Name { get { return System.IO.Path.GetFileNameWithoutExtension(Filepath); } }
        public string Filepath { get { return Info.Filepath; } }

        /// <summary>
        /// Keeps expander space only for a root node that has a FolderNode among its siblings,
        /// checking the parent's children or, for a root, the control's nodes. Otherwise it returns
        /// an empty rectangle.
        /// </summary>
        public override RectangleF CalculateExpanderBounds(RectangleF bounds)
        {
            if(!_hasFolder.HasValue)
            {
                ListWithEvents<Node> nodes = (Parent != null) ? Parent.Children : Control.Nodes;
                var folder = nodes.Find((item) => item is FolderNode);
                _hasFolder = folder != null;
            }
            if (_hasFolder.Value && Parent == null)
            {
                return base.CalculateExpanderBounds(bounds);
            }
            else
                return RectangleF.Empty;
        }
        /// <summary>
        /// Null until first checked; after that, later sibling changes are not noticed.
        /// </summary>
        private bool? _hasFolder = null;
        // if the node has a fodler, leave room only for the root node
        public override bool PaintExpander(TableGraphicContext ctx, RectangleF bounds)
        {
            // No expander glyph is ever drawn. When collapse lines are shown, a root node beside a
            // folder gets a gray vertical line through the center of its bounds.
            if (Control.ShowCollapseLines)
            {
                if (!_hasFolder.HasValue)
                {
                    ListWithEvents<Node> nodes = (Parent != null) ? Parent.Children : Control.Nodes;
                    var folder = nodes.Find((item) => item is FolderNode);
                    _hasFolder = folder != null;
                }
                if (_hasFolder.Value && Parent == null)  //if the filenode has no parent, thus it is a root => draw the line in the middle
                {
                    Graphics g = ctx.Graphics;
                    PointF center = DrawingHelper.GetCenter(bounds);
                    g.DrawLine(Pens.Gray, center.X, bounds.Top, center.X, bounds.Bottom);
                }
            }

            return false;
        }

        #region Node members

        /// <summary>
        /// Same rule as FolderNode: column 0 grows to at least the icon height.
        /// </summary>
        public override SizeF MeasureCellSize(TableGraphicContext ctx, SizeF size, int index, object value)
        {
            size = base.MeasureCellSize(ctx, size, index, value);
            try {
                if (index == 0) {
                    Icon icon = _folderIcon;
                    Size s = DIP.ToPixels(icon.Size, 96f);
                    SizeF s2 = size;
                    if (size.Height < s.Height) {
                        s2 = new SizeF(size.Width, s.Height);
                    }
                    size = s2;
                }
            }
            catch (Exception) { }


            return size;
        }

        public override bool PaintCell(TableGraphicContext ctx, RectangleF cellBounds, int index, object value) {
            Graphics g = ctx.Graphics;
            if (index == 0) {
                Size s = DIP.ToPixels(_folderIcon.Size, 96f);
                RectangleF iconBounds = DrawingHelper.AlignBounds(cellBounds, new Rectangle(0, 0, s.Width, s.Height), ContentAlignment.MiddleCenter);
                System.Drawing.Rectangle iconBounds2 = new System.Drawing.Rectangle((int)iconBounds.X, (int)iconBounds.Y, (int)iconBounds.Width, (int)iconBounds.Height);
                g.DrawIcon(_folderIcon, iconBounds2);
                return false;
            }
            else
                return base.PaintCell(ctx, cellBounds, index, value);
        }
        public override string ToString() {
            return Name;
        }

        #endregion

    }
}
