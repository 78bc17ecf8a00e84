/*
 * Modal dialog that builds a new experiment from a template picked in a list, or an experiment set
 * archive when LoadExperimentSet is on. Templates are read from an ExperimentTemplates folder.
 * Selecting one fills the description box and preview image, records its path as FilepathTemplate,
 * and proposes a target name in the chosen directory. Changes to the directory, the name or the
 * selection all lead to Check. Check enables OK only when the directory exists, a name is typed,
 * no target with that name exists and a template file is selected. FileName, FilepathTemplate and
 * Descriptions expose what the user chose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.Controls.Table;
using Solrilor.Controls.Table.Nodes;
using Solrilor.Experiment;
using Solrilor.Utils;
using Solrilor.Utils.GDI;
using Ookii.Dialogs.WinForms;

namespace Solrilor.Skeletons.UserInterface
{
	public class NewExperimentDialog : Form, ICustomDialog
	{
		#region Fields

		#region Private

		List<LocalizableDescription> _descriptions = new List<LocalizableDescription>();
		private string _filepath = "";
		/// <summary>
		/// Off by default; while off, targets are .exp names checked as directories, and while on
		/// they are .zip files.
		/// </summary>
		private bool _loadExperimentSet = false;

		#endregion

		#endregion

		#region Constructors

		// -----------------------------------------------------------------------------
		public NewExperimentDialog()
		{
			InitializeComponent();
			// FilepathTemplate is still empty at this point, so this call leaves OK disabled
			// whatever the directory holds.
			Check();

			LoadAllTemplates();
			// Proposes a target name from whichever template LoadAllTemplates selected; it does
			// nothing if no file row is selected.
			SetFilepath();
		}

		#endregion

		#region Properties

		// -----------------------------------------------------------------------------
		public string InitialDirectory
		{
			get
			{
				return tbDirectory.Text;
			}
			set
			{
				// Assigning Text raises TextChanged, and with it Check, only when the text
				// differs. The explicit Check covers an unchanged value, and SetFilepath then
				// regenerates the proposed name for this directory.
				tbDirectory.Text = value;
				Check();
				SetFilepath();
			}
		}

		// -----------------------------------------------------------------------------
		public string FileName
		{
			get
			{
				// Example: directory D:\Data and name Run1 give D:\Data\Run1.exp in experiment
				// mode and D:\Data\Run1.zip in set mode.
				var result = Path.Combine(InitialDirectory, tbExperimentName.Text);

				if (LoadExperimentSet)
				{
					// ChangeExtension replaces any existing extension, so Run1.exp becomes
					// Run1.zip.
					result = Path.ChangeExtension(result, ".zip");
				}
				else if (!Path.HasExtension(result) || !Path.GetExtension(result).Equals(".exp"))
				{
					// The extension test is case-sensitive, so Run1.EXP and Run1.txt get .exp
					// appended, giving Run1.EXP.exp and Run1.txt.exp.
					result += ".exp";
				}

				return result;
			}
		}

		// -----------------------------------------------------------------------------
		public string FilepathTemplate
		{
			get
			{
				return _filepath;
			}
			private set
			{
				_filepath = value;
			}
		}

		// -----------------------------------------------------------------------------
		public string LbExperiment
		{
			get
			{
				return lbExperiment.Text;
			}
			set
			{
				lbExperiment.Text = value;
			}
		}

		// -----------------------------------------------------------------------------
		public bool LoadExperimentSet
		{
			get
			{
				return _loadExperimentSet;
			}
			set
			{
				// Returns early on an unchanged value, so the title and label are not reassigned.
				if (_loadExperimentSet == value)
				{
					return;
				}

				_loadExperimentSet = value;

				Text = SkeletonsResources.NewExperimentSet;
				LbExperiment = SkeletonsResources.ExperimentSetName;
			}
		}

		// -----------------------------------------------------------------------------
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public List<LocalizableDescription> Descriptions
		{
			// Reads through to the embedded ExperimentSetAdditonalData control; the attributes
			// keep the designer from showing or serializing this property.
			get
			{
				return experimentSetAdditonalData7.Descriptions;
			}
			set
			{
				experimentSetAdditonalData7.Descriptions = value;
			}
		}

		#endregion

		#region ICustomDialog members

		// -----------------------------------------------------------------------------
		DialogResult ICustomDialog.ShowDialog(IWin32Window window)
		{
			// These explicit interface members forward to Form.ShowDialog, so ICustomDialog
			// callers get the normal modal behaviour.
			return ShowDialog(window);
		}

		// -----------------------------------------------------------------------------
		DialogResult ICustomDialog.ShowDialog()
		{
			return ShowDialog();
		}

		#endregion

		#region Methods

		#region Private

		// -----------------------------------------------------------------------------
		private void btChooseFilename_Click(object sender, EventArgs e)
		{
			using (var openDialog = new OpenFileDialog())
			{
				openDialog.ValidateNames = false;

				// Starts in the folder of the current experiment set if one is set, otherwise in
				// the application data path.
				openDialog.InitialDirectory = !String.IsNullOrEmpty(ExperimentHandle.ExperimentSetFilepath)
					? Path.GetDirectoryName(ExperimentHandle.ExperimentSetFilepath) + @"\"
					: ApplicationInfo.DataPath;

				openDialog.FileName = !String.IsNullOrEmpty(ExperimentHandle.ExperimentSetFilepath)
					? Path.GetFileName(ExperimentHandle.ExperimentSetFilepath)
					: "";

				var result = openDialog.ShowDialog(this);

				if (result == DialogResult.OK)
				{
					// Only the bare name is taken and the chosen folder is ignored; FileName later
					// adds .exp or .zip and places it in the directory already shown.
					tbExperimentName.Text = Path.GetFileNameWithoutExtension(openDialog.FileName);
				}
			}
		}

		// -----------------------------------------------------------------------------
		private void btDirectory_Click(object sender, EventArgs e)
		{
			using (var folderDialog = new VistaFolderBrowserDialog())
			{
				folderDialog.SelectedPath = InitialDirectory + @"\";
				var result = folderDialog.ShowDialog(this);

				if (result == DialogResult.OK)
				{
					// Goes through the InitialDirectory setter, so Check and the proposed name are
					// refreshed.
					InitialDirectory = folderDialog.SelectedPath;
				}
			}
		}

		// -----------------------------------------------------------------------------
		private void btOK_Click(object sender, EventArgs e)
		{
			// Called before DialogResult is set, because assigning DialogResult closes the modal
			// form.
			experimentSetAdditonalData7.UpdateCurrentDescription();
			DialogResult = DialogResult.OK;
		}

		// -----------------------------------------------------------------------------
		private void tbExperimentName_TextChanged(object sender, EventArgs e)
		{
			// Each edit re-evaluates whether OK may be pressed.
			Check();
		}

		// -----------------------------------------------------------------------------
		private void tbDirectory_TextChanged(object sender, EventArgs e)
		{
			Check();
		}

		protected override void Dispose(bool disposing)
		{
			// The selection handler disposes each preview image it replaces; the one still shown
			// is released here along with the form.
			if (disposing && phPreview.Image != null)
			{
				phPreview.Image.Dispose();
			}

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region InitializeComponent

		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private SplitContainer splitContainer1;
		private SplitContainer splitContainer2;
		private TableLayoutPanel tableLayoutPanel2;
		private Label label1;
		private TextBox tbDescription;
		private TableLayoutPanel tableLayoutPanel3;
		private Label lbExperiment;
		private Label label3;
		private PictureHolder phPreview;
		private TextBox tbExperimentName;
		private TextBox tbDirectory;
		private Button btDirectory;
		private TableLayoutPanel tableLayoutPanel4;
		private Button btCancel;
		private Button btOK;
		/// <summary>
		/// Hosted in expander1's content panel; Descriptions reads and writes through it, and
		/// btOK_Click calls UpdateCurrentDescription on it.
		/// </summary>
		private ExperimentSetAdditonalData experimentSetAdditonalData7;

		// -----------------------------------------------------------------------------
		private void InitializeComponent()
		{
			var column1 = new Column();
			var column2 = new Column();
			var assocColumns1 = new AssociatedColumns();
			var column3 = new Column();
			var column4 = new Column();
			var assocColumns2 = new AssociatedColumns();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(NewExperimentDialog));
			this.expander1 = new Solrilor.Controls.Containers.Expander();
			this.experimentSetAdditonalData7 = new Solrilor.Skeletons.UserInterface.ExperimentSetAdditonalData();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.tcExperimentSets = new Solrilor.Controls.Table.TableControl();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.tbDescription = new System.Windows.Forms.TextBox();
			this.phPreview = new Solrilor.Controls.PictureHolder();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.lbExperiment = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tbExperimentName = new System.Windows.Forms.TextBox();
			this.tbDirectory = new System.Windows.Forms.TextBox();
			this.btDirectory = new System.Windows.Forms.Button();
			this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this.btCancel = new System.Windows.Forms.Button();
			this.btOK = new System.Windows.Forms.Button();
			this.btTemplateFolder = new System.Windows.Forms.Button();
			this.btChooseFilename = new System.Windows.Forms.Button();
			this.expander1.Content.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.phPreview)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.tableLayoutPanel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// expander1
			// 
			resources.ApplyResources(this.expander1, "expander1");
			this.tableLayoutPanel3.SetColumnSpan(this.expander1, 3);
			this.expander1.ContentWindowSize = new System.Drawing.Size(348, 237);
			this.expander1.AutoSizeOnlyVertically = true;
			this.expander1.HeaderBackColor = System.Drawing.SystemColors.ScrollBar;
			this.expander1.HeaderFont = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
			this.expander1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.expander1.IsExpanded = false;
			this.expander1.Name = "expander1";
			// 
			// expander1.Content
			// 
			resources.ApplyResources(this.expander1.Content, "expander1.Content");
			this.expander1.Content.AutoSizeOnlyVertically = true;
			this.expander1.Content.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.expander1.Content.Controls.Add(this.experimentSetAdditonalData7);
			this.expander1.Content.Name = "Content";
			// 
			// experimentSetAdditonalData7
			// 
			resources.ApplyResources(this.experimentSetAdditonalData7, "experimentSetAdditonalData7");
			this.experimentSetAdditonalData7.Name = "experimentSetAdditonalData7";
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.tcExperimentSets);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
			// 
			// tcExperimentSets
			// 
			this.tcExperimentSets.AutoSizeHorizontally = false;
			column1.DataPropertyName = "Icon";
			column1.DrawHeader = false;
			column1.FixedSize = true;
			column1.MinColumnWidth = new Solrilor.Utils.GDI.DIP { DIPValue = 10F };
			resources.ApplyResources(column1, "column1");
			column1.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			column1.Width = new Solrilor.Utils.GDI.DIP { DIPValue = 30F };
			column2.AutoSize = true;
			column2.DataPropertyName = "Name";
			column2.FixedSize = true;
			column2.MinColumnWidth = new Solrilor.Utils.GDI.DIP { DIPValue = 10F };
			resources.ApplyResources(column2, "column2");
			column2.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			column2.Width = new Solrilor.Utils.GDI.DIP { DIPValue = 400F };
			assocColumns1.Columns.AddRange(new Solrilor.Controls.Table.Column[] {
			column1,
			column2});
			assocColumns1.IsMainColumn = false;
			assocColumns1.MouseSelectionStartsFrom = 2147483647;
			assocColumns1.Name = "ExperimentSet";
			assocColumns1.NodeBindingAssembly = "Solrilor.Skeletons";
			assocColumns1.NodeBindingType = "Solrilor.Skeletons.UserInterface.ExperimentSetFileNode";
			column3.DataPropertyName = "Icon";
			column3.DrawHeader = false;
			column3.FixedSize = true;
			column3.MinColumnWidth = new Solrilor.Utils.GDI.DIP { DIPValue = 10F };
			resources.ApplyResources(column3, "column3");
			column3.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			column3.Width = new Solrilor.Utils.GDI.DIP { DIPValue = 30F };
			column4.AutoSize = true;
			column4.DataPropertyName = "Name";
			column4.FixedSize = true;
			column4.MinColumnWidth = new Solrilor.Utils.GDI.DIP { DIPValue = 10F };
			resources.ApplyResources(column4, "column4");
			column4.TextAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			column4.Width = new Solrilor.Utils.GDI.DIP { DIPValue = 100F };
			assocColumns2.Columns.AddRange(new Solrilor.Controls.Table.Column[] {
			column3,
			column4});
			assocColumns2.IsMainColumn = false;
			assocColumns2.MouseSelectionStartsFrom = 2147483647;
			assocColumns2.Name = "Folder";
			assocColumns2.NodeBindingAssembly = "Solrilor.Skeletons";
			assocColumns2.NodeBindingType = "Solrilor.Skeletons.UserInterface.FolderNode";
			this.tcExperimentSets.AssociatedColumns.AddRange(new Solrilor.Controls.Table.AssociatedColumns[] {
			assocColumns1,
			assocColumns2});
			this.tcExperimentSets.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tcExperimentSets.DataMember = null;
			resources.ApplyResources(this.tcExperimentSets, "tcExperimentSets");
			this.tcExperimentSets.FilterNodes = null;
			this.tcExperimentSets.Name = "tcExperimentSets";
			this.tcExperimentSets.RefreshTime = 0.1D;
			this.tcExperimentSets.SelectedNode = null;
			this.tcExperimentSets.SelectOnlyThisType = ((System.Collections.Generic.List<System.Type>)(resources.GetObject("tcExperimentSets.SelectOnlyThisType")));
			this.tcExperimentSets.ShowCollapseLines = false;
			this.tcExperimentSets.TopOffset = new Solrilor.Utils.GDI.DIP { DIPValue = 4F };
			this.tcExperimentSets.SelectionChanged += new System.EventHandler(this.tcExperimentSets_SelectionChanged);
			// 
			// splitContainer2
			// 
			resources.ApplyResources(this.splitContainer2, "splitContainer2");
			this.splitContainer2.Name = "splitContainer2";
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.tableLayoutPanel2);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.phPreview);
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.tbDescription, 0, 1);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// tbDescription
			// 
			resources.ApplyResources(this.tbDescription, "tbDescription");
			this.tbDescription.Name = "tbDescription";
			this.tbDescription.ReadOnly = true;
			// 
			// phPreview
			// 
			this.phPreview.BackColor = System.Drawing.Color.Silver;
			resources.ApplyResources(this.phPreview, "phPreview");
			this.phPreview.Name = "phPreview";
			this.phPreview.TabStop = false;
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.splitContainer1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// tableLayoutPanel3
			// 
			resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
			this.tableLayoutPanel3.Controls.Add(this.lbExperiment, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this.label3, 0, 1);
			this.tableLayoutPanel3.Controls.Add(this.tbExperimentName, 1, 0);
			this.tableLayoutPanel3.Controls.Add(this.tbDirectory, 1, 1);
			this.tableLayoutPanel3.Controls.Add(this.btDirectory, 2, 1);
			this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel4, 0, 3);
			this.tableLayoutPanel3.Controls.Add(this.expander1, 0, 2);
			this.tableLayoutPanel3.Controls.Add(this.btChooseFilename, 2, 0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			// 
			// lbExperiment
			// 
			resources.ApplyResources(this.lbExperiment, "lbExperiment");
			this.lbExperiment.Name = "lbExperiment";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// tbExperimentName
			// 
			resources.ApplyResources(this.tbExperimentName, "tbExperimentName");
			this.tbExperimentName.Name = "tbExperimentName";
			this.tbExperimentName.TextChanged += new System.EventHandler(this.tbExperimentName_TextChanged);
			// 
			// tbDirectory
			// 
			resources.ApplyResources(this.tbDirectory, "tbDirectory");
			this.tbDirectory.Name = "tbDirectory";
			this.tbDirectory.TextChanged += new System.EventHandler(this.tbDirectory_TextChanged);
			// 
			// btDirectory
			// 
			resources.ApplyResources(this.btDirectory, "btDirectory");
			this.btDirectory.Name = "btDirectory";
			this.btDirectory.UseVisualStyleBackColor = true;
			this.btDirectory.Click += new System.EventHandler(this.btDirectory_Click);
			// 
			// tableLayoutPanel4
			// 
			resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
			this.tableLayoutPanel3.SetColumnSpan(this.tableLayoutPanel4, 3);
			this.tableLayoutPanel4.Controls.Add(this.btCancel, 2, 0);
			this.tableLayoutPanel4.Controls.Add(this.btOK, 1, 0);
			this.tableLayoutPanel4.Controls.Add(this.btTemplateFolder, 0, 0);
			this.tableLayoutPanel4.Name = "tableLayoutPanel4";
			// 
			// btCancel
			// 
			resources.ApplyResources(this.btCancel, "btCancel");
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Name = "btCancel";
			this.btCancel.UseVisualStyleBackColor = true;
			// 
			// btOK
			// 
			resources.ApplyResources(this.btOK, "btOK");
			this.btOK.Name = "btOK";
			this.btOK.UseVisualStyleBackColor = true;
			this.btOK.Click += new System.EventHandler(this.btOK_Click);
			// 
			// btTemplateFolder
			// 
			resources.ApplyResources(this.btTemplateFolder, "btTemplateFolder");
			this.btTemplateFolder.Name = "btTemplateFolder";
			this.btTemplateFolder.UseVisualStyleBackColor = true;
			this.btTemplateFolder.Click += new System.EventHandler(btTemplateFolder_Click);
			// 
			// btChooseFilename
			// 
			resources.ApplyResources(this.btChooseFilename, "btChooseFilename");
			this.btChooseFilename.Name = "btChooseFilename";
			this.btChooseFilename.UseVisualStyleBackColor = true;
			this.btChooseFilename.Click += new System.EventHandler(this.btChooseFilename_Click);
			// 
			// NewExperimentDialog
			// 
			this.AcceptButton = this.btOK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "NewExperimentDialog";
			this.expander1.Content.ResumeLayout(false);
			this.expander1.Content.PerformLayout();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
			this.splitContainer2.ResumeLayout(false);
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.phPreview)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this.tableLayoutPanel4.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private Solrilor.Controls.Containers.Expander expander1;
		private Button btChooseFilename;
		private Button btTemplateFolder;
		/// <summary>
		/// Rows are FolderNode and ExperimentSetFileNode objects, each shown through its own column
		/// set; only file rows supply a template.
		/// </summary>
		private TableControl tcExperimentSets;

		#endregion

		// -----------------------------------------------------------------------------
		public void Check()
		{
			// An empty or missing directory disables OK before the name is looked at.
			if (String.IsNullOrEmpty(InitialDirectory) || !Directory.Exists(InitialDirectory))
			{
				btOK.Enabled = false;

				return;
			}

			string exp = "";

			// FileName already carries the matching extension, so exp equals FileName in both
			// branches.
			if (LoadExperimentSet)
			{
				exp = Path.ChangeExtension(FileName, "zip");
			}
			else
			{
				exp = Path.ChangeExtension(FileName, "exp");
			}

			if (LoadExperimentSet)
			{
				// A set is a single archive file, so an existing .zip with this name keeps OK off.
				if (String.IsNullOrEmpty(tbExperimentName.Text) || File.Exists(exp))
				{
					btOK.Enabled = false;

					return;
				}
			}
			else
			{
				// An experiment is checked as a directory: OK stays off if a folder with the .exp
				// name already exists.
				if (String.IsNullOrEmpty(tbExperimentName.Text) || Directory.Exists(exp))
				{
					btOK.Enabled = false;

					return;
				}
			}

			// A folder row or an empty selection leaves FilepathTemplate empty, and OK stays off.
			if (String.IsNullOrEmpty(FilepathTemplate))
			{
				btOK.Enabled = false;

				return;
			}

			btOK.Enabled = true;
		}

		#endregion

		#endregion

		#region Load templates

		// -----------------------------------------------------------------------------
		private string GetTemplateFolder()
		{
			// Templates live in an ExperimentTemplates subfolder of the common application data
			// path. It is created on first use, so listing it and opening it find an existing
			// folder.
			var templatePath = ApplicationInfo.CommonApplicationDataPath;
			templatePath = Path.Combine(templatePath, "ExperimentTemplates");

			if (!Directory.Exists(templatePath))
			{
				Directory.CreateDirectory(templatePath);
			}

			return templatePath;
		}

		/// <summary>
		/// Загрузить все доступные эксперименты-шаблоны, создав визуальные
		/// элементы для их отобрадения в списке
		/// </summary>
		// -----------------------------------------------------------------------------
		private void LoadAllTemplates()
		{
			// Any exception stops loading silently, leaving the rows already added in place.
			try
			{
				var templatePath = GetTemplateFolder();

				// Folder rows come first, one per subfolder; the template files in the root folder
				// follow them.
				var dirs = Directory.GetDirectories(templatePath);
				foreach (var dir in dirs)
				{
					var folderNode = new FolderNode(dir, tcExperimentSets.NodeHeight);
					tcExperimentSets.Nodes.Add(folderNode);
				}

				var list = FolderNode.GetExperimentSetFiles(templatePath);
				foreach (var info in list)
				{
					var expNode = new ExperimentSetFileNode(info, tcExperimentSets.NodeHeight);

					tcExperimentSets.Nodes.Add(expNode);
				}

				// A default Empty.zip template is built when it is absent, by opening a set at
				// that path and giving it a valid empty configuration.
				var emptyPath = Path.Combine(templatePath, "Empty.zip");

				if (!File.Exists(emptyPath))
				{
					using (var set = ExperimentSet.OpenExperimentSet(emptyPath))
					{
						set.CreateValidEmptyConfiguration();

						// An unhealthy result is not listed.
						if (set.IsHealthy)
						{
							// The description is taken in the current thread's culture, before the
							// set is disposed.
							var emptyInfo = new ExperimentSetInfo(emptyPath, set.Settings.GetDescription(System.Threading.Thread.CurrentThread.CurrentCulture));

							// Inserted before the first file row, so it sits right after the
							// folder rows; it is appended when no file row exists yet.
							var ni = tcExperimentSets.FindNodeIndex(item => item is ExperimentSetFileNode, false, null);

							if (ni == null)
							{
								tcExperimentSets.Nodes.Add(new ExperimentSetFileNode(emptyInfo, tcExperimentSets.NodeHeight));
							}
							else
							{
								tcExperimentSets.Nodes.Insert(ni.Index, new ExperimentSetFileNode(emptyInfo, tcExperimentSets.NodeHeight));
							}
						}
					}
				}

				if (tcExperimentSets.Nodes.Count > 0)
				{
					// The first file row becomes the selection, so a template is preselected
					// whenever any file row exists.
					var ni = tcExperimentSets.FindNodeIndex(item => item is ExperimentSetFileNode, false, null);

					if (ni != null)
					{
						tcExperimentSets.SelectedNode = ni.Node;
					}
				}
			}
			catch (Exception)
			{

			}
		}
		
		// -----------------------------------------------------------------------------
		private void tcExperimentSets_SelectionChanged(object sender, EventArgs e)
		{
			var node = tcExperimentSets.SelectedNode;

			if (node != null && node is ExperimentSetFileNode)
			{
				var fileNode = (ExperimentSetFileNode)node;
				var info = fileNode.Info;

				// The description from the node's info is shown at once, before the archive is
				// opened.
				tbDescription.Text = info.Description;

				try
				{
					bool wasChanged;
					// The set is opened only to read its preview image and is disposed right
					// after.
					var set = ExperimentSet.OpenExperimentSet(info.Filepath, FileAccess.ReadWrite, null, true, out wasChanged);
					var image = set.ReadImage();

					set.Dispose();

					if (image != null)
					{
						// The previous preview is disposed before it is replaced, so each image
						// shown is released once.
						if (phPreview.Image != null)
						{
							phPreview.Image.Dispose();
						}

						phPreview.Image = image;
					}
					else
					{
						if (phPreview.Image != null)
						{
							phPreview.Image.Dispose();
						}

						// A set without an image clears the preview.
						phPreview.Image = null;
					}
				}
				catch (Exception)
				{

				}

				// Recorded even when reading the preview failed, so the template can still be
				// accepted.
				_filepath = info.Filepath;
			}
			else
			{
				if (phPreview.Image != null)
				{
					phPreview.Image.Dispose();
				}

				phPreview.Image = null;

				// An empty template path makes the following Check disable OK.
				_filepath = "";
			}

			Check();
			// Runs after Check; the name it writes raises TextChanged, which checks again against
			// the new name.
			SetFilepath();
		}

		// -----------------------------------------------------------------------------
		private void SetFilepath()
		{
			var node = tcExperimentSets.SelectedNode;

			// Non-file selections leave the typed name untouched.
			if (node is ExperimentSetFileNode)
			{
				var fileNode = (ExperimentSetFileNode)node;
				var info = fileNode.Info;

				string newName = "";

				if (LoadExperimentSet)
				{
					// Set mode keeps the template's full file name, e.g. Empty.zip, and asks
					// FileHelper for a name based on it in the target directory.
					newName = FileHelper.GetFilename(InitialDirectory, Path.GetFileName(info.Filepath), true);
				}
				else
				{
					// Experiment mode swaps the extension, so Empty.zip becomes Empty.exp, and
					// asks DirectoryHelper for a directory name based on it.
					var newFile = Path.ChangeExtension(Path.GetFileName(info.Filepath), ".exp");
					newName = DirectoryHelper.GetDirectoryName(InitialDirectory, newFile, true);
				}

				tbExperimentName.Text = newName;

			}
		}

		private void btTemplateFolder_Click(object sender, EventArgs e)
		{
			var path = GetTemplateFolder();

			// GetTemplateFolder creates the folder first if needed, so the explorer opens an
			// existing folder.
			ApplicationHelper.OpenExplorer(path);
		}

		#endregion
	}
}
