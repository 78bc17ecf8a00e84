/*
 * Turns ExtTextBox into a numeric entry box that keeps a double in _number and treats the text as
 * its editable form. ValidateInput checks user text against one of four regular expressions,
 * chosen by IsFloatingPoint and IsSigned, then parses it and clamps it to
 * MinimumValue..MaximumValue. EvaluateNumber commits the result through SetValue; if the text does
 * not match, it resets the text, tints the background, or both. Evaluation runs on Enter, Leave
 * and Validating, and on every text change when EvaluateOnKeyStroke or ShowInvalidNumber is set.
 * NumberChanged fires only when the stored number changes, and SuspendEvents/ResumeEvents hold it
 * back while their counter is above zero.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.ComponentModel;

namespace Solrilor.Controls
{
    public class NumericTextbox : ExtTextBox
    {
        // Properties
        [Browsable(false)]
        public bool IsValidNumber { get; private set; } = true;

        /// <summary>
        /// Chooses between the integer and floating patterns in ValidateInput. It defaults to
        /// false, so a new box accepts only whole numbers.
        /// </summary>
        private bool _isFloatingPoint = false;
        [Browsable(true)]
        [DefaultValue(true)]
        public bool ResetInvalidValue { get; set; } = true;

        /// <summary>
        /// The range is applied only when ValidateInput coerces, which happens for text the user
        /// enters. Assigning Value directly skips it: with MaximumValue 100, Value = 500 stores
        /// 500.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(double.MinValue)]
        public double MinimumValue { get; set; } = double.MinValue;

        [Browsable(true)]
        [DefaultValue(double.MaxValue)]
        public double MaximumValue { get; set; } = double.MaxValue;

        [Browsable(true)]
        [DefaultValue(typeof(Color), "0xFFCCCB")]
        public Color InvalidNumberColor { get; set; } = Color.FromArgb(255, 204, 203);

        /// <summary>
        /// The integer patterns capture the digit run as digitsBefore so its length can be checked
        /// against MaxLength; "-123" captures "123". The floating patterns need at least one digit
        /// before an optional '.' and an optional exponent, so "5.", "1e3" and "2.5E-4" match,
        /// while ".5" and "5,5" do not.
        /// </summary>
        private string IntegerPattern = @"^([+|-])?(?<digitsBefore>[0-9]+)$";
        private string IntegerUsignedPattern = @"^(?<digitsBefore>[0-9]+)$";
        private string FloatingPattern = @"^([+|-])?[0-9]+([.][0-9]*)?([e|E]([+|-]*([0-9]+)))?$";
        private string FloatingUnsignedPattern = @"^[0-9]+([.][0-9]*)?([e|E]([+|-]*([0-9]+)))?$";
        private double _number = 0.0;
        private bool _isSigned = true;
        private System.ComponentModel.IContainer components;
        public NumericTextbox()
        {
            // Add event handler
            CausesValidation = true;
            Validating += NumericTextbox_Validating;
            Leave += NumericTextbox_Leave;
            KeyDown += NumericTextbox_KeyDown;
            TextChanged += NumericTextbox_TextChanged;

            // Written through base so that the overridden Text setter, which routes into Value, is
            // bypassed. The TextChanged this raises does nothing yet, because both flags that
            // trigger evaluation start as false.
            base.Text = "0";
        }

        public bool IsFloatingPoint
        {
            get { return _isFloatingPoint; }
            set { _isFloatingPoint = value; }
        }
        /// <summary>
        /// Assigning Text does not write the string. A value that double.TryParse accepts in the
        /// current culture goes into Value, which then rewrites the box; anything else leaves the
        /// old text. The string is not checked against the patterns or the range, so Text = "abc"
        /// changes nothing and Text = "1e9" stores 1e9 even in integer mode.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {

                double dblTmpNumber;
                if (double.TryParse(value, out dblTmpNumber))
                {
                    Value = dblTmpNumber;
                }
                
            }
        }

        [Browsable(true)]
        [Category("Value")]
        [Description("Insert a double value")]
        public double Value
        {
            get { return _number; }
            set
            {
                // Assigning Value in code always refreshes the text and moves the caret, even when
                // the number is unchanged.
                SetValue(value, true, true);
            }
        }

        /// <summary>
        /// Overridden only to expose the inherited AutoSize in the property grid, with a default of
        /// false and a repaint when it changes.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
            }
        }

        [Browsable(true)]
        [DefaultValue(true)]
        public bool IsSigned
        {
            get { return _isSigned; }
            set
            {
                _isSigned = value;
            }
        }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool EvaluateOnKeyStroke { get; set; }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool SelectAllWhenValueSet { get; set; }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool ShowInvalidNumber { get; set; }

        // Events
        public event EventHandler NumberChanged;
        /// <summary>
        /// Returns at once while suspended. Changes that happen during a suspension are not
        /// reported later by ResumeEvents.
        /// </summary>
        private void RaiseNumberChangedEvent()
        {
            if (_suspendCounter > 0) return;
            if (NumberChanged != null)
                NumberChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Enter evaluates with reset set to true, so invalid text goes back to the stored number
        /// at once when ResetInvalidValue is on.
        /// </summary>
        private void NumericTextbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Enter)
            {
                EvaluateNumber(true);
            }
        }

        private void NumericTextbox_Leave(object sender, EventArgs e)
        {
            EvaluateNumber(true);
        }

        private void NumericTextbox_Validating(object sender, CancelEventArgs e)
        {
            EvaluateNumber(true);
        }

        /// <summary>
        /// With only ShowInvalidNumber set, reset is false, so invalid text stays in the box and is
        /// only tinted. With EvaluateOnKeyStroke, every keystroke commits and the caret is left in
        /// place. Example with MaximumValue 100: typing "150" stores 100, UpdateValue writes "100",
        /// and the TextChanged this raises finds the number equal, so no further rewrite happens.
        /// </summary>
        private void NumericTextbox_TextChanged(object sender, EventArgs e)
        {
            if (EvaluateOnKeyStroke || ShowInvalidNumber)
            {
                EvaluateNumber(EvaluateOnKeyStroke);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Remove Event Handler
                this.Validating -= NumericTextbox_Validating;
                this.Leave -= NumericTextbox_Leave;
                this.KeyDown -= NumericTextbox_KeyDown;
                this.TextChanged -= NumericTextbox_TextChanged;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Counts nesting depth: each SuspendEvents needs a matching ResumeEvents. A resume at zero
        /// is ignored, so the counter never goes negative.
        /// </summary>
        private int _suspendCounter = 0;
        /// <summary>
        /// Holds the background color from before the first invalid tint. It is captured only once,
        /// so repeated invalid evaluations cannot save the tint as the original.
        /// </summary>
        private Color? _backColorBeforeInvalid = null;

        public void SuspendEvents()
        {
            _suspendCounter += 1;
        }

        public void ResumeEvents()
        {
            if (_suspendCounter == 0) return;
            _suspendCounter -= 1;
        }

        /// <summary>
        /// An equal value skips the event but still refreshes the text when asked. For example,
        /// with 100 stored and the range capped at 100, entering "150" coerces to 100 and changes
        /// no number, but UpdateValue still replaces "150" with "100".
        /// </summary>
        private void SetValue(double value, bool updateText, bool setCursorToEnd)
        {
            if(value == _number)
            {
                if(updateText)
                    UpdateValue(setCursorToEnd);
                return;
            }
            
            _number = value;
            if (updateText)
                UpdateValue(setCursorToEnd);
            RaiseNumberChangedEvent();
        }

        /// <summary>
        /// Rewrites the text only when the text does not parse, without range coercion, to Value.
        /// Equivalent spellings such as "007" for 7 therefore stay as typed. Text that fails the
        /// pattern yields NaN, which never equals Value, so that text is always replaced with the
        /// current-culture ToString of Value.
        /// </summary>
        private void UpdateValue(bool setCursorToEnd)
        {
            double dblTmpNumber;
            ValidateInput(Text, false, out dblTmpNumber);
            if (dblTmpNumber != Value)
            {
                base.Text = Value.ToString();
            }

            // SelectAllWhenValueSet selects the whole text; otherwise the caret goes after the
            // last character with nothing selected.
            if (setCursorToEnd)
            {
                if (SelectAllWhenValueSet)
                {
                    SelectionStart = 0;
                    SelectionLength = Text.Length;
                }
                else
                {
                    SelectionStart = Text.Length;
                    SelectionLength = 0;
                }
            }
        }

        /// <summary>
        /// reset is true from Enter, Leave and Validating. From TextChanged it equals
        /// EvaluateOnKeyStroke. The saved background color comes back only after SetValue
        /// completes.
        /// </summary>
        private void EvaluateNumber(bool reset)
        {
            double dblTmpNumber;
            IsValidNumber = ValidateInput(Text, out dblTmpNumber);
            if (IsValidNumber)
            {
                try
                {
                    SetValue(dblTmpNumber, true, !EvaluateOnKeyStroke);

                    // Set valid Number
                    if (_backColorBeforeInvalid.HasValue)
                    {
                        BackColor = _backColorBeforeInvalid.Value;
                        _backColorBeforeInvalid = null;
                    }
                }
                catch (Exception ex)
                {
                    // Prevent exception during typing...
                }
                
            }
            else
            {
                // Invalid text returns to the stored number only when ResetInvalidValue and reset
                // are both true. The tint below is still applied when ShowInvalidNumber is set.
                if (ResetInvalidValue && reset)
                    base.Text = Value.ToString();

                // Set invalid number
                if (ShowInvalidNumber)
                {
                    if (!_backColorBeforeInvalid.HasValue)
                    {
                        _backColorBeforeInvalid = BackColor;
                    }

                    BackColor = InvalidNumberColor;
                }

            }
        }

        /// <summary>
        /// User input uses this coercing form. UpdateValue calls the non-coercing form so that an
        /// out-of-range stored Value is compared as it is.
        /// </summary>
        private bool ValidateInput(string text, out double number)
        {
            return ValidateInput(text, true, out number);
        }

        private bool ValidateInput(string text, bool coerceValues, out double number)
        {
            number = double.NaN;

            if(!_isFloatingPoint)
            {
                // Regular expression for integers
                Match m = Regex.Match(text, IsSigned ? IntegerPattern : IntegerUsignedPattern);

                if (!m.Success)
                    return false;
                else
                {
                    string digits = m.Groups["digitsBefore"].Value;
                    // MaxLength limits the number of digits, not the length of the text, because
                    // the sign is outside the group. With MaxLength 3, "-123" passes and "1234"
                    // fails.
                    if (digits.Length > MaxLength)
                    {
                        return false;
                    }
                    // Try to parse
                    double.TryParse(text, out number);
                }

            }
            else
            {
                // Regular expression for flaoting point numbers
                Match m = Regex.Match(text, IsSigned ? FloatingPattern : FloatingUnsignedPattern);
                if (!m.Success)
                    return false;
                else
                {
                    // try to parse
                    double.TryParse(text, out number);
                }
            }

            // Example with MinimumValue 0 and MaximumValue 100: "-5" becomes 0 and "250" becomes
            // 100. Only the returned number is clamped; UpdateValue rewrites the text afterwards.
            if (coerceValues)
            {
                // Check if weird things happened
                if (MinimumValue > number)
                    number = MinimumValue;

                if (MaximumValue < number)
                    number = MaximumValue;
            }

            return true;
        }

        /// <summary>
        /// Empties the text through base and leaves Value as it was, so IsValidNumber is false
        /// while the last number is still stored. The empty string then fails every pattern on its
        /// next evaluation.
        /// </summary>
        public void SetEmpty()
        {
            IsValidNumber = false;
            base.Text = "";
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
