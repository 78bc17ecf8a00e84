/*
 * Holds one parsed argument as a property name and a raw string value, both fixed at construction,
 * and gives typed views of the value that return a fallback instead of throwing.
 */
using System;

namespace Solrilor.Utils.Parser
{
    public class Argument
    {
        public Argument()
        {
        }

        public Argument(string property, string value)
        {
            Property = property;
            Value = value;
        }

        private string _property;
        public string Property
        {
            get
            {
                return _property;
            }
            private set
            {
                _property = value;
            }
        }

        private string _value;
        public string Value
        {
            get
            {
                return _value;
            }
            private set
            {
                _value = value;
            }
        }

        public double DoubleValue
        {
            get
            {
                double val;
                // double.TryParse uses the current culture, so whether "1.5" or "1,5" parses
                // depends on it; failure gives NaN.
                if (double.TryParse(this.Value, out val))
                    return val;
                return double.NaN;
            }
        }

        public int IntValue
        {
            get
            {
                int val;
                if (int.TryParse(this.Value, out val))
                    return val;
                // Int32.MaxValue marks a failed parse, so a value of exactly 2147483647 cannot be
                // told apart from one.
                return Int32.MaxValue;
            }
        }

        public bool BoolValue
        {
            get
            {
                bool val;
                // Only "true" or "false", in any case, parse; "yes" or "1" give false.
                if (bool.TryParse(this.Value, out val))
                    return val;
                return false;
            }
        }

        public Boolean EqualsPropOIC(string compareString)
        {
            // Null and empty count as equal on both sides; otherwise case is ignored, e.g. "Port"
            // matches "PORT".
            if (String.IsNullOrEmpty(Property) && String.IsNullOrEmpty(compareString))
                return true;
            else
                return Property.Equals(compareString, StringComparison.OrdinalIgnoreCase);
        }
    }
}
