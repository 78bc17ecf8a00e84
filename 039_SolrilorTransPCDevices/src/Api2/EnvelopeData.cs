namespace Solrilor.TransPC.Devices.Api2
{
	/// <summary>
	/// Represents EnvelopeData used for efficient displaying of huge amounts of data.
	/// </summary>
    public class EnvelopeData
    {
		double[] min;
		double[] max;

		/// <summary>
		/// Expects interleaved pairs min0, max0, min1, max1, and so on. An odd trailing value is
		/// dropped; for example 5 values give 2 pairs.
		/// </summary>
		internal EnvelopeData(double[] data)
		{
			int n = data.Length / 2;
			min = new double[n];
			max = new double[n];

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
		public double[] Min
		{
			get
			{
				return min;
			}
		}

		/// <summary>
		/// The maximum values.
		/// </summary>
		public double[] Max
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
