using System;

namespace Solrilor.Utils.VirtualArray
{
	/// <summary>
	/// Utility functions to work with structured type array block readers and writers. This
	/// allows to move data from one path to another with a few lines of code.
	/// </summary>
	public static class ArrayBlockUtils
	{
		/// <summary>
		/// Moves all data from the specified reader into the specified writer. The type of
		/// data must be the same.
		/// </summary>
		/// <typeparam name="T">type of data</typeparam>
		/// <param name="from">block source</param>
		/// <param name="to">block sink</param>
		public static void Copy<T>(IArrayBlockReader<T> from, IArrayBlockWriter<T> to)
		{
			// Same chunk size as VirtualArray.Copy.
			Copy(from, to, 3072);
		}

		/// <summary>
		/// Moves all data from the specified reader into the specified writer. The type of
		/// data must be the same.
		/// </summary>
		/// <typeparam name="T">type of data</typeparam>
		/// <param name="from">block source</param>
		/// <param name="to">block sink</param>
		/// <param name="bufferSize">size of transfer buffer</param>
		public static void Copy<T>(IArrayBlockReader<T> from, IArrayBlockWriter<T> to, int bufferSize)
		{
			T[] buffer = new T[bufferSize];
			while (true)
			{
				// Loops until the reader returns 0; a short read that is not 0 does not end the
				// copy.
				int count = from.Read(buffer, 0, buffer.Length);
				if (count == 0)
					break;
				to.Write(buffer, 0, count);
			}
		}

		/// <summary>
		/// Reads all values of the specified type from the given instance. The
		/// resource for the reader instance is entirely owned by the caller.
		/// </summary>
		/// <typeparam name="T">type of data to read</typeparam>
		/// <param name="from">data source</param>
		/// <returns>array of values</returns>
		/// <exception cref="ArgumentException">
		/// thrown if the specified instance returns less elements than promised
		/// </exception>
		public static T[] ArrayFrom<T>(IArrayBlockReaderLength<T> from)
		{
			long length = from.GetLength();
			// Needs the whole length in one managed array; a length above the array size limit
			// fails here.
			T[] array = new T[length];
			// Expects all data from a single Read call; a reader that returns less per call is
			// rejected even if more data would follow.
			if (from.Read(array, 0, array.Length) != array.Length)
				throw new ArgumentException("The source has returned less samples than it's length", "from");
			return array;
		}
	}
}
