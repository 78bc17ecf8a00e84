/*
 * Wraps one raw value from a reader or a caller. The typed getters map DBNull to 0 or "".
 * DoubleValue and StringValue cast, so they need exactly a double or a string. IntegerValue and
 * LongValue convert instead, so a long 42 gives 42, while a long 3000000000 makes IntegerValue
 * throw OverflowException.
 */
using System;

namespace Solrilor.Sqlite
{
    [Serializable()]
    public class StorageDataType
    {
        public StorageDataType(object value)
        {
            _value = value;
        }

        private object _value;
        public object Value { get { return _value; } }

        public bool IsDouble 
        { 
            get{return _value is double;}
        }
        public double DoubleValue
        {
            get
            {
                if (_value is DBNull)
                    return 0;
                // An INTEGER column arrives as a long, so this cast throws InvalidCastException
                // for it.
                return (double)_value;
            }
        }

        public int IntegerValue
        {
            get 
            {
                if (_value is DBNull)
                    return 0;
                return Convert.ToInt32(_value);
            }
        }

        public long LongValue
        {
            get 
            {
                if (_value is DBNull)
                    return 0;
                return Convert.ToInt64(_value);
            }
        }

        public bool IsString 
        {
            get{return _value is string;}
        }

        public string StringValue
        {
            get 
            {
                if (_value is DBNull)
                    return "";
                return (string)_value;
            }
        }

        /// <summary>
        /// Both DBNull and null print as an empty string.
        /// </summary>
        public override string ToString()
        {
            if (_value is DBNull)
                return "";

            if (Value == null)
                return "";
            return Value.ToString();
        }
    }
}
