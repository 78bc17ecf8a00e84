namespace Solrilor.Utils.VirtualArray
{
	/// <summary>
	/// Wraps a backing store and polls for an abort request
	/// before each buffer is obtained from the original backing store.
	/// </summary>
	public class PollAbortBackingStoreWrapper<T> : IVirtualArrayBackingStore<T>
	{
		/// <summary>
		/// Every call is forwarded to this store, so it must not be null.
		/// </summary>
		private IVirtualArrayBackingStore<T> originalBackingStore;
		
		public PollAbortBackingStoreWrapper(IVirtualArrayBackingStore<T> originalBackingStore)
		{
			this.originalBackingStore = originalBackingStore;
		}

		public long Length {
			get {
				return originalBackingStore.Length;
			}
		}
		
		public bool IsReadOnly {
			get {
				return originalBackingStore.IsReadOnly;
			}
		}
		
		public VirtualArrayBuffer<T> GetBuffer(long index)
		{
			// The abort check runs before each buffer fetch, so a long scan can be cancelled
			// between buffers, though not while a single fetch is in progress.
			AbortContext.PollAbort();
			return originalBackingStore.GetBuffer(index);
		}
	}
}
