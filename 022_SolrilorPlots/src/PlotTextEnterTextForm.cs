/*
 * A modal dialog for editing a label's text and its number formatting. The static EditText fills
 * the text box, sets the caret or selection, optionally shows the image panel linked to the text
 * box, and presets the format control. It returns null when the dialog is cancelled, and otherwise
 * a TextPropertyDescription holding the edited text and format settings. The OK button stays
 * disabled while the text is empty.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Solrilor.Controls.Containers;
using Solrilor.Utils;
using Solrilor.Utils.Language;

namespace Solrilor.Plots
{
    public class PlotTextEnterTextForm : Form
    {
        /// <summary>
        /// Holds the result of one EditText call.
        /// </summary>
        public class TextPropertyDescription
        {
            private string _text;
            private NumberFormattingMode _numberFormat;
            private int _nrOfDigits;
            private bool _showUnit;

            public string Text
            {
                get { return _text; }
                set { _text = value; }
            }

            public NumberFormattingMode NumberFormat
            {
                get { return _numberFormat; }
                set { _numberFormat = value; }
            }

            public int NrOfDigits
            {
                get { return _nrOfDigits; }
                set { _nrOfDigits = value; }
            }

            public bool ShowUnit
            {
                get { return _showUnit; }
                set { _showUnit = value; }
            }

            public TextPropertyDescription()
            {
            }

            public TextPropertyDescription(string text, NumberFormattingMode format, int nrOfDigits, bool showUnit)
            {
                _text = text;
                _numberFormat = format;
                _nrOfDigits = nrOfDigits;
                _showUnit = showUnit;
            }
        }

        private IContainer components;
        private Label label1;
        private TableLayoutPanel tableLayoutPanel1;
        private TextBox textBox1;
        private FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private Label lbFormulaSyntax;
        private Expander expander1;
        private ImageSelector imageSelector1;
        private Expander expander2;
        private Solrilor.Controls.EngineeringFormat engineeringFormat1;

        public PlotTextEnterTextForm()
        {
            InitializeComponent();
            ShowFormulaSyntax = false;
        }

        public bool ShowFormulaSyntax
        {
            get { return lbFormulaSyntax.Visible; }
            set { lbFormulaSyntax.Visible = value; }
        }

        public TableLayoutPanel TableLayout
        {
            get { return tableLayoutPanel1; }
        }

        public Expander ImageExpander
        {
            get { return expander1; }
        }

        public Expander NumberFormatExpander
        {
            get { return expander2; }
        }

        public ImageSelector ImageSelector
        {
            get { return imageSelector1; }
        }

        public Solrilor.Controls.EngineeringFormat FormatControl
        {
            get { return engineeringFormat1; }
        }

        /// <summary>
        /// The text passed in goes through StringHelper.RestoreCR before it is shown in the text
        /// box.
        /// </summary>
        public static TextPropertyDescription EditText(IWin32Window owner, string text, NumberFormattingMode format, int NumberOfDigits, bool EnableUnit, IExternDisplayElements ExternDisplayElements, bool showFormulaSyntax, bool canInsertImage, bool selectText)
        {
            using (PlotTextEnterTextForm dialog = new PlotTextEnterTextForm())
            {
                dialog.textBox1.Text = StringHelper.RestoreCR(text);

                // Either selects all the text so typing replaces it, or places the caret at the
                // end with nothing selected.
                if (selectText)
                {
                    dialog.textBox1.SelectionStart = 0;
                    dialog.textBox1.SelectionLength = dialog.textBox1.Text.Length;
                }
                else
                {
                    dialog.textBox1.SelectionStart = dialog.textBox1.Text.Length;
                    dialog.textBox1.SelectionLength = 0;
                }

                // The image panel is shown only when canInsertImage is true, and its selector is
                // bound to this dialog's text box.
                if (canInsertImage)
                {
                    dialog.ImageExpander.Visible = true;
                    dialog.ImageExpander.Text = ResUIPlot.ImageSelection;
                    dialog.ImageSelector.TextBox = dialog.textBox1;
                }

                dialog.NumberFormatExpander.Text = ResUIPlot.NumberFormat;
                dialog.FormatControl.NumberFormat = format;
                dialog.FormatControl.NumberOfDigits = NumberOfDigits;
                dialog.FormatControl.ShowUnit = EnableUnit;
                dialog.FormatControl.Dock = DockStyle.Fill;

                dialog.ShowFormulaSyntax = showFormulaSyntax;
                // The initial state of the OK button; textBox1_TextChanged keeps it in sync after
                // that.
                dialog.button1.Enabled = dialog.textBox1.Text != "";
                DialogResult result = dialog.ShowDialog(owner);
                // Only Cancel discards the edit. Any other result is treated as accepted.
                if (result == DialogResult.Cancel)
                {
                    return null;
                }

                // The image is inserted before the text is read back, so anything InsertImage
                // changes in the linked text box is included in the result.
                if (canInsertImage && !string.IsNullOrEmpty(dialog.ImageSelector.Filepath))
                {
                    dialog.ImageSelector.InsertImage();
                }

                return new TextPropertyDescription(dialog.textBox1.Text, dialog.FormatControl.NumberFormat, dialog.FormatControl.NumberOfDigits, dialog.FormatControl.ShowUnit);
            }
        }

        private void textBox1_TextChanged(object sender, System.EventArgs e)
        {
            button1.Enabled = textBox1.Text != "";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The layout table puts the prompt in row 0, the text box in row 1, the image expander in
        /// row 2, the format expander in row 3, the syntax hint in row 4 and the OK and Cancel
        /// buttons in row 5. Each of them spans both columns.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlotTextEnterTextForm));
            this.expander1 = new Solrilor.Controls.Containers.Expander();
            this.imageSelector1 = new Solrilor.Plots.ImageSelector();
            this.expander2 = new Solrilor.Controls.Containers.Expander();
            this.engineeringFormat1 = new Solrilor.Controls.EngineeringFormat();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lbFormulaSyntax = new System.Windows.Forms.Label();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.expander1.Content.SuspendLayout();
            this.expander2.Content.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // expander1
            // 
            resources.ApplyResources(this.expander1, "expander1");
            this.expander1.AutoSizeOnlyVertically = true;
            this.tableLayoutPanel1.SetColumnSpan(this.expander1, 2);
            // 
            // expander1.Content
            // 
            resources.ApplyResources(this.expander1.Content, "expander1.Content");
            this.expander1.Content.AutoSizeOnlyVertically = true;
            this.expander1.Content.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.expander1.Content.Controls.Add(this.imageSelector1);
            this.expander1.Content.Name = "Content";
            this.expander1.ContentWindowSize = new System.Drawing.Size(348, 237);
            this.expander1.HeaderBackColor = System.Drawing.SystemColors.ScrollBar;
            this.expander1.HeaderFont = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this.expander1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.expander1.Name = "expander1";
            // 
            // imageSelector1
            // 
            resources.ApplyResources(this.imageSelector1, "imageSelector1");
            this.imageSelector1.CopyImageToExperiment = true;
            this.imageSelector1.Filepath = "";
            this.imageSelector1.ImageHeight = -1;
            this.imageSelector1.ImageWidth = -1;
            this.imageSelector1.Name = "imageSelector1";
            this.imageSelector1.RatioLink = true;
            this.imageSelector1.TextBox = null;
            // 
            // expander2
            // 
            resources.ApplyResources(this.expander2, "expander2");
            this.expander2.AutoSizeOnlyVertically = true;
            this.tableLayoutPanel1.SetColumnSpan(this.expander2, 2);
            // 
            // expander2.Content
            // 
            resources.ApplyResources(this.expander2.Content, "expander2.Content");
            this.expander2.Content.AutoSizeOnlyVertically = true;
            this.expander2.Content.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.expander2.Content.Controls.Add(this.engineeringFormat1);
            this.expander2.Content.Name = "Content";
            this.expander2.ContentWindowSize = new System.Drawing.Size(348, 237);
            this.expander2.HeaderBackColor = System.Drawing.SystemColors.ScrollBar;
            this.expander2.HeaderFont = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this.expander2.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.expander2.Name = "expander2";
            // 
            // engineeringFormat1
            // 
            resources.ApplyResources(this.engineeringFormat1, "engineeringFormat1");
            this.engineeringFormat1.BaseSIUnit = null;
            this.engineeringFormat1.Name = "engineeringFormat1";
            this.engineeringFormat1.NumberFormat = Solrilor.Utils.NumberFormattingMode.None;
            this.engineeringFormat1.NumberOfDigits = 0;
            this.engineeringFormat1.ShowUnit = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.tableLayoutPanel1.SetColumnSpan(this.label1, 2);
            this.label1.Name = "label1";
            // 
            // textBox1
            // 
            this.textBox1.AcceptsReturn = true;
            this.textBox1.AcceptsTab = true;
            resources.ApplyResources(this.textBox1, "textBox1");
            this.tableLayoutPanel1.SetColumnSpan(this.textBox1, 2);
            this.textBox1.Name = "textBox1";
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBox1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lbFormulaSyntax, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.expander1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.expander2, 0, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // lbFormulaSyntax
            // 
            resources.ApplyResources(this.lbFormulaSyntax, "lbFormulaSyntax");
            this.tableLayoutPanel1.SetColumnSpan(this.lbFormulaSyntax, 2);
            this.lbFormulaSyntax.Name = "lbFormulaSyntax";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.tableLayoutPanel1.SetColumnSpan(this.flowLayoutPanel1, 2);
            this.flowLayoutPanel1.Controls.Add(this.button1);
            this.flowLayoutPanel1.Controls.Add(this.button2);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // PlotTextEnterTextForm
            // 
            this.AcceptButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PlotTextEnterTextForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.expander1.Content.ResumeLayout(false);
            this.expander1.Content.PerformLayout();
            this.expander2.Content.ResumeLayout(false);
            this.expander2.Content.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
