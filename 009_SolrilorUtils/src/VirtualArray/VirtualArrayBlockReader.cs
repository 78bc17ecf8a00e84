namespace Solrilor.Utils.VirtualArray
{
	/// <summary>
	/// Reads block data from a virtual array.
	/// </summary>
	/// <typeparam name="T">Type of elements being read.</typeparam>
	public class VirtualArrayBlockReader<T> : IArrayBlockReaderLength<T>
	{
		private readonly VirtualArray<T> va;
		/// <summary>
		/// Next virtual index to read; it only moves forward.
		/// </summary>
		private long index;

		/// <summary>
		/// Prepares to read the whole range of the specified virtual array.
		/// </summary>
		/// <param name="virtualArray"></param>
		public VirtualArrayBlockReader(VirtualArray<T> virtualArray)
		{
			va = virtualArray;
			index = virtualArray.LowerBound;
		}

		public int Read(T[] buffer, int start, int count)
		{
			// Returns 0 at the end, which ArrayBlockUtils.Copy treats as end of data.
			if (count <= 0 || index > va.UpperBound)
				return 0;
			// Shortens the last read to the remaining elements, so the returned count can be
			// smaller than requested.
			if (index + count - 1 > va.UpperBound)
				count = (int)(va.UpperBound - index + 1);
			va.CopyTo(index, buffer, start, count);
			index += count;
			return count;
		}

		public long GetLength()
		{
			return va.Length;
		}
	}
}
