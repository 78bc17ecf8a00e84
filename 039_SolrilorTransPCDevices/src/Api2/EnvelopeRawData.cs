namespace Solrilor.TransPC.Devices.Api2
{
	/// <summary>
	/// Represents envelope raw data used for efficient displaying of huge amounts of data.
	/// </summary>
    public class EnvelopeRawData
    {
		int[] min;
		int[] max;

		/// <summary>
		/// Expects interleaved pairs min0, max0, min1, max1, and so on. An odd trailing value is
		/// dropped; for example 7 values give 3 pairs.
		/// </summary>
		internal EnvelopeRawData(int[] data)
		{
			int n = data.Length / 2;
			min = new int[n];
			max = new int[n];

			int k = 0;
			for (int i = 0; i < n; i++)
			{
				min[i] = data[k++];
				max[i] = data[k++];
			}
		}

		/// <summary>
		/// The minimum values.
		/// </summary>
		public int[] Min
		{
			get
			{
				return min;
			}
		}

		/// <summary>
		/// The maximum values.
		/// </summary>
		public int[] Max
		{
			get
			{
				return max;
			}
		}

		/// <summary>
		/// The number of minimum/maximum pairs.
		/// </summary>
		public int Length
		{
			get
			{
				return this.Min.Length;
			}
		}
    }
}
