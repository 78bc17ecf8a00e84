/*
 * Serves a virtual array of a given length in which every element is one value, produced by a
 * function the first time a buffer is requested. Every buffer shares a single 256-element array
 * filled with that value; only the start index and count differ.
 */
using System;

namespace Solrilor.SignalProcessing.VirtualArray.Functions
{
	public class Constant<T> : ReadOnlyDataSource<T>
    {
		const int blockSize = 256;

		T[] valueArray;

		readonly long length;
		readonly LazyValueFunction function;

		public delegate T LazyValueFunction();


		public Constant(long length, T value) : this(length, () => value) {
		}

        public Constant(long length, LazyValueFunction function)
        {
			this.length = length;
            this.function = function;
        }


        public override long Length { get { return length; } }

        public override bool FixedLength { get { return true; } set {} }

		private readonly object mutex = new object();
        public override VirtualArrayBuffer<T> GetBuffer(long index)
        {
			ShouldAbort();
            // The null check sits inside the lock, so the value function runs once even if several
            // threads ask for a buffer first.
            lock (mutex)
			{
                if (valueArray == null)
                {
                    T value = function();
                    valueArray = new T[blockSize];
                    for (int i = 0; i < valueArray.Length; i++)
                    {
                        valueArray[i] = value;
                    }
                }
            }

			// Rounds index down to a multiple of blockSize and trims count at the end. With length
			// 1000, index 900 gives start 768 and count 232.
			long block = index / blockSize * blockSize;
			int count = (int)Math.Min(blockSize, Length - block);
			return new VirtualArrayBuffer<T>(valueArray, block, count);
        }

        public override long CacheSize { get { return blockSize; } }

        #region IDisposable Members

        public override void Dispose()
        {
            // Do nothing for now...
        }

        #endregion
	}
}
