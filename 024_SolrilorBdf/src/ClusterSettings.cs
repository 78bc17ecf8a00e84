using System;
using System.Diagnostics.CodeAnalysis;

namespace Solrilor.Bdf
{
    /// <summary>
    /// Contains DAQ setup values for a bdf cluster
    /// </summary>
    public class ClusterSettings : IEquatable<ClusterSettings>
    {
        /// <summary>
        /// The parameterless constructor leaves all three values at their defaults.
        /// </summary>
        public ClusterSettings()
        {

        }

        public ClusterSettings(BdOperationMode mode, double sampleRateHertz, int timebaseDivisor)
        {
            Mode = mode;
            SampleRateHertz = sampleRateHertz;
            TimebaseDivisor = timebaseDivisor;
        }

        /// <summary>
        /// Gets or sets the cluster operation mode
        /// </summary>
        public BdOperationMode Mode { get; set; }

        /// <summary>
        /// Gets or sets the sampling rate of the underlying cluster
        /// </summary>
        public double SampleRateHertz { get; set; }

        /// <summary>
        /// Gets or sets the timebase divisor of the underlying cluster
        /// </summary>
        public int TimebaseDivisor { get; set; }

        /// <summary>
        /// Compares the mode, sample rate and timebase divisor of other and itself for equality
        /// </summary>
        /// <param name="other">The other cluster settings to compare with</param>
        /// <returns></returns>
        public bool Equals(ClusterSettings other)
        {
            if (ReferenceEquals(other, null)) return false;
            // Equality compares each value, so settings whose hashes collide are still told apart.
            return Mode == other.Mode
                && SampleRateHertz.Equals(other.SampleRateHertz)
                && TimebaseDivisor == other.TimebaseDivisor;
        }

        /// <summary>
        /// Compares the other object, if it is a cluster settings, value by value with itself.
        /// </summary>
        /// <param name="obj">The other object to compare</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as ClusterSettings);
        }

        ///<summary>
        /// Hashes the sample rate, mode and timebase divisor and combines the results into one hash.
        ///</summary>
        ///<returns>
        /// a hash code for the current object.
        ///</returns>
        ///<filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            // The mode, sample rate and divisor are combined in that order; each step multiplies
            // by 7 and wraps on overflow.
            var finalhash = Mode.GetHashCode();
            finalhash = finalhash * 7 + SampleRateHertz.GetHashCode();
            finalhash = finalhash * 7 + TimebaseDivisor.GetHashCode();
            return finalhash;
        }
    }

    /// <summary>
    /// The operation mode the device has been running in when acquiring the data of the cluster
    /// </summary>
    public enum BdOperationMode
    {
        /// <summary>
        /// As many sample as possible are recorded in succession, up to the available memory capacity. There is no trigger.
        /// </summary>
        Continuous,
        /// <summary>
        /// One block is recorded after the trigger.
        /// </summary>
        ECRSingle,
        /// <summary>
        /// For each trigger a block is recorded.
        /// </summary>
        ECRMulti,
        /// <summary>
        /// For each trigger a block is recorded.
        /// </summary>
        /// <remarks>The blocks are recorded with two sampling rates: with full rate and with half rate at the same time.</remarks>
        ECRSingleDual,
        /// <summary>
        /// For each trigger a block is recorded.
        /// </summary>
        /// <remarks>The blocks are recorded with two sampling rates: with full rate and with half rate at the same time.</remarks>
        ECRMultiDual
    }
}
