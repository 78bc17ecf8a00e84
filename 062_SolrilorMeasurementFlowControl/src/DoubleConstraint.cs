/*
 * Checks that a text value parses as a double inside an inclusive range, and supplies a
 * floating-point number entry control for it. Control stays null until CreateControl runs, and
 * DisposeControl disposes the control and clears the reference. The two-argument Validate gates
 * the three-argument one, which then parses the same text into a boxed double.
 */
using System;
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;
using System.Windows.Forms;

namespace Solrilor.MeasurementFlowControl
{
    public class DoubleConstraint : Constraint
    {
        private IConstraintControl _control;
        /// <summary>
        /// The defaults cover the full double range, so when no range is given only parsing limits
        /// the value.
        /// </summary>
        private double _minRange = Double.MinValue;
        private double _maxRange = Double.MaxValue;

        public DoubleConstraint(string name)
            : base(name)
        {
        }

        public DoubleConstraint(string name, double minRange, double maxRange)
            : this(name)
        {
            // If minRange is greater than maxRange, no value can pass Validate.
            this.MinRange = minRange;
            this.MaxRange = maxRange;
        }

        public double MaxRange
        {
            get { return _maxRange; }
            set { _maxRange = value; }
        }

        public double MinRange
        {
            get { return _minRange; }
            set { _minRange = value; }
        }

        public override IConstraintControl Control
        {
            get { return _control; }
        }

        public override IConstraintControl CreateControl(TableLayoutPanel table, int rowIdx, int colIdx)
        {
            _control = new NumberConstraintControl();
            NumberConstraintControl control = (NumberConstraintControl)_control;
            control.NumericTextbox.IsFloatingPoint = true;

            return this.Control;
        }

        public override void DisposeControl()
        {
            ((System.Windows.Forms.Control)this.Control).Dispose();
            _control = null;
        }

        public override bool Validate(string value, bool isOptional)
        {
            double d;

            // versuche value in Double zu konvertieren.
            if (Double.TryParse(value, out d))
            {
                // Both bounds are inclusive: with range 0 to 10, "10" passes and "10.5" fails.
                if (MinRange <= d && d <= MaxRange)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        public override bool Validate(string value, bool isOptional, out object result)
        {
            if (Validate(value, isOptional))
            {
                // Parse cannot throw here because Validate has just parsed the same text
                // successfully.
                result = double.Parse(value);
                return true;
            }

            result = null;
            return false;
        }
    }
}
