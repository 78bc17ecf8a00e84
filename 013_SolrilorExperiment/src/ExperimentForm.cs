/*
 * Dialog for picking a folder in a directory tree, either to create a new experiment or to open an
 * existing one, along with a description text file kept inside it. SelectNewExperiment and
 * SelectExistingExperiment build the form in a mode, seed it through ExpPath, show it modally and,
 * on OK, write the description with SaveExpDescr. Tree selections and name edits go through
 * CheckSelectedPath and CheckExpName. These enable the OK button and set the shared expPath and
 * currentDescrFile fields that SaveExpDescr later relies on.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Solrilor.Utils;
using Solrilor.Utils.Win32.Dialog;

using C2C.FileSystem;

namespace Solrilor.Experiment
{
  public partial class ExperimentForm : Form
  {
    /// <summary>
    /// Fixed at construction; every handler branches on it.
    /// </summary>
    readonly ExperimentFormMode mode;

    private string expPath;
    /// <summary>
    /// Name of the description file inside each experiment folder.
    /// </summary>
    private const string commentFile = "ExpDescr.txt";
    /// <summary>
    /// Stays null until a valid selection or name is found, and while it is null SaveExpDescr does
    /// nothing.
    /// </summary>
    private string currentDescrFile;

    /// <summary>
    /// Returns null if the dialog is cancelled. Otherwise it returns three strings: the experiment
    /// path and the two checkbox states as "True" or "False".
    /// </summary>
    public static string[] SelectNewExperiment(IWin32Window owner, bool saveAs, string current, bool cbCopyTpc5Enabled, bool cbCopyFormulaTpc5Files)
    {
      using (ExperimentForm form = new ExperimentForm(ExperimentFormMode.Create, saveAs))
      {
        form.cbCopyTpc5.Visible = cbCopyTpc5Enabled;
        form.cbCopyFormulaTpc5.Visible = cbCopyFormulaTpc5Files;
        form.ExpPath = current;
        form.CopyTpc5Data = cbCopyTpc5Enabled;
        form.CopyTpc5FormulaData = cbCopyFormulaTpc5Files;

        DialogResult dr1 = DialogResult.None;
        DialogResult dr2 = DialogResult.None;
        string[] strArray = null;
        // The dialog is shown again whenever the user cancels the warning box. With neither
        // checkbox checked no warning appears, dr1 stays None and the loop ends.
        do
        {
          dr1 = DialogResult.None;
          dr2 = form.ShowDialog(owner);
          if (dr2 == DialogResult.OK)
          {
            if (form.CopyTpc5Data && form.CopyTpc5FormulaData)
            {
              dr1 = MessageBox.Show(Experiment.CopyTpc5Both, Experiment.Attention, MessageBoxButtons.OKCancel);
            }
            else if (form.CopyTpc5Data)
            {
              dr1 = MessageBox.Show(Experiment.CopyTpc5Data, Experiment.Attention, MessageBoxButtons.OKCancel);
            }
            else if (form.CopyTpc5FormulaData)
            {
              dr1 = MessageBox.Show(Experiment.CopyTpc5FormulaData, Experiment.Attention, MessageBoxButtons.OKCancel);
            }

            // Checkbox states are read after the warning, so they reflect the final dialog pass.
            strArray = new string[] { form.ExpPath, form.cbCopyTpc5.Checked.ToString(), form.cbCopyFormulaTpc5.Checked.ToString() };
          }
          else
          {
            // Leaving the dialog without OK returns at once, so no description is written.
            return null;
          }
        }
        while (dr1 != DialogResult.OK && dr1 != DialogResult.None);

        if (dr2 == DialogResult.OK)
        {
          form.SaveExpDescr();
        }

        return strArray;
      }
    }

    /// <summary>
    /// Returns the chosen experiment path, or null on cancel, and saves the description on OK.
    /// </summary>
    public static string SelectExistingExperiment(IWin32Window owner, string current, bool cbCopyTpc5Enabled, bool cbCopyFormulaTpc5Files)
    {
      using (var form = new ExperimentForm(ExperimentFormMode.Open, false))
      {
        form.cbCopyTpc5.Visible = cbCopyTpc5Enabled;
        form.cbCopyFormulaTpc5.Visible = cbCopyFormulaTpc5Files;
        form.ExpPath = current;
        var result = form.ShowDialog(owner);
        if (result == DialogResult.OK)
        {
          form.SaveExpDescr();
          return form.ExpPath;
        }
        else
          return null;
      }
    }

    public ExperimentForm(ExperimentFormMode mode, bool saveAs)
    {
      InitializeComponent();
      // Roots must exist before CheckSelectedPath reads the tree selection.
      tvDirectory.LoadRoots();
      this.mode = mode;
      if (mode == ExperimentFormMode.Open)
      {
        Text = Experiment.OpenAnExistingExperiment;
        tfExperimentName.Enabled = false;
        CheckSelectedPath();
      }
      else
      {
        if (saveAs == true)
          Text = Experiment.SaveExperimentAs;
        else
          Text = Experiment.CreateANewExperiment;
        tfExperimentName.Enabled = true;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    public bool CopyTpc5Data
    {
      get { return cbCopyTpc5.Checked; }
      set { cbCopyTpc5.Checked = value; }
    }

    public bool CopyTpc5FormulaData
    {
      get { return cbCopyFormulaTpc5.Checked; }
      set { cbCopyFormulaTpc5.Checked = value; }
    }

    /// <summary>
    /// In Create mode expPath is always reset, because CheckExpName builds the real path later from
    /// the selected folder and the typed name. In Open mode a missing directory clears it, and
    /// CheckSelectedPath sets it otherwise.
    /// </summary>
    public string ExpPath
    {
      get { return expPath; }
      set
      {
        if (mode == ExperimentFormMode.Create)
        {
          if (ExperimentUtils.IsExperiment(value))
          {
            tfExperimentName.Text = "";
            // For an existing experiment such as "D:\Data\Run1.exp", its parent "D:\Data" is
            // selected so a sibling can be created.
            tvDirectory.SelectPath(Path.GetDirectoryName(value));
            if (tvDirectory.SelectedNode != null)
              tvDirectory.SelectedNode.Expand();
            expPath = null;
          }
          else if (ExperimentUtils.IsNonExperiment(value))
          {
            tfExperimentName.Text = "";
            tvDirectory.SelectPath(value);
            expPath = null;
          }
          else
            expPath = null;
          tfExperimentName.Select();
        }
        else
        {
          if (string.IsNullOrEmpty(value) || !Directory.Exists(value))
          {
            expPath = null;
            return;
          }
          tvDirectory.SelectPath(value);
          CheckSelectedPath();
        }
      }
    }

    /// <summary>
    /// BeforeSelect runs while the old node is still selected, so in Open mode edits to the old
    /// experiment's description are written before the next one loads.
    /// </summary>
    private void tvDirectory_BeforeSelect(object sender, TreeViewCancelEventArgs e)
    {
      string path = tvDirectory.GetSelectedPath();
      if (mode == ExperimentFormMode.Open && ExperimentUtils.IsExperiment(path))
        SaveExpDescr();
    }

    private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
    {
      CheckSelectedPath();
    }

    /// <summary>
    /// Needs expPath to be set, which CheckSelectedPath does first. If the file is missing, an
    /// empty one is created so that later saves have a target. Other read errors leave the box
    /// empty and currentDescrFile unchanged.
    /// </summary>
    void LoadExpDescr()
    {
      string content = "";
      string file = Path.Combine(expPath, commentFile);
      try
      {
        using (TextReader txtReader = new StreamReader(file))
        {
          content = txtReader.ReadToEnd();
        }
        currentDescrFile = file;
      }
      catch (Exception e)
      {
        if (e is FileNotFoundException)
        {
          FileStream fstream = File.Create(file);
          fstream.Close();
          currentDescrFile = file;
        }
      }
      tfExperimentDescription.Text = content;
    }

    /// <summary>
    /// In Create mode the experiment folder is created here, since CheckExpName only computed its
    /// path. Errors are shown in a message box, not rethrown.
    /// </summary>
    private void SaveExpDescr()
    {
      try
      {
      if (currentDescrFile == null)
        return;

      if (mode == ExperimentFormMode.Create)
      {
        Directory.CreateDirectory(Path.GetDirectoryName(currentDescrFile));
      }

      using (TextWriter textWriter = new StreamWriter(currentDescrFile))
      {
        textWriter.Write(tfExperimentDescription.Text);
      }
      }
      catch (Exception e)
      {
        MsgBox.Show(Experiment.CouldNotCreateExperiment + ":\n" + e.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
      }
    }

    void CheckSelectedPath()
    {
      if (mode == ExperimentFormMode.Open)
      {
        string path = tvDirectory.GetSelectedPath();

        if (!ExperimentUtils.IsExperiment(path))
        {
          // Setting the name text raises textBoxName_TextChanged, which disables OK in Open mode.
          tfExperimentName.Text = "";
          btOK.Enabled = false;
          tfExperimentDescription.Text = "";
          return;
        }

        // The name is set before OK is enabled, because the TextChanged handler disables OK in
        // Open mode; the reverse order would leave it disabled.
        tfExperimentName.Text = Path.GetFileName(path);
        btOK.Enabled = true;
        expPath = path;
        LoadExpDescr();
      }
      else
      {
        // In Create mode OK needs a folder that passes IsNonExperiment and a valid new name.
        string path = tvDirectory.GetSelectedPath();
        if (!ExperimentUtils.IsNonExperiment(path))
        {
          btOK.Enabled = false;
          return;
        }
        else
        {
          btOK.Enabled = CheckExpName();
        }
      }
    }

    private void textBoxName_TextChanged(object sender, EventArgs e)
    {
      btOK.Enabled = ExperimentUtils.IsNonExperiment(tvDirectory.GetSelectedPath()) && CheckExpName();
    }

    /// <summary>
    /// Side effect: sets expPath and currentDescrFile. For example, "Run1" becomes "Run1.exp",
    /// "Run1.EXP" is accepted because the comparison ignores case, "Run1.txt" is rejected, and a
    /// name whose folder already exists is rejected.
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
          name = name + ".exp";
      }

      if (String.Compare(ext, ".exp", true) != 0)
          return false;

      string root = tvDirectory.GetSelectedPath();

      expPath = Path.Combine(root, name);

      if (Directory.Exists(expPath))
          return false;

      currentDescrFile = Path.Combine(expPath, commentFile);

      return true;
    }

    private void textBoxDescr_TextChanged(object sender, EventArgs e)
    {
    }

    private void ExperimentForm_FormClosing(object sender, FormClosingEventArgs e)
    {
    }

    private void textBoxName_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Letters, digits, hyphen, underscore and backspace are allowed; '.' is blocked, so typed
      // names get ".exp" appended.
      string allowedChars = @"[-_0-9a-zA-Z\b]";
      if (!System.Text.RegularExpressions.Regex.IsMatch(e.KeyChar.ToString(), allowedChars))
      {
        e.Handled = true;
      }
      return;
    }

    private void ExperimentForm_Load(object sender, EventArgs e)
    {
    }

    private void cbCopyFormulaTpc5_Click(object sender, EventArgs e)
    {
    }
  }
}
