using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Solrilor.DataSources;

namespace Solrilor.ScalarTables.ScalarTableA
{
    /// <summary>
    /// Settings of one row of scalar table A: its trace, the two cursors bounding the range, the
    /// dual part, and baseline and hysteresis (NaN means automatic).
    /// </summary>
    public class BaselineHysteresisDialog : Form
    {
        private readonly ComboBox _cBoxChannel = new ComboBox();
        private readonly ComboBox _cBoxCrs1 = new ComboBox();
        private readonly ComboBox _cBoxCrs2 = new ComboBox();
        private readonly CheckBox _chkDualPart = new CheckBox();
        private readonly TextBox _tBoxBaseLine = new TextBox();
        private readonly CheckBox _chkAutoBaseLine = new CheckBox();
        private readonly TextBox _tBoxHysteresis = new TextBox();
        private readonly CheckBox _chkAutoHysteresis = new CheckBox();
        private readonly ErrorProvider _errorProvider = new ErrorProvider();

        public BaselineHysteresisDialog()
        {
            Text = "Baseline and hysteresis";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var table = new TableLayoutPanel { ColumnCount = 3, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            _cBoxChannel.DropDownStyle = ComboBoxStyle.DropDownList;
            _cBoxChannel.Width = 200;
            _cBoxCrs1.DropDownStyle = ComboBoxStyle.DropDownList;
            _cBoxCrs2.DropDownStyle = ComboBoxStyle.DropDownList;
            _cBoxCrs1.Width = _cBoxCrs2.Width = 50;
            _chkDualPart.Text = "Dual part";
            _chkAutoBaseLine.Text = _chkAutoHysteresis.Text = "Auto";
            _chkAutoBaseLine.AutoSize = _chkAutoHysteresis.AutoSize = _chkDualPart.AutoSize = true;
            _chkAutoBaseLine.CheckedChanged += (s, e) => _tBoxBaseLine.Enabled = !_chkAutoBaseLine.Checked;
            _chkAutoHysteresis.CheckedChanged += (s, e) => _tBoxHysteresis.Enabled = !_chkAutoHysteresis.Checked;
            _tBoxBaseLine.TextChanged += (s, e) => CheckValue(_tBoxBaseLine);
            _tBoxHysteresis.TextChanged += (s, e) => CheckValue(_tBoxHysteresis);

            AddRow(table, ResScalarFunctions.Channel, _cBoxChannel, _chkDualPart);
            AddRow(table, "Cursor 1", _cBoxCrs1, null);
            AddRow(table, "Cursor 2", _cBoxCrs2, null);
            AddRow(table, "Baseline", _tBoxBaseLine, _chkAutoBaseLine);
            AddRow(table, "Hysteresis", _tBoxHysteresis, _chkAutoHysteresis);

            var btnOk = new System.Windows.Forms.Button { Text = "OK" };
            var btnCancel = new System.Windows.Forms.Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btnOk.Click += btnOk_Click;
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOk);
            table.Controls.Add(buttons, 0, table.RowCount);
            table.SetColumnSpan(buttons, 3);
            table.RowCount++;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            Controls.Add(table);
            SelectNumAddCrs(0);
        }

        private static void AddRow(TableLayoutPanel table, string label, Control control, Control extra)
        {
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, 0, table.RowCount);
            table.Controls.Add(control, 1, table.RowCount);
            if (extra != null)
                table.Controls.Add(extra, 2, table.RowCount);
            table.RowCount++;
        }

        /// <summary>
        /// The traces offered; the first is selected until Channel is set.
        /// </summary>
        public void SetChannels(IEnumerable<WaveformDescription> channels)
        {
            _cBoxChannel.Items.Clear();
            foreach (WaveformDescription channel in channels)
                _cBoxChannel.Items.Add(channel);
            if (_cBoxChannel.Items.Count > 0)
                _cBoxChannel.SelectedIndex = 0;
        }

        /// <summary>
        /// The selected trace; a trace not offered is added to the list.
        /// </summary>
        public WaveformDescription Channel
        {
            get { return _cBoxChannel.SelectedItem as WaveformDescription; }
            set
            {
                if (value == null)
                    return;
                for (int i = 0; i < _cBoxChannel.Items.Count; i++)
                {
                    if (value.Equals(_cBoxChannel.Items[i]))
                    {
                        _cBoxChannel.SelectedIndex = i;
                        return;
                    }
                }
                _cBoxChannel.SelectedIndex = _cBoxChannel.Items.Add(value);
            }
        }

        /// <summary>
        /// Offers cursors A, B and the given number of additional cursors.
        /// </summary>
        public void SelectNumAddCrs(int numAddCrs)
        {
            foreach (ComboBox cBox in new[] { _cBoxCrs1, _cBoxCrs2 })
            {
                int selected = cBox.SelectedIndex;
                cBox.Items.Clear();
                for (int i = 0; i < numAddCrs + 2; i++)
                    cBox.Items.Add((char)('A' + i));
                cBox.SelectedIndex = Math.Max(0, Math.Min(selected, cBox.Items.Count - 1));
            }
        }

        /// <summary>
        /// Cursor index, 0 for A; an index beyond the offered cursors selects the last one.
        /// </summary>
        public int Crs1
        {
            get { return _cBoxCrs1.SelectedIndex; }
            set { _cBoxCrs1.SelectedIndex = Math.Min(value, _cBoxCrs1.Items.Count - 1); }
        }

        public int Crs2
        {
            get { return _cBoxCrs2.SelectedIndex; }
            set { _cBoxCrs2.SelectedIndex = Math.Min(value, _cBoxCrs2.Items.Count - 1); }
        }

        public bool ShowDualPart
        {
            get { return _chkDualPart.Checked; }
            set { _chkDualPart.Checked = value; }
        }

        /// <summary>
        /// NaN means automatic: it checks the Auto box, and a checked box reads as NaN.
        /// </summary>
        public double BaseLine
        {
            get { return GetValue(_tBoxBaseLine, _chkAutoBaseLine); }
            set { SetValue(_tBoxBaseLine, _chkAutoBaseLine, value, "0.0"); }
        }

        public double Hysteresis
        {
            get { return GetValue(_tBoxHysteresis, _chkAutoHysteresis); }
            set { SetValue(_tBoxHysteresis, _chkAutoHysteresis, value, "0.1"); }
        }

        private static double GetValue(TextBox textBox, CheckBox auto)
        {
            double value;
            if (auto.Checked || !double.TryParse(textBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                return double.NaN;
            return value;
        }

        private static void SetValue(TextBox textBox, CheckBox auto, double value, string automaticText)
        {
            auto.Checked = double.IsNaN(value);
            textBox.Text = double.IsNaN(value) ? automaticText : value.ToString(CultureInfo.CurrentCulture);
            textBox.Enabled = !auto.Checked;
        }

        private void CheckValue(TextBox textBox)
        {
            double value;
            _errorProvider.SetError(textBox, double.TryParse(textBox.Text, out value) ? "" : ResScalarFunctions.InvalidValue);
        }

        /// <summary>
        /// A value that does not parse keeps the dialog open, unless its Auto box is checked.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            double value;
            if ((!_chkAutoBaseLine.Checked && !double.TryParse(_tBoxBaseLine.Text, out value)) ||
                (!_chkAutoHysteresis.Checked && !double.TryParse(_tBoxHysteresis.Text, out value)))
                return;
            DialogResult = DialogResult.OK;
        }
    }
}
