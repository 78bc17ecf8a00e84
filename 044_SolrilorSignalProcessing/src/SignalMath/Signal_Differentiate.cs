/*
 * Builds lazily evaluated derivatives and running integrals of a signal. Differentiate3Point and
 * Differentiate5Point use central differences for the interior, through Diff3Pt and Diff5Pt with
 * windows of one and two samples on each side. When the borders are kept, they add one-sided
 * MatrixMapping formulas at both ends. Signals too short for a window fall back to matrices over
 * the whole signal. Differentiate2Point uses backward differences computed per block, and the two
 * integrators carry the running sum from block to block through a State returned by their
 * accumulating base.
 */
using System;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.VirtualArray.Functions;

namespace Solrilor.SignalProcessing.SignalMath
{
    public static partial class Signal
    {
        /// <summary>
        /// Calculates the derivative of the signal using first order (2-point) backward differences.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="scale">Scale factor</param>
        /// <returns>Derivative of the signal</returns>
        public static VirtualArray<double> Differentiate2Point(VirtualArray<double> x, double scale)
        {
            // The first output is scale times the difference of samples 1 and 0; every other
            // output is scale times the sample minus its predecessor.
            var d = new Diff2Pt(x, scale);
            return new VirtualArray<double>(d);
        }

        /// <summary>
        /// Calculates the derivative of the signal using second order (3-point) central differences.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="scale">Scale factor</param>
        /// <param name="keepBorder">Keep the border values at the beginning and the end</param>
        /// <returns>Derivative of the signal</returns>
        public static VirtualArray<double> Differentiate3Point(VirtualArray<double> x, double scale, bool keepBorder)
        {
            // Interior
            if (x.Length <= 2)
            {
                // Without borders, a signal of two samples or fewer has no interior point, so the
                // result is empty.
                if (!keepBorder)
                    return new double[0];
                // Zero, one or two samples
                switch ((int)x.Length)
                {
                    case 0:
                        return new VirtualArray<double>(VirtualArray<double>.Empty, x.LowerBound);
                    case 1:
                        // A single sample has no slope, so the result is one zero. Two samples
                        // give the same difference twice; for example, [3, 7] with scale 2 gives
                        // [8, 8].
                        return new VirtualArray<double>(new Constant<double>(1, 0), x.LowerBound);
                    case 2:
                        return new VirtualArray<double>(new MatrixMapping(x, new double[,] { { -1, 1 }, { -1, 1 } }, scale), x.LowerBound);
                }
                throw new InvalidOperationException();
            }

            if (keepBorder)
            {
                // Kept borders use one-sided second-order formulas on the first and last three
                // samples: (−3x0 + 4x1 − x2)·scale/2 and its mirror. The three parts then add up
                // to the input length and start at its lower bound.
                var leftBorder = new MatrixMapping(LeftSlice(x, 3), new double[,] { { -3, 4, -1 } }, scale / 2);
                var middle = new Diff3Pt(x, scale);
                var rightBorder = new MatrixMapping(RightSlice(x, 3), new double[,] { { 1, -4, 3 } }, scale / 2);
                var total = new Concatenation<double>(new IDataSource<double>[] { leftBorder, middle, rightBorder });
                return new VirtualArray<double>(total, x.LowerBound);
            }
            else
            {
                // Without borders, the output is two samples shorter than the input and starts one
                // sample after its lower bound.
                return new VirtualArray<double>(new Diff3Pt(x, scale), x.LowerBound + 1);
            }
        }

