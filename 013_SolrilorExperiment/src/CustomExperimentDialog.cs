/*
 * Lets the user pick an existing experiment folder (Open mode) or name a new one (Create mode) by
 * browsing a directory tree and a list of subfolders. The static Select methods build the form,
 * show it modally and return the chosen path. Every way of navigating (tree click, list
 * double-click, Back, Home, a typed path) goes through SetSelectedNode and CheckSelectedPath,
 * which update the path box, _SelectedNode and the OK button. In Open mode CheckSelectedPath sets
 * expPath and loads the description, while in Create mode CheckExpName sets expPath and the
 * description file as the name is typed. Description text is written to ExpDescr.txt inside the
 * experiment folder when the dialog is confirmed, or in Open mode when the user leaves an
 * experiment.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Solrilor.Utils;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Solrilor.Utils.Win32.Dialog;
using System.Linq;

namespace Solrilor.Experiment
{

    public partial class CustomExperimentDialog : Form
    {
        /// <summary>
        /// Last directory node navigated to. It serves as the parent folder for a new experiment
        /// name and as the starting point for Back, and only CustomDirectoryNode values are ever
        /// stored here.
        /// </summary>
        TreeNode _SelectedNode = null;


        /// <summary>
        /// Fixed at construction; almost every handler below branches on Open versus Create.
        /// </summary>
        readonly ExperimentFormMode mode;
        /// <summary>
        /// Chosen experiment folder. In Open mode CheckSelectedPath sets it when an experiment is
        /// selected; in Create mode only CheckExpName sets it, and the ExpPath setter clears it.
        /// </summary>
        string expPath = null;
        const string commentFile = "ExpDescr.txt";
        /// <summary>
        /// Full path of the description file to write; while it is null, SaveExpDescr does nothing.
        /// </summary>
        string currentDescrFile = null;

        /// <summary>
        /// Index 0 is the folder image and index 1 the experiment image, matching the ImageIndex
        /// values DirectoryInfoListView assigns.
        /// </summary>
        readonly ImageList _SmallImages = new ImageList();

        public CustomExperimentDialog(ExperimentFormMode mode, bool saveAs, string ButtonOkTxt)
        {
            InitializeComponent();            
            lvFiles.View = View.List;
            btOk.Text = ButtonOkTxt;
            this.mode = mode;

            // Open mode locks the name box because the name is taken from the selected folder.
            if (mode == ExperimentFormMode.Open)
            {
                Text = Experiment.OpenAnExistingExperiment;
                this.tfExperimentName.Enabled = false;
                CheckSelectedPath(customTreeView1.GetSelectedPath());
            }
            else
            {
                if (saveAs)
                    Text = Experiment.SaveExperimentAs;
                else
                    Text = Experiment.CreateANewExperiment;
                this.tfExperimentName.Enabled = true;
            }

            customTreeView1.ItemHeight = 20;
            _SmallImages.ColorDepth = ColorDepth.Depth32Bit;
            _SmallImages.Images.Add(Experiment.FolderOpened);
            _SmallImages.Images.Add(Experiment.TranAX_Icon);
            lvFiles.SmallImageList = _SmallImages;

            customTreeView1.LoadRoots();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            SetSelectedNode(e.Node);
            CheckSelectedPath(customTreeView1.GetSelectedPath());
            LoadListViewNode(e.Node);
        }

        private void customTreeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            SetSelectedNode(e.Node);
            CheckSelectedPath(customTreeView1.GetSelectedPath());
            LoadListViewNode(e.Node);
        }

        /// <summary>
        /// Fills the list with the child directories of a directory node, while file nodes leave
        /// the list untouched. Any exception during the fill leaves the list empty rather than
        /// partly filled.
        /// </summary>
        private void LoadListViewNode(TreeNode node)
        {
            try
            {
                CustomFileNode file = node as CustomFileNode;
                if (file != null)
                {
                    return;
                }
                CustomDirectoryNode dir = node as CustomDirectoryNode;
                lvFiles.Items.Clear();
                foreach (CustomDirectoryNode childnode in dir.ChildNodes)
                {
                    lvFiles.Items.Add(new DirectoryInfoListView(childnode));
                }
            }
            catch (Exception)
            {
                lvFiles.Items.Clear();
            }
        }


        /// <summary>
        /// Non-directory nodes are ignored, so the path box and _SelectedNode keep their previous
        /// values.
        /// </summary>
        private void SetSelectedNode(TreeNode node)
        {
            CustomDirectoryNode dir = node as CustomDirectoryNode;
            if (dir != null)
            {
                SpecificPath = dir.DirectoryInfo.FullName;
                _SelectedNode = dir;
            }
        }


        /// <summary>
        /// Setting the path also moves the caret to the end, so the tail of a long path stays
        /// visible.
        /// </summary>
        private string SpecificPath
        {
            get { return tbFullpath.Text; }
            set
            {
                tbFullpath.Text = value;
                tbFullpath.Select(tbFullpath.Text.Length, 0);
            }
        }

        /// <summary>
        /// Navigates into the double-clicked folder without changing the tree's own selection.
        /// </summary>
        private void lvFiles_DoubleClick(object sender, EventArgs e)
        {
            if (lvFiles.SelectedItems.Count == 1)
            {
                DirectoryInfoListView dirInfo = lvFiles.SelectedItems[0] as DirectoryInfoListView;
                SetSelectedNode(dirInfo.Node);
                LoadListViewNode(dirInfo.Node);
            }
        }

        /// <summary>
        /// Goes up one level by building a standalone node for the parent folder, which is not
        /// attached to the tree. At a drive root Parent is null and nothing happens.
        /// </summary>
        private void btBack_Click(object sender, EventArgs e)
        {
            if (_SelectedNode == null)
                return;
            if (_SelectedNode is CustomDirectoryNode)
            {
                CustomDirectoryNode dir = (CustomDirectoryNode)_SelectedNode;
                DirectoryInfo parent = dir.DirectoryInfo.Parent;
                if (parent == null)
                    return;
                CustomDirectoryNode node = new CustomDirectoryNode(null, parent, null, true);
                SetSelectedNode(node);
                LoadListViewNode(node);
            }
        }

        /// <summary>
        /// Shows the dialog in Create mode and returns the new experiment path plus the two
        /// checkbox states as "True"/"False" strings, or null on cancel. Each checkbox starts
        /// checked only when it is visible.
        /// </summary>
        public static string[] SelectNewExperiment(IWin32Window owner, bool saveAs, string current, bool cbCopyTpc5Enabled, bool cbCopyFormulaTpc5Files)
        {
            using (CustomExperimentDialog form = new CustomExperimentDialog(ExperimentFormMode.Create, saveAs, Experiment.Save))
            {
                form.Size = DialogSize;
                form.cbCopyTpc5.Visible = cbCopyTpc5Enabled;
                form.cbCopyFormulaTpc5.Visible = cbCopyFormulaTpc5Files;
                form.ExpPath = current;
                form.CopyTpc5Data = cbCopyTpc5Enabled;
                form.CopyTpc5FormulaData = cbCopyFormulaTpc5Files;
                form.StartPosition = FormStartPosition.CenterParent;
                DialogResult formRes = DialogResult.None;
                DialogResult res = DialogResult.None;
                string[] ret = null;
                // When any copy option is checked the user must confirm. Cancel on that message
                // reopens the dialog with its input intact, while OK, or no message at all, ends
                // the loop. Example: with both boxes checked, the user clicks OK and then Cancel
                // on the warning, so ShowDialog runs again.
                do
                {
                    formRes = DialogResult.None;
                    res = form.ShowDialog(owner);
                    DialogSize = form.Size;
                    if (res == DialogResult.OK)
                    {
                        if (form.CopyTpc5Data && form.CopyTpc5FormulaData)
                        {
                            formRes = MessageBox.Show(Experiment.CopyTpc5Both, Experiment.Attention, MessageBoxButtons.OKCancel);
                        }
                        else if (form.CopyTpc5Data)
                        {
                            formRes = MessageBox.Show(Experiment.CopyTpc5Data, Experiment.Attention, MessageBoxButtons.OKCancel);
                        }
                        else if (form.CopyTpc5FormulaData)
                        {
                            formRes = MessageBox.Show(Experiment.CopyTpc5FormulaData, Experiment.Attention, MessageBoxButtons.OKCancel);
                        }
                        ret = new string[] { form.ExpPath, form.cbCopyTpc5.Checked.ToString(), form.cbCopyFormulaTpc5.Checked.ToString() };
                    }
                    else
                    {
                        return null;
                    }
                } while (formRes != DialogResult.OK && formRes != DialogResult.None);

                // Writes the description, which in Create mode also creates the experiment folder.
                if (res == DialogResult.OK)
                    form.SaveExpDescr();
                return ret;
            }
        }

        /// <summary>
        /// Shared by all instances, so the next dialog opens at the size the last one was closed
        /// with.
        /// </summary>
        public static Size DialogSize
        {
            get;
            set;
        }

        /// <summary>
        /// Open-mode counterpart that returns the selected experiment folder or null; description
        /// edits are saved before it returns.
        /// </summary>
        public static string SelectExistingExperiment(IWin32Window owner, string current, bool cbCopyTpc5Enabled, bool cbCopyFormulaTpc5Files)
        {
            using (CustomExperimentDialog form = new CustomExperimentDialog(ExperimentFormMode.Open, false, Experiment.Open))
            {
                form.Size = DialogSize;
                form.cbCopyTpc5.Visible = cbCopyTpc5Enabled;
                form.cbCopyFormulaTpc5.Visible = cbCopyFormulaTpc5Files;
                form.ExpPath = current;
                form.StartPosition = FormStartPosition.CenterParent;
                DialogResult res = form.ShowDialog(owner);
                DialogSize = form.Size;
                if (res == DialogResult.OK)
                {
                    form.SaveExpDescr();
                    return form.ExpPath;
                }
                return null;
            }
        }

        public bool CopyTpc5Data
        {
            get { return this.cbCopyTpc5.Checked; }
            set { this.cbCopyTpc5.Checked = value; }
        }

        public bool CopyTpc5FormulaData
        {
            get { return this.cbCopyFormulaTpc5.Checked; }
            set { this.cbCopyFormulaTpc5.Checked = value; }
        }

        public string ExpPath
        {
            get
            {
                return expPath;
            }
            set
            {
                // In Create mode an experiment path selects and expands its parent folder, and a
                // plain folder selects itself. Either way the name is cleared and expPath reset,
                // so a name must be typed before OK can be enabled.
                if (mode == ExperimentFormMode.Create) // create mode
                {
                    if (ExperimentUtils.IsExperiment(value))
                    {
                        this.tfExperimentName.Text = "";
                        this.customTreeView1.SelectPath(Path.GetDirectoryName(value));
                        
                        if (this.customTreeView1.SelectedNode != null)
                            this.customTreeView1.SelectedNode.Expand();

                        expPath = null;
                    }
                    else if (ExperimentUtils.IsNonExperiment(value))
                    {
                        this.tfExperimentName.Text = "";
                        this.customTreeView1.SelectPath(value);
                        expPath = null;
                    }
                    else
                    {
                        expPath = null;
                    }
                    this.tfExperimentName.Select();
                }
                else
                {
                    // Open mode ignores paths to folders that do not exist; otherwise it selects
                    // the path and lets CheckSelectedPath decide whether it is an experiment.
                    if (string.IsNullOrEmpty(value) || !Directory.Exists(value))
                    {
                        expPath = null;
                        return;
                    }

                    customTreeView1.SelectPath(value);
                    CheckSelectedPath(customTreeView1.GetSelectedPath());
                }
            }
        }

        #region  //button OK/CANCEL

        /// <summary>
        /// Reads the tree's selected path before the new node becomes selected and saves that
        /// experiment's description, so switching experiments in Open mode keeps typed text.
        /// </summary>
        private void tvDirectory_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            string path = customTreeView1.GetSelectedPath();
            if (mode == ExperimentFormMode.Open && ExperimentUtils.IsExperiment(path))
            {
                SaveExpDescr();
            }
        }

        /// <summary>
        /// Reads ExpDescr.txt from expPath into the description box. A missing file is created
        /// empty so a later save has a target; other read errors leave the box empty and
        /// currentDescrFile unchanged.
        /// </summary>
        void LoadExpDescr()
        {
            string text = "";
            string filename = Path.Combine(expPath, commentFile);
            try
            {
                using (TextReader tr = new StreamReader(filename))
                {
                    text = tr.ReadToEnd();
                }
                this.currentDescrFile = filename;
            }
            catch (System.Exception e)
            {
                if (e is FileNotFoundException)
                {
                    FileStream fs = File.Create(filename);
                    fs.Close();
                    this.currentDescrFile = filename;
                }
            }
            
            this.tfExperimentDescription.Text = text;
        }

        /// <summary>
        /// In Create mode the description file sits inside the experiment folder that CheckExpName
        /// named but did not create, so that folder is created first. Failures are shown in a
        /// warning box rather than thrown.
        /// </summary>
        private void SaveExpDescr()
        {
            try
            {
                if (this.currentDescrFile == null)
                    return;

                if (mode == ExperimentFormMode.Create)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(this.currentDescrFile));
                }
                using (TextWriter tw = new StreamWriter(currentDescrFile))
                {
                    tw.Write(this.tfExperimentDescription.Text);
                }
            }
            catch (System.Exception e)
            {
                MsgBox.Show(Experiment.CouldNotCreateExperiment + ":\n" + e.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        }

        /// <summary>
        /// Open mode accepts only experiment folders, taking the name from the last path segment
        /// and loading the description. Create mode accepts only folders that are not experiments,
        /// and then OK also depends on the typed name.
        /// </summary>
        private void CheckSelectedPath(string path)
        {
            if (mode == ExperimentFormMode.Open)
            {
                if (ExperimentUtils.IsExperiment(path))
                {
                    tfExperimentName.Text = Path.GetFileName(path);
                    btOk.Enabled = true;
                    this.expPath = path;

                    LoadExpDescr();
                }
                else
                {
                    tfExperimentName.Text = "";
                    btOk.Enabled = false;
                    tfExperimentDescription.Text = "";
                }
            }
            else
            {
                if (ExperimentUtils.IsNonExperiment(path))
                {
                    btOk.Enabled = CheckExpName();
                }
                else
                {
                    btOk.Enabled = false;
                }
            }
        }

        private void textBoxName_TextChanged(object sender, EventArgs e)
        {
            btOk.Enabled = CheckExpName();
        }

        /// <summary>
        /// Checks the typed name and, as a side effect, sets expPath and currentDescrFile. A name
        /// without an extension gets ".exp", so "run1" becomes "run1.exp", while "run1.txt" is
        /// rejected. Also rejected are empty names, a parent that is not a plain folder, and a
        /// target folder that already exists.
        /// </summary>
        bool CheckExpName()
        {
            if (mode == ExperimentFormMode.Open)
                return false;
            string name = tfExperimentName.Text;
            if (string.IsNullOrEmpty(name))
                return false;
            string ext = Path.GetExtension(name);
            if (string.IsNullOrEmpty(ext))
            {
                ext = ".exp";
                name += ".exp";
            }

            if (string.Compare(ext, ".exp", true) != 0)
                return false;

            CustomDirectoryNode selectedDir = _SelectedNode as CustomDirectoryNode;
            // Prefers the folder reached through the list or Back over the tree selection.
            string parent = selectedDir != null ? selectedDir.DirectoryInfo.FullName : customTreeView1.GetSelectedPath();
            if (!ExperimentUtils.IsNonExperiment(parent))
                return false;
            this.expPath = Path.Combine(parent, name);
            if (Directory.Exists(this.expPath))
                return false;

            this.currentDescrFile = Path.Combine(this.expPath, commentFile);

            return true;
        }



        private void textBoxDescr_TextChanged(object sender, EventArgs e)
        {
        }

        private void ExperimentForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Lets through only hyphen, underscore, ASCII letters, digits and backspace; any other key
        /// is marked handled and never reaches the box.
        /// </summary>
        private void textBoxName_KeyPress(object sender, KeyPressEventArgs e)
        {
            string pattern = @"[-_0-9a-zA-Z" + '\b' + "]";
            if (!Regex.IsMatch(e.KeyChar.ToString(), pattern))
            {
                e.Handled = true;
            }
        }


        /// <summary>
        /// Selecting a folder in the list checks OK for that folder without navigating into it.
        /// </summary>
        private void lvFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvFiles.SelectedItems.Count == 1)
            {
                DirectoryInfoListView dirInfo = lvFiles.SelectedItems[0] as DirectoryInfoListView;
                CheckSelectedPath(dirInfo.Node.DirectoryInfo.FullName);
            }
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Jumps to the application data path through the ExpPath setter, with the same
        /// mode-dependent behaviour.
        /// </summary>
        private void btHomeExperiment_Click(object sender, EventArgs e)
        {
            string exp = ApplicationInfo.DataPath;
            this.ExpPath = exp;
        }

        /// <summary>
        /// Enter navigates to a typed path that exists; otherwise the box reverts to the current
        /// node's path.
        /// </summary>
        private void tbFullpath_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                if (File.Exists(SpecificPath) || Directory.Exists(this.SpecificPath))
                {
                    ExpPath = tbFullpath.Text;
                }
                else if (_SelectedNode is CustomDirectoryNode)
                {
                    CustomDirectoryNode dir = (CustomDirectoryNode)_SelectedNode;
                    SpecificPath = dir.DirectoryPath;
                }
                else if (_SelectedNode is CustomFileNode)
                {
                    CustomFileNode file = (CustomFileNode)_SelectedNode;
                    SpecificPath = file.FilePath;
                }
            }
        }

        /// <summary>
        /// Removes the accept button while the path box has focus, so Enter reaches
        /// tbFullpath_KeyUp instead of closing the dialog; Leave restores it.
        /// </summary>
        private void tbFullpath_Enter(object sender, EventArgs e)
        {
            this.AcceptButton = null;
        }

        private void tbFullpath_Leave(object sender, EventArgs e)
        {
            this.AcceptButton = this.btOk;
        }

        #endregion
    }
}
