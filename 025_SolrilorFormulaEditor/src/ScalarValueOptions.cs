/*
 * Dialog that edits how numbers are shown. The constructor copies the digit count, format mode and
 * unit flag from the manager into the controls. The chosen values are exposed through three
 * read-only properties, and the dialog itself does not write them back to the manager. The format
 * is mapped to a list index on the way in and recovered from the selected item's text on the way
 * out.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Utils;

namespace Solrilor.FormulaEditor
{
    public partial class ScalarValueOptions : Form
    {
        private FormulaEditorManager _manager;

        public ScalarValueOptions(FormulaEditorManager manager)
        {
            InitializeComponent();
            _manager = manager;
            this.InitializeValues();
        }

        private void
        InitializeValues()
        {
            // NumericUpDown.Value throws if the manager's digit count lies outside the control's
            // Minimum and Maximum, which are loaded from resources.
            this.nudDigits.Value = _manager.NumberOfDigits;
            // The indexes must follow the order of the list items loaded from resources. An enum
            // value not listed here leaves the selection unchanged.
            switch (_manager.NumberFormat)
            {
                case NumberFormattingMode.FixedPoint:
                    this.cbFormat.SelectedIndex = 0;
                    break;
                case NumberFormattingMode.SiPrefix:
                    this.cbFormat.SelectedIndex = 1;
                    break;
                case NumberFormattingMode.Engineering:
                    this.cbFormat.SelectedIndex = 2;
                    break;
                case NumberFormattingMode.ScientificExponent:
                    this.cbFormat.SelectedIndex = 3;
                    break;
                case NumberFormattingMode.Auto:
                    this.cbFormat.SelectedIndex = 4; // Auto
                    break;
            }
            this.cbShowUnit.Checked = _manager.ShowUnit;
        }

        public int NumberOfDigits
        {
            get { return (int)this.nudDigits.Value; }
        }

        public NumberFormattingMode Format
        {
            get 
            {
                // Mapping back goes by the item's display text, not its index. Text that matches
                // none of the four literals yields Auto.
                switch (this.cbFormat.SelectedItem.ToString())
                {
                    case "Fixed Point":
                        return NumberFormattingMode.FixedPoint;
                    case "SI-Prefix":
                        return NumberFormattingMode.SiPrefix;
                    case "Engineering":
                        return NumberFormattingMode.Engineering;
                    case "Scientific":
                        return NumberFormattingMode.ScientificExponent;
                    default:
                        return NumberFormattingMode.Auto;
                }
            }
        }

        public bool ShowUnit
        {
            get { return this.cbShowUnit.Checked; }
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            // Setting DialogResult closes a modally shown form. Cancel is wired through the
            // designer's CancelButton instead.
            this.DialogResult = DialogResult.OK;
        }
    }
}
