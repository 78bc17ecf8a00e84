/*
 * Edits a boolean constraint with a single check box: the box's caption is the label, its Checked
 * state is the Value, and each change of the check state raises ValueChanged through the base
 * class.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    public class BooleanConstraintControl : AbstractConstraintControl
    {
        public BooleanConstraintControl()
        {
            InitializeComponent();
        }

        public override string LabelText
        {
            // This override replaces the base auto-property, so the label text is stored only in
            // the check box caption.
            get { return cbBoolean.Text; }
            set { cbBoolean.Text = value; }
        }

        public override object Value
        {
            get
            {
                return cbBoolean.Checked;
            }

            set
            {
                // The setter unboxes directly, so anything other than a boxed bool throws
                // InvalidCastException. Setting a different state also fires CheckedChanged, and
                // therefore ValueChanged.
                cbBoolean.Checked = (bool)value;
            }
        }

        private void cbBoolean_CheckedChanged(object sender, System.EventArgs e)
        {
            RaiseValueChangedEvent();
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cbBoolean = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.cbBoolean, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(250, 25);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // cbBoolean
            // 
            this.cbBoolean.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cbBoolean.AutoSize = true;
            this.cbBoolean.Location = new System.Drawing.Point(3, 4);
            this.cbBoolean.Name = "cbBoolean";
            this.cbBoolean.Size = new System.Drawing.Size(80, 17);
            this.cbBoolean.TabIndex = 0;
            this.cbBoolean.Text = "checkBox1";
            this.cbBoolean.UseVisualStyleBackColor = true;
            this.cbBoolean.CheckedChanged += new System.EventHandler(this.cbBoolean_CheckedChanged);
            // 
            // BooleanConstraintControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "BooleanConstraintControl";
            this.Size = new System.Drawing.Size(250, 25);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.CheckBox cbBoolean;
    }
}
