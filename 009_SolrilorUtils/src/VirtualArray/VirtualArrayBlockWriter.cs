namespace Solrilor.Utils.VirtualArray
{
	/// <summary>
	/// Writes block data to a virtual array.
	/// </summary>
	/// <typeparam name="T">Type of elements being written.</typeparam>
	public class VirtualArrayBlockWriter<T> : IArrayBlockWriter<T>
	{
		private readonly VirtualArray<T> va;
		private long index;


		/// <summary>
		/// Prepares to write the whole range of the specified virtual array.
		/// </summary>
		/// <param name="virtualArray"></param>
		public VirtualArrayBlockWriter(VirtualArray<T> virtualArray)
		{
			va = virtualArray;
			// Writing starts at the lower bound and continues where the previous write ended.
			index = virtualArray.LowerBound;
		}


		public void Write(T[] buffer, int offset, int count)
		{
			// CopyFrom range-checks through BufferedForEach, so writing past UpperBound throws
			// instead of growing the array.
			va.CopyFrom(buffer, offset, index, count);
			index += count;
		}
	}
}
