/*
 * Abstract base for the rules attached to a sequence argument: each subclass creates and disposes
 * its own editor control and checks text input. The base Validate overloads reject everything, and
 * GetStringRepresantation falls back to the argument's ToString. A subclass therefore accepts
 * input only through the overloads it overrides.
 */
using System.Windows.Forms;
using Solrilor.MeasurementFlowControl.UserInterface.Constraints;

namespace Solrilor.MeasurementFlowControl
{
    public abstract class Constraint
    {
        string _name;

        public abstract IConstraintControl Control
        {
            get;
        }

        public Constraint()
        {
            
        }

        public Constraint(string name)
        {
            this.Name = name;
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
            }
        }

        public abstract IConstraintControl CreateControl(TableLayoutPanel layoutPanel, int rowIdx, int colIdx);

        public abstract void DisposeControl();

        public virtual bool Validate(object data, bool isOptional)
        {
            return false;
        }

        public virtual bool Validate(string value, bool isOptional)
        {
            return false;
        }

        /// <summary>
        /// On success result holds the parsed value; the base sets it to null and returns false.
        /// </summary>
        public virtual bool Validate(string value, bool isOptional, out object result)
        {
            result = null;
            return false;
        }

        public virtual string GetStringRepresantation(SequenceArgument arg)
        {
            return arg.ToString();
        }
    }
}
