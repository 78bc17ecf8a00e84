using System;

namespace Solrilor.Utils.VirtualArray
{
	/// <summary>
	/// A <see cref="VirtualArray&lt;&gt;"/> that is able to load data from
	/// another <see cref="VirtualArray&lt;&gt;"/>, e.g. from a file.
	/// </summary>
	/// <typeparam name="T">Type of data stored in the array.</typeparam>
	public class VirtualArrayWithBackingStore<T> : VirtualArray<T>
	{
		protected IVirtualArrayBackingStore<T>	backingStore;
		
		public VirtualArrayWithBackingStore(IVirtualArrayBackingStore<T> backingStore)
			: this(backingStore, backingStore.IsReadOnly)
		{}
		
		public VirtualArrayWithBackingStore( IVirtualArrayBackingStore<T> backingStore, bool readOnly )
			: base( readOnly )
		{
			// A writable view over a read-only store is refused, while a read-only view over a
			// writable store is allowed.
			if( backingStore.IsReadOnly && !readOnly )
				throw new ArgumentException( "Data source is read-only." );
			this.backingStore = backingStore;
			// The view starts out covering the whole store, from index 0 to Length.
			SetIndexRanges( 0, backingStore.Length, 0 );
		}

		/// <summary>
		/// For derived classes to set and change the index ranges.
		/// </summary>
		protected VirtualArrayWithBackingStore()
		{
			// The range is empty and backingStore stays null until a derived class sets both.
			SetIndexRanges( 0, 0, 0 );
		}
		
		public override string ToString()
		{
			return string.Format( "{0}[{1}..{2}] on {3}[{4}..{5}]", GetType().Name,
			                     LowerBound, UpperBound, this.backingStore,
			                     DataIndexMin, DataIndexMax );
		}

		protected override VirtualArrayBuffer<T> ObtainBuffer( long index )
		{
			return backingStore.GetBuffer( index );
		}
		
		protected override VirtualArray<T> CreateSliceCore(long startIndex, long length, long newStartIndex, bool makeReadOnly)
		{
			// The slice shares the same store instance rather than copying data, so writes made
			// through a writable slice reach the store.
			VirtualArrayWithBackingStore<T> newArray = new VirtualArrayWithBackingStore<T>( this.backingStore, makeReadOnly );
			newArray.SetIndexRanges( startIndex, length, newStartIndex );
			return newArray;
		}
	}
}
