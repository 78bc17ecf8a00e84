using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    /// <summary>
    /// Text input for string arguments (conditions, names, comments ...).
    /// </summary>
    public class StringConstraintControl : AbstractConstraintControl
    {
        private TableLayoutPanel tableLayoutPanel1;
        private TextBox tbText;

        public StringConstraintControl() : base()
        {
            InitializeComponent();
        }

        public override object Value
        {
            get { return tbText.Text; }
            set { tbText.Text = value == null ? "" : value.ToString(); }
        }

        private void tbText_TextChanged(object sender, EventArgs e)
        {
            RaiseValueChangedEvent();
        }

        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            tbText = new TextBox();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(tbText, 0, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(250, 26);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // tbText
            // 
            tbText.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            tbText.Location = new Point(3, 3);
            tbText.Name = "tbText";
            tbText.Size = new Size(244, 20);
            tbText.TabIndex = 0;
            tbText.TextChanged += new EventHandler(tbText_TextChanged);
            // 
            // StringConstraintControl
            // 
            Controls.Add(tableLayoutPanel1);
            Name = "StringConstraintControl";
            Size = new Size(250, 26);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
