/*
 * Dialog for entering a y-axis minimum and maximum. The Min and Max setters write the values into
 * text boxes, and every edit of a box parses the text back into its field. Invalid text keeps the
 * last good value and shows an error icon next to that box. OK and Cancel set DialogResult and
 * close the form.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace Solrilor.Plots
{
    public class YAxisLimits : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TextBox textBoxMax;
        private System.Windows.Forms.TextBox textBoxMin;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.Panel panel1;

        public YAxisLimits()
        {
            InitializeComponent();
        }

        double min;
        double max;

        public double Min
        {
            // The getters sort the pair, so entering min 5 and max 2 still gives Min 2 and Max 5.
            get { return Math.Min(min, max); }
            // Writes seven decimals, so 1.5 becomes 1.5000000. Setting Text fires TextChanged,
            // which parses the value back into the field.
            set { min = value; textBoxMin.Text = min.ToString("f7"); }
        }
        public double Max
        {
            get { return Math.Max(min, max); }
            set { max = value; textBoxMax.Text = max.ToString("f7"); }
        }

        bool TryParseValue(string s, out double value)
        {
            // double.TryParse uses the current culture, matching the culture that ToString("f7")
            // used in the setters.
            return double.TryParse(s, out value);
        }

        void Check(TextBox textBox, ref double d)
        {
            double value;
            if (TryParseValue(textBox.Text, out value))
            {
                // Only valid text updates the field; on failure the previous value stays and only
                // the error icon changes.
                d = value;
                errorProvider1.SetError(textBox, null);
            }
            else
            {
                errorProvider1.SetError(textBox, ResUIPlot.InvalidValue);
            }
        }

        private void tableLayoutPanel1_Paint(object sender, PaintEventArgs e)
        {

        }

        private void textBoxMax_TextChanged(object sender, EventArgs e)
        {
            Check(textBoxMax, ref max);

        }

        private void textBoxMin_TextChanged(object sender, EventArgs e)
        {
            Check(textBoxMin, ref min);
        }

        private void textBoxMax_Enter(object sender, EventArgs e)
        {
            textBoxMax.SelectAll();
        }

        private void textBoxMin_Enter(object sender, EventArgs e)
        {
            textBoxMin.SelectAll();
        }

        private void YAxisLimits_Activated(object sender, EventArgs e)
        {
            // Each time the form is activated, focus returns to the max box with its text
            // selected.
            textBoxMax.Focus();
            textBoxMax.SelectAll();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();

        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places min in row 0 and max in row 1 of the table, with the button panel spanning both
        /// columns of row 2. AcceptButton and CancelButton bind Enter and Escape to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YAxisLimits));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.textBoxMax = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxMin = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.textBoxMax, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.textBoxMin, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 2);
            this.errorProvider1.SetError(this.tableLayoutPanel1, resources.GetString("tableLayoutPanel1.Error"));
            this.errorProvider1.SetIconAlignment(this.tableLayoutPanel1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tableLayoutPanel1.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.tableLayoutPanel1, ((int)(resources.GetObject("tableLayoutPanel1.IconPadding"))));
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Paint += new System.Windows.Forms.PaintEventHandler(this.tableLayoutPanel1_Paint);
            // 
            // textBoxMax
            // 
            resources.ApplyResources(this.textBoxMax, "textBoxMax");
            this.errorProvider1.SetError(this.textBoxMax, resources.GetString("textBoxMax.Error"));
            this.errorProvider1.SetIconAlignment(this.textBoxMax, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxMax.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.textBoxMax, ((int)(resources.GetObject("textBoxMax.IconPadding"))));
            this.textBoxMax.Name = "textBoxMax";
            this.textBoxMax.TextChanged += new System.EventHandler(this.textBoxMax_TextChanged);
            this.textBoxMax.Enter += new System.EventHandler(this.textBoxMax_Enter);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.errorProvider1.SetError(this.label1, resources.GetString("label1.Error"));
            this.errorProvider1.SetIconAlignment(this.label1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label1.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.label1, ((int)(resources.GetObject("label1.IconPadding"))));
            this.label1.Name = "label1";
            // 
            // textBoxMin
            // 
            resources.ApplyResources(this.textBoxMin, "textBoxMin");
            this.errorProvider1.SetError(this.textBoxMin, resources.GetString("textBoxMin.Error"));
            this.errorProvider1.SetIconAlignment(this.textBoxMin, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("textBoxMin.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.textBoxMin, ((int)(resources.GetObject("textBoxMin.IconPadding"))));
            this.textBoxMin.Name = "textBoxMin";
            this.textBoxMin.TextChanged += new System.EventHandler(this.textBoxMin_TextChanged);
            this.textBoxMin.Enter += new System.EventHandler(this.textBoxMin_Enter);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.errorProvider1.SetError(this.label2, resources.GetString("label2.Error"));
            this.errorProvider1.SetIconAlignment(this.label2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("label2.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.label2, ((int)(resources.GetObject("label2.IconPadding"))));
            this.label2.Name = "label2";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.tableLayoutPanel1.SetColumnSpan(this.panel1, 2);
            this.panel1.Controls.Add(this.buttonOk);
            this.panel1.Controls.Add(this.buttonCancel);
            this.errorProvider1.SetError(this.panel1, resources.GetString("panel1.Error"));
            this.errorProvider1.SetIconAlignment(this.panel1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("panel1.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.panel1, ((int)(resources.GetObject("panel1.IconPadding"))));
            this.panel1.Name = "panel1";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.errorProvider1.SetError(this.buttonOk, resources.GetString("buttonOk.Error"));
            this.errorProvider1.SetIconAlignment(this.buttonOk, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonOk.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.buttonOk, ((int)(resources.GetObject("buttonOk.IconPadding"))));
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.errorProvider1.SetError(this.buttonCancel, resources.GetString("buttonCancel.Error"));
            this.errorProvider1.SetIconAlignment(this.buttonCancel, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("buttonCancel.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.buttonCancel, ((int)(resources.GetObject("buttonCancel.IconPadding"))));
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            resources.ApplyResources(this.errorProvider1, "errorProvider1");
            // 
            // YAxisLimits
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.tableLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "YAxisLimits";
            this.Activated += new System.EventHandler(this.YAxisLimits_Activated);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
