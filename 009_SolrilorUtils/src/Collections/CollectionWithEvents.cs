/*
 * Typed wrapper over CollectionBase that reports every change through ListChanged. CollectionBase
 * calls the On...Complete hooks after an insert, remove, set or clear, and each hook forwards to
 * RaiseListChangedEvent with a ChangeType. A clear needs two steps. OnClear copies the items into
 * _clearBuffer before they go, and OnClearComplete sends that copy, because by then the inner list
 * is already empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Solrilor.Utils.Collections
{
	public class CollectionWithEvents<T> : CollectionBase
	{
		/// <summary>
		/// Filled by OnClear and read by OnClearComplete; holds the items that were present just
		/// before a clear.
		/// </summary>
		private List<T> _clearBuffer;

		#region Event

		public event EventHandler<ListChangedEventArgs<T>> ListChanged;

		private void RaiseListChangedEvent(T item, T[] items, int index, int count, ChangeType type)
		{
			// Copying the delegate to a local keeps the null check and the invoke on the same
			// handler list.
			var ev = ListChanged;
			if (ev != null)
			{
				// A null items array selects the single-item form of the event data.
				if (items == null)
				{
					ev.Invoke(this, new ListChangedEventArgs<T>(this, item, index, type));
				}
				else
				{
					ev.Invoke(this, new ListChangedEventArgs<T>(this, items, index, count, type));
				}
			}
		}

		#endregion

		#region Methods

		public void Add(T item)
		{
			List.Add(item);
		}

		public void Remove(T item)
		{
			List.Remove(item);
		}

		public T this[int index]
		{
			get { return (T)List[index]; }
		}

		protected override void OnClearComplete()
		{
			// For a clear, -1 is passed as index and count because no single position applies.
			RaiseListChangedEvent(default(T), _clearBuffer.ToArray(), -1, -1, ChangeType.ClearItems);
		}

		protected override void OnClear()
		{
			var list = new List<T>();
			// The copy must be taken here, before the base class empties the list.
			list.CopyFrom(this, 0, Count);

			_clearBuffer = list;
			
			base.OnClear();
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsert(index, value);

			RaiseListChangedEvent((T)value, null, index, -1, ChangeType.InsertItem);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);

			RaiseListChangedEvent((T)value, null, index, -1, ChangeType.RemoveItem);
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);

			RaiseListChangedEvent((T)newValue, null, index, -1, ChangeType.ChangedItem);
		}

		public int IndexOf(T item)
		{
			return List.IndexOf(item);
		}

		/// <summary>
		/// Returns default(T) when nothing matches, so for reference types a miss looks the same as
		/// a stored null.
		/// </summary>
		public T Find(Predicate<T> predicate)
		{
			foreach (T item in List)
			{

				if (predicate(item))
				{
					return item;

				}
			}
			return default(T);
		}

		/// <summary>
		/// Reports only whether a match exists at or after index; it does not return the item or
		/// its position.
		/// </summary>
		public bool FindFrom(int index, Predicate<T> predicate)
		{
			for (int i = index; i < List.Count; i++)
			{
				var item = (T)List[i];
				if (predicate(item))
				{
					return true;
				}

			}
			return false;
		}

		/// <summary>
		/// Returns a new array, so later changes to the collection do not show in it.
		/// </summary>
		public T[] GetValues()
		{
			var items = new T[List.Count];

			InnerList.CopyTo(0, items, 0, List.Count);

			return items;
		}

		#endregion
	}
}
