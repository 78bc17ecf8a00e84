using System;

namespace Solrilor.TransPC.Devices.Api2
{
	/// <summary>
	/// Represents general hardware-specific informations on the cluster.
	/// </summary>
	public class ClusterInfo
	{
        /// <summary>
        /// Values are fixed at construction; the class exposes no way to change them.
        /// </summary>
        private Int32 maximumBlockLength;
		private Int32 maximumSampleRate;
		private Boolean supportsEcrExtensions;
        
		internal ClusterInfo(Int32 maximumBlockLength, Int32 maximumSampleRate, Boolean supportsEcrExtensions)
		{
			this.maximumBlockLength = maximumBlockLength;
			this.maximumSampleRate = maximumSampleRate;
			this.supportsEcrExtensions = supportsEcrExtensions;
		}

		/// <summary>
		/// The maximum possible block length per input that can be recorded with this cluster.
		/// </summary>
		public Int32 MaximumBlockLength
        {
            get
            {
                return maximumBlockLength;
            }
        }

		/// <summary>
		/// The maximum possible sample rate that can be used with this cluster.
		/// </summary>
		public Int32 MaximumSampleRate
        {
            get
            {
                return maximumSampleRate;
            }
        }

        /// <summary>
        /// Returns true if the device supports TransPC is able to record data with a doubled sample rate by using an external clock.
        /// </summary>
        public Boolean SupportsEcrExtensions
        {
            get
            {
                return supportsEcrExtensions;
            }
        }
    }
}
