/*
 * Lets the user pick a file path, possibly pointing inside a zip archive, by typing it or through
 * a save or open dialog, and exposes the text box content as the constraint value. After a dialog
 * returns OK, GetFullzipPath turns a chosen .zip into a path to one entry of it according to
 * FileType. The environment path manager then rewrites the result, the working-directory prefix is
 * stripped, and the text is stored and announced through the value-changed event. Cancelling the
 * formula choice leaves the value untouched.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Utils;
using System.IO;
using Solrilor.Experiment;
using Solrilor.FormulaEditor;


namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    public class FilepathExpConstraintControl : AbstractConstraintControl
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Button button1;
        private TextBox tbFilepath;

        public FilepathExpConstraintControl() : base() {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// Not set in the constructor, so it starts false and the button shows a save dialog.
        /// </summary>
        public bool ShowOpenDialog { get; set; }

        public override object Value {
            get { return tbFilepath.Text; }
            set { tbFilepath.Text = value.ToString(); }
        }

        public string FilterExtension {
            get;
            set;
        }

        /// <summary>
        /// Passed to the dialog's FilterIndex, which selects the initially active one-based entry
        /// of FilterExtension.
        /// </summary>
        public int FilterIndex {
            get;
            set;
        }

        /// <summary>
        /// Decides which entry of a chosen .zip archive GetFullzipPath appends.
        /// </summary>
        public FileConstraintType FileType {
            get;
            set;
        }

        #endregion

        #region EventsHandling

        private void button1_Click(object sender, EventArgs e) {
            if (!ShowOpenDialog) {
                using (SaveFileDialog dlg = new SaveFileDialog()) {
                    dlg.Filter = FilterExtension;
                    dlg.FilterIndex = FilterIndex;
                    
                    string workingDirectory = MpcExternals.GetWorkingDirectory();
                    DialogResult result = Solrilor.Utils.FileHelper.ShowDialog(dlg, this, "FilepathExpConstraintControl", workingDirectory);
                    if (result == DialogResult.OK) {
                        string filepath = dlg.FileName;
                        filepath = GetFullzipPath(filepath);
                        // A null result means the formula choice was cancelled; the handler then
                        // returns and the text stays as it was.
                        if (string.IsNullOrEmpty(filepath)) return;
                        // Environment variables are substituted before the working directory is
                        // stripped, so the strip only applies if that prefix is still present
                        // afterwards.
                        filepath = EnvironmentPathManager.Instance.ReplaceWithEnvironmentVariables(filepath, false);
                        filepath = filepath.Replace(workingDirectory + "\\", ""); // nur der relative Pfad wird benoetigt
                        Value = filepath;
                        RaiseValueChangedEvent();
                }
            }
            }
            else {
               using ( var dlg = new OpenFileDialog()) {
               // Name validation is off, so the dialog accepts the chosen name without checking
               // it.
               dlg.ValidateNames = false;
               dlg.Filter = FilterExtension;
                    dlg.FilterIndex = FilterIndex;
                    string workingDirectory = MpcExternals.GetWorkingDirectory();
                    DialogResult result = Solrilor.Utils.FileHelper.ShowDialog(dlg, this, "FilepathExpConstraintControl", workingDirectory);
                    if (result == DialogResult.OK) {
                        string filepath = dlg.FileName;
                        filepath = GetFullzipPath(filepath);
                        if (string.IsNullOrEmpty(filepath)) return;
                        filepath = EnvironmentPathManager.Instance.ReplaceWithEnvironmentVariables(filepath, false);
                        filepath = filepath.Replace(workingDirectory + "\\", ""); // nur der relative Pfad wird benoetigt
                        Value = filepath;
                        RaiseValueChangedEvent();
               }
            }
            }
        }

        /// <summary>
        /// Only names ending in .zip, in any letter case, are changed; other names, and FileType
        /// values not listed below, are returned unchanged. For Layout, HardwareSettings and
        /// ColorSettings the archive is opened as an experiment set, disposed after use, and its
        /// stored inner path is appended.
        /// </summary>
        private string GetFullzipPath(string filename) {
            if (filename.EndsWith(".zip", StringComparison.OrdinalIgnoreCase)) {
                if (FileType == FileConstraintType.Layout) {
                    using (var f = ExperimentSet.OpenExperimentSet(filename)) {
                        // Example: C:\w\set.zip with LayoutFilepath layout.xml becomes
                        // C:\w\set.zip\layout.xml.
                        filename = Path.Combine(filename, f.LayoutFilepath);
                    }
                } else if (FileType == FileConstraintType.HardwareSettings) {
                    using (var f = ExperimentSet.OpenExperimentSet(filename)) {
                        filename = Path.Combine(filename, f.HardwareSettingsFilepath);
                    }
                } else if (FileType == FileConstraintType.Formula) {
                    // Formula entries are chosen by the user in a single-selection dialog for this
                    // archive. The first checked formula is appended on OK, and any other result
                    // returns null.
                    using (var f = new FormulaSelectionDialog()) {
                        f.SingleCheck = true;
                        f.ArchiveFilepath = filename;
                        var result = f.ShowDialog(this);
                        if (result == DialogResult.OK) {
                            filename = Path.Combine(filename, f.CheckedFormulas[0]);
                        } else {
                            return null;
                        }
                    }
                } else if (FileType == FileConstraintType.ColorSettings) {
                    using (var f = ExperimentSet.OpenExperimentSet(filename)) {
                        filename = Path.Combine(filename, f.ColorSettingsFilepath);
                    }
                }

            }

            return filename;
        }

        private void tbFilepath_TextChanged(object sender, EventArgs e) {
            RaiseValueChangedEvent();
        }

        #endregion

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            tableLayoutPanel1 = new TableLayoutPanel();
            button1 = new Button();
            tbFilepath = new TextBox();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 76.29428F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 23.70572F));
            tableLayoutPanel1.Controls.Add(button1, 1, 0);
            tableLayoutPanel1.Controls.Add(tbFilepath, 0, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Size = new Size(250, 25);
            tableLayoutPanel1.TabIndex = 1;
            // 
            // button1
            // 
            button1.Anchor = AnchorStyles.Left;
            button1.Location = new Point(193, 3);
            button1.Name = "button1";
            button1.Size = new Size(50, 19);
            button1.TabIndex = 1;
            button1.Text = "...";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);
            // 
            // tbFilepath
            // 
            tbFilepath.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tbFilepath.Location = new Point(3, 3);
            tbFilepath.Name = "tbFilepath";
            tbFilepath.Size = new Size(184, 20);
            tbFilepath.TabIndex = 0;
            tbFilepath.TextChanged += new EventHandler(tbFilepath_TextChanged);
            // 
            // FilepathExpConstraintControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "FilepathExpConstraintControl";
            Size = new Size(250, 25);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
