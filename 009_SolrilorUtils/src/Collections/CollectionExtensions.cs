using System;
using System.Collections;
using System.Collections.Generic;

namespace Solrilor.Utils.Collections
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// A null list gives default(T), the same result as when no item matches, so the two cases
        /// cannot be told apart.
        /// </summary>
        public static T Find<T>(this IList<T> list, Predicate<T> predicate)
        {
            if (list == null)
                return default(T);

            for (int i = 0; i < list.Count; i++)
            {
                T item = list[i];
                if (predicate(item))
                    return item;
            }

            return default(T);
        }

        /// <summary>
        /// Copies source[startIndex] through source[startIndex + count - 1] onto the end of target.
        /// An out-of-range index throws part way through, leaving the items added so far in place.
        /// </summary>
        public static void CopyFrom<T>(this IList<T> target, IList<T> source, int startIndex, int count)
        {
            for (int i = startIndex; i < startIndex + count; i++)
            {
                target.Add(source[i]);
            }
        }

        public static void CopyFrom(this IList target, IList source, int startIndex, int count)
        {
            for (int i = startIndex; i < startIndex + count; i++)
            {
                target.Add(source[i]);
            }
        }

        public static void CopyFrom<TKey, TValue>(this Dictionary<TKey, TValue> target, Dictionary<TKey, TValue> source, int startIndex, int count)
        {
            // All keys are copied into the array, then the keys read from source starting at
            // position startIndex are added. For example, count 3 with startIndex 0 takes the
            // first three keys. A range past the end of the source throws part way through,
            // leaving the entries added so far in place.
            TKey[] realKeys = new TKey[source.Count];
            source.Keys.CopyTo(realKeys, 0);

            for (int i = startIndex; i < startIndex + count; i++)
            {
                target.Add(realKeys[i], source[realKeys[i]]);
            }
        }

        /// <summary>
        /// Throws if fromKey is missing. If toKey already exists, its value is replaced.
        /// </summary>
        public static void RenameKey<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey fromKey, TKey toKey)
        {
            TValue value = dic[fromKey];
            dic.Remove(fromKey);
            dic[toKey] = value;
        }
    }
}
