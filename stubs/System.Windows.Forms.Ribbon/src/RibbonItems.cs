// Stand-in for the smaller ribbon items: RibbonCheckBox, RibbonUpDownNumber, RibbonLabel,
// RibbonSeparator and the quick access toolbar. Each is shown through a plain WinForms control
// (check box, label + numeric up-down, label, line) kept in step with the item both ways.
using System.Drawing;
using System.Globalization;

namespace System.Windows.Forms
{
    public class RibbonCheckBox : RibbonItem
    {
        private bool _checked;

        /// <summary>Raised when Checked changes (also lets a data binding read it back).</summary>
        public event EventHandler CheckedChanged;

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                UpdateHostControl();
                CheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override Control CreateHostControl()
        {
            var box = new CheckBox { AutoSize = true, Text = Text, Checked = _checked, Enabled = Enabled, FlatStyle = FlatStyle.System };
            box.CheckedChanged += (s, e) => Checked = box.Checked;
            box.Click += (s, e) => OnClick(EventArgs.Empty);
            return box;
        }

        internal override void UpdateHostControl()
        {
            base.UpdateHostControl();
            var box = HostControl as CheckBox;
            if (box != null)
            {
                box.Text = Text;
                box.Checked = _checked;
            }
        }
    }

    /// <summary>A label (Text, LabelWidth wide) and a number box (TextBoxWidth wide).</summary>
    public class RibbonUpDownNumber : RibbonItem
    {
        private double _numberValue;
        private double _minValue;
        private double _maxValue = 100;
        private double _step = 1;
        private bool _isFloatingNumber = true;
        private bool _syncing;

        /// <summary>Raised when NumberValue changes (also lets a data binding read it back).</summary>
        public event EventHandler NumberValueChanged;

        public double NumberValue
        {
            get { return _numberValue; }
            set
            {
                if (_numberValue == value)
                    return;
                _numberValue = value;
                UpdateHostControl();
                NumberValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public double MinValue
        {
            get { return _minValue; }
            set { _minValue = value; UpdateHostControl(); }
        }

        public double MaxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; UpdateHostControl(); }
        }

        public double Step
        {
            get { return _step; }
            set { _step = value; UpdateHostControl(); }
        }

        /// <summary>Whether the value may have decimals; else it is a whole number.</summary>
        public bool IsFloatingNumber
        {
            get { return _isFloatingNumber; }
            set { _isFloatingNumber = value; UpdateHostControl(); }
        }

        /// <summary>The text in the number box.</summary>
        public string TextBoxText
        {
            get { return _numberValue.ToString(CultureInfo.CurrentCulture); }
            set
            {
                double number;
                if (double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
                    NumberValue = number;
            }
        }

        public int LabelWidth { get; set; } = 50;

        public int TextBoxWidth { get; set; } = 50;

        internal override Control CreateHostControl()
        {
            var host = new Panel { Size = new Size(LabelWidth + TextBoxWidth + 4, 22) };
            var label = new Label { Text = Text, AutoSize = false, Bounds = new Rectangle(0, 0, LabelWidth, 22), TextAlign = ContentAlignment.MiddleLeft };
            var box = new NumericUpDown { Bounds = new Rectangle(LabelWidth + 2, 1, TextBoxWidth, 20) };
            host.Controls.Add(label);
            host.Controls.Add(box);
            box.ValueChanged += (s, e) =>
            {
                if (!_syncing)
                    NumberValue = (double)box.Value;
            };
            HostControl = host;
            UpdateHostControl();
            return host;
        }

        internal override void UpdateHostControl()
        {
            base.UpdateHostControl();
            if (HostControl == null || HostControl.Controls.Count < 2)
                return;
            HostControl.Controls[0].Text = Text;
            var box = (NumericUpDown)HostControl.Controls[1];
            _syncing = true;
            box.DecimalPlaces = _isFloatingNumber ? 2 : 0;
            box.Minimum = (decimal)_minValue;
            box.Maximum = (decimal)_maxValue;
            box.Increment = (decimal)_step;
            box.Value = (decimal)Math.Max(_minValue, Math.Min(_maxValue, _numberValue));
            _syncing = false;
        }
    }

    public class RibbonLabel : RibbonItem
    {
        internal override Control CreateHostControl()
        {
            return new Label { AutoSize = true, Text = Text, Enabled = Enabled, Padding = new Padding(0, 4, 0, 0) };
        }

        internal override void UpdateHostControl()
        {
            base.UpdateHostControl();
            if (HostControl != null)
                HostControl.Text = Text;
        }
    }

    /// <summary>A vertical line between items of a panel (a separator line in menus).</summary>
    public class RibbonSeparator : RibbonItem
    {
        internal override Control CreateHostControl()
        {
            return new Label { AutoSize = false, Width = 2, BorderStyle = BorderStyle.Fixed3D };
        }
    }

    /// <summary>The quick access toolbar in the caption bar; it holds no items here.</summary>
    public class RibbonQuickAccessToolbar : RibbonItem
    {
        internal override Control CreateHostControl()
        {
            return null;
        }
    }
}