        /// <summary>
        /// Calculates the derivative of the signal using fourth order (5-point) central differences.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="scale">Scale factor</param>
        /// <param name="keepLength">Keep the border values at the beginning and the end</param>
        /// <returns>Derivative of the signal</returns>
        public static VirtualArray<double> Differentiate5Point(VirtualArray<double> x, double scale, bool keepLength)
        {
            // Interior
            if (x.Length <= 4)
            {
                if (!keepLength)
                    return new double[0];
                // Zero to four samples
                switch ((int)x.Length)
                {
                    case 0:
                        return new VirtualArray<double>(VirtualArray<double>.Empty, x.LowerBound);
                    case 1:
                        return new VirtualArray<double>(new Constant<double>(1, 0), x.LowerBound);
                    case 2:
                        return new VirtualArray<double>(new MatrixMapping(x, new double[,] { { -1, 1 }, { -1, 1 } }, scale), x.LowerBound);
                    // Each matrix row holds one output's weights over all samples. For three
                    // samples the rows are the left one-sided, central and right one-sided
                    // differences. For four samples the rows are four-point differences scaled by
                    // 1/6.
                    case 3:
                        return new VirtualArray<double>(new MatrixMapping(x, new double[,] { 
                            { -3, 4, -1 }, 
                            { -1, 0, 1 }, 
                            { 1, -4, 3 } }, scale / 2), x.LowerBound);
                    case 4:
                        return new VirtualArray<double>(new MatrixMapping(x, new double[,] { 
                            { -11, 18, -9, 2 }, 
                            { -2, -3, 6, -1 }, 
                            { 1, -6, 3, 2 }, 
                            { -2, 9, -18, 11} }, scale / 6), x.LowerBound);
                }
                throw new InvalidOperationException();
            }

            if (keepLength)
            {
                // Kept borders give the first two and last two outputs from one-sided weights over
                // the first or last five samples, scaled by 1/12.
                var left = new MatrixMapping(LeftSlice(x, 5), new double[,] {
                    { -25, 48, -36, 16, -3 }, 
                    { -3, -10, 18, -6, 1 }
                }, scale / 12);
                var middle = new Diff5Pt(x, scale);
                var right = new MatrixMapping(RightSlice(x, 5), new double[,] {
                    { -1, 6, -18, 10, 3 }, 
                    { 3, -16, 36, -48, 25 }
                }, scale / 12);
                var total = new Concatenation<double>(new IDataSource<double>[] { left, middle, right });
                return new VirtualArray<double>(total, x.LowerBound);
            }
            else
            {
                // Without borders the output is four samples shorter and starts two samples
                // after the input's lower bound.
                return new VirtualArray<double>(new Diff5Pt(x, scale), x.LowerBound + 2);
            }
        }

        /// <summary>
        /// Calculates the integral of the signal using the rectangle formula.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="scale">Scale factor</param>
        /// <returns>Integral of the signal</returns>
        public static VirtualArray<double> IntegrateRectangle(VirtualArray<double> x, double scale)
        {
            return new VirtualArray<double>(new IntegratedRectangle(x, scale), x.LowerBound);
        }

        /// <summary>
        /// Calculates the integral of the signal using the trapezoidal rule.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="scale">Scale factor</param>
        /// <returns>Integral of the signal</returns>
        public static VirtualArray<double> IntegrateTrapezoidal(VirtualArray<double> x, double scale)
        {
            return new VirtualArray<double>(new IntegratedTrapezoidal(x, scale), x.LowerBound);
        }

        /// <summary>
        /// Computes backward differences block by block from the zero-based operand. Output 0
        /// equals output 1, scale·(x1 − x0), so the result keeps the input length.
        /// </summary>
        private class Diff2Pt : CacheDataSource<double>
        {
            readonly VirtualArray<double> operand;
            readonly double scale;

            public Diff2Pt(VirtualArray<double> operand, double scale)
                : base(32768)
            {
                this.operand = operand.AsZeroBased();
                this.scale = scale;
            }

            public override long Length
            {
                get { return operand.Length; }
            }

            protected override void Read(long index, double[] buffer, int count)
            {
                if (operand.Length < 2)
                {
                    for (int i = 1; i < count; ++i)
                        buffer[i] = 0.0;
                    return;
                }

                // A one-sample block also reads the sample before it. Index 0 is moved to 1, so
                // the first output is scale·(x1 − x0); index 5 gives scale·(x5 − x4).
                if (count <= 1)
                {
                    if (count == 0)
                        return;
                    if (index == 0)
                        index = 1;
                    double[] b2 = new double[2];
                    operand.CopyTo(index - 1, b2, 0, count + 1);
                    buffer[0] = scale * (b2[1] - b2[0]);
                    return;
                }

                operand.CopyTo(index, buffer, 0, count);
                // The loop runs backwards so buffer[i − 1] still holds the raw sample when
                // buffer[i] uses it. The first slot then needs the sample before the block, which
                // is read from the operand.
                for (int i = count - 1; i >= 1; --i)
                    buffer[i] = scale * (buffer[i] - buffer[i - 1]);
                // Index 0 takes the difference of samples 1 and 0, as in the single-sample path.
                if (index > 0)
                    buffer[0] = scale * (operand[index] - operand[index - 1]);
                else
                    buffer[0] = scale * (operand[1] - operand[0]);
            }

