/*
 * Holds, immutably, the one-pass statistics that Scalar.GetMinMaxAndSumInfo and
 * GetMinMaxAndSumInfoSerial compute over a VirtualArray<double>: the extreme values with their
 * positions, plus three running sums. Each field is set once in the constructor and only read back
 * through getters.
 */
namespace Solrilor.SignalProcessing.SignalMath
{
    /// <summary>
    /// Provides the result of MinMax and Sum calculations.
    /// </summary>
    public class MinMaxAndSumInfo
    {
        private readonly double min;
        private readonly double max;
        /// <summary>
        /// These are virtual-array indices converted by BufferToVirtualIndex, not offsets from
        /// zero. For an empty signal both equal the signal's LowerBound and Min and Max are NaN. In
        /// the serial scan a tie keeps the first index, because a value replaces the extreme only
        /// when it is strictly greater or smaller.
        /// </summary>
        private readonly long ixOfMin;
        private readonly long ixOfMax;
        private readonly double sum;
        /// <summary>
        /// Sum of d*d over all samples, so a mean square needs no second pass. For samples 1 and
        /// -2, Sum is -1, SumSquared is 5 and SumAbs is 3.
        /// </summary>
        private readonly double sumSquared;
        private readonly double sumAbs;

        public MinMaxAndSumInfo(double min, double max,
            long ixOfMin, long ixOfMax, double sum, double sumSquared, double sumAbs)
        {
            this.min = min;
            this.max = max;
            this.ixOfMin = ixOfMin;
            this.ixOfMax = ixOfMax;
            this.sum = sum;
            this.sumSquared = sumSquared;
            this.sumAbs = sumAbs;
        }

        public double Min
        {
            get
            {
                return min;
            }
        }

        public double Max
        {
            get
            {
                return max;
            }
        }

        public long IndexOfMin
        {
            get
            {
                return ixOfMin;
            }
        }

        public long IndexOfMax
        {
            get
            {
                return ixOfMax;
            }
        }

        public double Sum
        {
            get
            {
                return sum;
            }
        }

        public double SumSquared
        {
            get
            {
                return sumSquared;
            }
        }

        public double SumAbs
        {
            get
            {
                return sumAbs;
            }
        }
    }
}
