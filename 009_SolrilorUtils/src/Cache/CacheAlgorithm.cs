/*
 * Abstract contract a cache policy fills in: lookup, insertion and eviction.
 */
namespace Solrilor.Utils.Cache
{
	public abstract class CacheAlgorithm<TKey, TValue>
	{
		public abstract bool TryGetItem(TKey key, out TValue item);
		public abstract void AddItem(TKey key, TValue item);
		/// <summary>
		/// The implementation chooses which entry to evict and returns its key and value.
		/// </summary>
		public abstract void RemoveItem(out TKey key, out TValue item);
	}
}
