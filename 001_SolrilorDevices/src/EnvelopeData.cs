/*
 * Holds the minimum and maximum of each pair in a scaled-sample envelope; the arrays are kept as
 * passed in, not copied.
 */
namespace Solrilor.Devices
{
    public class EnvelopeData
    {
        private double[] _min;
        private double[] _max;

        public EnvelopeData(double[] min, double[] max)
        {
            _min = min;
            _max = max;
        }

        public double[] Min
        {
            get => _min;
        }

        public double[] Max
        {
            get => _max;
        }

        /// <summary>
        /// Counts Min only; GetEnvelopeData fills Min and Max to the same length.
        /// </summary>
        public int Length
        {
            get => Min.Length;
        }
    }
}
