/*
 * Shows one editable drop-down that fills the control and reports its text as the constraint
 * value. A caller fills the list through InitializeComboBox. Every selection or text edit raises
 * the base class's value-changed event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Solrilor.Controls;


namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    public class ComboBoxConstraintControl : AbstractConstraintControl
    {
        private ExtComboBox extComboBox1;
        private TableLayoutPanel tableLayoutPanel1;

        public ComboBoxConstraintControl() : base() {
            InitializeComponent();
        }

        #region Proterties

        /// <summary>
        /// The value is the displayed text, so typed text that is not in the list counts too.
        /// Assigning null leaves the text unchanged; any other object is shown through ToString.
        /// </summary>
        public override object Value {
            get { return extComboBox1.Text; }
            set {
                if (value != null) extComboBox1.Text = value.ToString();
            }
        }

        #endregion

        #region EventsHandling

        private void extComboBox1_SelectedIndexChanged(object sender, EventArgs e) {
            RaiseValueChangedEvent();
        }

        private void extComboBox1_TextChanged(object sender, EventArgs e) {
            RaiseValueChangedEvent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Replaces the whole item list with the function's result. A null function leaves the list
        /// as it is, and the current text is kept either way.
        /// </summary>
        public void InitializeComboBox(Func<List<object>> itemsFunc) {
            if (itemsFunc != null) {
                List<object> items = itemsFunc();
                extComboBox1.Items.Clear();
                extComboBox1.Items.AddRange(items.ToArray());
            }
        }

        #endregion

        #region Component Designer generated code

        private void InitializeComponent() {
            tableLayoutPanel1 = new TableLayoutPanel();
            extComboBox1 = new ExtComboBox();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Controls.Add(extComboBox1, 0, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanel1.Size = new Size(150, 27);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // extComboBox1
            // 
            extComboBox1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            extComboBox1.Location = new Point(3, 3);
            extComboBox1.MinText = null;
            extComboBox1.Name = "extComboBox1";
            extComboBox1.Size = new Size(144, 21);
            extComboBox1.TabIndex = 0;
            extComboBox1.Text = "extComboBox1";
            extComboBox1.SelectedIndexChanged += new EventHandler(extComboBox1_SelectedIndexChanged);
            extComboBox1.TextChanged += new EventHandler(extComboBox1_TextChanged);
            // 
            // ComboBoxConstraintControl
            // 
            Controls.Add(tableLayoutPanel1);
            Name = "ComboBoxConstraintControl";
            Size = new Size(150, 27);
            tableLayoutPanel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

    }

}
