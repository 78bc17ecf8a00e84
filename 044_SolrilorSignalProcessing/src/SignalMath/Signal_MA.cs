using System;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.VirtualArray.Functions;

namespace Solrilor.SignalProcessing.SignalMath
{
    public static partial class Signal
    {
        /// <summary>
        /// Generates the arithmetic mean of the signal using a sliding window.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="width">Width of the window in samples</param>
        /// <returns>New virtual array containing the arithmetic mean</returns>
        public static VirtualArray<double> Mean(VirtualArray<double> x, int width)
        {
            // The output keeps the input length: the window result is shifted by WindowSizeLeft,
            // and the edges repeat the nearest computed value.
            var function = new MeanStddev(x, width, false, false);
            var windowed = new VirtualArray<double>(function, x.LowerBound + function.WindowSizeLeft);
            return Pad(windowed, function.WindowSizeLeft, function.WindowSizeRight);
        }

        /// <summary>
        /// Generates the arithmetic mean of the complete signal.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <returns>Arithmetic mean of the signal</returns>
        public static double Mean(VirtualArray<double> x)
        {
            double mean = 0.0;
            // More than 10 Mi samples are summed buffer by buffer in parallel, and each partial
            // sum is added under the lock.
            if (x.Length > 10 * 1024 * 1024)
            {
                x.ParallelBufferedForEach(buffer =>
                {
                    double b = 0.0;
                    for (long i = 0; i < buffer.Buffer.Length; i++)
                        b += buffer.Buffer[i];
                    return b;
                }, result =>
                {
                    double d = (double)result;
                    lock (x.ParallelLock)
                    {
                        mean += d;
                    }
                });
            }
            else
            {
                for (long i = x.LowerBound; i <= x.UpperBound; i++)
                    mean += x[i];
            }

            // An empty signal divides 0 by 0 and gives NaN.
            return mean / x.Length;
        }

        /// <summary>
        /// Generates the variance of the signal using a sliding window.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="width">Width of the window in samples</param>
        /// <returns>New virtual array containing the variance</returns>
        public static VirtualArray<double> Variance(VirtualArray<double> x, int width)
        {
            // WindowedFunction can't handle windows without symmetricical width. At least Limit >= 1
            var function = new MeanStddev(x, width, false, true);
            var windowed = new VirtualArray<double>(function, x.LowerBound + function.WindowSizeLeft);
            return Pad(windowed, function.WindowSizeLeft, function.WindowSizeRight);
        }

        /// <summary>
        /// Generates the standard deviation of the signal using a sliding window.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="width">Width of the window in samples</param>
        /// <returns>New virtual array containing the standard deviation</returns>
        public static VirtualArray<double> StdDev(VirtualArray<double> x, int width)
        {
            // WindowedFunction can't handle windows without symmetricical width. At least Limit >= 1
            var function = new MeanStddev(x, width, true, false);
            var windowed = new VirtualArray<double>(function, x.LowerBound + function.WindowSizeLeft);
            return Pad(windowed, function.WindowSizeLeft, function.WindowSizeRight);
        }

        /// <summary>
        /// Sliding mean, variance or standard deviation using running sums; the sample variance
        /// divides by width - 1.
        /// </summary>
        private class MeanStddev : WindowedFunction<double>
        {
            readonly bool variance;
            readonly bool stddev;

            public MeanStddev(VirtualArray<double> signal, int width, bool stddev, bool variance)
                : base(signal)
            {
                // WindowedFunction can't handle windows without symmetricical width. At least Limit >= 1
                if (width < (stddev ? 2 : 1))
                    throw new ArgumentOutOfRangeException("width");
                // Width 4 gives 2 samples to the right and 1 to the left of the output sample.
                WindowSizeRight = width / 2;
                WindowSizeLeft = width - WindowSizeRight - 1;
                this.stddev = stddev;
                this.variance = variance;

                SetFunction(Calculate);
            }

            private void Calculate(double[] dataIn, int offset, double[] dataOut, int count)
            {
                int windowLength = WindowSize;
                double sum = Double.NaN;
                double sumSquare = Double.NaN;

                for (int i = 0; i < count; ++i)
                {
                    double a;

                    // The sums are recomputed exactly at the first sample, every 65536 samples,
                    // and after NaN or infinity; otherwise one value is dropped and one is added.
                    if (Double.IsNaN(sumSquare) || Double.IsInfinity(sumSquare) || ((i & 0xffff) == 0))
                    {
                        // Recalcuate exactly to prevent numerical drift
                        // (must also recalculate when sumSquare == Inf)
                        sum = sumSquare = 0.0;
                        for (int j = 0; j <= windowLength - 1; ++j)
                        {
                            a = dataIn[i + j];
                            sum += a;
                            sumSquare += a * a;
                        }
                    }
                    else
                    {
                        // Subtract one value and add the next value

                        a = dataIn[i - 1];
                        sum -= a;
                        sumSquare -= a * a;

                        a = dataIn[i + windowLength - 1];
                        sum += a;
                        sumSquare += a * a;
                    }

                    if (variance)
                        dataOut[i] = (sumSquare - sum * sum / windowLength) / (windowLength - 1);
                    else if (stddev)
                        dataOut[i] = Math.Sqrt((sumSquare - sum * sum / windowLength) / (windowLength - 1));
                    else
                        dataOut[i] = sum / windowLength;
                }
            }
        }
    }
}
