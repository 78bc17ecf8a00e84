/*
 * Wraps one text box in a user control that holds a double and shows it as text. The text comes
 * from StringUtils.NumberToString when formatting is enabled, and from the de-CH culture's default
 * number text otherwise. Setting Value or any of the three formatting properties rewrites the box
 * through UpdateValue. Pressing Enter, leaving the box or validating it runs EvaluateNumber, which
 * parses the text with the de-CH culture, writes the number back into Value and raises
 * NumberChanged. When parsing fails, EvaluateNumber marks the box through the error provider
 * instead. ValueFormatted sends the current number through the formatter and back, so callers get
 * the number as it is displayed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Globalization;
using Solrilor.Utils;

namespace Solrilor.Controls
{
    public class NumericControl : UserControl
    {
        /// <summary>
        /// Backing field for Value. It starts at 0.0, which matches the "0.0" text the constructor
        /// writes.
        /// </summary>
        private double _number = 0.0;
        private bool _enableNumberFormatting = false;
        private NumberFormattingMode _numberFormat = NumberFormattingMode.Ordinary;
        private int _nrOfDigits = 0;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox textBox1;
        private ErrorProvider errorProvider1;
        private Panel panel1;

        // Properties
        [Browsable(false)]
        public bool IsValidNumber { get; private set; } = true;

        public NumericControl()
        {
            InitializeComponent();
            // The text is written directly because Value already holds 0.0. Assigning Value = 0
            // would hit the equality early return, and the box would keep its designer text.
            textBox1.Text = "0.0";
        }

        [DefaultValue(0.0)]
        [Browsable(true)]
        public double Value
        {
            get { return _number; }
            set
            {
                // Equal values return early, so the box is not rewritten. When EvaluateNumber
                // parses the same number again, the user's own spelling stays in the box.
                if (_number == value)
                    return;

                _number = value;
                UpdateValue();
            }
        }

        /// <summary>
        /// Formats Value the same way UpdateValue does, then parses that text back with the de-CH
        /// culture and NumberStyles.Any. If the formatted text does not parse, it returns NaN
        /// instead of throwing. With formatting off it returns Value unchanged.
        /// </summary>
        public double ValueFormatted
        {
            get
            {
                if(EnableNumberFormatting)
                {
                    // formatted value
                    string strValue = StringUtils.NumberToString(Value, NumberFormat, NrOfDigits, "NoUnit");
                    double dblTmpNumber;
                    System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("de-CH");
                    if (double.TryParse(strValue, NumberStyles.Any, culture, out dblTmpNumber))
                        return dblTmpNumber;
                    else
                        return double.NaN;
                }
                else
                    return Value;
            }
        }

        /// <summary>
        /// Hides UserControl.Enabled so that only the inner text box is disabled and the user
        /// control itself stays enabled. Code that reaches this control through a Control or
        /// UserControl reference gets the base property instead.
        /// </summary>
        public new bool Enabled
        {
            get { return textBox1.Enabled; }
            set { textBox1.Enabled = value; }
        }

        [DefaultValue(false)]
        [Browsable(true)]
        public bool EnableNumberFormatting
        {
            get { return _enableNumberFormatting; }
            set
            {
                if (_enableNumberFormatting == value)
                    return;

                _enableNumberFormatting = value;
                UpdateValue();
            }
        }

        [DefaultValue(NumberFormattingMode.Ordinary)]
        [Browsable(true)]
        public NumberFormattingMode NumberFormat
        {
            get { return _numberFormat; }
            set
            {
                if (_numberFormat == value)
                    return;

                _numberFormat = value;
                UpdateValue();
            }
        }

        [DefaultValue(0)]
        [Browsable(true)]
        public int NrOfDigits
        {
            get { return _nrOfDigits; }
            set
            {
                if (_nrOfDigits == value)
                    return;

                // Negative digit counts are clamped to 0 after the equality check. For example,
                // assigning -3 while the field holds 0 still passes the check, stores 0 and
                // reformats the text.
                if (value < 0)
                    value = 0;

                _nrOfDigits = value;
                UpdateValue();
            }
        }

        // Events
        public event EventHandler NumberChanged;
        /// <summary>
        /// Called only from EvaluateNumber after a successful parse, even when the parsed number
        /// equals the current Value. Assigning Value in code never raises NumberChanged.
        /// </summary>
        private void RaiseNumberChangedEvent()
        {
            if (NumberChanged != null)
                NumberChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// This handler never sets e.Cancel, so focus can leave the box while its text is invalid,
        /// and the error icon marks it. Leave runs before Validating, so one focus change can
        /// evaluate the text twice.
        /// </summary>
        private void textBox1_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            EvaluateNumber();
        }

        private void textBox1_Leave(object sender, EventArgs e)
        {
            EvaluateNumber();
        }

        private void textBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                EvaluateNumber();
            }
        }

        /// <summary>
        /// Only the property setters call this method. It renders Value into the box and neither
        /// validates the text nor raises NumberChanged.
        /// </summary>
        private void UpdateValue()
        {
            if (EnableNumberFormatting)
            {
                textBox1.Text = StringUtils.NumberToString(Value, NumberFormat, NrOfDigits, "NoUnit");
            }
            else
            {
                textBox1.Text = Value.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("de-CH"));
            }
            
        }
        /// <summary>
        /// Stores the parse result in IsValidNumber, then either commits the number or shows the
        /// error. Calling SetError with an empty string removes the error icon that an earlier
        /// failure set.
        /// </summary>
        private void EvaluateNumber()
        {
            double dblTmpNumber;
            IsValidNumber = ValidateInput(textBox1.Text, out dblTmpNumber);
            if (IsValidNumber)
            {
                // If the number differs, assigning Value runs UpdateValue. With formatting
                // enabled, the typed text is then replaced by its formatted form.
                Value = dblTmpNumber;
                errorProvider1.SetError(this.textBox1, "");
                RaiseNumberChangedEvent();
            }
            else
            {
                // The blink rate is in milliseconds, so the error icon blinks once per second.
                errorProvider1.BlinkRate = 1000;
                errorProvider1.SetError(this.textBox1, "Wrong Number");
            }
            
        }

        /// <summary>
        /// NumberStyles.Any accepts leading and trailing signs, whitespace, thousands separators,
        /// currency symbols and exponents. All of these are read with the separators of the de-CH
        /// culture.
        /// </summary>
        private bool ValidateInput(string text, out double number)
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("de-CH");
            number = double.NaN;

            bool bRet = double.TryParse(text, NumberStyles.Any, culture, out number);

            return bRet;
        }

        /// <summary>
        /// Focus requests on the user control, such as tabbing into it or calling Select(), are
        /// passed to the inner text box so the caret lands there.
        /// </summary>
        protected override void Select(bool directed, bool forward)
        {
            textBox1.Select();
        }

        #region Component Designer generated code

        /// <summary>
        /// Disposing the container also disposes the error provider, because it was created with
        /// that container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right;
            this.textBox1.Location = new System.Drawing.Point(3, 4);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(143, 20);
            this.textBox1.TabIndex = 0;
            this.textBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyDown);
            this.textBox1.Leave += new System.EventHandler(this.textBox1_Leave);
            this.textBox1.Validating += new System.ComponentModel.CancelEventHandler(this.textBox1_Validating);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(168, 27);
            this.panel1.TabIndex = 3;
            // 
            // NumericControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "NumericControl";
            this.Size = new System.Drawing.Size(168, 27);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
