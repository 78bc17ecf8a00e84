using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.SignalMath;

namespace Solrilor.SignalProcessing.Solrilor
{
    public static class SignalKernelFunctions
    {
        #region private helpers

        private static LevelChangeDirection? _direction;

        #endregion

        #region Level crossing

        /// <summary>
        /// Calculates the virtual array index where the values of a range cross a specified level.
        /// The crossing point is interpolated linearly between the samples bounding the crossing point.
        /// </summary>
        /// <param name="data">Array that contains the values to be scanned for level crossings.</param>
        /// <param name="start">Virtual array index of first value to scan.</param>
        /// <param name="length">The number of values to scan.</param>
        /// <param name="level">Level to which to find the crossing point.</param>
        /// <param name="direction">Transition direction to search: 1: transition from lower to higher values, -1: transition from higher to lower values.</param>
        /// <returns>Returns the virtual array index where the values cross the specified <paramref name="level"/>.</returns>
        /// <remarks>
        /// If no crossing is found, the function returns a NaN.
        /// </remarks>
        public static double FindLevelCrossing(VirtualArray<double> data, long start, long length, double level, Int32 direction)
        {
            // A range with zero or negative length is not checked against the array bounds.
            CheckArgument(data, start, length);

            // Only 1 (forward) and -1 (backward) are accepted.
            if (direction != 1 && direction != -1)
                throw new ArgumentOutOfRangeException("direction", ResSignalLib.DirectionMustBe1Or1);

            // A NaN level never compares equal, lower or higher, so it is reported as no crossing.
            if ( double.IsNaN( level ) )
                return double.NaN;

            if (direction == 1)
            {
                long end = start + length;
                long s;
                // Samples exactly on the level are skipped first, because their side cannot tell a
                // crossing direction. If fewer than two samples remain, there is no pair to
                // straddle the level.
                for (s = start; s < end && data[s] == level; s++)
                { }
                if (s >= end - 1)
                    return Double.NaN;
                // The scan continues on whatever side the first non-equal sample lies, so both
                // rising and falling crossings are found. The direction argument only chooses
                // whether the scan runs forward or backward.
                if (data[s] < level)
                {
                    while (++s < end && data[s] < level)
                    { }
                }
                else
                {
                    for (; s < end && data[s] > level; s++)
                    { }
                }
                if (s >= end)
                    return double.NaN;

                // A sample exactly on the level is returned as an integer position with no
                // interpolation.
                if (data[s] == level)
                    return s;

                // Linear interpolation between the bracketing samples. For example, data[s-1] = 1,
                // data[s] = 3 and level 2 give (s-1) + 0.5.
                return s - 1 + (level - data[s - 1]) / (data[s] - data[s - 1]);
            }
            else
            {
                // Backward scan: it starts at the last sample of the range and stops one before
                // start.
                long end = start - 1;
                long s;
                for (s = start + length - 1; s > end && data[s] == level; s--)
                { }
                if (s <= end + 1)
                    return Double.NaN;
                if (data[s] < level)
                {
                    while (--s > end && data[s] < level)
                    { }
                }
                else
                {
                    for (; s > end && data[s] > level; s--)
                    { }
                }
                
                if (s <= end)
                    return double.NaN;

                if (data[s] == level)
                    return s;

                // The bracketing pair here is s and s+1, so the fraction is measured from s. For
                // example, data[s] = 4, data[s+1] = 0 and level 3 give s + 0.25.
                return s + (level - data[s]) / (data[s + 1] - data[s]);
            }
        }

        /// <summary>
        /// Counts the consecutive crossings through <paramref name="level"/> in array <paramref name="data"/>, for crossings from below
        /// <paramref name="level"/> to above <paramref name="level"/>.
        /// </summary>
        /// <param name="data">Array with values to be scanned for <paramref name="level"/> crossings.</param>
        /// <param name="level">Level to find in <paramref name="data"/>.</param>
        /// <param name="hysteresis">The hysteresis that is used to prevent the crossing from being counted multiple times when
        /// the data oscillates around the level. The hysteresis is symmetrical around the <paramref name="level"/>.
        /// (<paramref name="level"/> - <paramref name="hysteresis"/>/2) is used to detect level transitions from above to below,
        /// and 
        /// (<paramref name="level"/> + <paramref name="hysteresis"/>/2) is used to detect level transitions from below to above.
        /// </param>
        /// <returns>Returns crossing count and fraction.</returns>
        public static PeriodInfo ScanPeriods(VirtualArray<double> data, double level, double hysteresis)
        {
            // The symmetric hysteresis is split evenly. For example, a hysteresis of 0.4 around
            // level 2 gives a window of [1.8, 2.2].
            return ScanPeriods(data, level, hysteresis / 2, hysteresis / 2);
        }

        /// <summary>
        /// Counts the consecutive crossings through <paramref name="level"/> in array <paramref name="data"/>, for crossings from below
        /// <paramref name="level"/> to above <paramref name="level"/>.
        /// </summary>
        /// <param name="data">Array with values to be scanned for <paramref name="level"/> crossings.</param>
        /// <param name="level">Level to find in <paramref name="data"/>.</param>
        /// <param name="hysteresisPos">The hysteresis that is used to prevent the crossing from being counted multiple times when
        /// the data oscillates around the level for crossings that go from below to above.
        /// <paramref name="level"/> + <paramref name="hysteresisPos"/> is used to detect level transitions from below to above.
        /// </param>
        /// <param name="hysteresisNeg">The hysteresis that is used to prevent the crossing from being counted multiple times when
        /// the data oscillates around the level for crossings that go from above to below.
        /// <paramref name="level"/> - <paramref name="hysteresisNeg"/> is used to detect level transitions from above to below,
        /// </param>
        /// <returns>Returns crossing count and fraction.</returns>
        public static PeriodInfo ScanPeriods(VirtualArray<double> data, double level, double hysteresisPos, double hysteresisNeg)
        {
            long numberOfPeriods;
            double first, last;
            double timePos, timeNeg;
            ScanPeriods(data, level, hysteresisPos, hysteresisNeg,
                        out numberOfPeriods, out first, out last, out timePos, out timeNeg);
            return new PeriodInfo(numberOfPeriods, first, last, timePos, timeNeg);
        }


        /// <summary>
        /// Counts the consecutive crossings through <paramref name="level"/> in array <paramref name="data"/>, for crossings from below
        /// <paramref name="level"/> to above <paramref name="level"/>.
        /// </summary>
        /// <param name="data">Array with values to be scanned for <paramref name="level"/> crossings.</param>
        /// <param name="level">Level to find in <paramref name="data"/>.</param>
        /// <param name="hysteresis">The hysteresis that is used to prevent the crossing from being counted multiple times when
        /// the data oscillates around the level. The hysteresis is symmetrical around the <paramref name="level"/>.
        /// (<paramref name="level"/> - <paramref name="hysteresis"/>/2) is used to detect level transitions from above to below,
        /// and 
        /// (<paramref name="level"/> + <paramref name="hysteresis"/>/2) is used to detect level transitions from below to above.
        /// </param>
        /// <param name="numberOfPeriods">Number of times that the signal crossed the specified level, between the <paramref name="first"/> and <paramref name="last"/> crossing.</param>
        /// <param name="first">Value containing the virtual array index of the first crossing.
        /// Value is NaN when no crossing was found.</param>
        /// <param name="last">Value containing the virtual array index of the last crossing.
        /// Value is NaN when no crossing was found.</param>
        public static void ScanPeriods(VirtualArray<double> data, double level, double hysteresis,
                                           out long numberOfPeriods, out double first, out double last)
        {
            double timePos, timeNeg;
            ScanPeriods(data, level, hysteresis / 2, hysteresis / 2,
                        out numberOfPeriods, out first, out last, out timePos, out timeNeg);
        }

