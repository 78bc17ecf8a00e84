using System;
using System.Collections;
using System.Collections.Generic;

namespace Solrilor.Utils
{
    // ***************************************************************************
    /// <summary>
    /// This is a generic Set class for .NET.  This class has most of the
    /// functions defined in the java.util.Set interface.
    /// </summary>
    [Serializable]
    public partial class Set<T> : ICollection<T>, IEquatable<Set<T>>
    {
        /// <summary>
        /// Values of the dictionary are not used; one shared instance fills every slot.
        /// </summary>
        private static Dummy dummy;
        private Dictionary<T, Dummy> data;

        /// <summary>
        /// Static constructor
        /// </summary>
        static Set()
        {
            dummy = new Dummy();
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public Set()
        {
            data = new Dictionary<T, Dummy>();
        }

        /// <summary>
        /// Specifies a comparer to be used in the internal Dictionary
        /// </summary>
        /// <param name="comparer">The comparer specification to use</param>
        public Set(IEqualityComparer<T> comparer)
        {
            // The comparer decides what counts as equal here, but the set algebra results are made
            // with the default comparer.
            data = new Dictionary<T, Dummy>(comparer);
        }

        /// <summary>
        /// Specifies an initial capacity for the internal dictionary
        /// </summary>
        /// <param name="capacity">The initial capacity</param>
        public Set(int capacity)
        {
            data = new Dictionary<T, Dummy>(capacity);
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="collection">A collection to copy elements from</param>
        public Set(IEnumerable<T> collection)
        {
            data = new Dictionary<T, Dummy>();
            this.AddRange(collection);
        }

        /// <summary>
        /// Returns the current number of elements in the set.
        /// </summary>
        public int Count
        {
            get
            {
                return data.Count;
            }
        }

        /// <summary>
        /// Adds an element to the set
        /// </summary>
        /// <param name="element">The element to add</param>
        public void Add(T element)
        {
            // Null elements are rejected; on a value type T this check never fires.
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            // Setting by index, not Add, means a duplicate is ignored rather than throwing.
            data[element] = dummy;
        }

        /// <summary>
        /// Adds all the elements in the provided collection to this set
        /// </summary>
        /// <param name="elements">The collection containing the elements</param>
        public void AddRange(IEnumerable<T> elements)
        {
            if (elements == null)
            {
                throw new ArgumentNullException("element");
            }
            foreach (T element in elements)
            {
                Add(element);
            }
        }

        /// <summary>
        /// Removes the element from the set, if it is present.
        /// </summary>
        /// <param name="element">The element to remove</param>
        /// <returns>true if the set contained the element</returns>
        public bool Remove(T element)
        {
            return data.Remove(element);
        }

        /// <summary>
        /// Clears the set from all elements.
        /// </summary>
        public void Clear()
        {
            data.Clear();
        }

        /// <summary>
        /// Checks if the set contains a specific element
        /// </summary>
        /// <param name="element">The element to check for</param>
        /// <returns>true of the element is contained in the set</returns>
        public bool Contains(T element)
        {
            return data.ContainsKey(element);
        }

        /// <summary>
        /// Copys the set to an Array
        /// </summary>
        /// <param name="array">This is the destination array.</param>
        public void CopyTo(T[] array, int index)
        {
            data.Keys.CopyTo(array, index);
        }

        /// <summary>
        /// Makes a copy of the current Set to an array. It is an O(n)
        /// operation where n is the number of elements in the set.
        /// </summary>
        /// <returns></returns>
        public T[] ToArray()
        {
            T[] array = new T[Count];

            data.Keys.CopyTo(array, 0);

            return array;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Enumeration order follows the dictionary and is not defined; changing the set while
            // enumerating throws.
            return data.Keys.GetEnumerator();
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public static Set<T> Union(Set<T> first, Set<T> second)
        {
            if (first == null) { throw new ArgumentNullException("first"); }
            if (second == null) { throw new ArgumentNullException("second"); }

            // The result uses the default comparer even if first was built with another one.
            Set<T> tempSet = new Set<T>(first);
            tempSet.AddRange(second);
            return tempSet;
        }

        public static Set<T> Intersection(Set<T> first, Set<T> second)
        {
            if (first == null) { throw new ArgumentNullException("first"); }
            if (second == null) { throw new ArgumentNullException("second"); }

            Set<T> tempSet = new Set<T>();
            foreach (T element in first)
            {
                if (second.Contains(element))
                {
                    tempSet.Add(element);
                }
            }
            return tempSet;
        }

        public static Set<T> Difference(Set<T> first, Set<T> second)
        {
            if (first == null) { throw new ArgumentNullException("first"); }
            if (second == null) { throw new ArgumentNullException("second"); }

            Set<T> tempSet = new Set<T>();
            foreach (T element in first)
            {
                if (!second.Contains(element))
                {
                    tempSet.Add(element);
                }
            }
            return tempSet;
        }

        public static Set<T> SymmetricDifference(Set<T> first, Set<T> second)
        {
            if (first == null) { throw new ArgumentNullException("first"); }
            if (second == null) { throw new ArgumentNullException("second"); }

            Set<T> tempSet = new Set<T>();
            foreach (T element in first)
            {
                if (!second.Contains(element))
                {
                    tempSet.Add(element);
                }
            }
            foreach (T element in second)
            {
                if (!first.Contains(element))
                {
                    tempSet.Add(element);
                }
            }
            return tempSet;
        }

        public static bool IsSubset(Set<T> first, Set<T> second)
        {
            if (first == null) { throw new ArgumentNullException("first"); }
            if (second == null) { throw new ArgumentNullException("second"); }

            foreach (T element in first)
            {
                if (!second.Contains(element))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsProperSubset(Set<T> first, Set<T> second)
        {
            if (first == null) { throw new ArgumentNullException("first"); }
            if (second == null) { throw new ArgumentNullException("second"); }

            // Count is compared first, so equal sets are never proper subsets.
            return first.Count < second.Count && IsSubset(first, second);
        }

        public static bool IsProperSuperset(Set<T> first, Set<T> second)
        {
            return IsProperSubset(second, first);
        }

        public static bool IsSuperset(Set<T> first, Set<T> second)
        {
            return IsSubset(second, first);
        }

        public static Set<T> operator |(Set<T> first, Set<T> second)
        {
            return Union(first, second);
        }

        public static Set<T> operator &(Set<T> first, Set<T> second)
        {
            return Intersection(first, second);
        }

        public static Set<T> operator -(Set<T> first, Set<T> second)
        {
            return Difference(first, second);
        }

        public static Set<T> operator ^(Set<T> first, Set<T> second)
        {
            return SymmetricDifference(first, second);
        }

        public static bool operator <=(Set<T> first, Set<T> second)
        {
            return IsSubset(first, second);
        }

        public static bool operator <(Set<T> first, Set<T> second)
        {
            return IsProperSubset(first, second);
        }

        public static bool operator >(Set<T> first, Set<T> second)
        {
            return IsProperSuperset(first, second);
        }

        public static bool operator >=(Set<T> first, Set<T> second)
        {
            return IsSuperset(first, second);
        }

        /// <summary>
        /// Null on both sides counts as equal; null against a set does not.
        /// </summary>
        public static bool operator ==(Set<T> lhs, Set<T> rhs)
        {
            if ((object)lhs == null)
            {
                return (object)rhs == null;
            }
            return lhs.Equals(rhs);
        }

        public static bool operator !=(Set<T> lhs, Set<T> rhs)
        {
            return !(lhs == rhs);
        }

        public override int GetHashCode()
        {
            // XOR of element hashes does not depend on order, so equal sets give equal hashes; an
            // empty set gives 0.
            int hash = 0;
            foreach (T element in this)
            {
                hash ^= element.GetHashCode();
            }
            return hash;
        }

        public bool Equals(Set<T> other)
        {
            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            if (other == null)
            {
                return false;
            }
            // Equal count plus subset means the same elements, given both sets use the same
            // equality.
            return this.Count == other.Count && this <= other;
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return false;
            }
            Set<T> otherSet = other as Set<T>;
            if (otherSet == null)
            {
                return false;
            }
            return this.Equals(otherSet);
        }
    }
}
