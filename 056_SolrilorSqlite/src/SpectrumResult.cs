using System;

namespace Solrilor.Sqlite
{
    /// <summary>
    /// Container for Spectrum data. 
    /// </summary>
    [Serializable()]
    public class SpectrumResult
    {

        public SpectrumResult()
        {
        }
        public double Frequency { get; set; }

        /// <summary>
        /// RMS amplitudes based at measurement frequency.
        /// </summary>
        public double[] Amplitudes { get; set; }
    }
}