        /// <summary>
        /// Counts the consecutive crossings through <paramref name="level"/> in array <paramref name="data"/>, for crossings from below
        /// <paramref name="level"/> to above <paramref name="level"/>.
        /// </summary>
        /// <param name="data">Array with values to be scanned for <paramref name="level"/> crossings.</param>
        /// <param name="level">Level to find in <paramref name="data"/>.</param>
        /// <param name="hysteresisPos">The hysteresis that is used to prevent the crossing from being counted multiple times when
        /// the data oscillates around the level for crossings that go from below to above.
        /// <paramref name="level"/> + <paramref name="hysteresisPos"/> is used to detect level transitions from below to above.
        /// </param>
        /// <param name="hysteresisNeg">The hysteresis that is used to prevent the crossing from being counted multiple times when
        /// the data oscillates around the level for crossings that go from above to below.
        /// <paramref name="level"/> - <paramref name="hysteresisNeg"/> is used to detect level transitions from above to below,
        /// </param>
        /// <param name="numberOfPeriods">Number of times that the signal crossed the specified level, between the <paramref name="first"/> and <paramref name="last"/> crossing.</param>
        /// <param name="first">Value containing the virtual array index of the first crossing.
        /// Value is NaN when no crossing was found.</param>
        /// <param name="last">Value containing the virtual array index of the last crossing.
        /// Value is NaN when no crossing was found.</param>
        public static void ScanPeriods(VirtualArray<double> data, double level, double hysteresisPos, double hysteresisNeg, 
                                        out long numberOfPeriods, out double first, out double last)
        {
            double timePos, timeNeg;
            ScanPeriods(data, level, hysteresisPos, hysteresisNeg,
                        out numberOfPeriods, out first, out last, out timePos, out timeNeg);
        }
        /// <summary>
        /// Counts the consecutive crossings through <paramref name="level"/> in array <paramref name="data"/>, for crossings from below
        /// <paramref name="level"/> to above <paramref name="level"/>.
        /// </summary>
        /// <param name="data">Array with values to be scanned for <paramref name="level"/> crossings.</param>
        /// <param name="level">Level to find in <paramref name="data"/>.</param>
        /// <param name="hysteresisPos">The hysteresis that is used to prevent the crossing from being counted multiple times when
        /// the data oscillates around the level for crossings that go from below to above.
        /// <paramref name="level"/> + <paramref name="hysteresisPos"/> is used to detect level transitions from below to above.
        /// </param>
        /// <param name="hysteresisNeg">The hysteresis that is used to prevent the crossing from being counted multiple times when
        /// the data oscillates around the level for crossings that go from above to below.
        /// <paramref name="level"/> - <paramref name="hysteresisNeg"/> is used to detect level transitions from above to below,
        /// </param>
        /// <param name="numberOfPeriods">Number of times that the signal crossed the specified level, between the <paramref name="first"/> and <paramref name="last"/> crossing.</param>
        /// <param name="first">Value containing the virtual array index of the first crossing.
        /// Value is NaN when no crossing was found.</param>
        /// <param name="last">Value containing the virtual array index of the last crossing.
        /// Value is NaN when no crossing was found.</param>
        /// <param name="timePos">Sum over all crossings from below to above <paramref name="level"/> of all time intervals
        /// where the signal was above <paramref name="level"/>.
        /// </param>
        /// <param name="timeNeg">Sum over all crossings from above to below <paramref name="level"/> of all time intervals
        /// where the signal was below <paramref name="level"/>
        /// </param>
        public static void ScanPeriods(VirtualArray<double> data, double level, double hysteresisPos, double hysteresisNeg, 
                                        out long numberOfPeriods, out double first, out double last,
                                        out double timePos, out double timeNeg)
        {
            numberOfPeriods = 0;
            first = last = Double.NaN;
            timeNeg = timePos = 0;
            // The counter starts at -1 so the first crossing becomes crossing 0. That crossing
            // only sets the reference position, and intervals are measured from it.
            long crossings = -1;
            double last_pos = double.NaN;
            double local_timePos = 0;
            double local_timeNeg = 0;

            // Absolute values are used, so the sign of the hysteresis arguments does not matter.
            double lowLevel = level - Math.Abs(hysteresisNeg);
            double highLevel = level + Math.Abs(hysteresisPos);

            // When both hysteresis values are zero, the window collapses and the enumerator
            // constructor would throw. The method returns instead with no crossings: the count is
            // 0 and first and last are NaN.
            if (highLevel <= lowLevel)
                return;
            using (var it = new LevelChangeEnumerator(data, level, lowLevel, highLevel))
            {
                while (it.MoveNext())
                {
                    Double pos = it.Current.Position;
                    if (++crossings == 0)
                    {
                        first = last_pos = pos;
                    }
                    else
                    {
                        // A HighToLow crossing ends an interval spent above the level, so that
                        // interval goes to the positive time, and the reverse for LowToHigh. For
                        // example, crossings up at 10, down at 15 and up at 30 give timePos 5 and
                        // timeNeg 15.
                        if (it.Current.Direction == LevelChangeDirection.HighToLow)
                            local_timePos += pos - last_pos;
                        else
                            local_timeNeg += pos - last_pos;
                        last_pos = pos;

                        // Outputs are committed only on every second crossing, so a half period at
                        // the end is left out of the count, of last and of the times. In the
                        // example above, the result is 1 period with first 10 and last 30.
                        if ((crossings % 2) == 0)
                        {
                            numberOfPeriods = crossings / 2;
                            last = pos;
                            timePos = local_timePos;
                            timeNeg = local_timeNeg;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the crossing direction at which period parts start, as detected in the last call to ScanPeriods that collects period parts.
        /// </summary>
        public static LevelChangeDirection? Direction { get { return _direction; }}

        /// <summary>
        /// A part is opened or closed only by crossings in the start direction, and other crossings
        /// are ignored. The first accepted crossing opens a part. Each later one closes the open
        /// part with its own position and opens the next part there, so consecutive parts share
        /// their boundary position.
        /// </summary>
        private static void AddPeriodPart(List<PeriodPart> crossings, ref PeriodPart part, double crossingVal, LevelChangeDirection direction)
        {
            // The direction is kept in a static field, so it is shared by all callers and reflects
            // the most recent scan.
            if (SignalKernelFunctions._direction != null && !(_direction == direction))
                return;

            if (part == null)
            {
                SignalKernelFunctions._direction = direction;
                part = new PeriodPart(crossingVal, double.NaN);
            }
            else
            {
                part.EndPos = crossingVal;
                // A copy is stored because the part object that was passed by ref is replaced
                // right after.
                crossings.Add(part.Copy());
                SignalKernelFunctions._direction = direction;
                part = new PeriodPart(crossingVal, double.NaN);
            }
        }

        /// <summary>
        /// Counts the consecutive crossings through <paramref name="level"/> in array <paramref name="data"/>, for crossings from below
        /// <paramref name="level"/> to above <paramref name="level"/>.
        /// </summary>
        /// <param name="data">Array with values to be scanned for <paramref name="level"/> crossings.</param>
        /// <param name="startIndex">Virtual array index at which to start scanning.</param>
        /// <param name="level">Level to find in <paramref name="data"/>.</param>
        /// <param name="hysteresisPos">The hysteresis that is used to prevent the crossing from being counted multiple times when
        /// the data oscillates around the level for crossings that go from below to above.
        /// <paramref name="level"/> + <paramref name="hysteresisPos"/> is used to detect level transitions from below to above.
        /// </param>
        /// <param name="hysteresisNeg">The hysteresis that is used to prevent the crossing from being counted multiple times when
        /// the data oscillates around the level for crossings that go from above to below.
        /// <paramref name="level"/> - <paramref name="hysteresisNeg"/> is used to detect level transitions from above to below,
        /// </param>
        /// <param name="numberOfPeriods">Number of times that the signal crossed the specified level, between the <paramref name="first"/> and <paramref name="last"/> crossing.</param>
        /// <param name="first">Value containing the virtual array index of the first crossing.
        /// Value is NaN when no crossing was found.</param>
        /// <param name="last">Value containing the virtual array index of the last crossing.
        /// Value is NaN when no crossing was found.</param>
        /// <param name="timePos">Sum over all crossings from below to above <paramref name="level"/> of all time intervals
        /// where the signal was above <paramref name="level"/>.
        /// </param>
        /// <param name="timeNeg">Sum over all crossings from above to below <paramref name="level"/> of all time intervals
        /// where the signal was below <paramref name="level"/>
        /// </param>
        /// <param name="crossings">Returns the completed period parts between consecutive crossings in the same direction.</param>
        /// <param name="initializePeriodPart">Period part to continue with, or null to start a new one.</param>
        /// <param name="StartDirection">Crossing direction at which period parts start, or null to take the direction of the first crossing.</param>
        public static void ScanPeriods(VirtualArray<double> data, long startIndex, double level, double hysteresisPos, double hysteresisNeg,
                                        out long numberOfPeriods, out double first, out double last,
                                        out double timePos, out double timeNeg, out List<PeriodPart> crossings, 
                                        PeriodPart initializePeriodPart, LevelChangeDirection? StartDirection
            )
        {
            numberOfPeriods = 0;
            first = last = Double.NaN;
            timeNeg = timePos = 0;
            crossings = new List<PeriodPart>();
            long numberOfCrossings = -1;
            double last_pos = double.NaN;
            double local_timePos = 0;
            double local_timeNeg = 0;
            // A part carried over from an earlier scan is closed by the first accepted crossing in
            // this scan.
            PeriodPart CrossingPart = initializePeriodPart;
            // Setting the start direction here means AddPeriodPart only accepts crossings in that
            // direction. When it is null, the first crossing decides the direction.
            _direction = StartDirection;

            // Unlike the overload without a start index, this one does not return early for zero
            // hysteresis. A collapsed window reaches the enumerator constructor.
            using (var it = new LevelChangeEnumerator(data, startIndex, level, level - Math.Abs(hysteresisNeg), level + Math.Abs(hysteresisPos)))
            {
                while (it.MoveNext())
                {
                    Double pos = it.Current.Position;
                    if (++numberOfCrossings == 0)
                    {
                        AddPeriodPart(crossings, ref CrossingPart, pos, it.Current.Direction);
                        first = last_pos = pos;
                    }
                    else
                    {
                        if (it.Current.Direction == LevelChangeDirection.HighToLow)
                        {
                            AddPeriodPart(crossings, ref CrossingPart, pos, it.Current.Direction);
                            local_timePos += pos - last_pos;
                        }
                        else
                        {
                            AddPeriodPart(crossings, ref CrossingPart, pos, it.Current.Direction);
                            local_timeNeg += pos - last_pos;
                        }
                        last_pos = pos;

                        // As in the overload above, totals are committed only at even crossing
                        // counts. The list of parts, however, also includes the parts completed
                        // after the last committed crossing.
                        if ((numberOfCrossings % 2) == 0)
                        {
                            numberOfPeriods = numberOfCrossings / 2;
                            last = pos;
                            timePos = local_timePos;
                            timeNeg = local_timeNeg;
                        }
                    }
                }
            }
        }

        #endregion

        #region Digital levels

        /// <summary>
        /// Determines the low and high level of a (T)TL-logic level signal, assuming that the minimum and maximum value of the signal
        /// are supplied by the caller.
        /// </summary>
        /// <param name="data">Array that contains the values to be scanned for new low and high levels.</param>
        /// <param name="yMin">Minimum value of the signal</param>
        /// <param name="yMax">Maximum value of the signal</param>
        /// <param name="low">Will be set to the low level in case of success.</param>
        /// <param name="high">Will be set to the high level in case of success.</param>
        /// <returns>True if the signal could be detected as a 2-state digital signal, otherwise false.</returns>
        public static bool GetDigitalStateLevels(VirtualArray<double> data, double yMin, double yMax, out double low, out double high)
        {
            low = high = double.NaN;
            // At least two samples are needed so that the first and last values can be compared.
            if (data.Length < 2)
                return false;

            double firstValue = data[data.LowerBound];
            double lastValue = data[data.UpperBound];

            double firstSignalValue;
            double secondSignalValue;
            bool isGroundOrV0;

            if (firstValue <= lastValue)
            {
                firstSignalValue = firstValue;
                secondSignalValue = lastValue;
            }
            else
            {
                firstSignalValue = lastValue;
                secondSignalValue = firstValue;
            }

            isGroundOrV0 = true;
            double vRange = yMax - yMin;
            // A constant signal has no range to bin and cannot have two states.
            if (vRange == 0)
                return false;
            // The signal is treated as starting and ending on its two states when each endpoint is
            // within 20% of the full range from yMin or yMax. For example, with a range of 0..5,
            // the lower endpoint must be at most 1 and the higher one at least 4.
            if ((yMax - secondSignalValue) / vRange > 0.2)
                isGroundOrV0 = false;
            if ((firstSignalValue - yMin) / vRange > 0.2)
                isGroundOrV0 = false;
            // These endpoint levels stay in the outputs when a later check returns false. They are
            // replaced only when the histogram analysis succeeds.
            if (isGroundOrV0)
            {
                low = firstSignalValue;
                high = secondSignalValue;
            }

            //The histogram is computed with 256 bins first. Depending on the number of occupied bins it is recomputed with 128, 64 or 32 bins.
            long[] histogram = SignalKernelFunctions.Histogram(data, yMin, yMax, 256);
            int nBins = 0;
            foreach (long b in histogram)
                if (b > 0)
                    nBins++;
            // The histogram is recomputed with fewer bins when few bins are occupied. This makes
            // each state's samples gather into fewer, fuller bins.
            if ( nBins <= 32 )
                histogram = SignalKernelFunctions.Histogram(data, yMin, yMax, 32);
            else if (nBins <= 64)
                histogram = SignalKernelFunctions.Histogram(data, yMin, yMax, 64);
            else if (nBins <= 128)
                histogram = SignalKernelFunctions.Histogram(data, yMin, yMax, 128);
            double birarySignalThreshold = 0.0;
            foreach( long v in histogram )
            {
                double dv = v;
                birarySignalThreshold += dv * dv;
            }
            if (birarySignalThreshold == 0)
                return false;
            // This is N² divided by the sum of squared bin counts, which is the effective number
            // of occupied bins. For example, 1000 samples split evenly over 2 bins give 1e6 / (2 ×
            // 500²) = 2.
            birarySignalThreshold = data.Length * (double) data.Length / birarySignalThreshold;

            //Find Min and Max bins (containing the low and high values of a digital signal)
            int ixMax = -1;
            int ixMin = -1;
            // A bin must hold more than twice that value to qualify as a state bin. The low state
            // is searched in the lower half of the bins, and the high state in the upper half.
            long maxBinLevel = (long) ( birarySignalThreshold * 2 );
            long minBinLevel = maxBinLevel;
            int nBinsHalf = histogram.Length / 2;
            // The strict > keeps the first of equal-height bins.
            for (int i = 0; i < nBinsHalf; i++)
                if (histogram[i] > maxBinLevel)
                {
                    maxBinLevel = histogram[i];
                    ixMin = i;
                }
            for (int i = nBinsHalf; i < histogram.Length; i++)
                if (histogram[i] > minBinLevel)
                {
                    minBinLevel = histogram[i];
                    ixMax = i;
                }
            if (ixMin == -1 || ixMax == -1)
                return false;
            //Abort if Min & Max bins too close to each other
            if (ixMax - ixMin < histogram.Length * 20 / 100)
                return false;

            //Compute the low and high levels from the entire signal, taking into account only the samples in the contributing bins
            long nLow = 0;
            long nHigh = 0;
            double sumLow = 0.0;
            double sumHigh = 0.0;
            // Each state's level is averaged over its peak bin and the bins on either side. This
            // catches samples that fell just across a bin boundary. At the edges, bin -1 or bin
            // nBins simply extends the range past yMin or yMax.
            double lowBoundMin = LowerBoundOfHistogramBin(yMin, yMax, histogram.Length, ixMin - 1);
            double upBoundMin = UpperBoundOfHistogramBin(yMin, yMax, histogram.Length, ixMin + 1);
            double lowBoundMax = LowerBoundOfHistogramBin(yMin, yMax, histogram.Length, ixMax - 1);
            double upBoundMax = UpperBoundOfHistogramBin(yMin, yMax, histogram.Length, ixMax + 1);
            {
                long upBound = data.UpperBound;
                for (long i = data.LowerBound; i <= upBound; i++)
                {
                    double v = data[i];
                    // Both tests run for each sample, so a sample falling in both widened ranges
                    // counts toward both states.
                    if (v >= lowBoundMin && v <= upBoundMin)
                    {
                        sumLow += v;
                        nLow++;
                    }
                    if (v >= lowBoundMax && v <= upBoundMax)
                    {
                        sumHigh += v;
                        nHigh++;
                    }
                }
            }
            if (nLow == 0 || nHigh == 0)
                return false;
            low = (double)sumLow / nLow;
            high = (double)sumHigh / nHigh;
            return true;
        }

        /// <summary>
        /// For example, with range 0..10 and 5 bins, bin 2 starts at 4. A bin index outside
        /// 0..nBins-1 gives a bound outside the range.
        /// </summary>
        public static double LowerBoundOfHistogramBin(double minValue, double maxValue, int nBins, int bin)
        {
            return minValue + bin * (maxValue - minValue) / nBins;
        }

        /// <summary>
        /// For example, with range 0..10 and 5 bins, bin 2 ends at 6.
        /// </summary>
        public static double UpperBoundOfHistogramBin(double minValue, double maxValue, int nBins, int bin)
        {
            return minValue + (bin + 1) * (maxValue - minValue) / nBins;
        }

#endregion

        #region Histogram

        /// <summary>
        /// Computes the histogram of array <paramref name="data"/> that contains the elements with values in the range
        /// [<paramref name="minValue"/>, <paramref name="maxValue"/>] divided into <c>histogram.Length()</c> equal, contiguous bins.
        /// </summary>
        /// <param name="data">The values to be binned.</param>
        /// <param name="minValue">The value at which the binning starts.</param>
        /// <param name="maxValue">The value at which the binning ends.</param>
        /// <param name="histogram">
        /// Histogram to be filled with the number of values that fall into each bin.
        /// Bin 0 contains all values in the interval [minValue .. minValue + binSize[,
        /// bin 1 contains all values in the interval [minValue + binSize .. minValue + 2 * binSize[, and so on.
        /// </param>
        public static void Histogram(VirtualArray<double> data, double minValue, double maxValue, long[] histogram)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (histogram.Length == 0)
                new ArgumentOutOfRangeException("histogram", ResSignalLib.TheNumberOfBinsMustBePositiveButIsZero);
            // The passed array is cleared first, so any earlier content is discarded.
            for (int i = 0; i < histogram.Length; i++)
                histogram[i] = 0;
            // If the range is given reversed, binning is done on the swapped range and the bin
            // order is mirrored. Bin 0 then holds values next to the first argument.
            bool reverse = minValue > maxValue;
            if (reverse)
            {
                double tmp = minValue;
                minValue = maxValue;
                maxValue = tmp;
            }
            // Every bin has the same width. With zero width, every in-range value maps to an index
            // that is clamped into the array.
            double binSize = (maxValue - minValue) / histogram.Length;

            data.BufferedForEach(BufferAccess.ReadOnly,
                                   (BufferedForEachArgs<double> args) =>
                                   {
                                       for (int i = args.First; i <= args.Last; i++)
                                       {
                                           Double x = args.Buffer[i];
                                           if (double.IsNaN(x))
                                               continue;
                                           // NaN and values outside the range are not counted, so
                                           // the bin totals can be less than the sample count.
                                           if (x >= minValue && x <= maxValue)
                                           {
                                               int index = (int)((x - minValue) / binSize);
                                               if (index < 0)
                                                   index = 0;
                                               // A value equal to maxValue would compute one index
                                               // past the end, so it is put in the last bin. For
                                               // example, range 0..10 with 5 bins puts x = 10 at
                                               // index 5, which becomes 4.
                                               if (index >= histogram.Length)
                                                   index = histogram.Length - 1;
                                               histogram[reverse ? histogram.Length - 1 - index : index]++;
                                           }
                                       }
                                   });
        }

        /// <summary>
        /// Computes the histogram of array <paramref name="data"/> that contains the elements with values in the range
        /// [<paramref name="minValue"/>, <paramref name="maxValue"/>] divided into <paramref name="nBins"/> equal,
        /// contiguous bins.
        /// </summary>
        /// <param name="data">The values to be binned.</param>
        /// <param name="minValue">The value at which the binning starts.</param>
        /// <param name="maxValue">The value at which the binning ends.</param>
        /// <param name="nBins">The number of bins to be used.</param>
        /// <returns>An array of length <paramref name="nBins"/> with the numbers of values that fall into each bin.
        /// Bin 0 contains all values in the interval [minValue .. minValue + binSize[,
        /// bin 1 contains all values in the interval [minValue + binSize .. minValue + 2 * binSize[, and so on.
        /// </returns>
        public static long[] Histogram(VirtualArray<double> data, double minValue, double maxValue, int nBins)
        {
            long[] histogram = new long[nBins];
            Histogram(data, minValue, maxValue, histogram);
            return histogram;
        }

#endregion

        #region min-max

        /// <summary>
        /// Finds the lowest and highest values in an array of doubles.
        /// All NaN values are ignored.
        /// </summary>
        /// <param name="data">Array to be scanned for min and / or max values.</param>
        /// <param name="ixMin">Will be set virtual array to element index of the value of <paramref name="data"/> that is lowest
        /// (the first instance that is encountered if there is more than 1), or to null if no valid value exists.</param>
        /// <param name="ixMax">Will be set virtual array to element index of the value of <paramref name="data"/> that is highest
        /// (the first instance that is encountered if there is more than 1), or to null if no valid value exists.</param>
        public static void ScanMinMax(VirtualArray<double> data, out long? ixMin, out long? ixMax)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            double max = Double.NegativeInfinity;
            double min = Double.PositiveInfinity;

            long? localIxMax = null;
            long? localIxMin = null;

            data.BufferedForEach(BufferAccess.ReadOnly,
                                   (BufferedForEachArgs<double> args) =>
                                   {
                                       // The running extremes are copied into locals for each
                                       // buffer and written back afterwards. This carries them
                                       // from one buffer to the next.
                                       double localMax = max;
                                       double localMin = min;

                                       for (int i = args.First; i <= args.Last; i++)
                                       {
                                           Double x = args.Buffer[i];
                                           // NaN fails both comparisons, so it is skipped without
                                           // a separate test. The strict comparisons keep the
                                           // first index of equal extremes.
                                           if (x > localMax)
                                           {
                                               localMax = x;
                                               // Indices are converted from buffer positions to
                                               // virtual array indices.
                                               localIxMax = args.BufferToVirtualIndex(i);
                                           }
                                           if (x < localMin)
                                           {
                                               localMin = x;
                                               localIxMin = args.BufferToVirtualIndex(i);
                                           }
                                       }

                                       max = localMax;
                                       min = localMin;
                                   });

            // The indices stay null when every value is NaN or the array is empty.
            ixMin = localIxMin;
            ixMax = localIxMax;
        }

        #endregion

        #region private helpers

        private static void CheckArgument(VirtualArray<double> data, long start, long length)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            if (length > 0)
            {
                if (!data.IsValidIndex(start) || !data.IsValidIndex(start + length - 1))
                    throw new ArgumentException(ResSignalLib.TheSpecifiedDataRangeFallsOutsideOfTheArrayIndexRange);
            }
        }

        /// <summary>
        /// Calculates the sum, sum of squared and sum of absolute value of samples.
        /// </summary>
        /// <param name="data">Virtual array with values.</param>
        /// <param name="sum">Sum of all samples.</param>
        /// <param name="sumSquared">Sum of all squared values.</param>
        /// <param name="sumAbs">Sum of absolute values of all values.</param>
        public static void CalculateSums(VirtualArray<double> data, out double sum, out double sumSquared, out double sumAbs)
        {
            // The float literal 0.0F converts exactly to the double zero, so the results are plain
            // sums of the values.
            CalculateSums(data, 0.0F, out sum, out sumSquared, out sumAbs);
        }

        /// <summary>
        /// Calculates the sum, sum of squared and sum of absolute value of samples.
        /// </summary>
        /// <param name="data">Virtual array with values.</param>
        /// <param name="baseLine">Reference level that is subtracted from signal values.</param>
        /// <param name="sum">Sum of all samples.</param>
        /// <param name="sumSquared">Sum of all squared values.</param>
        /// <param name="sumAbs">Sum of absolute values of all values.</param>
        public static void CalculateSums(VirtualArray<double> data, double baseLine, out double sum, out double sumSquared, out double sumAbs)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            double localSum = 0;
            double localSumSquared = 0;
            double localSumAbs = 0;

            data.BufferedForEach(BufferAccess.ReadOnly,
            (BufferedForEachArgs<double> args) =>
            {
                // Running totals are carried from buffer to buffer through these locals.
                double localSumLoop = localSum;
                double localSumSquaredLoop = localSumSquared;
                double localSumAbsLoop = localSumAbs;

                for (int i = args.First; i <= args.Last; i++)
                {
                    // The baseline is subtracted before squaring, so sumSquared is a sum of
                    // squared deviations from the baseline.
                    Double x = args.Buffer[i] - baseLine;

                    localSumLoop += x;
                    localSumSquaredLoop += x * x;
                    localSumAbsLoop += Math.Abs(x);
                }

                localSum = localSumLoop;
                localSumSquared = localSumSquaredLoop;
                localSumAbs = localSumAbsLoop;
            });

            sum = localSum;
            sumSquared = localSumSquared;
            sumAbs = localSumAbs;
        }

        #endregion

        #region structs

        public class PeriodPart
        {
            public double StartPos { get { return _startPos; } set { _startPos = value; } }
            public double EndPos { get { return _endPos; } set { _endPos = value; } }
            private double _startPos = double.NaN;
            private double _endPos = double.NaN;
            public PeriodPart(double startPos, double endPos)
            {
                _startPos = startPos;
                _endPos = endPos;
            }

            public bool IsCrossingComplete { get { return !double.IsNaN(EndPos); } }
            public double TPeriod { get { return EndPos - StartPos; } }
            public PeriodPart Copy() { return new PeriodPart(StartPos, EndPos); }
        }

        public enum LevelChangeDirection
        {
            LowToHigh = +1,
            HighToLow = -1
        }

        public struct DigitalLevelChange
        {
            public double LeaveOldStatePosition;
            public double EnterNewStatePosition;
            public LevelChangeDirection Direction;
        }

        /// <summary>
        /// Represents a signal crossing at a predetermined level.
        /// </summary>
        public struct LevelChange
        {
            /// <summary>
            /// Virtual array position (sample index or time) at which the signal enters (for upcrossings) or leaves (for downcrossings)
            /// the window <c>[lowerWindowLevel .. upperWindowLevel]</c>.
            /// </summary>
            public double Position;

            /// <summary>
            /// <see cref="LevelChangeDirection.LowToHigh"/> for rising edge detection; else <see cref="LevelChangeDirection.HighToLow"/>.
            /// </summary>
            public LevelChangeDirection Direction;
        }

        /// <summary>
        /// Gives a summary of the characteristics relating to digital state transitions of a signal.
        /// </summary>
        public class DigitalLevelTransitionInfo
        {
            /// <summary>
            /// Number of pulses at low level.
            /// </summary>
            public readonly long NumberOfLowPulses;

            /// <summary>
            /// Number of pulses at high level.
            /// </summary>
            public readonly long NumberOfHighPulses;

            /// <summary>
            /// Average time duration of pulses at low level, in virtual array index units (typically samples).
            /// </summary>
            public readonly double AverageLowPulseWidth;

            /// <summary>
            /// Average time duration of pulses at high level, in virtual array index units (typically samples).
            /// </summary>
            public readonly double AverageHighPulseWidth;

            /// <summary>
            /// Average fraction of time that the signal spends at high level,
            /// <c>AverageHighPulseWidth / (AverageHighPulseWidth + AverageLowPulseWidth)</c>
            /// </summary>
            public readonly double DutyFactor;

            /// <summary>
            /// Jitter of the low level cycle time, standard deviation of all low states.
            /// </summary>
            public readonly double JitterLowDuration;

            /// <summary>
            /// Jitter of the high level cycle time, standard deviation of all high states.
            /// </summary>
            public readonly double JitterHighDuration;

            /// <summary>
            /// Jitter of the low-to-high transition, standard deviation of the time intervals between consecutive low-to-high transitions.
            /// </summary>
            public readonly double JitterLowToHighTransition;

            /// <summary>
            /// Jitter of the high-to-low transition, standard deviation of the time intervals between consecutive high-to-low transitions.
            /// </summary>
            public readonly double JitterHighToLowTransition;

            public DigitalLevelTransitionInfo(LevelChangeEnumerator levelChangeEnumerator)
            {
                // The first crossing only sets the reference position. Each later crossing closes
                // the pulse that began at the previous one.
                StatisticAccumulator highDurationAccu = new StatisticAccumulator();
                StatisticAccumulator lowDurationAccu = new StatisticAccumulator();
                StatisticAccumulator lowToHighTransitionAccu = new StatisticAccumulator();
                StatisticAccumulator highToLowTransitionAccu = new StatisticAccumulator();

                // Reset makes the summary start from the beginning even if the enumerator has been
                // used already.
                levelChangeEnumerator.Reset();
                if (levelChangeEnumerator.MoveNext())
                {
                    double lastModeChange = double.NaN;
                    double pos = levelChangeEnumerator.Current.Position;
                    while (levelChangeEnumerator.MoveNext())
                    {
                        double pos1 = levelChangeEnumerator.Current.Position;
                        if (levelChangeEnumerator.Current.Direction == LevelChangeDirection.LowToHigh)
                        {
                            // A LowToHigh crossing ends a stretch spent low, so the interval goes
                            // to the low-pulse width.
                            lowDurationAccu.AppendValue(pos1 - pos);
                            if (!double.IsNaN(lastModeChange))
                                lowToHighTransitionAccu.AppendValue(pos1 - lastModeChange);
                        }
                        else
                        {
                            highDurationAccu.AppendValue(pos1 - pos);
                            if (!double.IsNaN(lastModeChange))
                                highToLowTransitionAccu.AppendValue(pos1 - lastModeChange);
                        }
                        lastModeChange = pos;
                        pos = pos1;
                    }
                }
                NumberOfLowPulses = lowDurationAccu.Count;
                NumberOfHighPulses = highDurationAccu.Count;
                AverageLowPulseWidth = lowDurationAccu.Average;
                AverageHighPulseWidth = highDurationAccu.Average;
                // The duty factor is NaN when either kind of pulse is missing. For example, high
                // pulses averaging 3 and low pulses averaging 7 give 0.3.
                DutyFactor = AverageHighPulseWidth / (AverageHighPulseWidth + AverageLowPulseWidth);
                JitterLowDuration = lowDurationAccu.StdDev;
                JitterHighDuration = highDurationAccu.StdDev;
                JitterLowToHighTransition = lowToHighTransitionAccu.StdDev;
                JitterHighToLowTransition = highToLowTransitionAccu.StdDev;
            }
        }


        /// <summary>
        /// Gives a summary of the characteristics relating to digital state transitions of a signal.
        /// </summary>
        public class DigitalLevelTransitionDurationInfo
        {
            /// <summary>
            /// Average time delay between state change detection at the start and the end of the low-to-high transition.
            /// The actual transition duration may be shorter, due to excessive hysteresis in the state detection.
            /// </summary>
            public readonly double AverageLowToHighTransitionDuration;

            /// <summary>
            /// Average time delay between state change detection at the start and the end of the high-to-low transition.
            /// The actual transition duration may be shorter, due to excessive hysteresis in the state detection.
            /// </summary>
            public readonly double AverageHighToLowTransitionDuration;

            public DigitalLevelTransitionDurationInfo(DigitalLevelChangeEnumerator levelChangeEnumerator)
            {
                StatisticAccumulator lowToHighTransitionAccu = new StatisticAccumulator();
                StatisticAccumulator highToLowTransitionAccu = new StatisticAccumulator();
                levelChangeEnumerator.Reset();
                while (levelChangeEnumerator.MoveNext())
                {
                    DigitalLevelChange change = levelChangeEnumerator.Current;
                    if (change.Direction == LevelChangeDirection.LowToHigh)
                        lowToHighTransitionAccu.AppendValue(change.EnterNewStatePosition - change.LeaveOldStatePosition);
                    else
                        highToLowTransitionAccu.AppendValue(change.EnterNewStatePosition - change.LeaveOldStatePosition);
                }
                AverageLowToHighTransitionDuration = lowToHighTransitionAccu.Average;
                AverageHighToLowTransitionDuration = highToLowTransitionAccu.Average;
            }
        }

        /// <summary>
        /// Overshoot or undershoot at low-to-high or high-to-low digital transitions.
        /// </summary>
        public class OvershootInfo
        {
            /// <summary>
            /// Average overshoot preceding a low-to-high transition, relative to <c>lowLevel</c>.
            /// </summary>
            public readonly double LowToHighPreTransitionOvershoot;

            /// <summary>
            /// Average undershoot preceding a low-to-high transition, relative to <c>lowLevel</c>.
            /// </summary>
            public readonly double LowToHighPreTransitionUndershoot;

            /// <summary>
            /// Average overshoot following a low-to-high transition, relative to <c>highLevel</c>.
            /// </summary>
            public readonly double LowToHighPostTransitionOvershoot;

            /// <summary>
            /// Average undershoot following a low-to-high transition, relative to <c>highLevel</c>.
            /// </summary>
            public readonly double LowToHighPostTransitionUndershoot;

            /// <summary>
            /// Average overshoot preceding a high-to-low transition, relative to <c>highLevel</c>.
            /// </summary>
            public readonly double HighToLowPreTransitionOvershoot;

            /// <summary>
            /// Average undershoot preceding a high-to-low transition, relative to <c>highLevel</c>.
            /// </summary>
            public readonly double HighToLowPreTransitionUndershoot;

            /// <summary>
            /// Average overshoot following a high-to-low transition, relative to <c>LowLevel</c>.
            /// </summary>
            public readonly double HighToLowPostTransitionOvershoot;

            /// <summary>
            /// Average undershoot following a high-to-low transition, relative to <c>LowLevel</c>.
            /// </summary>
            public readonly double HighToLowPostTransitionUndershoot;

            /// <summary>
            /// Gets the index of the first minimum of the signal in the window [<paramref name="first"/>, <paramref name="last"/>].
            /// Only if no minimum exists because the entire window consist of NaN values,
            /// then <paramref name="last"/> is used instead and the NaN value is replaced by <c>+Infinity</c>. 
            /// </summary>
            /// <param name="data">Signal data.</param>
            /// <param name="first">Start of window in which to find the minimum.</param>
            /// <param name="last">End of window in which to find the minimum.</param>
            /// <param name="index">Index of first minimum in window.
            /// If the data in the window are all NaN values, then <paramref name="last"/> is returned instead
            /// as a special case.</param>
            /// <param name="min">Minimum of the signal, in the window <paramref name="first"/> and <paramref name="last"/>.
            /// </param>
            private static void GetMin(VirtualArray<double> data, long first, long last, out long index, out double min)
            {
                long? ix, dummy;
                // The slice starts at first. The returned index is then read back through data, so
                // it is assumed to match the indexing of data.
                ScanMinMax(data.Slice(first, last - first + 1), out ix, out dummy);
                if (ix.HasValue)
                {
                    index = ix.Value;
                    min = data[ix.Value];
                }
                else
                {
                    // When the window is all NaN, last and +Infinity are returned so the caller's
                    // level comparisons fail.
                    index = last;
                    min = double.PositiveInfinity;
                }
            }
            /// <summary>
            /// Gets the index of the first maximum of the signal in the window [<paramref name="first"/>, <paramref name="last"/>].
            /// Only if no maximum exists because the entire window consist of NaN values,
            /// then <paramref name="last"/> is used instead and the NaN value is replaced by <c>-Infinity</c>. 
            /// </summary>
            /// <param name="data">Signal data.</param>
            /// <param name="first">Start of window in which to find the maximum.</param>
            /// <param name="last">End of window in which to find the maximum.</param>
            /// <param name="index">Index of first maximum in window.
            /// If the data in the window are all NaN values, then <paramref name="last"/> is returned instead
            /// as a special case.</param>
            /// <param name="max">Maximum of the signal, in the window <paramref name="first"/> and <paramref name="last"/>.
            /// </param>
            private static void GetMax(VirtualArray<double> data, long first, long last, out long index, out double max)
            {
                long? ix, dummy;
                ScanMinMax(data.Slice(first, last - first + 1), out dummy, out ix);
                if (ix.HasValue)
                {
                    index = ix.Value;
                    max = data[ix.Value];
                }
                else
                {
                    index = last;
                    max = double.NegativeInfinity;
                }
            }

            /// <summary>
            /// Computes overshoot information for the specified digital signal.
            /// </summary>
            /// <param name="data">Signal data.</param>
            /// <param name="lowLevel">Negative state level of the digital signal</param>
            /// <param name="highLevel">Positive state level of the digital signal.</param>
            public OvershootInfo(VirtualArray<double> data, double lowLevel, double highLevel)
            {
                //Overshoot / undershoot is defined in relation to the reference level (low level or high level of the state).
                //Transitions are detected as the signal must traverse at at least 80% of the transition from low to high.
                double lowTransitionTrigger = 0.9 * lowLevel + 0.1 * highLevel;
                double highTransitionTrigger = 0.1 * lowLevel + 0.9 * highLevel;
                DigitalLevelChangeEnumerator detectTransitions = new DigitalLevelChangeEnumerator(data, lowTransitionTrigger, highTransitionTrigger);
                StatisticAccumulator pre01Overshoot = new StatisticAccumulator();
                StatisticAccumulator pre01Undershoot = new StatisticAccumulator();
                StatisticAccumulator post01Overshoot = new StatisticAccumulator();
                StatisticAccumulator post01Undershoot = new StatisticAccumulator();
                StatisticAccumulator pre10Overshoot = new StatisticAccumulator();
                StatisticAccumulator pre10Undershoot = new StatisticAccumulator();
                StatisticAccumulator post10Overshoot = new StatisticAccumulator();
                StatisticAccumulator post10Undershoot = new StatisticAccumulator();
                if (detectTransitions.MoveNext())
                {
                    DigitalLevelChange transition = detectTransitions.Current;
                    long prevBound = data.LowerBound;
                    do
                    {
                        // The next transition is read before the windows are built, because the
                        // post window ends where that transition begins.
                        bool moveNext = detectTransitions.MoveNext();
                        // The post window starts where the new state is entered.
                        long startWindow = (long)Math.Floor(transition.EnterNewStatePosition);
                        // The post window ends where the signal starts to leave for the next
                        // transition, or at the end of the data.
                        long endWindow = moveNext ? (long)Math.Ceiling(detectTransitions.Current.LeaveOldStatePosition) : data.UpperBound;
                        // The window is capped at three transition durations past entry. For
                        // example, leaving at 100 and entering at 104 limits the post window to
                        // 116.
                        endWindow = Math.Min(endWindow, (long)Math.Ceiling(transition.EnterNewStatePosition + 3 * (transition.EnterNewStatePosition - transition.LeaveOldStatePosition)));
                        long startWindowBound = prevBound;
                        long endWindowBound = (long)Math.Ceiling(transition.LeaveOldStatePosition);
                        // The pre window is capped at three transition durations before leaving,
                        // so 88 in the example above. It also never starts before the end of the
                        // previous post window.
                        startWindowBound = Math.Max(startWindowBound, (long)Math.Floor(transition.LeaveOldStatePosition - 3 * (transition.EnterNewStatePosition - transition.LeaveOldStatePosition)));
                        long newWindowBound;
                        double dummy;
                        if (transition.Direction == SignalKernelFunctions.LevelChangeDirection.LowToHigh)
                        {
                            //post-transition:
                            GetMax(data, startWindow, endWindow, out newWindowBound, out dummy);
                            // Overshoot counts only if the extreme reaches past the target level.
                            // Otherwise both values are recorded as 0, so every transition
                            // contributes to the averages.
                            if (dummy >= highLevel)
                            {
                                post01Overshoot.AppendValue(dummy - highLevel);
                                // Undershoot is searched only after the overshoot peak, so it
                                // measures how far the signal rings back below the level.
                                GetMin(data, newWindowBound, endWindow, out newWindowBound, out dummy);
                                post01Undershoot.AppendValue(highLevel >= dummy ? highLevel - dummy : 0.0);
                            }
                            else
                            {
                                post01Overshoot.AppendValue(0.0);
                                post01Undershoot.AppendValue(0.0);
                            }
                            //pre-transition:
                            GetMin(data, startWindowBound, endWindowBound, out newWindowBound, out dummy);
                            // An all-NaN window gives +Infinity from GetMin and -Infinity from
                            // GetMax. These fail the level tests and record zeros.
                            if (dummy <= lowLevel)
                            {
                                pre01Overshoot.AppendValue(lowLevel - dummy);
                                // For the pre window, the opposite extreme is searched before the
                                // overshoot, in the stretch leading up to it.
                                GetMax(data, startWindowBound, newWindowBound, out newWindowBound, out dummy);
                                pre01Undershoot.AppendValue(dummy >= lowLevel ? dummy - lowLevel : 0.0);
                            }
                            else
                            {
                                pre01Overshoot.AppendValue(0.0);
                                pre01Undershoot.AppendValue(0.0);
                            }
                        }
                        else
                        {
                            //post-transition:
                            GetMin(data, startWindow, endWindow, out newWindowBound, out dummy);
                            if (dummy <= lowLevel)
                            {
                                post10Overshoot.AppendValue(lowLevel - dummy);
                                GetMax(data, newWindowBound, endWindow, out newWindowBound, out dummy);
                                post10Undershoot.AppendValue(dummy >= lowLevel ? dummy - lowLevel : 0.0);
                            }
                            else
                            {
                                post10Overshoot.AppendValue(0.0);
                                post10Undershoot.AppendValue(0.0);
                            }
                            //pre-transition:
                            GetMax(data, startWindowBound, endWindowBound, out newWindowBound, out dummy);
                            if (dummy >= highLevel)
                            {
                                pre10Overshoot.AppendValue(dummy - highLevel);
                                GetMin(data, startWindowBound, newWindowBound, out newWindowBound, out dummy);
                                pre10Undershoot.AppendValue(highLevel >= dummy ? highLevel - dummy : 0.0);
                            }
                            else
                            {
                                pre10Overshoot.AppendValue(0.0);
                                pre10Undershoot.AppendValue(0.0);
                            }
                        }
                        // The next pre window starts where this post window ended, so the windows
                        // do not overlap.
                        prevBound = endWindow;
                        if (!moveNext)
                            break;
                        transition = detectTransitions.Current;
                    } while (true);
                }
                LowToHighPreTransitionOvershoot = pre01Overshoot.Average;
                LowToHighPreTransitionUndershoot = pre01Undershoot.Average;
                LowToHighPostTransitionOvershoot = post01Overshoot.Average;
                LowToHighPostTransitionUndershoot = post01Undershoot.Average;
                HighToLowPreTransitionOvershoot = pre10Overshoot.Average;
                HighToLowPreTransitionUndershoot = pre10Undershoot.Average;
                HighToLowPostTransitionOvershoot = post10Overshoot.Average;
                HighToLowPostTransitionUndershoot = post10Undershoot.Average;
            }
        }
        #endregion

        #region internal classes

        /// <summary>
        /// This is a struct, so copying it copies the totals. Each accumulator must be used through
        /// its own variable.
        /// </summary>
        private struct StatisticAccumulator
        {
            private long count;
            private double sum;
            private double sumSquared;

            //Only suitable for smally summations
            public void AppendValue(double x)
            {
                ++count;
                sum += x;
                sumSquared += x * x;
            }

            public long Count { get { return count; } }
            /// <summary>
            /// The average is NaN when no value has been added, and that NaN passes through into
            /// the result fields.
            /// </summary>
            public double Average { get { return count <= 0 ? double.NaN : sum / count; } }
            /// <summary>
            /// Uses sumSquared - sum²/n divided by n - 1. Cancellation can make the numerator
            /// slightly negative for near-constant input, and Max clamps it to 0 before the square
            /// root. The standard deviation is NaN when there are fewer than two values.
            /// </summary>
            public double StdDev { get { return count <= 1 ? double.NaN : Math.Sqrt(Math.Max(0.0, (sumSquared - sum * sum / count) / (count - 1))); } }
        }

        public class DigitalLevelChangeEnumerator : IEnumerator<DigitalLevelChange>
        {
            private enum State
            {
                Reset = 0,
                Enum = 1,
                End = 2
            }

            private readonly VirtualArray<double> data;
            private readonly double lowLevel;
            private readonly double highLevel;
            private long signalIndex;
            private long remainingLength;
            private DigitalLevelChange current;
            private State state;

            /// <summary>
            /// Creates an enumerator to enumerate the T(T)L-like signal transitions between
            /// <paramref name="lowLevel"/> and <paramref name="highLevel"/>.
            /// </summary>
            /// <param name="data">Data to be scanned for 2-state binary transitions.</param>
            /// <param name="lowLevel">Level at which to detect change from "high" to "low" state.</param>
            /// <param name="highLevel">Level at which to detect change from "low" to "high" state.</param>
            public DigitalLevelChangeEnumerator(VirtualArray<double> data, double lowLevel, double highLevel)
            {
                if (data == null)
                    throw new ArgumentNullException("data");
                // Equal levels would leave no band between the states and the detection could not
                // alternate.
                if (highLevel <= lowLevel)
                    throw new ArgumentOutOfRangeException("highLevel", ResSignalLib.TheHighLevelMustBeGreaterThanTheLowLevel);
                this.data = data;
                this.lowLevel = lowLevel;
                this.highLevel = highLevel;
                state = State.Reset;
            }

            /// <summary>
            /// Gets the transition at the current position of the enumerator.
            /// </summary>
            public DigitalLevelChange Current
            {
                get
                {
                    // Current throws before the first MoveNext and after the end.
                    if (state != State.Enum)
                        throw new InvalidOperationException(ResSignalLib.TheEnumeratorIsNotPositionedAtALevelChange);
                    return current;
                }
            }

            /// <summary>
            /// Sets the enumerator to its initial position.
            /// </summary>
            public void Reset()
            {
                state = State.Reset;
            }

            /// <summary>
            /// The non-generic Current returns the stored value without the state check that the
            /// typed Current makes.
            /// </summary>
            object System.Collections.IEnumerator.Current
            {
                get { return current; }
            }

            void IDisposable.Dispose()
            { }

            /// <summary>
            /// Advances the enumerator to the next transition.
            /// </summary>
            /// <returns>Returns false when all level transitions have been enumerated.
            /// <c>true</c> if the enumerator was successfully advanced to the next element; <c>false</c> if the enumerator has passed the end of the collection.
            /// </returns>
            public bool MoveNext()
            {
                long end;
                double level0, level1;
                if (state == State.End)
                    return false;
                if (state == State.Reset)
                {
                    signalIndex = data.LowerBound;
                    remainingLength = data.Length;

                    double currentValue;
                    while (true)
                    {
                        if (remainingLength <= 0)
                        {
                            state = State.End;
                            return false;
                        }

                        currentValue = data[signalIndex];
                        if (currentValue < lowLevel || currentValue > highLevel)
                            break;
                        signalIndex++;
                        remainingLength--;
                    }
                    // Direction here records the state the signal is in, not a transition. The
                    // block below flips it, so the first transition reported leads out of that
                    // state. A value at or above highLevel counts as high.
                    current.Direction = currentValue >= highLevel ? LevelChangeDirection.LowToHigh : LevelChangeDirection.HighToLow;
                    state = State.Enum;
                }
                // level0 is the level of the state being left, and level1 is the level of the
                // state being entered.
                if (current.Direction == LevelChangeDirection.LowToHigh)
                {
                    level0 = highLevel;
                    level1 = lowLevel;
                    current.Direction = LevelChangeDirection.HighToLow;
                }
                else
                {
                    level0 = lowLevel;
                    level1 = highLevel;
                    current.Direction = LevelChangeDirection.LowToHigh;
                }
                // FindLevelCrossing with direction 1 scans forward and stops at the first sample
                // pair that straddles the level, from whichever side. The position where the new
                // state's level is reached marks the end of the transition.
                current.EnterNewStatePosition = FindLevelCrossing(data, signalIndex, remainingLength, level1, 1);
                if (Double.IsNaN(current.EnterNewStatePosition))
                {
                    state = State.End;
                    return false;
                }
                end = (long)Math.Ceiling(current.EnterNewStatePosition);
                // The search runs backward over the stretch from signalIndex up to the sample just
                // after entering the new state. It finds the last crossing of the old state's
                // level, which is where the signal left the old state. For example, if the signal
                // enters at 104.3, samples signalIndex..105 are searched.
                current.LeaveOldStatePosition = FindLevelCrossing(data, signalIndex, end - signalIndex + 1, level0, -1);
                // The next search starts at the ceiling of the entry position, so each transition
                // is reported once.
                remainingLength -= end - signalIndex;
                signalIndex = end;
                return true;
            }
        }

        /// <summary>
        /// Enumerates the level crossings between window limits.
        /// </summary>
        public class LevelChangeEnumerator : IEnumerator<LevelChange>
        {
            private readonly VirtualArray<double> data;
            private readonly double transitionLevel;
            private readonly double lowerWindowLevel;
            private readonly double upperWindowLevel;
            private readonly double[] scanLevels;
            private long signalIndex;
            private long _signalStartIndex;
            private long remainingLength;
            private int scanLevelIndex;
            private double lastCrossing;
            private LevelChange current;

            /// <summary>
            /// Initializes an enumerator with the specified transition window.
            /// </summary>
            /// <param name="data">The data to be scanned for level transitions.</param>
            /// <param name="transitionLevel">Level at which a rising transition is supposed to be found somewhere between <paramref name="lowerWindowLevel"/>
            /// and <paramref name="upperWindowLevel"/>.</param>
            /// <param name="lowerWindowLevel">Lower level beyond which signal values are ignored in detection of rising or falling edges.</param>
            /// <param name="upperWindowLevel">Upper level beyond which signal values are ignored in detection of rising or falling edges.</param>
            public LevelChangeEnumerator(VirtualArray<double> data, double transitionLevel, double lowerWindowLevel, double upperWindowLevel)
            {
                if (data == null)
                    throw new ArgumentNullException("data");
                if (upperWindowLevel <= lowerWindowLevel)
                    throw new ArgumentOutOfRangeException("upperWindowLevel", ResSignalLib.TheUpperWindowLevelMustBeGreaterThanTheLowerWindowLevel);
                this.data = data;
                this._signalStartIndex = this.data.LowerBound;
                this.transitionLevel = transitionLevel;
                this.lowerWindowLevel = lowerWindowLevel;
                this.upperWindowLevel = upperWindowLevel;
                // The order of this array is what the scanLevelIndex state numbers in MoveNext
                // refer to. Reordering it changes which crossings are reported.
                scanLevels = new double[] { upperWindowLevel, transitionLevel, lowerWindowLevel, transitionLevel };
                // -1 means not started, so Current throws and MoveNext initialises. -2 means
                // finished, so MoveNext keeps returning false.
                scanLevelIndex = -1;
            }

            public LevelChangeEnumerator(VirtualArray<double> data, long startIndex, double transitionLevel, double lowerWindowLevel, double upperWindowLevel)
                : this(data, transitionLevel, lowerWindowLevel, upperWindowLevel)
            {
                // A start index outside [LowerBound, UpperBound] falls back to LowerBound instead
                // of throwing.
                _signalStartIndex = startIndex < 0 || startIndex < data.LowerBound || startIndex > data.UpperBound ? data.LowerBound : startIndex;
            }
            
            /// <summary>
            /// Gets the current position of the enumerator.
            /// </summary>
            public LevelChange Current
            {
                get
                {
                    if (scanLevelIndex < 0)
                        throw new InvalidOperationException(ResSignalLib.TheEnumeratorIsNotPositionedAtALevelChange);
                    return current;
                }
            }

            /// <summary>
            /// Advances the enumerator to the next edge detection.
            /// </summary>
            /// <returns><c>true</c> if the enumerator was successfully advanced to the next element; <c>false</c> if the enumerator has passed the end of the collection.</returns>
            public bool MoveNext()
            {
                // Once finished, the enumerator stays finished until Reset.
                if (scanLevelIndex == -2)
                    return false;
                if (scanLevelIndex == -1)
                {
                    signalIndex = _signalStartIndex;
                    remainingLength = data.Length;
                    // The offset of the start index from LowerBound is subtracted from the length. For example, with LowerBound
                    // 0, Length 100 and a start index of 30, 70 samples remain to scan.
                    remainingLength -= signalIndex - data.LowerBound;
                    lastCrossing = double.NegativeInfinity;

                    double currentValue;
                    while (true)
                    {
                        if (remainingLength <= 0)
                        {
                            scanLevelIndex = -2;
                            return false;
                        }

                        currentValue = data[signalIndex];
                        if (currentValue < lowerWindowLevel || currentValue > upperWindowLevel)
                            break;
                        signalIndex++;
                        remainingLength--;
                    }
                    // The first sample outside the window fixes the start state. At or above the
                    // transition level the signal counts as high, so the next reportable edge is
                    // HighToLow (state 1). Otherwise the signal counts as low and the next
                    // reportable edge is LowToHigh (state 3).
                    scanLevelIndex = currentValue >= transitionLevel ? 1 : 3;
                }
                while (true)
                {
                    current.Position = FindLevelCrossing(data, signalIndex, remainingLength, scanLevels[scanLevelIndex], 1);
                    // signalIndex is moved to the floor of the previous crossing, so the same
                    // sample pair can be found again and give a position before the last one. The
                    // search is then repeated one sample further on, which keeps reported
                    // positions non-decreasing.
                    if (current.Position < lastCrossing)
                    {
                        if (remainingLength > 1)
                            current.Position = FindLevelCrossing(data, signalIndex + 1, remainingLength - 1, scanLevels[scanLevelIndex], 1);
                        else
                            current.Position = double.NaN;
                    }
                    if (double.IsNaN(current.Position))
                    {
                        scanLevelIndex = -2;
                        return false;
                    }
                    lastCrossing = current.Position;
                    // The floor keeps the sample just before the crossing inside the next search,
                    // so a crossing between that sample and the next one can still be found.
                    long end = (long)Math.Floor(current.Position);
                    remainingLength -= end - signalIndex;
                    signalIndex = end;
                    switch (scanLevelIndex)
                    {
                        case 3:
                            scanLevelIndex = 0;
                            current.Direction = LevelChangeDirection.LowToHigh;
                            return true;
                        case 0: scanLevelIndex = 1; continue;
                        case 1: scanLevelIndex = 2; current.Direction = LevelChangeDirection.HighToLow; return true;
                        case 2: break;
                        default: continue;
                    }
                    scanLevelIndex = 3;
                }
            }

            /// <summary>
            /// Sets the enumerator to its initial position.
            /// </summary>
            public void Reset()
            {
                scanLevelIndex = -1;
            }

            object System.Collections.IEnumerator.Current
            {
                get { return current; }
            }

            void IDisposable.Dispose()
            { }
        }

        #endregion
    }
}
