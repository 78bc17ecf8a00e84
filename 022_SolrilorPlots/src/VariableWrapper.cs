/*
 * A mutable holder for a value, an optional unit and a number-formatting mode. The two-argument
 * constructor chains to the one-argument constructor. The parameterless constructor leaves the
 * value and unit null, and NumberFormat starts at its enum default.
 */
using Solrilor.Utils;

namespace Solrilor.Plots
{
    public class VariableWrapper
    {
        private object _value;
        private string _unit;

        public VariableWrapper()
        {
        }

        public VariableWrapper(object value)
        {
            _value = value;
        }

        public VariableWrapper(object value, string unit) : this(value)
        {
            _unit = unit;
        }

        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }

        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        public NumberFormattingMode NumberFormat { get; set; }
    }
}
