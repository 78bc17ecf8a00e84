/*
 * Integer raw-data form of EnvelopeData: minimum and maximum arrays per pair, stored as passed in.
 */
namespace Solrilor.Devices
{
    public class EnvelopeRawData
    {
        private int[] _min;
        private int[] _max;

        public EnvelopeRawData(int[] min, int[] max)
        {
            _min = min;
            _max = max;
        }

        public int[] Min
        {
            get => _min;
        }

        public int[] Max
        {
            get => _max;
        }

        /// <summary>
        /// Counts Min only, which matches Max when the object is built by GetEnvelopeRawData.
        /// </summary>
        public int Length
        {
            get => Min.Length;
        }
    }
}
