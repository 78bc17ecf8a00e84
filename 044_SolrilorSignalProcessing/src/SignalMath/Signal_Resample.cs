using System;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.VirtualArray.Functions;

namespace Solrilor.SignalProcessing.SignalMath
{
    public static partial class Signal
    {
        /// <summary>
        /// Resamples the signal.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="startIndex">New start point in old signal</param>
        /// <param name="step">New step length in old signal</param>
        /// <param name="newLength">Length of new signal</param>
        /// <returns>Resampled signal</returns>
        public static VirtualArray<double> ResampleLinearInterpolate(VirtualArray<double> x, double startIndex, double step, long newLength)
        {
            // Allows 1e-12 of rounding slack at both ends of the source range.
            if (startIndex < x.LowerBound - 1e-12 || (startIndex + (newLength - 1) * step) > x.UpperBound + 1e-12)
                throw new ArgumentException("Specified range lies outside the bounds of the signal.");

            LinearInterpolatedResample resample = new LinearInterpolatedResample(x, startIndex, step, newLength);
            return new VirtualArray<double>(resample);
        }

        /// <summary>
        /// Resamples the signal.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="startIndex">New start point in old signal</param>
        /// <param name="step">New step length in old signal</param>
        /// <param name="newLength">Length of new signal</param>
        /// <param name="padLeft">Value for samples lying left of the range spanned by the old signal's indices</param>
        /// <param name="padRight">Value for samples lying right of the range spanned by the old signal's indices</param>
        /// <returns>Resampled signal</returns>
        public static VirtualArray<double> ResampleLinearInterpolate(VirtualArray<double> x, double startIndex, double step, long newLength, double padLeft, double padRight)
        {
            LinearInterpolatedResample resample = new LinearInterpolatedResample(x, startIndex, step, newLength, padLeft, padRight);
            return new VirtualArray<double>(resample);
        }

        private class LinearInterpolatedResample : CacheDataSource<double>
        {
            readonly VirtualArray<double> operand;
            readonly double startIndex;
            readonly double step;
            readonly long length;
            readonly double padLeft;
            readonly double padRight;

            public LinearInterpolatedResample(VirtualArray<double> operand, double startIndex, double step, long length, double padLeft, double padRight)
                : base(16384)
            {
                this.operand = operand.AsZeroBased();
                this.startIndex = startIndex - operand.LowerBound;
                this.step = step;
                this.length = length;
                this.padLeft = padLeft;
                this.padRight = padRight;
            }

            public LinearInterpolatedResample(VirtualArray<double> operand, double startIndex, double step, long length)
                : this (operand, startIndex, step, length, Double.NaN, Double.NaN)
            {
            }

            public override long Length
            {
                get { return length; }
            }

            protected override void Read(long index, double[] buffer, int count)
            {
                double offset = startIndex + index * step;
                // Truncation equals floor only for a non-negative offset.
                long startInOpSld = (long)Math.Floor(offset); // startInOpSld is offset rounded down
                offset -= startInOpSld; // fractional part of offset remains

                long lower = operand.LowerBound;
                long upper = operand.UpperBound;

                for (int i = 0; i < count; ++i)
                {
                    // Adds the step to the fraction only, keeping the rounding small for large
                    // indices.
                    double n = i * step + offset;
                    long j = (long)n;
                    n -= j;
                    j += startInOpSld;

                    if (j < lower)
                    {
                        // Outside the source the pad values are used, NaN by default, except
                        // within 1e-12 of the edge sample.
                        buffer[i] = (n > 0.999999999999) ? operand[lower] : padLeft;
                        continue;
                    }
                    if (j >= upper)
                    {
                        buffer[i] = (j == upper && n < 0.000000000001) ? operand[upper] : padRight;
                        continue;
                    }

                    // Linear interpolation between samples j and j + 1.
                    buffer[i] = (1.0 - n) * operand[j] + n * operand[j + 1];
                }
            }

            public override void Dispose()
            {
            }
        }
    }
}
