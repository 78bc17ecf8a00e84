using System.Collections.Generic;

namespace Solrilor.Utils.Cache
{
	/// <summary>
	/// Holds items up to MaximumSize (in the unit of GetItemSize, e.g. bytes). A missing item is
	/// read with SwapIn; when the total size passes the maximum, the least recently used items are
	/// handed to SwapOut and dropped, but never the item just asked for.
	/// </summary>
	public abstract class CacheManager<TKey, TValue>
	{
		private readonly CacheAlgorithm<TKey, TValue> _algorithm = new LeastRecentlyUsedCache<TKey, TValue>();
		private int _count;

		protected CacheManager(int maximumSize)
		{
			MaximumSize = maximumSize;
		}

		public int MaximumSize { get; set; }

		/// <summary>
		/// The sum of GetItemSize over the cached items.
		/// </summary>
		public int Size { get; protected set; }

		protected abstract TValue SwapIn(TKey key);

		protected abstract void SwapOut(TKey key, TValue item);

		protected abstract int GetItemSize(TKey key, TValue item);

		/// <summary>
		/// The cached item, or the one SwapIn reads (which is then cached).
		/// </summary>
		protected TValue GetItem(TKey key)
		{
			TValue item;
			if (_algorithm.TryGetItem(key, out item))
				return item;
			item = SwapIn(key);
			_algorithm.AddItem(key, item);
			_count++;
			Size += GetItemSize(key, item);
			while (Size > MaximumSize && _count > 1)
				RemoveOne();
			return item;
		}

		/// <summary>
		/// Hands every item to SwapOut and empties the cache.
		/// </summary>
		public void Clear()
		{
			while (_count > 0)
				RemoveOne();
			Size = 0;
		}

		private void RemoveOne()
		{
			TKey key;
			TValue item;
			_algorithm.RemoveItem(out key, out item);
			_count--;
			Size -= GetItemSize(key, item);
			SwapOut(key, item);
		}
	}

	/// <summary>
	/// Removes the item that was added or asked for longest ago.
	/// </summary>
	public class LeastRecentlyUsedCache<TKey, TValue> : CacheAlgorithm<TKey, TValue>
	{
		private readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> _nodes = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();
		// Most recently used first.
		private readonly LinkedList<KeyValuePair<TKey, TValue>> _order = new LinkedList<KeyValuePair<TKey, TValue>>();

		public override bool TryGetItem(TKey key, out TValue item)
		{
			LinkedListNode<KeyValuePair<TKey, TValue>> node;
			if (!_nodes.TryGetValue(key, out node))
			{
				item = default(TValue);
				return false;
			}
			_order.Remove(node);
			_order.AddFirst(node);
			item = node.Value.Value;
			return true;
		}

		public override void AddItem(TKey key, TValue item)
		{
			_nodes[key] = _order.AddFirst(new KeyValuePair<TKey, TValue>(key, item));
		}

		public override void RemoveItem(out TKey key, out TValue item)
		{
			LinkedListNode<KeyValuePair<TKey, TValue>> last = _order.Last;
			_order.RemoveLast();
			_nodes.Remove(last.Value.Key);
			key = last.Value.Key;
			item = last.Value.Value;
		}
	}
}
