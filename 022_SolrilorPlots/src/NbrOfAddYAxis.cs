/*
 * A fixed-border dialog that asks for one whole number through a spinner capped at 24. The caller
 * presets and reads the number through NCrs. OK or Enter closes it with DialogResult.OK, and
 * Cancel or Escape closes it with DialogResult.Cancel.
 */
namespace Solrilor.Plots
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class NbrOfAddYAxis : Form
    {
        private IContainer components;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOK;
        private NumericUpDown numericUpDown1;
        private Label label1;

        /// <summary>
        /// Initializes a new instance of the <see cref="NbrOfAddYAxis"/> class.
        /// </summary>
        public NbrOfAddYAxis()
        {
            InitializeComponent();
        }

        public int NCrs
        {
            get { return (int) this.numericUpDown1.Value; }
            // NumericUpDown throws ArgumentOutOfRangeException when the value lies outside its
            // Minimum..Maximum range, for example 25.
            set { this.numericUpDown1.Value = value; }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NbrOfAddYAxis));
            this.btCancel = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.numericUpDown1 = new NumericUpDown();
            this.label1 = new Label();
            ((ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.SuspendLayout();
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // btOK
            // 
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.DialogResult = DialogResult.OK;
            this.btOK.Name = "btOK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new EventHandler(this.btOK_Click);
            // 
            // numericUpDown1
            // 
            resources.ApplyResources(this.numericUpDown1, "numericUpDown1");
            this.numericUpDown1.Maximum = new decimal(new int[] { 24, 0, 0, 0 });
            this.numericUpDown1.Name = "numericUpDown1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // NbrOfAddYAxis
            // 
            this.AcceptButton = this.btOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.ControlBox = false;
            this.Controls.Add(this.btCancel);
            this.Controls.Add(this.btOK);
            this.Controls.Add(this.numericUpDown1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "NbrOfAddYAxis";
            ((ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
