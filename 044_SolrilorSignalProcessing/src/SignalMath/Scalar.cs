using Solrilor.SignalProcessing.VirtualArray;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrilor.SignalProcessing.SignalMath
{
    /// <summary>
    /// Scalar signal functions over VirtualArray ranges; index arguments are virtual indices
    /// between LowerBound and UpperBound.
    /// </summary>
    public static class Scalar
    {
        /// <summary>
        /// If the signal contains more elements than this limit, the parallel version of
        /// the scalar function calculations will be called (which will use all available
        /// cores to perform the calculation).
        /// 
        /// <para>
        /// 10485760 = 10 * 1024 * 1024 or alternatively 2^21 * 5
        /// </para>
        /// </summary>
        public const long ParallelLengthLimit = 10485760L;

        /// <summary>
        /// Finds the linearly interpolated position of the input array where crossing
        /// happens, scanning forward. The level does not need to appear in the array - for example, to find
        /// a zero crossing, one would search with a level of 0.
        /// </summary>
        /// <param name="data">Input array</param>
        /// <param name="start">Element index from which to start the scanning.</param>
        /// <param name="length">Number of elements to scan.</param>
        /// <param name="level">Scan level</param>
        /// <returns>
        /// The linearly interpolated position of the crossing. If the level is never crossed,
        /// double.NaN is returned.
        /// </returns>
        public static double FindLevelCrossing(VirtualArray<double> data, long start, long length,
            double level)
        {
            return FindLevelCrossing(data, start, length, level, ScanDirection.Forward);
        }

        /// <summary>
        /// Finds the linearly interpolated position of the input array where crossing
        /// happens. The level does not need to appear in the array - for example, to find
        /// positive going zero crossing, one would search with a level of 0.
        /// </summary>
        /// <param name="data">Input array</param>
        /// <param name="start">Element index from which to start the scanning.</param>
        /// <param name="length">Number of elements to scan.</param>
        /// <param name="level">Scan level</param>
        /// <param name="direction">Direction to scan</param>
        /// <returns>
        /// The linearly interpolated position of the crossing. If the level is never crossed,
        /// double.NaN is returned.
        /// </returns>
        public static double FindLevelCrossing(VirtualArray<double> data, long start, long length,
            double level, ScanDirection direction)
        {
            return FindLevelCrossing(data, start, length, level, 0, direction, false, ComparatorType.Both);
        }

        /// <summary>
        /// Finds the linearly interpolated positive going position of the input array where crossing
        /// happens. The level does not need to appear in the array - for example, to find
        /// positive going zero crossing, one would search with a level of 0.
        /// </summary>
        /// <param name="data">Input array</param>
        /// <param name="start">Element index from which to start the scanning.</param>
        /// <param name="length">Number of elements to scan.</param>
        /// <param name="level">Scan level</param>
        /// <returns>
        /// The linearly interpolated position of the crossing. If the level is never crossed,
        /// double.NaN is returned.
        /// </returns>
        public static double FindLevelCrossingPositive(VirtualArray<double> data, long start, long length,
            double level)
        {
            return FindLevelCrossing(data, start, length, level, 0, ScanDirection.Forward, false, ComparatorType.Positive);
        }

        /// <summary>
        /// Finds the linearly interpolated negative going position of the input array where crossing
        /// happens. The level does not need to appear in the array - for example, to find
        /// negative going zero crossing, one would search with a level of 0.
        /// </summary>
        /// <param name="data">Input array</param>
        /// <param name="start">Element index from which to start the scanning.</param>
        /// <param name="length">Number of elements to scan.</param>
        /// <param name="level">Scan level</param>
        /// <returns>
        /// The linearly interpolated position of the crossing. If the level is never crossed,
        /// double.NaN is returned.
        /// </returns>
        public static double FindLevelCrossingNegative(VirtualArray<double> data, long start, long length,
            double level)
        {
            return FindLevelCrossing(data, start, length, level, 0, ScanDirection.Forward, false, ComparatorType.Negative);
        }
        /// <summary>
        /// Finds the linearly interpolated position of the input array where crossing
        /// happens. The level does not need to appear in the array - for example, to find
        /// positive going zero crossing, one would search with a level of 0.
        /// </summary>
        /// <param name="data">Input array</param>
        /// <param name="start">Element index from which to start the scanning.</param>
        /// <param name="length">Number of elements to scan.</param>
        /// <param name="level">Scan level</param>
        /// <param name="direction">Direction to scan</param>
        /// <param name="ReturnNotInterpolatedIndex">Wether to interpolate or return the index</param>
        /// <returns>
        /// The linearly interpolated position (or index depending on InterpolatedFlag) of the crossing.  If the level is 
        /// never crossed, double.NaN is returned.
        /// </returns>
        public static double FindLevelCrossing(VirtualArray<double> data, long start, long length,
            double level, ScanDirection direction, Boolean ReturnNotInterpolatedIndex, ComparatorType type)
        {
            return FindLevelCrossing(data, start, length, level, 0, direction, ReturnNotInterpolatedIndex, type);
        }


        //Moves the position past the hysteresis band.  Returns true if hysteresis is matched.
        private static bool WaitUntilHysteresis(VirtualArray<double> data, long start, long length, ScanDirection direction,
            ComparatorType type, double level, double hysteresis, ref long p, out ComparatorType comparatorBothResult)
        {

            // Result for Positive or Negative stays as given; only Both is resolved to a concrete
            // direction below.
            comparatorBothResult = type; //Defaults

            // A zero band skips the wait, and p stays where the caller left it.
            if (hysteresis == 0)
                return true;

            double cmpLevel = 0;
            long end = start + length;

            // Advances p while the sample is still on the far side of the band. It returns true at
            // the first sample inside or beyond the band, and false if the range runs out.
            switch (type)
            {
                case ComparatorType.Positive:
                    // A rising crossing counts only after the signal has dipped to level -
                    // hysteresis or below.
                    cmpLevel = level - hysteresis;
                    if (direction == ScanDirection.Forward)
                    {
                        while (p < end)
                        {
                            if (data[p] > cmpLevel)
                                p++;
                            else
                                return true;
                        }
                    }
                    else
                    {
                        while (p >= start)
                        {
                            if (data[p] > cmpLevel)
                                p--;
                            else
                                return true;
                        }
                    }
                    return false;

                case ComparatorType.Negative:
                    // A falling crossing counts only after the signal has risen to level +
                    // hysteresis or above.
                    cmpLevel = level + hysteresis;
                    if (direction == ScanDirection.Forward)
                    {
                        while (p < end)
                        {
                            if (data[p] < cmpLevel)
                                p++;
                            else
                                return true;
                        }
                    }
                    else
                    {
                        while (p >= start)
                        {
                            if (data[p] < cmpLevel)
                                p--;
                            else
                                return true;
                        }
                    }
                    return false;

                case ComparatorType.Both:
                    double negCmpLevel = level - hysteresis;  //Decide positive
                    double posCmpLevel = level + hysteresis; //Decides negative
                    if (direction == ScanDirection.Forward)
                    {
                        // The first sample picks the edge: below the lower band means a rising
                        // edge is expected, otherwise a falling one.
                        if (data[p] < negCmpLevel)
                        {
                            comparatorBothResult = ComparatorType.Positive;
                            while (p < end)
                            {
                                if (data[p] > negCmpLevel)
                                    p++;
                                else
                                    return true;
                            }
                        }
                        else
                        {
                            comparatorBothResult = ComparatorType.Negative;
                            while (p < end)
                            {
                                if (data[p] < posCmpLevel)
                                    p++;
                                else
                                    return true;
                            }
                        }
                    }
                    else
                    {
                        if (data[p] < negCmpLevel)
                        {
                            comparatorBothResult = ComparatorType.Positive;
                            while (p >= start)
                            {
                                if (data[p] > negCmpLevel)
                                    p--;
                                else
                                    return true;
                            }
                        }
                        else
                        {
                            comparatorBothResult = ComparatorType.Negative;
                            while (p >= start)
                            {
                                if (data[p] < posCmpLevel)
                                    p--;
                                else
                                    return true;
                            }
                        }
                    }
                    return false;

                default:
                    throw new NotImplementedException("Comparator type not implemented yet");
            }
        }

        /// <summary>
        /// Finds the linearly interpolated position of the input array where crossing
        /// happens. The level does not need to appear in the array - for example, to find
        /// positive going zero crossing, one would search with a level of 0.
        /// </summary>
        /// <param name="data">Input array</param>
        /// <param name="start">Element index from which to start the scanning.</param>
        /// <param name="length">Number of elements to scan.</param>
        /// <param name="level">Scan level</param>
        /// <param name="direction">Direction to scan forward/backwards</param>
        /// <param name="ReturnNotInterpolatedIndex">Ether to interpolate or return the index</param>
        /// <param name="type">Type of crossings to include (positive/negative/both) </param>
        /// <returns>
        /// The linearly interpolated position (or index depending on InterpolatedFlag) of the crossing.  If the level is 
        /// never crossed, double.NaN is returned.
        /// </returns>
        public static double FindLevelCrossing(VirtualArray<double> data, long start, long length,
           double level, double hysteresis, ScanDirection direction,
           Boolean returnNotInterpolatedIndex, ComparatorType type)
        {
            ComparatorType ct;
            return FindLevelCrossing(data, start, length, level, hysteresis, direction, returnNotInterpolatedIndex, type, out ct);
        }


        public static double FindLevelCrossing(VirtualArray<double> data, long start, long length,
         double level, double hysteresis, ScanDirection direction,
         Boolean returnNotInterpolatedIndex, ComparatorType type, out ComparatorType comparatorBothResult)
        {
            comparatorBothResult = type;    //Defaults
            
            if (data == null) throw new ArgumentNullException("data");
            // An empty or negative length skips the bounds check; the scans below then fall
            // through to NaN.
            if (length > 0 &&
                (start < data.LowerBound || start + length - 1 > data.UpperBound))
            {
                throw new ArgumentException("The specified data range falls outside of the array index range.");
            }

            // Any comparison against NaN is false, so without this the scans would run to the end
            // without a result.
            if (double.IsNaN(level) || double.IsNaN(hysteresis)) return double.NaN;

            ComparatorType rToFindcPos;

            if (direction == ScanDirection.Forward)
            {
                // Forward handling
                // Check that the level is not equal to the starting data otherwise this would return NaN crossing

                long end = start + length;
                // Leading samples equal to the level carry no direction, so they are skipped
                // before the first direction is read.
                long m = start;
                while (m < end && data[m] == level) m++;
                // At least two samples must remain to form a crossing pair.
                if (m >= end - 1)
                    return double.NaN;

                if (!WaitUntilHysteresis(data, start, length, direction, type, level, hysteresis, ref m, out comparatorBothResult))
                    return double.NaN;

                rToFindcPos = ComparatorType.Both;
                // Each pass moves through one run on one side of the level. The pass repeats until
                // the run that ended matches the requested edge type, or the data runs out.
                do
                {
                    //[1] Skip all data that is not crossing the level
                    if (data[m] < level)
                    {
                        while (m < end && data[m] < level)
                        {
                            m++;
                            rToFindcPos = ComparatorType.Positive;
                        }
                    }
                    else
                    {
                        while (m < end && data[m] > level)
                        {
                            m++;
                            rToFindcPos = ComparatorType.Negative;
                        }
                    }

                    while (m < end && data[m] == level)
                        m++;
                }//if we didn't find value we want go look for the next one
                while (type != ComparatorType.Both && type != rToFindcPos && m < end);

                // Reaching the end means the last run never crossed the level.
                if (m >= end)
                    return double.NaN;

                if (returnNotInterpolatedIndex)
                {
                    return m;
                }
                else
                {
                    // Reached only after a run of level-equal samples; an exact hit gives the
                    // index with no interpolation.
                    if (data[m] == level)
                    {
                        return m;
                    }
                    else
                    {
                        // [percent between level and data] = ([data] - [previous data]) / ([level] - [previous data])

                        // To get the interpolated crossing time, the crossing time of the previous data is 
                        // summed to the value obtained with the expression above, resulting in:

                        // [crossing time of interpolated time] = [previous data] - 1 + ([level] - [previous data]) / ([data] - [previous data])
                        return m - 1 + (level - data[m - 1]) / (data[m] - data[m - 1]);
                    }
                }
            }
            else if (direction == ScanDirection.Backward)
            {
                // Backward handling

                long startIndex = start - 1;
                // Inclusive last index of the scanned range, where the backward scan starts.
                long endIndex = start + length - 1;
                long n = endIndex;

                while (n > startIndex && data[n] == level)
                    n--;
                // Fewer than two usable samples remain, so no crossing pair can exist.
                if (n <= startIndex + 1)
                    return double.NaN;

                if (!WaitUntilHysteresis(data, start, length, direction, type, level, hysteresis, ref n, out comparatorBothResult))
                    return double.NaN;

                rToFindcPos = ComparatorType.Both;
                do
                {
                    if (data[n] < level)
                    {
                        while (n > startIndex && data[n] < level)
                        {
                            n--;
                            rToFindcPos = ComparatorType.Positive;
                        }
                    }
                    else
                    {
                        while (n > startIndex && data[n] > level)
                        {
                            n--;
                            rToFindcPos = ComparatorType.Negative;
                        }
                    }

                    while (n > startIndex && data[n] == level)
                        n--;

                } while (type != ComparatorType.Both && type != rToFindcPos && n > startIndex);

                // Stopping below the range means no sample pair straddling the level was found.
                if (n <= startIndex)
                    return double.NaN;

                if (returnNotInterpolatedIndex)
                {
                    return n;
                }
                else
                {
                    if (data[n] == level)
                    {
                        return n;
                    }
                    else
                    {
                        // [percent between level and data] = ([data] - [next data]) / ([level] - [next data])
                        // To get the interpolated crossing time, the crossing time of the next data is summed to
                        // the value obtained with the expression above, resulting in:

                        // [batchnon-data crossing corrected time] = [next data] + ([level] - [next data]) / ([data] - [next data])
                        return n + (level - data[n]) / (data[n + 1] - data[n]);
                    }
                }
            }
            else
            {
                // Undefined direction supplied
                throw new ArgumentOutOfRangeException("direction");
            }
        }

        /// <summary>
        /// Scans for level crossings according to Solrilor pulsometer level detection. </summary>
        /// <remarks>
        /// For each crossing of the lowerWindowLevel, an enumeration of the linear interpolated
        /// level crossings of the transitionLevel is generated. The positions of the crossings
        /// are returned as doubles so that a linear interpolation of the actual level crossing
        /// can be made using the last data before the crossing and the first data after the
        /// crossing.
        /// </remarks>
        /// <param name="data">Input data</param>
        /// <param name="transitionLevel">Level to interpolate interest level crossing</param>
        /// <param name="lowerWindowLevel">Lower window level of interest (must be lower than transitionLevel)</param>
        /// <param name="upperWindowLevel">Upper window level of interest (must be higher than transitionLevel)</param>
        /// <returns>Enumeration of interpolated level crossing.</returns>
        public static IEnumerable<LevelChange> ScanLevelCrossings(VirtualArray<double> data,
            double transitionLevel, double lowerWindowLevel, double upperWindowLevel)
        {
            if (data == null) throw new ArgumentNullException("data");
            // As written, this throws only when lower > transition and transition <= upper.
            // Reversed window bounds still pass through.
            if (!(lowerWindowLevel <= transitionLevel) && transitionLevel <= upperWindowLevel)
            {
                throw new ArgumentException("The lowerWindowLevel and upperWindowLevel must enclose the " +
                    "transitionLevel and the upperWindowLevel must be greater than the lowerWindowLevel");
            }

            long signalIndex = data.LowerBound;
            long remainingLength = data.Length;

            LevelChangeDirection? prevDir = null;
            while (remainingLength > 0)
            {
                // Read the data
                double value = data[signalIndex];
                // Samples inside the window are stepped over one at a time; only a sample outside
                // it starts a crossing search.
                if (value < lowerWindowLevel || value > upperWindowLevel)
                {
                    // Find level crossing
                    double crossingPos = FindLevelCrossing(data, signalIndex, remainingLength,
                            transitionLevel, ScanDirection.Forward);
                    if (double.IsNaN(crossingPos))
                    {
                        // No more crossings
                        yield break;
                    }

                    LevelChangeDirection currDir = value < lowerWindowLevel ? 
                    LevelChangeDirection.LowToHigh :    //Signalen gar från lågt till högt
                    LevelChangeDirection.HighToLow;     //Signalen gar från högt till lågt

                    // Repeated crossings in the same direction are dropped, so the output
                    // alternates between LowToHigh and HighToLow.
                    if (currDir != prevDir)
                    {
                        yield return new LevelChange(crossingPos, currDir);
                        prevDir = currDir;
                    }

                    // Update remaining length to make a consistent range to pass to FindLevelCrossing
                    long endindex = (long)Math.Ceiling(crossingPos);
                    // The scan resumes at the first sample at or after the crossing. Example: a
                    // crossing at 12.3 from index 10 moves to 13 and uses 3 of the remaining
                    // samples.
                    remainingLength -= (endindex - signalIndex);
                    signalIndex = endindex;
                }
                else
                {
                    // Leave data as is
                    signalIndex++;
                    remainingLength--;
                }
            }
        }

        public static MinMaxAndSumInfo GetMinMaxAndSumInfoSerial(VirtualArray<double> signal)
        {
            // An empty signal gives NaN extremes at index LowerBound and zero sums.
            if (signal.Length == 0)
            {
                return new MinMaxAndSumInfo(double.NaN, double.NaN,
                    signal.LowerBound, signal.LowerBound, 0, 0, 0);
            }

            var data = signal;

            var max = double.NegativeInfinity;
            var min = double.PositiveInfinity;
            var ixMax = data.LowerBound;
            var ixMin = data.LowerBound;
            var sum = 0.0;
            var sumSquared = 0.0;
            var sumAbs = 0.0;


            signal.BufferedForEach(args =>
            {
                var last = args.Last;

                // Starting from the running extremes means a new index is recorded only when a
                // later buffer beats the earlier ones.
                var lMax = max;
                var lMin = min;
                var lSum = 0.0;
                var lSumSq = 0.0;
                var lSumAbs = 0.0;

                for (int n = args.First; n <= last; n++)
                {
                    var d = args.Buffer[n];

                    if (d > lMax)
                    {
                        lMax = d;
                        // A strict comparison keeps the first occurrence when equal extremes
                        // appear.
                        ixMax = args.BufferToVirtualIndex(n);
                    }

                    if (d < lMin)
                    {
                        lMin = d;
                        ixMin = args.BufferToVirtualIndex(n);
                    }

                    lSum += d;
                    lSumSq += d * d;
                    lSumAbs += Math.Abs(d);
                }

                max = lMax;
                min = lMin;
                sum += lSum;
                sumSquared += lSumSq;
                sumAbs += lSumAbs;
            });

            return new MinMaxAndSumInfo(min, max, ixMin, ixMax, sum, sumSquared, sumAbs);
        }

        public static MinMaxAndSumInfo GetMinMaxAndSumInfo(this VirtualArray<double> signal)
        {
            if (signal.Length == 0)
            {
                return new MinMaxAndSumInfo(double.NaN, double.NaN,
                    signal.LowerBound, signal.LowerBound, 0, 0, 0);
            }

            // Only signals above ParallelLengthLimit take the parallel path; the rest use the
            // serial version.
            if (signal.Length > ParallelLengthLimit)
            {
                var max = double.NegativeInfinity;
                var min = double.PositiveInfinity;
                var ixMax = signal.LowerBound;
                var ixMin = signal.LowerBound;
                var sum = 0.0;
                var sumSquared = 0.0;
                var sumAbs = 0.0;


                signal.ParallelBufferedForEach(
                    args =>
                    {
                        var last = args.Last;

                        var lMax = max;
                        var lMin = min;
                        var lSum = 0.0;
                        var lSumSq = 0.0;
                        var lSumAbs = 0.0;

                        // -1 marks a chunk that did not beat the start value; the merge below
                        // never selects that chunk, because its extreme equals the start value.
                        var lIxMin = -1L;
                        var lIxMax = -1L;

                        for (int n = args.First; n <= last; n++)
                        {
                            var d = args.Buffer[n];

                            if (d > lMax)
                            {
                                lMax = d;
                                lIxMax = args.BufferToVirtualIndex(n);
                            }

                            if (d < lMin)
                            {
                                lMin = d;
                                lIxMin = args.BufferToVirtualIndex(n);
                            }

                            lSum += d;
                            lSumSq += d * d;
                            lSumAbs += Math.Abs(d);
                        }

                        // Chunk results are boxed as doubles. Indices above 2^53 would lose
                        // precision in the round trip.
                        double[] res = { lMin, lMax, lIxMin, lIxMax, lSum, lSumSq, lSumAbs };

                        return res;
                    },
                    result =>
                    {
                        double[] res = (double[])result;

                        // Merge callbacks may run at the same time, so the shared totals are
                        // updated only under the lock.
                        lock (signal.ParallelLock)
                        {
                            double lMin = res[0];
                            double lMax = res[1];
                            long lIxMin = (long)res[2];
                            long lIxMax = (long)res[3];
                            double lSum = res[4];
                            double lSumSq = res[5];
                            double lSumAbs = res[6];

                            // Strict comparisons mean that with equal extremes in two chunks, the
                            // index from the chunk merged first wins, whatever its position in the
                            // signal.
                            if (min > lMin)
                            {
                                min = lMin;
                                ixMin = lIxMin;
                            }

                            if (max < lMax)
                            {
                                max = lMax;
                                ixMax = lIxMax;
                            }

                            // Floating-point sums merged in completion order can differ in the
                            // last bits between runs.
                            sum += lSum;
                            sumSquared += lSumSq;
                            sumAbs += lSumAbs;
                        }
                    });

                return new MinMaxAndSumInfo(min, max, ixMin, ixMax, sum, sumSquared, sumAbs);
            }
            else
            {
                return GetMinMaxAndSumInfoSerial(signal);
            }
        }

        /// <summary>
        /// Averaged diff between samples.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="diff"></param>
        public static void AveragedDiffBetweenSamples(VirtualArray<double> array, out double diff)
        {
            var diffBetweens = new List<double>();
            // Produces Length-1 absolute steps; a signal of one sample or none yields NaN.
            for (var i = array.LowerBound; i < array.UpperBound; i++)
            {
                diffBetweens.Add(Math.Abs(array[i + 1] - array[i]));
            }

            diff = diffBetweens.Count == 0 ? double.NaN :
                    diffBetweens.Average();
        }


        /// <summary>
        /// Averaged min and max.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public static void AveragedMinMax(VirtualArray<double> array, out double min, out double max)
        {
            AveragedDiffBetweenSamples(array, out var diff);

            // A step larger than four average steps counts as a turn. A flat or too-short signal
            // falls back to 0.01. Example: an average step of 0.5 gives a threshold of 2.
            double theshold = Double.IsNaN(diff) ? 0.01 : 4 * diff;

            var goingDownMinSampleValues = new List<double>();
            var min_a = Double.MaxValue;

            var goingUpMaxSampleValues = new List<double>();
            var max_a = Double.MinValue;


            // Tracking starts in the rising phase, so the first value collected is a peak.
            var goingDown = false; // We start from max

            for (var i = array.LowerBound; i <= array.UpperBound; i++)
            {
                if (min_a > array[i])
                    min_a = array[i];

                if (max_a < array[i])
                    max_a = array[i];

                if (goingDown == false)
                {
                    var difference = array[i] - max_a;
                    // A drop of at least the threshold below the running max closes a peak, which
                    // is recorded before the scan switches to collecting a trough.
                    if (difference < 0 && Math.Abs(difference) >= theshold)
                    {
                        goingUpMaxSampleValues.Add(max_a);

                        max_a = Double.MinValue; // Reset max sample

                        goingDown = true;
                    }
                }
                else
                {
                    var difference = min_a - array[i];
                    // A rise of at least the threshold above the running min closes a trough.
                    if (difference < 0 && Math.Abs(difference) >= theshold)
                    {
                        goingDownMinSampleValues.Add(min_a);

                        min_a = Double.MaxValue; // Reset min sample
                        goingDown = false;
                    }
                }
            }

            // Each result is the mean of the closed extremes; a phase that never closes adds
            // nothing, and no turns at all give NaN.
            min = goingDownMinSampleValues.Count == 0 ? double.NaN :
                goingDownMinSampleValues.Average();
            max = goingUpMaxSampleValues.Count == 0 ? double.NaN :
                goingUpMaxSampleValues.Average();
        }


        /// <summary>
        /// Counts full periods between crossings. The window is level - hysteresisNegative up to
        /// level + hysteresisPositive.
        /// </summary>
        public static PeriodInfo ScanPeriods(this VirtualArray<double> data, double level,
            double hysteresisPositive, double hysteresisNegative)
        {
            hysteresisNegative = Math.Abs(hysteresisNegative);
            hysteresisPositive = Math.Abs(hysteresisPositive);

            long numberOfPeriods = 0;
            double startOfFirstPeriod = double.NaN;
            double endOfLastPeriod = double.NaN;
            double durationPositive = 0;
            double durationNegative = 0;

            long prevIx = -1;
            double prevPos = double.NaN;
            double durP = 0;
            double durN = 0;
            foreach (var lc in ScanLevelCrossings(data, level,
                level - hysteresisNegative, level + hysteresisPositive))
            {
                double pos = lc.Position;

                prevIx += 1;
                if (prevIx == 0)
                {
                    // The first crossing only anchors the start; it adds no duration.
                    startOfFirstPeriod = endOfLastPeriod = prevPos = pos;
                }
                else
                {
                    if (lc.Direction == LevelChangeDirection.HighToLow)
                    {
                        // A falling edge ends a time spent above the level, so the interval counts
                        // as positive duration.
                        durP += pos - prevPos;
                    }
                    else
                    {
                        durN += pos - prevPos;
                    }
                    prevPos = pos;

                    // Only even-numbered edges close a period. Durations and the end are copied
                    // then, so a trailing half period is left out.
                    if ((prevIx % 2) == 0)
                    {
                        // 2nd, 4th, 6th... edge
                        numberOfPeriods = prevIx / 2;
                        endOfLastPeriod = pos;

                        // Set durations
                        durationPositive = durP;
                        durationNegative = durN;
                    }
                }
            }

            return new PeriodInfo(numberOfPeriods, startOfFirstPeriod, endOfLastPeriod, durationPositive,
                durationNegative);
        }

        public static PeriodInfo ScanPeriods(this VirtualArray<double> data, double level,
            double hysteresis)
        {
            return ScanPeriods(data, level, hysteresis / 2, hysteresis / 2);
        }
    }

    /// <summary>
    /// Position is a fractional sample index from FindLevelCrossing.
    /// </summary>
    public struct LevelChange
    {
        public double Position;
        public LevelChangeDirection Direction;

        public LevelChange(double position, LevelChangeDirection direction)
        {
            Position = position;
            Direction = direction;
        }
    }
}
