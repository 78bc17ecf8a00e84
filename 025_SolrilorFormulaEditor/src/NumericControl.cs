using System;
using System.Windows.Forms;
using Solrilor.Utils;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Input row of a number variable in the pause dialog: the variable's name (with its unit) and
    /// a number field.
    /// </summary>
    public class NumericControl : UserControl, IFormulaControl
    {
        private readonly Label lbLabel = new Label();
        private readonly Solrilor.Controls.NumericControl numValue = new Solrilor.Controls.NumericControl();
        private string _variable;
        private string _unit;

        public NumericControl()
        {
            var table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1 };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
            lbLabel.Dock = DockStyle.Fill;
            lbLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            numValue.Dock = DockStyle.Fill;
            table.Controls.Add(lbLabel, 0, 0);
            table.Controls.Add(numValue, 1, 0);
            Controls.Add(table);
            Height = 26;
        }

        /// <summary>
        /// The number (a double); values that are no number are ignored.
        /// </summary>
        public object Value
        {
            get { return numValue.Value; }
            set
            {
                if (value == null)
                    return;
                try
                {
                    numValue.Value = Convert.ToDouble(value);
                }
                catch (Exception)
                {
                }
            }
        }

        public string Variable
        {
            get { return _variable; }
            set
            {
                _variable = value;
                SetLabel();
            }
        }

        public string Unit
        {
            get { return _unit; }
            set
            {
                _unit = value;
                SetLabel();
            }
        }

        public bool IsValueValid
        {
            get { return numValue.IsValidNumber; }
        }

        public bool EnableNumberFormatting
        {
            get { return numValue.EnableNumberFormatting; }
            set { numValue.EnableNumberFormatting = value; }
        }

        public NumberFormattingMode NumberFormat
        {
            get { return numValue.NumberFormat; }
            set { numValue.NumberFormat = value; }
        }

        public int NrOfDigits
        {
            get { return numValue.NrOfDigits; }
            set { numValue.NrOfDigits = value; }
        }

        public void SelectControl()
        {
            numValue.Focus();
        }

        private void SetLabel()
        {
            lbLabel.Text = String.IsNullOrEmpty(Unit) ? Variable : String.Format("{0} [{1}]", Variable, Unit);
        }
    }
}
