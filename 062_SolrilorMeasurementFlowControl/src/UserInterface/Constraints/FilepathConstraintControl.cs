/*
 * Lets the user enter a file path by typing it or by picking it in a save or open dialog, and
 * exposes the text box content as the constraint value. The dialog kind, filter and data-folder
 * handling are set through properties before the button is clicked. A picked path is shortened to
 * be relative to the working directory, written to the text box and announced through the
 * value-changed event, which typing also raises.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    public class FilepathConstraintControl : AbstractConstraintControl
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Button button1;
        private TextBox tbFilepath;

        public FilepathConstraintControl() : base() {
            InitializeComponent();

            // Defaults: the button opens a save dialog, and the data folder is removed from paths
            // picked there.
            ShowOpenDialog = false;
            ReplaceDataFolder = true;
        }

        #region Properties

        public bool ShowOpenDialog { get; set; }

        public override object Value {
            get { return tbFilepath.Text; }
            set { tbFilepath.Text = value.ToString(); }
        }

        public string FilterExtension {
            get;
            set;
        }

        public bool ReplaceDataFolder {
            get;
            set;
        }

        #endregion

        #region EventsHandling

        /// <summary>
        /// Both branches strip the working directory with a plain string replace, so a file outside
        /// it keeps its absolute path. Only the save branch honours ReplaceDataFolder.
        /// </summary>
        private void button1_Click(object sender, EventArgs e) {
            if (!ShowOpenDialog) {
            using (SaveFileDialog dlg = new SaveFileDialog()) {
                dlg.Filter = FilterExtension;

                    string workingDirectory = MpcExternals.GetWorkingDirectory();
                    DialogResult result = Solrilor.Utils.FileHelper.ShowDialog(dlg, this, "FilepathConstraintControl", workingDirectory);
                    if (result == DialogResult.OK) {
                        string filepath = dlg.FileName;
                        // Example: working directory C:\work and file C:\work\data\a.txt give
                        // data\a.txt, then a.txt when ReplaceDataFolder is set; Replace drops
                        // every match, not just a leading one.
                        filepath = filepath.Replace(workingDirectory + "\\", ""); // nur der relative Pfad wird benoetigt
                        if (ReplaceDataFolder) {
                            filepath = filepath.Replace(@"data\", ""); // Pfad ohne "data" angeben (data Ordner ist fuer alle Verzeichnisse identisch)
                        }
                        Value = filepath;
                        RaiseValueChangedEvent();
                }
            }
            } else {
                using (var dlg = new OpenFileDialog()) {
                    dlg.Filter = FilterExtension;
                    string workingDirectory = MpcExternals.GetWorkingDirectory();
                    DialogResult result = Solrilor.Utils.FileHelper.ShowDialog(dlg, this, "FilepathConstraintControl", workingDirectory);
                    if (result == DialogResult.OK) {
                        string filepath = dlg.FileName;
                        filepath = filepath.Replace(workingDirectory + "\\", ""); // nur der relative Pfad wird benoetigt
                        Value = filepath;
                        RaiseValueChangedEvent();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Fires for typing and for every assignment to Value that changes the text.
        /// </summary>
        private void tbFilepath_TextChanged(object sender, EventArgs e) {
            RaiseValueChangedEvent();
        }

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
            tableLayoutPanel1.TabIndex = 0;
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
            // FilepathConstraintControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "FilepathConstraintControl";
            Size = new Size(250, 25);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion


    }
}
