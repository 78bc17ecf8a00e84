/*
 * Holds two values of independent types, each readable and settable through its own property.
 */
namespace Solrilor.Utils.Collections
{
    public class ValuePair<T, K>
    {
        private T _value1;
        private K _value2;

        /// <summary>
        /// Leaves both values at their type defaults until the properties are set.
        /// </summary>
        public ValuePair()
        {
        }

        public ValuePair(T value1, K value2)
        {
            Value1 = value1;
            Value2 = value2;
        }

        public T Value1
        {
            get
            {
                return _value1;
            }
            set
            {
                _value1 = value;
            }
        }

        public K Value2
        {
            get
            {
                return _value2;
            }
            set
            {
                _value2 = value;
            }
        }
    }
}
