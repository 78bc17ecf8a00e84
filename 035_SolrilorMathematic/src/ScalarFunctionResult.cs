/*
 * Holds the outcome of a scalar function: a value with an optional unit, or an error. The value is
 * usually a double or a string. Implicit conversions let code return a double, a string or a
 * ScalarFunctionError directly wherever a result is expected, and HasError tells the cases apart.
 */
namespace Solrilor.Mathematic
{
    public class ScalarFunctionResult
    {
        private object _value;
        private string _unit;
        private object _UserData;
        private ScalarFunctionError _error;
        public ScalarFunctionResult(object value)
        {
            _value = value;
            _error = null;
        }
        public ScalarFunctionResult(object value, string unit)
            : this(value)
        {
            _unit = unit;
        }
        public ScalarFunctionResult(double value)
            : this((object)value)
        {
        }
        public ScalarFunctionResult(double value, string unit)
            : this((object)value, unit)
        {
        }
        public ScalarFunctionResult(string text)
            : this((object)text)
        {
        }
        /// <summary>
        /// The value is set to NaN, so IsDouble is true and DoubleValue returns NaN even for an
        /// error result; check HasError first.
        /// </summary>
        public ScalarFunctionResult(ScalarFunctionError error)
        {
            _value = double.NaN;
            _error = error;
        }
        public double DoubleValue
        {
            get
            {
                // Unboxing throws InvalidCastException when the value is not a double, for example
                // a string, so check IsDouble first.
                return (double)_value;
            }
        }
        public string StringValue
        {
            get
            {
                // The cast throws InvalidCastException when the value is a boxed double, so check
                // IsString first.
                return (string)_value;
            }
        }
        public bool IsDouble
        {
            get
            {
                return _value is double;
            }
        }
        public bool IsString
        {
            get
            {
                return _value is string;
            }
        }
        public object Value
        {
            get
            {
                return _value;
            }
        }
        public string Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                _unit = value;
            }
        }
        public ScalarFunctionError Error
        {
            get
            {
                return _error;
            }
        }
        public bool HasError
        {
            get
            {
                return Error != null;
            }
        }
        /// <summary>
        /// Free slot for the caller's data; nothing here reads it.
        /// </summary>
        public object UserData
        {
            get
            {
                return _UserData;
            }
            set
            {
                _UserData = value;
            }
        }
        /// <summary>
        /// The error message takes priority; otherwise the value must not be null, because calling
        /// ToString on it would throw.
        /// </summary>
        public override string ToString()
        {
            if (_error != null)
            {
                return _error.ToString();
            }
            return _value.ToString();
        }
        public static implicit operator ScalarFunctionResult(double value)
        {
            return new ScalarFunctionResult(value);
        }
        public static implicit operator ScalarFunctionResult(ScalarFunctionError error)
        {
            return new ScalarFunctionResult(error);
        }
        public static implicit operator ScalarFunctionResult(string text)
        {
            return new ScalarFunctionResult(text);
        }
    }
}
