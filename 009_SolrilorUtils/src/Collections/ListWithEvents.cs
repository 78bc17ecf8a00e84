/*
 * Wraps a List<T>, raising events around each change and optionally filtering what is added. Most
 * change methods run the same order: RaiseListBeforeChangedEvent, whose handlers can cancel, then
 * RaiseListIsChangingEvent, the change on the inner list and RaiseListChangedEvent. Adds, inserts
 * and replacements then resort when Sorter is set. ListIsChanging, ListChanged and
 * BeforeListChanged always reach their handlers, while the Suspendable events are held back while
 * SuspendEvents calls are outstanding. Each held-back raise records its arguments, and
 * ResumeEvents can replay the last one. Add, Insert and range adds drop items that fail the null,
 * duplicate or same-type settings, raising no event for them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Solrilor.Utils.Events;

namespace Solrilor.Utils.Collections
{
	[Serializable]
	[DebuggerDisplay("Count = {Count}")]
	[DebuggerTypeProxy(typeof(CollectionDebugView<>))]
	public class ListWithEvents<T> : IList<T>, IList, IReadOnlyList<T>, ISuspendEvents
	{
		#region Events
/// <summary>
/// The three Suspendable events fire only when not suspended; the other three fire on every change
/// whatever the suspension state.
/// </summary>
[field: NonSerialized]
	public event EventHandler<ListChangedEventArgs<T>> SuspendableListIsChanging;
	[field: NonSerialized]
	public event EventHandler<ListChangedEventArgs<T>> SuspendableListChanged;
		/// <summary>
		/// This event is for windows applications.
		/// </summary>
		[field:NonSerialized]
		public event EventHandler<ListChangedEventArgs<T>> ListChanged;
	[field: NonSerialized]
	public event EventHandler<ListChangedEventArgs<T>> ListIsChanging;
	[field: NonSerialized]
	public event EventHandler<ListChangedEventArgs<T>> SuspendableBeforeListChanged;
		[field:NonSerialized]
		public event EventHandler<ListChangedEventArgs<T>> BeforeListChanged;


		#endregion



		#region Fields

		/// <summary>
		/// Set directly, but CanNotAddSameObject also reads as true whenever
		/// CheckIfSameObjectDelegate is set.
		/// </summary>
		private bool _canNotAddSameObject;

		private bool _mustBeSameType;

		/// <summary>
		/// Nesting depth of SuspendEvents calls; Suspended is true while it is above zero.
		/// </summary>
		private int _suspendEventCount;

		/// <summary>
		/// The _lastRecorded fields hold the arguments of the most recent raise made while
		/// suspended, each raise overwriting the last. The values -1 and ChangeType.None mean
		/// nothing is recorded.
		/// </summary>
		private ChangeType _lastRecordedChangeType;
		private T _lastRecordedItem;
		private T[] _lastRecordedItems;
		private int _lastRecordedIndex = -1;
		private int _lastRecordedCount = -1;

		/// <summary>
		/// When set, the inner list is resorted after each add, insert and replacement, so the
		/// index reported in an event may no longer be where the item ends up.
		/// </summary>
		private IComparer<T> _sorter = null;

		/// <summary>
		/// Created on first use by ICollection.SyncRoot.
		/// </summary>
		private object _syncRoot;

		private Func<T, T, bool> _checkIfSameObjectDelegate;
		#endregion



		#region Private Properties

		private ChangeType LastRecordedChangeType
		{
			get { return _lastRecordedChangeType; }
			set { _lastRecordedChangeType = value; }
		}

		private T LastRecordedItem
		{
			get { return _lastRecordedItem; }
			set { _lastRecordedItem = value; }
		}

		private T[] LastRecordedItems
		{
			get { return _lastRecordedItems; }
			set { _lastRecordedItems = value; }
		}

		private int LastRecordedIndex
		{
			get { return _lastRecordedIndex; }
			set { _lastRecordedIndex = value; }
		}

		private int LastRecordedCount
		{
			get { return _lastRecordedCount; }
			set { _lastRecordedCount = value; }
		}

		private List<T> _internalList = new List<T>();

		/// <summary>
		/// -1 means no earlier position; a move sets it to the item's index before the move.
		/// </summary>
		private int LastRecordedIndexBefore { get; set; } = -1;
		#endregion



		#region Public Properties

		public T this[int index]
		{
			get { return _internalList[index]; }
			// Handlers get count -1 for a single item, and a cancel leaves the element untouched.
			// The index must be in range, or the inner list throws after the before and
			// is-changing events have already fired.
			set
			{
				var beforeEvent = RaiseListBeforeChangedEvent(value, null, index, -1, ChangeType.ChangedItem);
				if (beforeEvent) return;

				RaiseListIsChangingEvent(value, null, index, -1, ChangeType.ChangedItem);

				_internalList[index] = value;
				RaiseListChangedEvent(value, null, index, -1, ChangeType.ChangedItem);

				if (Sorter != null)
				{
					_internalList.Sort(Sorter);
				}
			}
		}
		/// <summary>
		/// A value that is not a T is ignored without an error.
		/// </summary>
		object IList.this[int index]
		{
			get { return this[index]; }
			set
			{
				if (value is T == true)
				{
					var casted = (T)value;
					this[index] = casted;
				}
			}
		}

		public int Count
		{
			get { return _internalList.Count; }
		}

		bool ICollection<T>.IsReadOnly
		{
			get { return false; }
		}
		bool IList.IsReadOnly
		{
			get { return false; }
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get
			{
				if (this._syncRoot == null)
				{
					// CompareExchange stores the new object only if the field is still null, so
					// two threads reading at once end up with the same lock object.
					System.Threading.Interlocked.CompareExchange(ref this._syncRoot, new object { }, null);
				}

				return this._syncRoot;
			}
		}

		public IComparer<T> Sorter
		{
			get { return _sorter; }
			// Setting a comparer sorts the current items at once, without events; setting null
			// keeps the current order.
			set { _sorter = value; if (_sorter != null) _internalList.Sort(_sorter); }
		}

		public bool CanNotAddSameObject
		{
			get {
				// A set delegate turns duplicate filtering on even when the flag is false.
				if (CheckIfSameObjectDelegate != null) return true;
				return _canNotAddSameObject;
			}
			set { _canNotAddSameObject = value; }
		}

		/// <summary>
		/// if item == item; then true,
		/// else; false.
		/// </summary>
		public Func<T, T, bool> CheckIfSameObjectDelegate
		{
			get { return _checkIfSameObjectDelegate; }
			set { _checkIfSameObjectDelegate = value; }
		}

		/// <summary>
		/// True by default, so null items are accepted unless this is turned off.
		/// </summary>
		private bool _canAddNullObject = true;

		public bool CanAddNullObject
		{
			get { return _canAddNullObject; }
			set { _canAddNullObject = value; }
		}

	
		/// <summary>
		/// Requires an exact runtime type match with the first element; a derived type counts as
		/// different.
		/// </summary>
		public bool MustBeSameType
		{
			get { return _mustBeSameType; }
			set { _mustBeSameType = value; }
		}
		#endregion



		#region Ctor
		public ListWithEvents()
		{

		}

		public ListWithEvents(bool mustBeSameType)
		{
			this.MustBeSameType = mustBeSameType;
		}

		public ListWithEvents(IEnumerable<T> enumerable)
		{
			this.AddRange(enumerable);
		}

		/// <summary>
		/// Sorter is set first so the added items are sorted once the range is in.
		/// </summary>
		public ListWithEvents(IEnumerable<T> enumerable, IComparer<T> sorter)
		{
			this.Sorter = sorter;
			this.AddRange(enumerable);
		}
		#endregion



		#region RaiseXXXXXEvent methods

		/// <summary>
		/// Raised at the end of every ResumeEvents call that finds events suspended, after any
		/// replay, even when the count is still above zero.
		/// </summary>
		public event EventHandler EventsResumed;
		private void RaiseEventsResumedEvent()
		{
			var tmpEvent = EventsResumed;
			if (tmpEvent != null)
			{
				tmpEvent(this, EventArgs.Empty);
			}
		}



		private void RaiseListIsChangingEvent(T item, T[] items, int index, int count, ChangeType type)
		{
			RaiseListIsChangingEvent(item, items, -1, index, count, type);
		}
		private void RaiseListIsChangingEvent(T item, T[] items, int indexBefore, int index, int count, ChangeType type)
		{
			var tmpEvent = this.ListIsChanging;
			if (tmpEvent != null)
			{
				tmpEvent(this, new ListChangedEventArgs<T>(this, item, items, indexBefore, index, count, type));
			}

			// ListIsChanging has already reached its handlers above; only the suspendable event is
			// held back.
			if (_suspendEventCount > 0)
			{
				SetLastRecordedEvent(item, items, indexBefore, index, count, type);
				return;
			}

			var tmpEvent2 = this.SuspendableListIsChanging;
			if (tmpEvent2 != null)
			{
				tmpEvent2(this, new ListChangedEventArgs<T>(this, item, items, indexBefore, index, count, type));
			}
		}

		private void RaiseListChangedEvent(T item, T[] items, int index, int count, ChangeType type)
		{
			RaiseListChangedEvent(item, items, -1, index, count, type);
		}
		private void RaiseListChangedEvent(T item, T[] items, int indexBefore, int index, int count, ChangeType type)
		{
			var tmpEvent = this.ListChanged;
			if (tmpEvent != null)
			{
				tmpEvent(this, new ListChangedEventArgs<T>(this, item, items, indexBefore, index, count, type));
			}

			if (_suspendEventCount > 0)
			{
				SetLastRecordedEvent(item, items, indexBefore, index, count, type);
				return;
			}

			var tmpEvent2 = this.SuspendableListChanged;
			if (tmpEvent2 != null)
			{
				tmpEvent2(this, new ListChangedEventArgs<T>(this, item, items, indexBefore, index, count, type));
			}
		}



		/// <summary>
		/// Returns true when a handler cancelled. BeforeListChanged is asked first, and a cancel
		/// there skips the suspendable event. While suspended only BeforeListChanged can cancel,
		/// and the call is recorded with index as both the before and current position. The args
		/// built here leave IndexBefore at 0.
		/// </summary>
		private bool RaiseListBeforeChangedEvent(T item, T[] items,
			int index, int count, ChangeType type)
		{
			var tmpEvent1 = this.BeforeListChanged;
			if (tmpEvent1 != null)
			{
				var args = new ListChangedEventArgs<T>(this, item, items, index, count, type);
				tmpEvent1(this, args);

				if (args.Cancel == true)
				{
					return args.Cancel;
				}
			}

			if (_suspendEventCount > 0)
			{
				SetLastRecordedEvent(item, items, index, index, count, type);
				return false;
			}

			var tmpEvent2 = this.SuspendableBeforeListChanged;
			if (tmpEvent2 != null)
			{
				var args = new ListChangedEventArgs<T>(this, item, items, index, count, type);
				tmpEvent2(this, args);
				return args.Cancel;
			}

			return false;
		}
		/// <summary>
		/// Overwrites the whole record, so after a suspended change the record holds the arguments
		/// of the changed event, the last one raised.
		/// </summary>
		private void SetLastRecordedEvent(T lastRecordedItem, T[] lastRecordedItems,
			int lastRecordedIndexBefore, int lastRecordedIndex, int lastRecordedCount, ChangeType lastRecordedChangeType)
		{
			LastRecordedItem = lastRecordedItem;
			LastRecordedItems = lastRecordedItems;
			LastRecordedIndexBefore = lastRecordedIndexBefore;
			LastRecordedIndex = lastRecordedIndex;
			LastRecordedCount = lastRecordedCount;
			LastRecordedChangeType = lastRecordedChangeType;
		}
		#endregion



		#region ICollection<T> methods

		/// <summary>
		/// All filters run before any event, so a dropped item raises nothing and leaves no record.
		/// </summary>
		public void Add(T item)
		{
			if (this.CanAddNullObject == false && item == null) return;

			if (CanNotAddSameObject == true)
			{
				if (this.Contains(item) == true)
				{
					return;
				}

				if (CheckIfSameObjectDelegate != null)
				{
					if (this.FindIndex(CheckIfSameObjectDelegate, item) != -1)
					{
						return;
					}
				}
			}

			if (MustBeSameType == true && Count > 0 && item != null)
			{
				// A null item has no type to compare, so it skips this check.
				var added = item.GetType();

				var taste = this[0];
				var tasteType = taste.GetType();

				if (added != tasteType)
				{
					return;
				}
			}

			// The before and is-changing index is Count, the slot the item will take, which equals
			// the index reported after the add; with 3 items, for example, both are 3.
			var beforeEvent = RaiseListBeforeChangedEvent(item, new[] { item }, _internalList.Count, -1, ChangeType.AddItem);
			if (beforeEvent) return;

			RaiseListIsChangingEvent(item, new[] { item }, _internalList.Count, -1, ChangeType.AddItem);

			_internalList.Add(item);

			int index = _internalList.Count - 1;
			RaiseListChangedEvent(item, new[] { item }, index, -1, ChangeType.AddItem);

			if (Sorter != null)
			{
				_internalList.Sort(Sorter);
			}
		}

		/// <summary>
		/// A negative index appends; otherwise the items go in starting at index.
		/// </summary>
		private void AddOrInsertRange(int index, IEnumerable<T> items)
		{
			// Nulls and duplicates are filtered as in Add; the type is checked only when the list
			// already has items, so the first range added to an empty list sets no type.
			if (MustBeSameType == true && Count > 0 || this.CanAddNullObject == false || CanNotAddSameObject == true)
			{
				var tasteType = MustBeSameType == true && Count > 0 ? this[0].GetType() : null;

				var tmpList = new List<T>();
				// Each candidate is checked against the items already in the list, not against
				// those earlier in the same range, so a range can bring in two equal items.
				foreach (var added in items)
				{
					if (this.CanAddNullObject == false && added == null) continue;

					if (CanNotAddSameObject == true)
					{
						if (this.Contains(added) == true)
						{
							// A duplicate is dropped on its own, as Add drops it.
							continue;
						}

						if (CheckIfSameObjectDelegate != null)
						{
							if (this.FindIndex(CheckIfSameObjectDelegate, added) != -1)
							{
								continue;
							}
						}
					}

					// Items of another type are dropped one by one, like duplicates.
					if (added == null || tasteType == null || added.GetType() == tasteType)
					{
						tmpList.Add(added);
					}
				}

				items = tmpList;
			}

			bool isInsert = true;

			if (index < 0)
			{
				index = _internalList.Count;
				isInsert = false;
			}

			if (index < 0)
			{
				index = 0;
			}

			var array = items.ToArray();

			// The count passed is that of the filtered items. A range that ends up empty still
			// raises all three events.
			var beforeEvent = RaiseListBeforeChangedEvent(default(T), array, index, items.Count(), isInsert == true ? ChangeType.InsertItemRange : ChangeType.AddItemRange);
			if (beforeEvent) return;

			RaiseListIsChangingEvent(default(T), array, index, items.Count(), isInsert == true ? ChangeType.InsertItemRange : ChangeType.AddItemRange);

			if (isInsert == true)
			{
				_internalList.InsertRange(index, items);
			}
			else
			{
				_internalList.AddRange(items);
			}

			RaiseListChangedEvent(default(T), array, index, items.Count(),
				isInsert == true ? ChangeType.InsertItemRange : ChangeType.AddItemRange);

			if (Sorter != null)
			{
				_internalList.Sort(Sorter);
			}
		}

		public void AddRange(IEnumerable<T> items)
		{
			AddOrInsertRange(-1, items);
		}

		/// <summary>
		/// Applies the same filters as Add, then puts the item in at index. An index past Count
		/// makes the inner list throw after the before and is-changing events.
		/// </summary>
		public void Insert(int index, T item)
		{
			if (this.CanAddNullObject == false && item == null) return;

			if (CanNotAddSameObject == true)
			{
				if (this.Contains(item) == true)
				{
					return;
				}

				if (CheckIfSameObjectDelegate != null)
				{
					if (this.FindIndex(CheckIfSameObjectDelegate, item) != -1)
					{
						return;
					}
				}
			}

			if (MustBeSameType == true && Count > 0)
			{
				var added = item.GetType();

				var taste = this[0];
				var tasteType = taste.GetType();

				if (added != tasteType)
				{
					return;
				}
			}

			var beforeEvent = RaiseListBeforeChangedEvent(item, new[] { item }, index, -1, ChangeType.InsertItem);
			if (beforeEvent) return;

			RaiseListIsChangingEvent(item, new[] { item }, index, -1, ChangeType.InsertItem);

			_internalList.Insert(index, item);
			RaiseListChangedEvent(item, new[] { item }, index, -1, ChangeType.InsertItem);

			if (Sorter != null)
			{
				_internalList.Sort(Sorter);
			}
		}

		public void InsertRange(int index, IEnumerable<T> collection)
		{
			AddOrInsertRange(index, collection);
		}

		public bool Remove(T item)
		{
			return Remove(item, false);
		}
		/// <summary>
		/// Returns false for a null item, an item not in the list or a cancel. With dispose, an
		/// IDisposable item is disposed after the changed event, so handlers still see it
		/// undisposed.
		/// </summary>
		public bool Remove(T item, bool dispose)
		{
			if (item == null) return false;

			// IndexOf and the inner Remove both take the first equal element, so the reported
			// index is that of the element removed.
			var index = _internalList.IndexOf(item);
			if (index < 0) return false;

			var beforeEvent = RaiseListBeforeChangedEvent(item, new[] { item }, index, -1, ChangeType.RemoveItem);
			if (beforeEvent) return false;

			RaiseListIsChangingEvent(item, new[] { item }, index, -1, ChangeType.RemoveItem);

			_internalList.Remove(item);
			RaiseListChangedEvent(item, new[] { item }, index, -1, ChangeType.RemoveItem);

			if (dispose == true)
			{
				if (item is IDisposable)
				{
					((IDisposable)item).Dispose();
				}
			}

			return true;
		}



		public void RemoveAt(int index)
		{
			RemoveAt(index, false);
		}
		public void RemoveAt(int index, bool dispose)
		{
			// The element is read first so the events can carry it; an index out of range throws
			// before any event.
			var item = _internalList[index];

			var beforeEvent = RaiseListBeforeChangedEvent(item, new[] { item }, index, -1, ChangeType.RemoveItem);
			if (beforeEvent) return;

			RaiseListIsChangingEvent(item, new[] { item }, index, -1, ChangeType.RemoveItem);

			_internalList.RemoveAt(index);
			RaiseListChangedEvent(item, new[] { item }, index, -1, ChangeType.RemoveItem);

			if (dispose == true)
			{
				if (item is IDisposable)
				{
					((IDisposable)item).Dispose();
				}
			}
		}

		public void RemoveAll(Predicate<T> predicate)
		{
			// The matching items are collected up front for the args. The before and is-changing
			// events get count -1, and only the changed event gets the number actually removed.
			var removingList = _internalList.FindAll(predicate);

			var beforeEvent = RaiseListBeforeChangedEvent(default(T), removingList.ToArray(), -1, -1, ChangeType.RemoveAll);
			if (beforeEvent) return;

			RaiseListIsChangingEvent(default(T), removingList.ToArray(), -1, -1, ChangeType.RemoveAll);

			int count = _internalList.RemoveAll(predicate);
			RaiseListChangedEvent(default(T), removingList.ToArray(), -1, count, ChangeType.RemoveAll);
		}



		public void RemoveRange(int index, int count)
		{
			var tmpList = new List<T>();
			// Copying through this list's indexer throws for a range past the end before any event
			// is raised. Example: index 2 and count 3 on five items copies positions 2, 3 and 4.
			tmpList.CopyFrom((IList<T>)this, index, count);

			var array = tmpList.ToArray();

			var beforeEvent = RaiseListBeforeChangedEvent(default(T), array, index, count, ChangeType.RemoveItemRange);
			if (beforeEvent) return;

			RaiseListIsChangingEvent(default(T), array, index, count, ChangeType.RemoveItemRange);

			_internalList.RemoveRange(index, count);
			RaiseListChangedEvent(default(T), array, index, count, ChangeType.RemoveItemRange);
		}

		/// <summary>
		/// Item.Yes selected items will be deleted!
		/// </summary>
		public void Remove(IEnumerable<T> items)
		{
			// The count reported is the number of items passed, including any not in the list.
			// Each removal takes the first equal element, and duplicates in the argument remove
			// one occurrence each.
			var itemsList = new List<T>(items);

			var deletedItems = itemsList.ToArray();

			var beforeEvent = RaiseListBeforeChangedEvent(default(T), deletedItems, -1, deletedItems.Length, ChangeType.RemoveItemRange);
			if (beforeEvent) return;

			RaiseListIsChangingEvent(default(T), deletedItems, -1, deletedItems.Length, ChangeType.RemoveItemRange);

			for (int i = 0; i < itemsList.Count; i++)
			{
				var deletingItem = itemsList[i];
				_internalList.Remove(deletingItem);
			}

			RaiseListChangedEvent(default(T), deletedItems, -1, deletedItems.Length, ChangeType.RemoveItemRange);
		}



		public void Clear()
		{
			Clear(false);
		}

		public void Clear(bool dispose)
		{
			// The items are copied out first so the events can report them after the list is
			// emptied. With dispose, each IDisposable among them is disposed after the changed
			// event.
			var tmpList = new List<T>();
			tmpList.CopyFrom((IList<T>)this, 0, this.Count);

			var array = tmpList.ToArray();

			var beforeEvent = RaiseListBeforeChangedEvent(default(T), array, 0, array.Length, ChangeType.ClearItems);
			if (beforeEvent) return;

			RaiseListIsChangingEvent(default(T), array, 0, array.Length, ChangeType.ClearItems);

			_internalList.Clear();
			RaiseListChangedEvent(default(T), array, 0, array.Length, ChangeType.ClearItems);

			if (dispose == true)
			{
				for (int i = 0; i < array.Length; i++)
				{
					var item = array[i];
					if (item is IDisposable)
					{
						((IDisposable)item).Dispose();
					}
				}
			}
		}
		#endregion

		#region Move methods
		public void MoveToLeft(int index)
		{
			MoveToLeft(index, 1);
		}

		/// <summary>
		/// step is taken as its absolute value, so a negative step still moves left. Example: index
		/// 4 with step 2 removes the item at 4 and inserts it at 2; the changed event reports 4 as
		/// the position before, 2 as the new one and count 1. No is-changing event is raised and
		/// the list is not resorted.
		/// </summary>
		public void MoveToLeft(int index, int step)
		{
			step = Math.Abs(step);
			var item = _internalList[index];

			// A cancel stops the move, and the event fires even when the move is then skipped.
			if (RaiseListBeforeChangedEvent(item, new[] { item }, index, 1, ChangeType.MoveLeft)) return;

			var targetIndex = index - (step);

			if (targetIndex < 0) return;

			_internalList.RemoveAt(index);
			_internalList.Insert(index - (step), item);

			RaiseListChangedEvent(item, new[] { item }, index, (index - (step)), 1, ChangeType.MoveLeft);
		}

		public void MoveToRight(int index)
		{
			MoveToRight(index, 1);
		}

		/// <summary>
		/// Example with five items: index 1 with step 2 moves the item to 3. After RemoveAt the
		/// list has four items, so Insert at 3 places it there, and a target of 4 appends after the
		/// removal.
		/// </summary>
		public void MoveToRight(int index, int step)
		{
			step = Math.Abs(step);
			var item = _internalList[index];

			if (RaiseListBeforeChangedEvent(item, new[] { item }, index, 1, ChangeType.MoveRight)) return;

			var targetIndex = index + (step);
			var maxIndex = _internalList.Count;

			// A target at or beyond Count is skipped, as Insert could not place the item there.
			if (targetIndex >= maxIndex) return;

			_internalList.RemoveAt(index);
			_internalList.Insert(index + (step), item);

			RaiseListChangedEvent(item, new[] { item }, index, (index + (step)), 1, ChangeType.MoveRight);
		}
		#endregion



		#region Sort, Find methods

		/// <summary>
		/// Sorting through these methods raises no event.
		/// </summary>
		public void Sort()
		{
			_internalList.Sort();
		}

		public void Sort(IComparer<T> comparable)
		{
			_internalList.Sort(comparable);
		}

		public void Sort(int index, int count, IComparer<T> comparable)
		{
			_internalList.Sort(index, count, comparable);
		}

		public void Sort(Comparison<T> comparison)
		{
			_internalList.Sort(comparison);
		}

		public T Find(Predicate<T> match)
		{
			return _internalList.Find(match);
		}

		public int FindIndex(Predicate<T> match)
		{
			return _internalList.FindIndex(match);
		}

		public int FindIndex(int startIndex, Predicate<T> match)
		{
			return _internalList.FindIndex(startIndex, match);
		}

		public int FindIndex(int startIndex, int count, Predicate<T> match)
		{
			return _internalList.FindIndex(startIndex, count, match);
		}

		/// <summary>
		/// Calls the delegate with the candidate first and the existing element second. It returns
		/// the first index where the delegate gives true, or -1.
		/// </summary>
		private int FindIndex(Func<T, T, bool> checkDelegate, T itemToAdd)
		{
			for (int i = 0; i < _internalList.Count; i++)
			{
				var target = _internalList[i];

				if (checkDelegate.Invoke(itemToAdd, target) == true)
				{
					return i;
				}
			}

			return -1;
		}

		public List<T> FindAll(Predicate<T> match)
		{
			return _internalList.FindAll(match);
		}

		public List<int> FindAllIndexes(Predicate<T> match)
		{
			return CollectionHelper.FindAllIndexes(_internalList, match);
		}
		#endregion



		#region Clone methods
		/// <summary>
		/// The copy gets the items but none of the settings, Sorter or handlers, so its
		/// constructor's AddRange takes every item.
		/// </summary>
		public ListWithEvents<T> Clone()
		{
			return new ListWithEvents<T>(_internalList.ToArray());
		}
		#endregion



		#region BinarySearch
		public int BinarySearch(T item)
		{
			return _internalList.BinarySearch(item);
		}

		public int BinarySearch(T item, IComparer<T> comparer)
		{
			return _internalList.BinarySearch(item, comparer);
		}

		public int BinarySearch(int index, int count, T item, IComparer<T> comparer)
		{
			return _internalList.BinarySearch(index, count, item, comparer);
		}
		#endregion



		#region Suspend / Resume events

		public bool Suspended
		{
			get { return this._suspendEventCount > 0; }
		}

		public void SuspendEvents()
		{
			// The record is cleared only when the outermost suspension starts, so inner
			// suspensions keep what an outer one has recorded.
			if (_suspendEventCount == 0)
			{
				ClearLastRecordedItems();
			}

			++_suspendEventCount;
		}

		public void ResumeEvents()
		{
			ResumeEvents(false);
		}

		public void ResumeEvents(bool fireLastEvent)
		{
			ResumeEvents(fireLastEvent, false);
		}

		/// <summary>
		/// Example: after two SuspendEvents calls, ResumeEvents(true) lowers the count to 1 and
		/// replays nothing; a second call reaches 0 and replays. resumeImmediately drops the count
		/// to 0 in one call. A call while not suspended returns before EventsResumed.
		/// </summary>
		public void ResumeEvents(bool fireLastEvent, bool resumeImmediately)
		{
			if (_suspendEventCount == 0)
			{
				return;
			}

			if (resumeImmediately == true)
			{
				_suspendEventCount = 0;
			}
			else
			{
				--_suspendEventCount;
			}

			if (_suspendEventCount == 0 & fireLastEvent == true)
			{
				// The replay goes through RaiseListChangedEvent, so ListChanged handlers, which
				// already saw the change while suspended, see it again along with
				// SuspendableListChanged. Nothing is replayed when no change was recorded.
				if (this.LastRecordedChangeType != ChangeType.None)
				{
					RaiseListChangedEvent(LastRecordedItem, LastRecordedItems, LastRecordedIndexBefore, LastRecordedIndex,
						LastRecordedCount, LastRecordedChangeType);

					ClearLastRecordedItems();
				}
			}

			RaiseEventsResumedEvent();
		}

		private void ClearLastRecordedItems()
		{
			this.LastRecordedItem = default(T);
			this.LastRecordedItems = null;
			this.LastRecordedIndexBefore = -1;
			this.LastRecordedIndex = -1;
			this.LastRecordedCount = -1;
			this.LastRecordedChangeType = ChangeType.None;
		}
		#endregion



		#region IList<T> methods

		public T[] ToArray()
		{
			return _internalList.ToArray();
		}

		/// <summary>
		/// {inheritdoc}
		/// </summary>
		public int IndexOf(T item)
		{
			return _internalList.IndexOf(item);
		}

		public bool Contains(T item)
		{
			return _internalList.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			_internalList.CopyTo(array, arrayIndex);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _internalList.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _internalList.GetEnumerator();
		}
		/// <summary>
		/// Returns the count before the add as the new index, even when Add dropped the item or
		/// Sorter moved it. A value that is not a T gives -1.
		/// </summary>
		int IList.Add(object value)
		{
			if (value is T == true)
			{
				var casted = (T)value;
				int lastIndex = _internalList.Count;
				this.Add(casted);

				return lastIndex;
			}

			return -1;
		}

		bool IList.Contains(object value)
		{
			if (value is T == true)
			{
				var casted = (T)value;
				return Contains(casted);
			}

			return false;
		}

		int IList.IndexOf(object value)
		{
			if (value is T == true)
			{
				var casted = (T)value;
				return IndexOf(casted);
			}

			return -1;
		}

		void IList.Insert(int index, object value)
		{
			if (value is T == true)
			{
				var casted = (T)value;
				Insert(index, casted);
			}
		}

		void IList.Remove(object value)
		{
			if (value is T == true)
			{
				var casted = (T)value;
				Remove(casted);
			}
		}
		/// <summary>
		/// The array must be a T[]; any other array type throws InvalidCastException on the cast.
		/// </summary>
		void ICollection.CopyTo(Array array, int index)
		{
			_internalList.CopyTo((T[])array, index);
		}
		#endregion
	}
}
