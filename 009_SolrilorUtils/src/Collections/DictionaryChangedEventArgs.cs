/*
 * Event data for a dictionary change, carrying either one key and value or a whole set of items,
 * plus a Cancel flag that handlers can set.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.Utils.Collections
{
	public class DictionaryChangedEventArgs<TKey, TValue> : EventArgs
	{
		private ChangeType _changeType;
		private TKey _key;
		private TValue _value;
		private bool _cancel;
		/// <summary>
		/// Starts as an empty dictionary so Items is not null after the single-pair constructor;
		/// the other constructor replaces it with the caller's own dictionary object.
		/// </summary>
		private Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();

		public DictionaryChangedEventArgs(TKey key, TValue value, ChangeType type)
		{
			_key = key;
			_value = value;
			_changeType = type;
		}

		public DictionaryChangedEventArgs(Dictionary<TKey, TValue> dictionary, ChangeType type)
		{
			_items = dictionary;
			_changeType = type;
		}

		public ChangeType ChangeType
		{
			get { return _changeType; }
		}
		public TKey Key
		{
			get { return _key; }
		}
		public TValue Value
		{
			get { return _value; }
		}

		public Dictionary<TKey, TValue> Items
		{
			get { return _items; }
		}

		/// <summary>
		/// Writable so a handler can ask the raiser to stop; what cancelling does is up to the code
		/// that raised the event.
		/// </summary>
		public bool Cancel
		{
			get { return _cancel; }
			set { _cancel = value; }
		}
	}
}
