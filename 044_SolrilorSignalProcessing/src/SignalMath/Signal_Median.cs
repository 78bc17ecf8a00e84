using System;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.VirtualArray.Functions;

namespace Solrilor.SignalProcessing.SignalMath
{
    public static partial class Signal
    {
        /// <summary>
        /// Generates the moving median of the signal using a sliding window.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="width">Width of the window in samples</param>
        /// <returns>New virtual array containing the median</returns>
        public static VirtualArray<double> Median(VirtualArray<double> x, int width)
        {
            // Uses the same centring and edge padding as Mean.
            var function = new Median0(x, width);
            var windowed = new VirtualArray<double>(function, x.LowerBound + function.WindowSizeLeft);
            return Pad(windowed, function.WindowSizeLeft, function.WindowSizeRight);
        }

        private class Median0 : WindowedFunction<double>
        {
            public Median0(VirtualArray<double> signal, int width)
                : base(signal)
            {
                // WindowedFunction can't handle windows without symmetricical width. At least Limit >= 1
                if (width < 1)
                    throw new ArgumentOutOfRangeException("width");
                WindowSizeRight = width / 2;
                WindowSizeLeft = width - WindowSizeRight - 1;

                SetFunction(Calculate);
            }

            private void Calculate(double[] dataIn, int offset, double[] dataOut, int count)
            {
                int windowLength = WindowSize;
                // One scratch array is reused for every output position.
                double[] b = new double[windowLength];

                for (int position = 0; position < count; ++position)
                {
                    // all operations not allowing NaN values !!!
                    int filteredWindowLength = 0;

                    for (int i = 0; i < windowLength; ++i)
                    {
                        double extractedValue = dataIn[position + i];

                        // NaN values are dropped, so the median is taken over the valid values
                        // only; for example, window 1, NaN, 3 gives 2.
                        if (Double.IsNaN(extractedValue) == false)
                        {
                            b[filteredWindowLength] = extractedValue;

                            ++filteredWindowLength;
                        }
                    }

                    // every value in the window is NaN
                    if (filteredWindowLength == 0)
                    {
                        dataOut[position] = Double.NaN;
                        continue; 
                    }
                    
                    // sorting the values
                    Array.Sort(b, 0, filteredWindowLength);

                    // calculate median.
                    if (filteredWindowLength % 2 == 0)
                        dataOut[position] = 0.5 * (b[filteredWindowLength / 2 - 1] + b[filteredWindowLength / 2]);
                    else
                        dataOut[position] = b[filteredWindowLength / 2];
                }
            }
        }
    }
}
