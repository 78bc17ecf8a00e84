using System;

namespace Solrilor.Utils.VirtualArray
{
	/// <summary>
	/// Provides a block reader which returns constant values on every read operation.
	/// </summary>
	/// <typeparam name="T">Type of value</typeparam>
	public class ConstantBlockReader<T> : IArrayBlockReaderLength<T>
	{
		private readonly T constantValue;
		private readonly long length;
		private long remainingLength;

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="constantValue">constant value to return</param>
		/// <param name="length">maximum value count</param>
		public ConstantBlockReader(T constantValue, long length)
		{
			if (length < 0)
				throw new ArgumentOutOfRangeException("length", "length must not be negative");
			this.constantValue = constantValue;
			this.length = length;
			this.remainingLength = length;
		}

		public int Read(T[] buffer, int start, int count)
		{
			// When the length is used up, remainingLength is 0 and Read returns 0, which signals
			// the end of data. A negative count is returned unchanged.
			if (count > remainingLength)
				count = (int)remainingLength;
			int leftToTransfer = count;
			while (leftToTransfer > 0)
			{
				// Fills buffer[start .. start + count - 1]; the caller must provide at least that
				// much room.
				buffer[start] = constantValue;
				leftToTransfer--;
				start++;
			}
			remainingLength -= count;
			return count;
		}

		public long GetLength()
		{
			return length;
		}
	}
}
