// Stand-in for C2C.FileSystem.FileSystemTreeView: a tree of the machine's drives and folders
// (and files when ShowFiles is on), filled lazily as nodes are expanded.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace C2C.FileSystem
{
    public class FileSystemTreeView : TreeView
    {
        // Placeholder child that gives an unread folder its expand button.
        private const string Unread = "\0";

        /// <summary>Whether files are listed below the folders.</summary>
        public bool ShowFiles { get; set; } = true;

        /// <summary>Replaces the nodes with the drives (on Unix, the file system root).</summary>
        public void LoadRoots()
        {
            BeginUpdate();
            Nodes.Clear();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (Path.DirectorySeparatorChar == '/' && drive.Name != "/")
                    continue;
                if (drive.IsReady)
                    Nodes.Add(CreateNode(drive.Name, drive.RootDirectory.FullName, true));
            }
            EndUpdate();
        }

        /// <summary>The full path of the selected node, or null when nothing is selected.</summary>
        public string GetSelectedPath()
        {
            return SelectedNode == null ? null : (string)SelectedNode.Tag;
        }

        /// <summary>
        /// Expands the tree down to path and selects its node; selects the deepest existing
        /// ancestor when path is not in the tree.
        /// </summary>
        public void SelectPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return;
            string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            TreeNodeCollection nodes = Nodes;
            TreeNode found = null;
            while (nodes != null)
            {
                TreeNode next = null;
                foreach (TreeNode node in nodes)
                {
                    string nodePath = ((string)node.Tag).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    if (string.Equals(nodePath, full, StringComparison.OrdinalIgnoreCase))
                    {
                        found = node;
                        next = null;
                        nodes = null;
                        break;
                    }
                    if (full.StartsWith(nodePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
                        || (nodePath.Length == 0 && full.StartsWith("/")))
                    {
                        next = node;
                        break;
                    }
                }
                if (next == null)
                    break;
                found = next;
                FillChildren(next);
                next.Expand();
                nodes = next.Nodes;
            }
            if (found != null)
                SelectedNode = found;
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            FillChildren(e.Node);
            base.OnBeforeExpand(e);
        }

        private static TreeNode CreateNode(string text, string path, bool isFolder)
        {
            var node = new TreeNode(text) { Tag = path };
            if (isFolder)
                node.Nodes.Add(Unread);
            return node;
        }

        /// <summary>Reads the folders (and files) below node when not read yet.</summary>
        private void FillChildren(TreeNode node)
        {
            if (node.Nodes.Count != 1 || node.Nodes[0].Text != Unread)
                return;
            node.Nodes.Clear();
            var dir = new DirectoryInfo((string)node.Tag);
            try
            {
                foreach (DirectoryInfo sub in dir.GetDirectories().OrderBy(d => d.Name))
                    node.Nodes.Add(CreateNode(sub.Name, sub.FullName, true));
                if (ShowFiles)
                {
                    foreach (FileInfo file in dir.GetFiles().OrderBy(f => f.Name))
                        node.Nodes.Add(CreateNode(file.Name, file.FullName, false));
                }
            }
            catch (UnauthorizedAccessException) { }
            catch (IOException) { }
        }
    }
}
