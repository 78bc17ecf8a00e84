using System;

namespace Solrilor.SignalProcessing.VirtualArray
{
	/// <summary>
	/// A base class for creating a read-only data source.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	[Serializable]
	public abstract class ReadOnlyDataSource<T> : IDataSource<T>
	{

		/// <summary>Returns the length of the data.</summary>
		public abstract long Length { get; }
		/// <summary>Returns/Sets the fixed length state.</summary>
		public abstract bool FixedLength { get; set; }

		/// <summary>Returns a buffer that includes the requested item.</summary>
		public abstract VirtualArrayBuffer<T> GetBuffer(long index);


		/// <summary>Returns the cache size.</summary>
		public abstract long CacheSize { get; }

		/// <summary>Disposes the source.</summary>
		public abstract void Dispose();
		#region IDataSource<T> Members

		/// <summary>Returns true</summary>
		public bool IsReadOnly
		{
			get { return true; }
		}
		#endregion
		/// <summary>Returns a string.</summary>
		public override string ToString()
		{
			return String.Format("{0}({1})", GetType().Name, Length);
		}

		private Func<bool> _abortFunc;

		public Func<bool> AbortFunction
		{
			get { return _abortFunc; }
			set { _abortFunc = value; }
		}

		/// <summary>
		/// Derived sources must call this themselves to support cancellation; it throws
		/// OperationCanceledException when the abort function returns true.
		/// </summary>
		protected void ShouldAbort()
		{
			if ((AbortFunction != null) && AbortFunction.Invoke())
			{
				throw new OperationCanceledException();
			}
		}
	}
}
