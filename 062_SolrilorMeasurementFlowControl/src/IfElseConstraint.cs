/*
 * Constraint whose two Validate overloads accept any input. It creates an IfElseConstraintControl
 * when CreateControl is called, and its string form comes from ConstraintHelper.GetValue applied
 * to the argument.
 */
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;
using System.Windows.Forms;

namespace Solrilor.MeasurementFlowControl
{
    public class IfElseConstraint : Constraint
    {
        private IConstraintControl _control;

        public IfElseConstraint(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Every string passes, including null or empty, whatever isOptional is.
        /// </summary>
        public override bool Validate(string value, bool isOptional)
        {
            return true;
        }

        public override IConstraintControl Control
        {
            get { return _control; }
        }

        public override IConstraintControl CreateControl(TableLayoutPanel table, int rowIdx, int colIdx)
        {
            _control = new IfElseConstraintControl();
            return _control;
        }

        public override void DisposeControl()
        {
            ((System.Windows.Forms.Control)_control).Dispose();
        }

        public override bool Validate(object data, bool isOptional)
        {
            return true;
        }

        public override string GetStringRepresantation(SequenceArgument arg)
        {
            return ConstraintHelper.GetValue(arg);
        }
    }
}
