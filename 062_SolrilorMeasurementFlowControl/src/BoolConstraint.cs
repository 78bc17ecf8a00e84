/*
 * Describes a true/false sequence argument: it builds a BooleanConstraintControl for the editor
 * and accepts only the text "true" or "false", parsed into a bool.
 */
using System;
using System.Windows.Forms;
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;

namespace Solrilor.MeasurementFlowControl
{
    public class BoolConstraint : Constraint
    {
        private IConstraintControl _control;

        public BoolConstraint(string name) : base(name)
        {
        }

        public override IConstraintControl Control
        {
            get { return _control; }
        }

        public override IConstraintControl CreateControl(TableLayoutPanel table, int rowIdx, int colIdx)
        {
            _control = new BooleanConstraintControl();
            return Control;
        }

        /// <summary>
        /// Expects CreateControl to have run first; otherwise Control is null and Dispose on the
        /// cast result throws.
        /// </summary>
        public override void DisposeControl()
        {
            ((System.Windows.Forms.Control)Control).Dispose();
            _control = null;
        }

        /// <summary>
        /// Case is ignored, so "TRUE" and "False" pass, while "1" or " true" fail; isOptional has
        /// no effect here.
        /// </summary>
        public override bool Validate(string value, bool isOptional)
        {
            return value.Equals("false", StringComparison.OrdinalIgnoreCase) || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        public override bool Validate(string value, bool isOptional, out object result)
        {
            if (Validate(value, isOptional))
            {
                // bool.Parse also ignores case, so every string accepted above parses without
                // error.
                result = bool.Parse(value);
                return true;
            }

            result = null;
            return false;
        }
    }
}
