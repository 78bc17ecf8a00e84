/*
 * Extension helpers for lists, dictionaries and collections: a bounds test, shifting one item left
 * or right by a step, collecting the indexes that match a predicate, converting between
 * dictionaries and ValuePair lists, and binary searches. Each BinarySearch overload with an out
 * BinarySearchResult calls a plain search of the same shape. The plain search returns either the
 * found index or the bitwise complement of the insertion point. The wrapper turns that into a
 * classification and a usable index. No method keeps state; each works only on the collection
 * passed to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace Solrilor.Utils.Collections
{
	public static class CollectionHelper
	{
		/// <summary>
		/// True only for 0 &lt;= index &lt; Count; with Count 3, indexes 0, 1 and 2 pass and -1 and
		/// 3 fail.
		/// </summary>
		public static bool WithinRange(this IList list, int index)
	{
		return index >= 0 && index < list.Count;
	}

	public static void MoveToLeft(this IList list, int index)
		{
			MoveToLeft(list, index, 1);
		}

		/// <summary>
		/// The sign of step is dropped, so a negative step still moves the item left.
		/// </summary>
		public static void MoveToLeft(this IList list, int index, int step)
		{
			step = Math.Abs(step);

			// The item is read before the range check, so index must already be valid even when
			// the move is then skipped.
			var item = list[index];

			// Avoid IndexOutOfBoundsException
			if (index - step < 0)
			{
				// A move that would land before position 0 is skipped silently and leaves the list
				// unchanged.
				return;
			}

			// Remove and then insert: for [a,b,c,d] with index 3 and step 2, removing d gives
			// [a,b,c] and inserting at 1 gives [a,d,b,c].
			list.RemoveAt(index);
			list.Insert(index - step, item);
		}

		public static void MoveToRight(this IList list, int index)
		{
			MoveToRight(list, index, 1);
		}

		/// <summary>
		/// The sign of step is dropped, so a negative step still moves the item right.
		/// </summary>
		public static void MoveToRight(this IList list, int index, int step)
		{
			step = Math.Abs(step);

			var item = list[index];

			// Avoid IndexOutOfBoundsException
			if (index + step >= list.Count)
			{
				// A move whose target is at or past Count is skipped silently and leaves the list
				// unchanged.
				return;
			}

			// Because removal shortens the list first, inserting at index + step places the item
			// at that final position; for [a,b,c,d] with index 0 and step 2 the result is
			// [b,c,a,d].
			list.RemoveAt(index);
			list.Insert(index + step, item);
		}


		/// <summary>
		/// Tracks the position by hand while enumerating, so the indexes come back in ascending
		/// order; an empty list or no match gives an empty list.
		/// </summary>
		public static List<int> FindAllIndexes<T>(this IList<T> list, Predicate<T> predicate)
			{
				var indexes = new List<int>();


				int index = 0;
				foreach (var item in list)
				{
					if (predicate(item))
					{
						indexes.Add(index);
					}

					index++;
				}


				return indexes;
			}

		/// <summary>
		/// Builds one ValuePair per key, in the order the dictionary enumerates its keys.
		/// </summary>
		public static List<ValuePair<K, V>> ToList<K, V>(this IDictionary<K, V> dictionary)
		{
			var result = new List<ValuePair<K, V>>();

			foreach (var key in dictionary.Keys)
			{
				result.Add(new ValuePair<K, V>(key, dictionary[key]));
			}

			return result;
		}

		/// <summary>
		/// Removes the key only when it is present, so an absent key is a no-op rather than an
		/// error.
		/// </summary>
		public static void TryRemove<K, V>(this IDictionary<K, V> dictionary, K key)
		{
			if (dictionary.ContainsKey(key))
			{
				dictionary.Remove(key);
			}
		}

		public static Dictionary<K, V> ConvertToDictionary<K, V>(this List<ValuePair<K, V>> list)
		{
			var dic = new Dictionary<K, V>();

			foreach (var item in list)
			{
				// Dictionary.Add throws on a duplicate key, so the list must not repeat a Value1.
				dic.Add(item.Value1, item.Value2);
			}

			return dic;
		}

		/// <summary>
		/// Counts matches in the half-open range [from, to); from 2 to 5 checks indexes 2, 3 and 4.
		/// Both bounds must be valid for the list.
		/// </summary>
		public static int Count<T>(this List<T> list, Predicate<T> predicate, int from, int to)
		{
			var count = 0;

			for (var i = from; i < to; i++)
			{
				var item = list[i];

				if (predicate(item))
				{
					count++;
				}
			}

			return count;
		}

			/// <summary>
			/// Returns a flat list that alternates key, value, key, value, so it is twice as long
			/// as the dictionary.
			/// </summary>
			public static List<object> ConvertDictionaryToList<TKey, TValue>(Dictionary<TKey, TValue> dictionary)
			{
				var result = new List<object>();

				foreach (TKey key in dictionary.Keys)
				{
					result.Add(key);
					result.Add(dictionary[key]);
				}
				return result;
			}

		public static IList<T> Clone<T>(this IList<T> list)
		{
			// Returns a new List with the same elements; reference-type elements are shared, not
			// duplicated.
			return list.ToList();
		}

            /// <summary>
            /// Overwrites the value for an existing key and adds the key otherwise, so it never
            /// throws for a duplicate key.
            /// </summary>
            public static void CreateOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
            {
                if (dictionary.ContainsKey(key))
                {
                    dictionary[key] = value;
                }
                else
                {
                    dictionary.Add(key, value);
                }
            }

			/// <summary>
			/// Classifies the plain search result. On a hit, the index is returned with Success. A
			/// complement equal to Count returns Count with BiggerThanAllElements, and one equal to
			/// 0 returns 0 with SmallerThanAllElements. Anything else returns the index just before
			/// the insertion point with Between. Searching 25 in [10,20,30] gives ~2, so the result
			/// is 1 (the 20) with Between. An empty list reports BiggerThanAllElements because
			/// Count 0 is tested first.
			/// </summary>
			public static int BinarySearch<T>(this IList<T> list, T item, IComparer<T> comparer, out BinarySearchResult result)
			{
				var index = BinarySearch(list, item, comparer);

				if (index >= 0)
				{
					result = BinarySearchResult.Success;
					return index;
				}

				var not = ~index;

				if (not == list.Count)
				{
					result = BinarySearchResult.BiggerThanAllElements;
					return not;
				}

				if (not == 0)
				{
					result = BinarySearchResult.SmallerThanAllElements;
					return not;
				}

				var biggerNot = not - 1;
				result = BinarySearchResult.Between;
				return biggerNot;
			}

			/// <summary>
			/// Expects the list to be sorted ascending by comparer. The midpoint is computed as lo
			/// + (hi - lo) / 2 so it cannot overflow. With duplicates, any matching index may be
			/// returned. On a miss, lo is the insertion point and is returned complemented.
			/// </summary>
			public static int BinarySearch<T>(this IList<T> list, T value, IComparer<T> comparer)
			{
				if (list == null)
				{
					throw new ArgumentNullException("list");
				}

				if (comparer == null)
				{
					throw new ArgumentNullException("comparer");
				}

				int lo = 0;
				int hi = list.Count - 1;
				while (lo <= hi)
				{
					int i = lo + ((hi - lo) >> 1);
					int order = comparer.Compare(list[i], value);

					if (order == 0) return i;
					if (order < 0)
					{
						lo = i + 1;
					}
					else
					{
						hi = i - 1;
					}
				}
				return ~lo;
			}

			/// <summary>
			/// Same classification as the list version, using Array.BinarySearch with the default
			/// comparer and array.Length in place of Count.
			/// </summary>
			public static int BinarySearch<T>(this T[] array, T item, out BinarySearchResult result)
			{
				var index = Array.BinarySearch(array, item);

				if (index >= 0)
				{
					result = BinarySearchResult.Success;
					return index;
				}

				var not = ~index;

				if (not == array.Length)
				{
					result = BinarySearchResult.BiggerThanAllElements;
					return not;
				}

				if (not == 0)
				{
					result = BinarySearchResult.SmallerThanAllElements;
					return not;
				}

				var biggerNot = not - 1;
				result = BinarySearchResult.Between;
				return biggerNot;
			}

			/// <summary>
			/// Same classification as the other wrappers, but searches for a key of type K compared
			/// against the list's T elements.
			/// </summary>
			public static int BinarySearch<T,K>(this IList<T> list, K item, IComparer<T, K> comparer, out BinarySearchResult result)
			{
				var index = BinarySearch(list, item, comparer);

				if (index >= 0)
				{
					result = BinarySearchResult.Success;
					return index;
				}

				var not = ~index;

				if (not == list.Count)
				{
					result = BinarySearchResult.BiggerThanAllElements;
					return not;
				}

				if (not == 0)
				{
					result = BinarySearchResult.SmallerThanAllElements;
					return not;
				}

				var biggerNot = not - 1;
				result = BinarySearchResult.Between;
				return biggerNot;
			}

			/// <summary>
			/// The same search loop as the single-type version, with the comparer comparing each
			/// element against a value of another type.
			/// </summary>
			public static int BinarySearch<T,K>(this IList<T> list, K value, IComparer<T, K> comparer)
			{
				if (list == null)
				{
					throw new ArgumentNullException("list");
				}

				if (comparer == null)
				{
					throw new ArgumentNullException("comparer");
				}

				int lo = 0;
				int hi = list.Count - 1;
				while (lo <= hi)
				{
					int i = lo + ((hi - lo) >> 1);
					int order = comparer.Compare(list[i], value);

					if (order == 0) return i;
					if (order < 0)
					{
						lo = i + 1;
					}
					else
					{
						hi = i - 1;
					}
				}
				return ~lo;
			}

			/// <summary>
			/// Adds the elements one by one in enumeration order.
			/// </summary>
			public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> elements)
			{
				foreach (var item in elements)
				{
					collection.Add(item);
				}
			}

		
	}
}
