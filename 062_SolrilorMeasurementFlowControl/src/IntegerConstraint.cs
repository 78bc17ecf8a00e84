/*
 * Accepts text holding an optionally negative decimal integer that fits in Int32, supplies a
 * whole-number entry control, and turns valid text into a boxed int. Control stays null until
 * CreateControl runs, and DisposeControl disposes the control and clears it.
 */
using System;
using System.Text.RegularExpressions;
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;
using System.Windows.Forms;

namespace Solrilor.MeasurementFlowControl
{
    public class IntegerConstraint : Constraint
    {
        private IConstraintControl _control;
        /// <summary>
        /// Only an optional leading minus and digits may appear, so "+5", " 5" and "5.0" fail even
        /// though Int32.TryParse alone would accept some of them; in .NET, \d also matches
        /// non-ASCII Unicode digits.
        /// </summary>
        private Regex _regex = new Regex(@"^[-]?\d+$");

        public IntegerConstraint(string name)
            : base(name)
        {
        }

        public override IConstraintControl Control
        {
            get { return _control; }
        }

        public override IConstraintControl CreateControl(TableLayoutPanel table, int rowIdx, int colIdx)
        {
            _control = new NumberConstraintControl();
            ((NumberConstraintControl)_control).NumericTextbox.IsFloatingPoint = false;

            return this.Control;
        }

        public override void DisposeControl()
        {
            ((System.Windows.Forms.Control)this.Control).Dispose();
            _control = null;
        }

        public override bool Validate(string value, bool isOptional)
        {
            // versuche value in int zu konvertieren.
            Match m = _regex.Match(value);
            int parsed;
            // The regex checks the form and TryParse checks the range: "2147483648" matches the
            // pattern but fails TryParse.
            return m.Success && Int32.TryParse(value, out parsed);
        }

        public override bool Validate(string value, bool isOptional, out object result)
        {
            if (Validate(value, isOptional))
            {
                // Validate rejects digit strings beyond the Int32 range, so Parse does not
                // throw OverflowException here.
                result = Int32.Parse(value);
                return true;
            }

            result = null;
            return false;
        }
    }
}