            public override void Dispose()
            {
            }
        }

        private class Diff3Pt : WindowedFunction<double>
        {
            readonly double scale;

            public Diff3Pt(VirtualArray<double> operand, double scale)
                : base(operand, 1, 1)
            {
                this.scale = scale;
                SetFunction(Calculate);
            }

            /// <summary>
            /// Computes the central difference (x[j+1] − x[j−1])·scale/2 around dataIn[offset + i].
            /// For x = [0, 1, 4, 9] and scale 1, the outputs are 2 and 4.
            /// </summary>
            private void Calculate(double[] dataIn, int offset, double[] dataOut, int count)
            {
                double s = scale / 2.0;
                for (int i = 0; i < count; ++i)
                {
                    int j = i + offset;
                    dataOut[i] = s * (dataIn[j + 1] - dataIn[j - 1]);
                }
            }
        }

        private class Diff5Pt : WindowedFunction<double>
        {
            readonly double scale;

            public Diff5Pt(VirtualArray<double> operand, double scale)
                : base(operand, 2, 2)
            {
                this.scale = scale;
                SetFunction(Calculate);
            }

            /// <summary>
            /// Computes the fourth-order central difference (x[j−2] − 8x[j−1] + 8x[j+1] −
            /// x[j+2])·scale/12. A linear ramp x[j] = j gives (−2 + 8 + 8 − 2)/12 = 1.
            /// </summary>
            private void Calculate(double[] dataIn, int offset, double[] dataOut, int count)
            {
                double s = scale / 12.0;
                for (int i = 0; i < count; ++i)
                {
                    int j = i + offset;
                    dataOut[i] = s * (dataIn[j - 2] - 8.0 * dataIn[j - 1] + 8.0 * dataIn[j + 1] - dataIn[j + 2]);
                }
            }
        }

        private class IntegratedRectangle : AccumulatingFunction<double>
        {
            readonly double scale;

            public IntegratedRectangle(VirtualArray<double> operand, double scale)
                : base(operand)
            {
                this.scale = scale;
            }

            /// <summary>
            /// Keeps a running sum of scale·x. The first block starts from 0 and each later block
            /// from the last output of the block before it; for example, scale 0.5 and x = [2, 4]
            /// give [1, 3].
            /// </summary>
            protected override object Calculate(object stateIn, double[] dataIn, double[] dataOut, int count)
            {
                double sum;
                if (stateIn == null)
                    sum = 0;
                else
                    sum = ((State)stateIn).Sum;
                dataOut[0] = dataIn[0] * scale + sum;
                for (int i = 1; i < count; ++i)
                    dataOut[i] = dataIn[i] * scale + dataOut[i - 1];
                return new State(dataOut[count - 1]);
            }

            public override void Dispose()
            {
            }

            class State
            {
                readonly double sum;
                public State(double sum) { this.sum = sum; }
                public double Sum { get { return sum; } }
            }
        }

        private class IntegratedTrapezoidal : AccumulatingFunction<double>
        {
            readonly double scale;

            public IntegratedTrapezoidal(VirtualArray<double> operand, double scale)
                : base(operand)
            {
                this.scale = scale;
            }

            protected override object Calculate(object stateIn, double[] dataIn, double[] dataOut, int count)
            {
                State state = (State)stateIn;
                // The first block starts with lastX = −x[0], so the first output is exactly 0 and
                // the integral starts at zero. With scale 1, x = [2, 4, 6] gives [0, 3, 8].
                if (stateIn == null)
                    state = new State(0.0, -dataIn[0]);
                double s = scale * 0.5;
                dataOut[0] = state.Sum + (dataIn[0] + state.LastX) * s;
                for (int i = 1; i < count; ++i)
                    dataOut[i] = dataOut[i - 1] + (dataIn[i] + dataIn[i - 1]) * s;
                // The State carries the last output and the last input, so the trapezoid spanning
                // the block border is added at the next block's first sample.
                return new State(dataOut[count - 1], dataIn[count - 1]);
            }

            public override void Dispose()
            {
            }

            class State
            {
                readonly double sum, lastX;

                public State(double sum, double lastX)
                {
                    this.sum = sum;
                    this.lastX = lastX;
                }

                public double Sum { get { return sum; } }
                public double LastX { get { return lastX; } }
            }
        }
    }
}
