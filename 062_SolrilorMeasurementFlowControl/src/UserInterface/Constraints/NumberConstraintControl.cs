using System;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Controls;

namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    /// <summary>
    /// Number input for integer and double arguments; the value is an int unless the text box
    /// takes floating point numbers.
    /// </summary>
    public class NumberConstraintControl : AbstractConstraintControl
    {
        private TableLayoutPanel tableLayoutPanel1;
        private NumericTextbox numericTextbox1;

        public NumberConstraintControl() : base()
        {
            InitializeComponent();
        }

        public NumericTextbox NumericTextbox
        {
            get { return numericTextbox1; }
        }

        public override object Value
        {
            get
            {
                if (numericTextbox1.IsFloatingPoint)
                {
                    return numericTextbox1.Value;
                }
                return (int)Math.Round(numericTextbox1.Value);
            }
            set
            {
                if (value != null)
                {
                    numericTextbox1.Value = Convert.ToDouble(value);
                }
            }
        }

        private void numericTextbox1_NumberChanged(object sender, EventArgs e)
        {
            RaiseValueChangedEvent();
        }

        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            numericTextbox1 = new NumericTextbox();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(numericTextbox1, 0, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(150, 26);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // numericTextbox1
            // 
            numericTextbox1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            numericTextbox1.EvaluateOnKeyStroke = true;
            numericTextbox1.Location = new Point(3, 3);
            numericTextbox1.Name = "numericTextbox1";
            numericTextbox1.Size = new Size(144, 20);
            numericTextbox1.TabIndex = 0;
            numericTextbox1.NumberChanged += new EventHandler(numericTextbox1_NumberChanged);
            // 
            // NumberConstraintControl
            // 
            Controls.Add(tableLayoutPanel1);
            Name = "NumberConstraintControl";
            Size = new Size(150, 26);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
