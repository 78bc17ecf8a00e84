/*
 * A modal dialog that edits values mirroring the fields of HarmonicsPageDescription, with each
 * property a thin wrapper over one control. NumCursors must be set before Cursor1 and Cursor2,
 * because their setters check the combo item count. BaseLine and Hysteresis use NaN for the
 * automatic choice. The format combos convert through NumberFormattingMode names. Handlers wired
 * in the designer turn the cursor boxes and text boxes red on conflicting or unparsable input, and
 * btnOk closes the dialog with OK so the caller can read the properties back.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;


using Solrilor.Utils;
namespace Solrilor.ScalarTables
{
    public partial class HarmonicsTableOptions : Form
    {
        public HarmonicsTableOptions()
        {
            InitializeComponent();
        }

 

        /// <summary>
        /// Write-only. Adds one letter per cursor starting at 'A' to both boxes, so index n means
        /// the same cursor in each; 3 gives A, B, C. The items are appended without clearing, so
        /// set this once.
        /// </summary>
        public int NumCursors
        {
            set
            {
                for (int idx = 0; idx < value; ++idx)
                {
                    cBoxCursor1.Items.Add((Char)(65 + idx));
                    cBoxCursor2.Items.Add((Char)(65 + idx));
                }
            }
        }
        public int Cursor1
        {
            get { return cBoxCursor1.SelectedIndex; }
            // An index past the list selects the first cursor and marks the box red; with 3
            // cursors, a stored 4 shows A in red. Red is set after the selection, because
            // selecting raises cBoxCursor_SelectedIndexChanged, which recolors both boxes.
            set
            {
                if (value >= cBoxCursor1.Items.Count)
                {
                    cBoxCursor1.SelectedIndex = 0;
                    cBoxCursor1.BackColor = Color.Red;
                }
                else
                {
                    cBoxCursor1.SelectedIndex = value;
                }
            }
        }
        public int Cursor2
        {
            get { return cBoxCursor2.SelectedIndex; }
            set
            {
                // Falls back to index 1 when there are at least two cursors; with one item it
                // falls back to index 0.
                if (value >= cBoxCursor2.Items.Count)
                {
                    cBoxCursor2.SelectedIndex = cBoxCursor2.Items.Count > 1 ? 1 : 0;
                    cBoxCursor2.BackColor = Color.Red;
                }
                else
                {
                    cBoxCursor2.SelectedIndex = value;
                }
            }
        }
        public double BaseLine
        {
            // Returns NaN both when the auto box is checked and when the text does not parse, so a
            // caller cannot tell these apart. Parsing uses the current culture, as ToString in the
            // setter does, so a value that is set is read back unchanged.
            get
            {
                if (chkAutoBaseLine.Checked)
                {
                    return double.NaN;
                }

                double ans;
                bool res = double.TryParse(tBoxBaseline.Text, out ans);
                if (!res)
                    return double.NaN;
                return ans;
            }
            // The NaN branch disables the text box itself because setting Checked to true when it
            // is already checked raises no CheckedChanged. In the other branch, clearing a checked
            // box raises the handler, which enables the text box.
            set
            {
                if (double.IsNaN(value))
                {
                    chkAutoBaseLine.Checked = true;
                    tBoxBaseline.Text = "0.1";
                    tBoxBaseline.Enabled = false;
                }
                else
                {
                    chkAutoBaseLine.Checked = false;
                    tBoxBaseline.Text = value.ToString();
                }
            }
        }
        public double Hysteresis
        {
            get
            {
                if (chkAutoHysteresis.Checked)
                {
                    return double.NaN;
                }

                double ans;
                bool res = double.TryParse(tBoxHysteresis.Text, out ans);
                if (!res)
                    return double.NaN;
                return ans;
            }
            // Same NaN and parse rules as BaseLine.
            set
            {
                if (double.IsNaN(value))
                {
                    chkAutoHysteresis.Checked = true;
                    tBoxHysteresis.Text = "0.1";
                    tBoxHysteresis.Enabled = false;
                }
                else
                {
                    chkAutoHysteresis.Checked = false;
                    tBoxHysteresis.Text = value.ToString();
                }
            }
        }
        /// <summary>
        /// NumericUpDown throws ArgumentOutOfRangeException for values outside Minimum..Maximum;
        /// the designer sets Minimum to 1, so 0 throws.
        /// </summary>
        public int NumHarmonics
        {
            get { return (int)upDownHarmonics.Value; }
            set { upDownHarmonics.Value = value; }
        }
        public NumberFormattingMode NumberFormatPeak
        {
            get { return GetFormat(cBoxNumberFormatPeak); }
            set { SetFormat(cBoxNumberFormatPeak, value); }
        }
        public NumberFormattingMode NumberFormatMagnitude
        {
            get { return GetFormat(cBoxNumberFormatMagnitude); }
            set { SetFormat(cBoxNumberFormatMagnitude, value); }
        }
        public NumberFormattingMode NumberFormatFrequency
        {
            get { return GetFormat(cBoxNumberFormatFrequency); }
            set { SetFormat(cBoxNumberFormatFrequency, value); }
        }
        public NumberFormattingMode NumberFormatPhase
        {
            get { return GetFormat(cBoxNumberFormatPhase); }
            set { SetFormat(cBoxNumberFormatPhase, value); }
        }
        /// <summary>
        /// The combo items are format names. Several names stand for one value, so an item is
        /// found by the value its name stands for. No selection gives -1.
        /// </summary>
        private static NumberFormattingMode GetFormat(ComboBox box)
        {
            return box.SelectedIndex < 0 ? (NumberFormattingMode)(-1) : (NumberFormattingMode)Enum.Parse(typeof(NumberFormattingMode), (string)box.SelectedItem);
        }

        /// <summary>
        /// Selects the first item whose name parses to the value. If no item matches, FindIndex
        /// gives -1, which clears the selection, and GetFormat then returns -1.
        /// </summary>
        private static void SetFormat(ComboBox box, NumberFormattingMode value)
        {
            box.SelectedIndex = box.Items.Cast<string>().ToList().FindIndex(item => (NumberFormattingMode)Enum.Parse(typeof(NumberFormattingMode), item) == value);
        }

        /// <summary>
        /// The digit setters throw outside each up-down's range; the designer caps peak, magnitude
        /// and frequency at 16 and decibel at 15. The getters cast the decimal Value to int.
        /// </summary>
        public int NumPeakDigits
        {
            get { return (int)upDownPeakDigits.Value; }
            set { upDownPeakDigits.Value = value; }
        }
        public int NumMagnitudeDigits
        {
            get { return (int)upDownMagnitudeDigits.Value; }
            set { upDownMagnitudeDigits.Value = value; }
        }
        public int NumDeciBellDigits
        {
            get { return (int)upDownDeziBellDigits.Value; }
            set { upDownDeziBellDigits.Value = value; }
        }
        public int NumFrequencyDigits
        {
            get { return (int)upDownFrequencyDigits.Value; }
            set { upDownFrequencyDigits.Value = value; }
        }

        public int NumPhaseDigits
        {
            get { return (int)upDownPhaseDigits.Value; }
            set { upDownPhaseDigits.Value = value; }
        }
        
        public bool IsShowingUnit
        {
            get { return cbShowUnit.Checked;}
            set { cbShowUnit.Checked = value; }
        }

        /// <summary>
        /// Shared by both cursor boxes. Picking the same cursor in both, for example A and A, marks
        /// both red; otherwise both turn white. This also clears the red left by the Cursor1 or
        /// Cursor2 fallback once the user changes a selection.
        /// </summary>
        private void cBoxCursor_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cBoxCursor1.SelectedIndex == cBoxCursor2.SelectedIndex)
            {
                cBoxCursor1.BackColor = Color.Red;
                cBoxCursor2.BackColor = Color.Red;
            }
            else
            {
                cBoxCursor1.BackColor = Color.White;
                cBoxCursor2.BackColor = Color.White;
            }
        }
        private void btnColor_Click(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            using (ColorDialog dlg = new ColorDialog())
            {
                dlg.CustomColors = new int[] { GraphicsHelper.ColorRGBToInt(btn.BackColor) };
                dlg.Color = btn.BackColor;
                if (DialogResult.OK == dlg.ShowDialog())
                {
                    btn.BackColor = dlg.Color;
                }
            }
        }
        private void tBoxPercent_TextChanged(object sender, EventArgs e)
        {
            TextBox tbox = sender as TextBox;
            double val;
            bool success = double.TryParse(tbox.Text, out val);
            tbox.BackColor = success ? Color.White : Color.Red;
        }

        /// <summary>
        /// Shared by the baseline and hysteresis boxes. It only colors the box and does not block
        /// OK, so the getters return NaN for text it marks red.
        /// </summary>
        private void tBoxBaselineHyst_TextChanged(object sender, EventArgs e)
        {
            TextBox tbox = sender as TextBox;
            double val;
            bool success = double.TryParse(tbox.Text, out val);
            tbox.BackColor = success ? Color.White : Color.Red;
        }

        private void chkAutoBaseLine_CheckedChanged(object sender, EventArgs e)
        {
            tBoxBaseline.Enabled = !chkAutoBaseLine.Checked;
        }

        private void chkAutoHysteresis_CheckedChanged(object sender, EventArgs e)
        {
            tBoxHysteresis.Enabled = !chkAutoHysteresis.Checked;
        }

        /// <summary>
        /// Unlike btnCancel, btnOk has no DialogResult set in the designer, so this assignment is
        /// what closes the modal dialog with OK. Enter reaches it through AcceptButton.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
