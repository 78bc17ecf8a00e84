using System;
using System.Runtime.InteropServices;

namespace Solrilor.SignalProcessing.VirtualArray
{
	/// <summary>
	/// Base class for implementing caching in a datasource.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	[Serializable]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	public abstract partial class CacheDataSource<T> : IDataSource<T>
	{
		/// <summary>
		/// Constructs the CacheDataSource.
		/// </summary>
		/// <param name="blockSize"></param>
		protected CacheDataSource(int blockSize)
		{
			this.blockSize = blockSize;
			// By default only two blocks are cached at once.
			maxBufferCount = 2;
		}

		/// <summary>Gets/Sets the maximum number of cache buffers (VirtualArrayBuffer)</summary>
		public int MaxBufferCount
		{
			get { return maxBufferCount; }
			set
			{
				// At least one buffer is needed, since GetBuffer trims to maxBufferCount - 1
				// before adding.
				if (value < 1)
					throw new ArgumentOutOfRangeException("value", "Must be at least 1.");
				lock (mutex)
				{
					maxBufferCount = value;
					// Lowering the limit evicts the oldest buffers at once, writing back modified
					// ones.
					TrimBuffersCount(maxBufferCount);
				}
			}
		}


		#region Cache datasource RevokeAllBuffers

		/// <summary>
		/// Revokes any cached data. Commits any changes.
		/// </summary>
		public virtual void RevokeAllBuffers()
		{
			lock (mutex)
			{
				TrimBuffersCount(0);
			}
		}
		#endregion

		#region IDataSource<T> Members

		/// <summary>
		/// Returns the length of the data. Must be implemented in derived class.
		/// </summary>
		public abstract long Length { get; }

		/// <summary>
		/// Disposes the source. Must be implemented in derived class.
		/// </summary>
		public abstract void Dispose();

		///<summary>Returns true, if the source is read-only. Per default it returns true.</summary>
		public virtual bool IsReadOnly
		{
			get { return true; }
		}

		///<summary>Returns/Sets true, if the buffer should not be changeable in length</summary>
		public bool FixedLength { get; set; }
		#endregion

		#region IDataSource<T> Members Get Buffer

		/// <summary>
		/// Returns the buffer containing the sample and all
		/// samples within the caching blockSize.
		/// Manages the cache blocks and the saving (if modified) and loading of new blocks.
		/// Is thread safe.
		/// </summary>
		/// <param name="index"> </param>
		public VirtualArrayBuffer<T> GetBuffer(long index)
		{
			if (index < 0 || index >= Length)
				throw new ArgumentOutOfRangeException("index", "index exceeds range of data");

			lock (mutex)
			{
				// The list is ordered least to most recently used; a hit is moved to the end.
				for (int i = 0; i < buffers.Count; ++i)
				{
					ShouldAbort(); // cancel if task cancelled

					VirtualArrayBuffer<T> buf = buffers[i];
					if (buf.ContainsDataIndex(index))
					{
						// make this buffer the most recently used => move it to end of the list.
						buffers.RemoveAt(i);
						buffers.Add(buf);
						return buf;
					}
				}
				// none found:
				// free one space for the new buffer
				TrimBuffersCount(maxBufferCount - 1);
			}
			// Blocks are aligned to blockSize, e.g. blockSize 1000 and index 2345 load 2000 to
			// 2999; the last block may be shorter.
			long sourceIndex = (index / blockSize) * blockSize;
			long length = Math.Min(Length - sourceIndex, blockSize);
			T[] buffer = new T[length];
			// Read runs outside the lock, so two threads missing the same block may both load it
			// and add two buffers for it.
			Read(sourceIndex, buffer, (int)length);

			VirtualArrayBuffer<T> newBuffer = new VirtualArrayBuffer<T>(buffer, sourceIndex, (int)length);
			lock (mutex)
			{
				buffers.Add(newBuffer);
			}
			return newBuffer;
		}
		#endregion
		#region Cache datasource Implementation

		/// <summary>
		/// Read data buffer from stored data.
		/// </summary>
		/// <param name="index">Absolute index to read data from</param>
		/// <param name="buffer">New data buffer</param>
		/// <param name="count">Numper of values in buffer</param>
		protected abstract void Read(long index, T[] buffer, int count);

		/// <summary>
		/// Write data buffer to stored data (optional).
		/// </summary>
		/// <param name="index">Absolute index to read data from</param>
		/// <param name="buffer">New data buffer</param>
		/// <param name="count">Numper of values in buffer</param>
		protected virtual void Write(long index, T[] buffer, int count)
		{
			throw new InvalidOperationException("Bug: Subclass must implement the Write method when it is not read-only.");
		}
		#endregion
	}
}
