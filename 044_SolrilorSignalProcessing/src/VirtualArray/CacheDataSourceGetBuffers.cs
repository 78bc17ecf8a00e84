/*
 * Virtual Array and their datasources
 * - can be used just like an array of floats (Indexer Operator), operations implemented for VirtualArray class
 * - only reads samples from file (via data source) which are needed
 * - holds buffers to access samples which them had to be read time consuming from file (can hold several buffer blocks)
 * - can handle bigger amount of data
 */

using System;
using System.Collections.Generic;

namespace Solrilor.SignalProcessing.VirtualArray
{
	public abstract partial class CacheDataSource<T>
	{
		private int maxBufferCount;
		private readonly int blockSize;
		private readonly object mutex = new object();
		private readonly List<VirtualArrayBuffer<T>> buffers = new List<VirtualArrayBuffer<T>>();

		/// <summary>Returns the number of samples per cache block.</summary>
		protected Int32 BlockSize
		{
			get
			{
				return blockSize;
			}
		}

		/// <summary>Returns the cache size.</summary>
		public long CacheSize
		{
			get
			{
				// Returns the block size in samples, not a count of cached buffers.
				return blockSize;
			}
		}
	}
}
