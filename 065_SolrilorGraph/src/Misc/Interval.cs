/*
 * Immutable pair of a first and a last value of any type, compared member by member with Equals.
 */
using System;

namespace Solrilor.Graph.Misc
{
    public struct Interval<T>
    {
        private T _first;
        private T _last;

        /// <summary>
        /// No ordering between first and last is checked.
        /// </summary>
        public Interval(T first, T last)
        {
            _first = first;
            _last = last;
        }

        public T First
        {
            get
            {
                return _first;
            }
        }

        public T Last
        {
            get
            {
                return _last;
            }
        }

        public override int GetHashCode()
        {
            // Order matters: for int values 1 and 2 the hash is 1 + 29 * 2 = 59, while 2 and 1
            // give 2 + 29 * 1 = 31.
            return _first.GetHashCode() + 29 * _last.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is Interval<T>))
                return false;
            // Delegates to the == operator, so both comparisons always give the same answer.
            return (this == ((Interval<T>)obj));
        }

        public static bool operator ==(Interval<T> lhs, Interval<T> rhs) // now if you want to use the == operator to compare two of your objects then you have to define such an operator.
        {
            if (!lhs._first.Equals(rhs._first))
                return false;
            if (!lhs._last.Equals(rhs._last))
                return false;
            return true;
        }

        public static bool operator !=(Interval<T> lhs, Interval<T> rhs)
        {
            return !(lhs == rhs);
        }
    }
}
