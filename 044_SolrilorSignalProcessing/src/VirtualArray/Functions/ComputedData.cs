using System;

namespace Solrilor.SignalProcessing.VirtualArray.Functions
{
	/// <summary>
	/// A cached data source whose values are produced on demand by a callback instead of being read
	/// from storage.
	/// </summary>
	public class ComputedData<T>
        : CacheDataSource<T>
	{
		/// <summary>
		/// Callback function for generation of data.
		/// </summary>
		/// <param name="index">The data index of the first value in the requested buffer</param>
		/// <param name="buffer">The buffer that should be filled with data</param>
		/// <param name="count">The number of elements in the buffer</param>
		public delegate void BlockGenerator(long index, T[] buffer, int count);

		/// <summary>
		/// Generates the value at one data index.
		/// </summary>
		public delegate T ElementGenerator(long index);


		readonly BlockGenerator generator;
		readonly long length;


		/// <summary>
		/// Initialize a new ComputedData object that uses the cache of
		/// CacheDataSource, and has the given generating function.
		/// </summary>
		/// <param name="length">Length of the virtual array</param>
		/// <param name="blockGenerator">Callback that will generate data in blocks at a time</param>
		public ComputedData(long length, BlockGenerator blockGenerator)
			: base(32768) {
			this.length = length;
			this.generator = blockGenerator;
		}

		/// <summary>
		/// Initialize a new ComputedData object that uses the cache of
		/// CacheDataSource, and has the given generating function.
		/// </summary>
		/// <param name="length">Length of the virtual array</param>
		/// <param name="elementGenerator">Callback that will generate data one element a time</param>
        public ComputedData(long length, ElementGenerator elementGenerator)
            : this(length, (long index, T[] buffer, int count) => {
                // The per-element form is wrapped as a block generator; index + i gives the
                // absolute data index of each element.
                for (int i = 0; i < count; i++) {
					buffer[i] = elementGenerator(index + i);
				}
			}) {
		}


		public override long Length { get { return length; } }

		protected override void Read(long index, T[] buffer, int count) {
			// The generator is called only for blocks the cache does not already hold.
			generator(index, buffer, count);
		}

        #region IDisposable Members

        public override void Dispose()
        {
            // Do nothing for now...
        }

        #endregion
	}
}
