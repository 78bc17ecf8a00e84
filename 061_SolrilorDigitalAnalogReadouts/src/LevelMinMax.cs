using System;
using System.Globalization;
using System.Windows.Forms;

namespace Solrilor.DigitalAnalogReadouts
{
    /// <summary>
    /// Asks for the lower and upper level of an analog or level readout. A field left blank
    /// reads as NaN, so the readout keeps that level.
    /// </summary>
    public class LevelMinMax : Form
    {
        private readonly TextBox _tBoxMin = new TextBox();
        private readonly TextBox _tBoxMax = new TextBox();

        public LevelMinMax()
        {
            Text = "Set levels";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            table.Controls.Add(new Label { Text = "Min", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            table.Controls.Add(_tBoxMin, 1, 0);
            table.Controls.Add(new Label { Text = "Max", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            table.Controls.Add(_tBoxMax, 1, 1);
            var btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            buttons.Controls.Add(btnCancel);
            buttons.Controls.Add(btnOk);
            table.Controls.Add(buttons, 0, 2);
            table.SetColumnSpan(buttons, 2);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            Controls.Add(table);
        }

        public double Min
        {
            get { return GetValue(_tBoxMin); }
            set { _tBoxMin.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        public double Max
        {
            get { return GetValue(_tBoxMax); }
            set { _tBoxMax.Text = value.ToString(CultureInfo.CurrentCulture); }
        }

        private static double GetValue(TextBox textBox)
        {
            double value;
            return double.TryParse(textBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) ? value : double.NaN;
        }
    }
}
