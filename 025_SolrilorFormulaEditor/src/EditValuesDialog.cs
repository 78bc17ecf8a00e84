using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Shows the variables of a paused calculation (the scope it stopped in, with the enclosing
    /// ones) and lets the numbers and strings among them be changed; OK writes the changed values
    /// back into the scope.
    /// </summary>
    public class EditValuesDialog : Form
    {
        private readonly DataGridView _grid = new DataGridView();
        private IScope<IpValue> _editScope;

        public EditValuesDialog()
        {
            Text = "Edit values";
            Width = 480;
            Height = 360;
            _grid.Dock = DockStyle.Fill;
            _grid.AllowUserToAddRows = false;
            _grid.AllowUserToDeleteRows = false;
            _grid.RowHeadersVisible = false;
            _grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _grid.Columns.Add("Variable", "Variable");
            _grid.Columns.Add("Value", "Value");
            _grid.Columns.Add("DataType", "Type");
            _grid.Columns[0].ReadOnly = true;
            _grid.Columns[2].ReadOnly = true;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            ok.Click += (s, e) => ApplyValues();
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(_grid);
            Controls.Add(buttons);
        }

        /// <summary>
        /// The scope whose variables are edited.
        /// </summary>
        public IScope<IpValue> EditScope
        {
            get { return _editScope; }
            set
            {
                _editScope = value;
                _grid.Rows.Clear();
                if (_editScope == null)
                    return;
                foreach (var pair in _editScope.AllSymbols.OrderBy(p => p.Key))
                {
                    IpValue symbol = pair.Value;
                    int row = _grid.Rows.Add(pair.Key, DisplayText(symbol), symbol?.Type.ToString());
                    // Only numbers and strings can be typed in.
                    _grid.Rows[row].Cells[1].ReadOnly = symbol == null || !(symbol.IsNumber || symbol.Type == TDataType.dtString);
                    _grid.Rows[row].Tag = symbol;
                }
            }
        }

        private static string DisplayText(IpValue value)
        {
            if (value == null)
                return "";
            if (value.IsNumber)
                return value.DoubleValue.ToString(CultureInfo.InvariantCulture);
            if (value.Type == TDataType.dtString)
                return value.StringValue;
            return value.ToString();
        }

        /// <summary>
        /// Writes each changed number or string back under its name.
        /// </summary>
        private void ApplyValues()
        {
            foreach (DataGridViewRow row in _grid.Rows)
            {
                IpValue old = row.Tag as IpValue;
                string text = Convert.ToString(row.Cells[1].Value);
                if (old == null || row.Cells[1].ReadOnly || text == DisplayText(old))
                    continue;
                IpValue value;
                if (old.IsNumber)
                {
                    double number;
                    if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        continue;
                    value = new IpValue(number);
                }
                else
                {
                    value = new IpValue(text);
                }
                _editScope.DefineSymbol((string)row.Cells[0].Value, value);
            }
        }
    }
}
