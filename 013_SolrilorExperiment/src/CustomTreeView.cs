using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Solrilor.Experiment
{
    /// <summary>
    /// Folder tree of the experiment dialog: the drives (on Unix the root folder) with their
    /// folders, and files when ShowFiles is set, read when a node is expanded.
    /// </summary>
    public class CustomTreeView : TreeView
    {
        public bool ShowFiles { get; set; }

        public void LoadRoots()
        {
            BeginUpdate();
            Nodes.Clear();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // Unix lists every mount point as a drive; the root holds them all.
                if (Path.DirectorySeparatorChar == '/' && drive.Name != "/")
                {
                    continue;
                }
                if (drive.IsReady)
                {
                    Nodes.Add(new CustomDirectoryNode(null, drive.RootDirectory, drive.Name, true));
                }
            }
            EndUpdate();
        }

        /// <summary>
        /// The path of the selected folder or file, null when nothing is selected.
        /// </summary>
        public string GetSelectedPath()
        {
            var directory = SelectedNode as CustomDirectoryNode;
            if (directory != null)
            {
                return directory.DirectoryPath;
            }
            var file = SelectedNode as CustomFileNode;
            return file != null ? file.FilePath : null;
        }

        /// <summary>
        /// Expands the tree down to the folder and selects it, or its deepest existing parent.
        /// </summary>
        public void SelectPath(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return;
            }
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string fullPath = Path.GetFullPath(path).TrimEnd(separators);
            TreeNodeCollection nodes = Nodes;
            CustomDirectoryNode found = null;
            while (nodes != null)
            {
                CustomDirectoryNode next = null;
                foreach (CustomDirectoryNode node in nodes.OfType<CustomDirectoryNode>())
                {
                    string nodePath = node.DirectoryPath.TrimEnd(separators);
                    if (nodePath.Equals(fullPath, StringComparison.OrdinalIgnoreCase))
                    {
                        found = node;
                        break;
                    }
                    if (fullPath.StartsWith(nodePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        next = node;
                        break;
                    }
                }
                if (next == null)
                {
                    break;
                }
                found = next;
                next.LoadChildren(ShowFiles);
                next.Expand();
                nodes = next.Nodes;
            }
            if (found != null)
            {
                SelectedNode = found;
            }
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            var directory = e.Node as CustomDirectoryNode;
            if (directory != null)
            {
                directory.LoadChildren(ShowFiles);
            }
            base.OnBeforeExpand(e);
        }
    }

    /// <summary>
    /// A folder in the CustomTreeView; its subfolders are read when it is expanded.
    /// </summary>
    public class CustomDirectoryNode : TreeNode
    {
        private bool _childrenRead;

        /// <param name="parent">The node it is added to; null leaves it unattached.</param>
        /// <param name="directoryInfo">The folder.</param>
        /// <param name="text">Shown text; null shows the folder name.</param>
        /// <param name="expandable">Shows the expand button before the subfolders are read.</param>
        public CustomDirectoryNode(TreeNode parent, DirectoryInfo directoryInfo, string text, bool expandable)
        {
            DirectoryInfo = directoryInfo;
            Text = text ?? directoryInfo.Name;
            if (expandable)
            {
                Nodes.Add(new TreeNode());
            }
            if (parent != null)
            {
                parent.Nodes.Add(this);
            }
        }

        public DirectoryInfo DirectoryInfo { get; private set; }

        public string DirectoryPath
        {
            get { return DirectoryInfo.FullName; }
        }

        /// <summary>
        /// New, unattached nodes of the subfolders.
        /// </summary>
        public IEnumerable<CustomDirectoryNode> ChildNodes
        {
            get
            {
                return DirectoryInfo.GetDirectories().OrderBy(d => d.Name)
                    .Select(d => new CustomDirectoryNode(null, d, null, true)).ToList();
            }
        }

        /// <summary>
        /// Replaces the placeholder by the subfolders (and files) once.
        /// </summary>
        internal void LoadChildren(bool showFiles)
        {
            if (_childrenRead)
            {
                return;
            }
            _childrenRead = true;
            Nodes.Clear();
            try
            {
                foreach (DirectoryInfo directory in DirectoryInfo.GetDirectories().OrderBy(d => d.Name))
                {
                    new CustomDirectoryNode(this, directory, null, true);
                }
                if (showFiles)
                {
                    foreach (FileInfo file in DirectoryInfo.GetFiles().OrderBy(f => f.Name))
                    {
                        Nodes.Add(new CustomFileNode(file));
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// A file in the CustomTreeView.
    /// </summary>
    public class CustomFileNode : TreeNode
    {
        public CustomFileNode(FileInfo fileInfo)
        {
            FilePath = fileInfo.FullName;
            Text = fileInfo.Name;
        }

        public string FilePath { get; private set; }
    }
}
