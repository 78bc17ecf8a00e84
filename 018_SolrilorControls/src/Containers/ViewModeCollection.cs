using System.Collections;
using System.Collections.Generic;
using Solrilor.Utils.Collections;

namespace Solrilor.Controls.Containers
{
	/// <summary>
	/// Реализует коллекцию с доступными режимами отображения контролов.
	/// </summary>
	public class ViewModeCollection : CollectionBase
	{
		#region Constructor

		/// <summary>
		/// Инициализация нового экземпляра класса типа <see cref="ViewModeCollection" />.
		/// </summary>
		public ViewModeCollection()
		{

		}

		#endregion

		#region Indexer

		/// <summary>
		/// Получить, установить строку с режимом отображения по индексу.
		/// </summary>
		/// <param name="index">Индекс режима отображения.</param>
		/// <returns>Строка с режимом отображения.</returns>
		public string this[int index]
		{
			get { return (string)this.List[index]; }
		}
		#endregion

		#region Events

		/// <summary>
		/// Событие, возникающее при изменении списка отображаемых режимов.
		/// </summary>
		public event System.EventHandler<ListChangedEventArgs<string>> ListChanged;

		private void RaiseListChangedEvent(string item, string[] items, int index, int count, ChangeType type)
		{
			// The handler is copied first, so an unsubscribe between the check and the call cannot
			// leave a null delegate.
			var handler = ListChanged;
			if(handler != null)
			{
				// A non-null item marks a single-item change; otherwise the array form is used for
				// clear and range events.
				if(item != null)
					handler(this, new ListChangedEventArgs<string>(this, item, index, type));
				else
					handler(this, new ListChangedEventArgs<string>(this, items, index, count, type));
			}
		}
		#endregion

		#region Methods

		public void Add(string item)
		{
			this.List.Add(item);
		}

		public void AddRange(string[] items)
		{
			// Adding through InnerList skips the per-item hooks, so one Inserted event is raised
			// for the whole range instead of one Added event per item.
			this.InnerList.AddRange(items);
			this.OnAddRangeComplete(items);
		}

		public void Remove(string item)
		{
			this.List.Remove(item);
		}

		public bool Contains(string item)
		{
			return this.List.Contains(item);
		}

		/// <summary>
		/// Конвертация коллекции с последующим сохранением в массив.
		/// </summary>
		/// <returns>Массив со строковыми значениями.</returns>
		public string[] ToArray()
		{
			var result = new string[this.List.Count];
			for(int i = 0; i < this.List.Count; i++)
			{
				result[i] = (string)this.List[i];
			}
			return result;
		}

		public static void CopyFrom(System.Collections.IList target, System.Collections.IList source, int startIndex, int count)
		{
			for(int i = startIndex; i < startIndex + count; i++)
			{
				target.Add(source[i]);
			}
		}
		#endregion

		#region Events raise methods

		protected override void OnClear()
		{
			// The items are copied before the base clear so the Cleared event can still report
			// what was removed.
			var removedItems = new List<string>();
			ViewModeCollection.CopyFrom(removedItems, this, 0, this.Count);
			base.OnClear();
			this.RaiseListChangedEvent(null, removedItems.ToArray(), -1, -1, ChangeType.Cleared);
		}

		protected void OnAddRangeComplete(object value)
		{
			this.RaiseListChangedEvent(null, (string[])value, -1, -1, ChangeType.Inserted);
		}

		protected override void OnInsertComplete(int index, object value)
		{
			// This calls the before-insert hook on the base, not the complete hook, and then
			// raises Added for the inserted string.
			base.OnInsert(index, value);
			this.RaiseListChangedEvent((string)value, null, index, -1, ChangeType.Added);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			this.RaiseListChangedEvent((string)value, null, index, -1, ChangeType.Removed);
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			this.RaiseListChangedEvent((string)newValue, null, index, -1, ChangeType.Changed);
		}

		#endregion

		/// <summary>
		/// Определение индекса по указанным параметрам.
		/// </summary>
		/// <param name="item">Проверяемая строка.</param>
		/// <returns>Индекс позиции элемента.</returns>
		public int IndexOf(string item)
		{
			return this.List.IndexOf(item);
		}

		/// <summary>
		/// Поиск строки по указанным параметрам.
		/// </summary>
		/// <param name="predicate">Делегат, определяющий условие поиска элемента.</param>
		public string Find(System.Predicate<string> predicate)
		{
			// Returns the first match in list order, or null when none matches or the list is
			// empty.
			foreach (string mode in this.List)
			{
				if (predicate.Invoke(mode))
					return mode;
			}
			return null;
		}

		/// <summary>
		/// Получить массив значений коллекции.
		/// </summary>
		/// <returns>Массив значений.</returns>
		public string[] GetValues()
		{
			// Reads InnerList directly, so unlike ToArray it goes around the List wrapper.
			var result = new string[this.InnerList.Count];
			this.InnerList.CopyTo(0, result, 0, this.InnerList.Count);
			return result;
		}
	}
}
