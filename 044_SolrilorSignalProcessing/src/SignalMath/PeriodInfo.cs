namespace Solrilor.SignalProcessing.SignalMath
{
    using System;

    /// <summary>
    /// Provides information about signal periods detected by ScanPeriods function in
    /// Scalar class.
    /// </summary>
    public class PeriodInfo
    {
        /// <summary>
        /// Positions are fractional sample indices; both are NaN when no crossing was found.
        /// </summary>
        private readonly double first;
        private readonly double last;
        private readonly long numberOfPeriods;
        private readonly double durationPositive;
        private readonly double durationNegative;

        public PeriodInfo(long numberOfPeriods, double startOfFirstPeriod, double endOfLastPeriod,
            double durationPostive, double durationNegative)
        {
            this.first = startOfFirstPeriod;
            this.last = endOfLastPeriod;
            this.numberOfPeriods = numberOfPeriods;

            this.durationPositive = durationPostive;
            this.durationNegative = durationNegative;
        }

        /// <summary>
        /// The Start position of the first period (time or position).
        /// </summary>
        public double StartOfFirstPeriod
        {
            get
            {
                return first;
            }
        }

        /// <summary>
        /// The integer to calculate the FirstSample from StartOfFirstPeriod
        /// using Math.Ceiling.
        /// This calculation is associated with the level crossing calculation.
        /// </summary>
        public long FirstSample
        {
            get
            {
                // The small epsilon stops a position like 5.0000000000001 from rounding up to 6.
                return (long)Math.Ceiling(first - 0.0000000001d);
            }
        }

        /// <summary>
        /// The last position of the last period (time or position).
        /// </summary>
        public double EndOfLastPeriod
        {
            get
            {
                return last;
            }
        }

        /// <summary>
        /// The integer to calculate the LastSample from EndOfLastPeriod
        /// using Math.Floor.
        /// This calculation is associated with the level crossing calculation.
        /// </summary>
        public long LastSample
        {
            get
            {
                // The epsilon stops a position like 7.9999999999999 from rounding down to 7.
                return (long)Math.Floor(last + 0.0000000001d);
            }
        }

        public long NumberOfPeriods
        {
            get
            {
                return numberOfPeriods;
            }
        }

        public double DurationPositive
        {
            get
            {
                return durationPositive;
            }
        }

        public double DurationNegative
        {
            get
            {
                return durationNegative;
            }
        }

        ///<summary>
        /// Number of periods per unit of position.
        ///</summary>
        public double Frequency
        {
            get
            {
                if (numberOfPeriods == 0)
                {
                    return double.NaN;
                }

                // Example: 4 periods between 10 and 50 give 0.1 per unit.
                return numberOfPeriods / (last - first);
            }
        }

        ///<summary>
        /// Average length of one period.
        ///</summary>
        public double Period
        {
            get
            {
                if (numberOfPeriods == 0)
                {
                    return double.NaN;
                }

                return (last - first) / numberOfPeriods;
            }
        }
    }
}
