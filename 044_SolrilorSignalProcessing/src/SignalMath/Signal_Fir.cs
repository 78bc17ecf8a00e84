/*
 * Applies FIR filters as windowed functions over a signal, and provides MatrixMapping, a small
 * fixed linear map used for the border formulas of the differentiators. FirFilter places
 * centerPoint samples of the window before the output sample and the rest after it. Fir starts the
 * result that many samples after the input's lower bound, so each output lines up with the input
 * sample under the filter center.
 */
using System;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.VirtualArray.Functions;

namespace Solrilor.SignalProcessing.SignalMath
{
    public static partial class Signal
    {
        /// <summary>
        /// Filters the signal with a finite impulse response filter.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="coefficients">Filter coefficients</param>
        /// <param name="centerPoint">Index of the filter center</param>
        /// <returns>New virtual array containing the filtered signal</returns>
        public static VirtualArray<double> Fir(VirtualArray<double> x, double[] coefficients, int centerPoint)
        {
            FirFilter function = new FirFilter(x, coefficients, centerPoint, 1.0);
            // The output is shorter than the input by the window size minus one; with 5
            // coefficients and centerPoint 2, it loses two samples on each side.
            return new VirtualArray<double>(function, x.LowerBound + function.WindowSizeLeft);
        }

        /// <summary>
        /// Filters the signal with a finite impulse response filter.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="coefficients">Filter coefficients</param>
        /// <param name="centerPoint">Index of the filter center</param>
        /// <param name="scale">Scale factor</param>
        /// <returns>New virtual array containing the filtered signal</returns>
        public static VirtualArray<double> Fir(VirtualArray<double> x, double[] coefficients, int centerPoint, double scale)
        {
            FirFilter function = new FirFilter(x, coefficients, centerPoint, scale);
            return new VirtualArray<double>(function, x.LowerBound + function.WindowSizeLeft);
        }

        internal class FirFilter : WindowedFunction<double>
        {
            readonly double scale;
            readonly double[] coeff;

            public FirFilter(VirtualArray<double> operand, double[] coefficients, int centerPoint, double scale)
                : base(operand, centerPoint, coefficients.Length - 1 - centerPoint)
            {
                this.scale = scale;
                this.coeff = coefficients;
                SetFunction(Calculate);
            }

            /// <summary>
            /// Coefficient j multiplies dataIn[i + j], so the coefficients are applied in stored
            /// order without reversal. The sum is then multiplied by scale.
            /// </summary>
            private void Calculate(double[] dataIn, int offset, double[] dataOut, int count)
            {
                for (int i = 0; i < count; ++i)
                {
                    double a = 0;

                    for (int j = 0; j < coeff.Length; ++j)
                    {
                        a += coeff[j] * dataIn[i + j];
                    }

                    dataOut[i] = scale * a;
                }
            }
        }

        /// <summary>
        /// Multiplies the first colCount operand samples by a fixed matrix and scales the result.
        /// The output has one value per row and is computed only once.
        /// </summary>
        private class MatrixMapping : ReadOnlyDataSource<double>
        {
            readonly VirtualArray<double> operand;
            readonly double[][] rows;
            readonly object mutex = new object();
            VirtualArrayBuffer<double> buffer;
            readonly int colCount, rowCount;
            readonly double scale;

            public MatrixMapping(VirtualArray<double> operand, double[,] matrix)
                : this(operand, matrix, 1.0)
            {
            }

            public MatrixMapping(VirtualArray<double> operand, double[,] matrix, double scale)
            {
                rowCount = matrix.GetLength(0);
                colCount = matrix.GetLength(1);

                if (operand.Length < colCount)
                    throw new ArgumentException("Operand must have at least as many values as the matrix has columns.");

                // Only the first colCount samples, rebased to index 0, take part, so the operand
                // may be longer than the matrix is wide.
                this.operand = operand.AsZeroBased().Slice(0, colCount);

                rows = new double[rowCount][];
                for (int i = 0; i < rowCount; ++i)
                {
                    rows[i] = new double[colCount];
                    for (int j = 0; j < colCount; ++j)
                        rows[i][j] = matrix[i, j];
                }

                this.scale = scale;
            }

            public override long Length
            {
                get { return rowCount; }
            }

            public override bool FixedLength
            {
                get
                {
                    return true;
                }
                set
                {
                }
            }

            /// <summary>
            /// The whole output is computed on the first request, under the lock, and the same
            /// single buffer is returned for every index. For example, row {−3, 4, −1}, scale 0.5
            /// and samples [1, 2, 5] give (−3 + 8 − 5)·0.5 = 0.
            /// </summary>
            public override VirtualArrayBuffer<double> GetBuffer(long index)
            {
                lock (mutex)
                {
                    if (buffer == null)
                    {
                        double[] b = new double[rowCount];
                        double[] op = operand.ToArray();
                        for (int i = 0; i < rowCount; ++i)
                        {
                            double[] row = rows[i];
                            double sum = 0;
                            for (int j = 0; j < colCount; ++j)
                                sum += row[j] * op[j];
                            b[i] = sum * scale;
                        }
                        buffer = new VirtualArrayBuffer<double>(b, 0);
                    }
                    return buffer;
                }
            }

            public override long CacheSize
            {
                get { return rowCount; }
            }

            public override void Dispose()
            {
            }
        }
    }
}
