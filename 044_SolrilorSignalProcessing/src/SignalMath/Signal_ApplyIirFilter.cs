/*
 * Designs an IIR filter of the requested type and characteristic (Bessel, Butter or Cheby) through
 * IIRCoef, then applies it as a cascade. Each returned coefficient section wraps the previous
 * stage's virtual array in an IirFilter, so samples are filtered lazily, section after section.
 * LowPass, HighPass, BandPass and BandStop fix the type and forward to ApplyIirFilter. Each
 * IirFilter computes its blocks in order through its accumulating base and passes the last order
 * inputs and outputs on in a State. The first block starts from the steady-state response to the
 * first sample.
 */
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.VirtualArray.Functions;
using System;
using EvroTo.NumericalLibrary.Analysis;

namespace Solrilor.SignalProcessing.SignalMath
{
    public static partial class Signal
    {
        /// <summary>
        /// Filters a signal by an infinite impulse response filter.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <param name="type">Filter type</param>
        /// <param name="characteristic">Filter characteristics; <see cref="FilterCharacteristic"/></param>
        /// <param name="ripple">Passband ripple for elliptic and chebychev filters in dB</param>
        /// <param name="order">The filter order</param>
        /// <param name="freq">Cutoff frequency in Hz</param>
        /// <param name="bandWidth">Band width in Hz, relevant for band pass and band stop filters</param>
        /// <returns>Filtered virtual array</returns>
        public static VirtualArray<double> ApplyIirFilter(VirtualArray<double> x, FilterType type, FilterCharacteristic characteristic,
                                                          double ripple, int order, double freq, double bandWidth)
        {
            // q is the squared cutoff for low pass and high pass, and the squared band width
            // otherwise. Each section compares q against 1e-8 to choose its arithmetic; for
            // example, a cutoff of 1e-5 gives q = 1e-10 and selects DoubleDouble sums.
            double q = type == FilterType.LowPass || type == FilterType.HighPass ? freq * freq : bandWidth * bandWidth;

            IIRCoef[] c;
            switch (characteristic)
            {
                case FilterCharacteristic.Bessel:
                    c = IIRCoef.Bessel(type, freq, bandWidth, order);
                    break;
                case FilterCharacteristic.Butter:
                    c = IIRCoef.Butter(type, freq, bandWidth, order);
                    break;
                case FilterCharacteristic.Cheby:
                    c = IIRCoef.Cheby(type, freq, bandWidth, order, ripple);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("characteristic");
            }

            // Sections are applied in the order IIRCoef returns them, and each stage keeps the
            // lower bound of its input.
            foreach (IIRCoef i in c)
            {
                IirFilter filter = new IirFilter(x, i.a, i.b, q);
                x = new VirtualArray<double>(filter, x.LowerBound);
            }

            return x;
        }

        public static VirtualArray<double> LowPass(VirtualArray<double> x, FilterCharacteristic characteristic,
                                                   double ripple, int order, double freq)
        {
            return ApplyIirFilter(x, FilterType.LowPass, characteristic, ripple, order, freq, 0);
        }

        public static VirtualArray<double> HighPass(VirtualArray<double> x, FilterCharacteristic characteristic,
                                                   double ripple, int order, double freq)
        {
            return ApplyIirFilter(x, FilterType.HighPass, characteristic, ripple, order, freq, 0);
        }

        public static VirtualArray<double> BandPass(VirtualArray<double> x, FilterCharacteristic characteristic,
                                                   double ripple, int order, double freq, double bandWidth)
        {
            return ApplyIirFilter(x, FilterType.BandPass, characteristic, ripple, order, freq, bandWidth);
        }

        public static VirtualArray<double> BandStop(VirtualArray<double> x, FilterCharacteristic characteristic,
                                                   double ripple, int order, double freq, double bandWidth)
        {
            return ApplyIirFilter(x, FilterType.BandStop, characteristic, ripple, order, freq, bandWidth);
        }

        internal class IirFilter : AccumulatingFunction<double>
        {
            readonly int order;
            readonly DoubleDouble[] a;
            readonly DoubleDouble[] b;
            readonly double q;

            /// <summary>
            /// a holds the weights of the inputs and b the weights of the previous outputs. b[0]
            /// must be 1, so the recursion below applies no normalising division. order is one less
            /// than the section length.
            /// </summary>
            public IirFilter(VirtualArray<double> signal, DoubleDouble[] a, DoubleDouble[] b, double q)
                : base(signal)
            {
                if (a.Length == 0)
                    throw new ArgumentException("a and b coefficient arrays must not be of length 0.");
                if (a.Length != b.Length)
                    throw new ArgumentException("This implementation requires a and b coefficient arrays of the same length.");
                if (b[0] != 1.0)
                    throw new ArgumentException("This implementation requires b[0] == 1.");

                order = a.Length - 1;
                this.a = a;
                this.b = b;
                this.q = q;
            }

            protected override object Calculate(object stateIn, double[] dataIn, double[] dataOut, int count)
            {
                State state = (State)stateIn;
                // For the first block, the history is filled as if the first input had been
                // constant forever: every past x is the first sample, and every past y is that
                // sample times the DC gain sum(a)/sum(b). For example, a summing to 0.2, b summing
                // to 0.4 and a first sample of 3 give 1.5. A zero sum(b) falls back to 0.
                if (stateIn == null)
                {
                    // start in the steady state of the first input value
                    double[] lastX = new double[order];
                    double[] lastY = new double[order];
                    DoubleDouble sumA = 0.0;
                    DoubleDouble sumB = 0.0;
                    for (int i = 0; i < a.Length; ++i)
                    {
                        sumA += a[i];
                        sumB += b[i];
                    }
                    double y0 = (double)(sumB != 0.0 ? dataIn[0] * sumA / sumB : (DoubleDouble)0.0);
                    for (int i = 0; i < order; ++i)
                    {
                        lastX[i] = dataIn[0];
                        lastY[i] = y0;
                    }
                    state = new State(lastX, lastY);
                }

                // history followed by the first samples of this block
                double[] x = new double[2 * order];
                // x and y hold the order history values followed by the first min(count, order)
                // samples of the block, so the head samples can reach back across the block
                // border. Later samples read their history straight from dataIn and dataOut.
                double[] y = new double[2 * order];
                Array.Copy(state.LastX, x, order);
                int head = Math.Min(count, order);
                Array.Copy(dataIn, 0, x, order, head);
                Array.Copy(state.LastY, y, order);

                // Below the threshold the sums run in DoubleDouble. Otherwise the coefficients are
                // rounded to double once per block, and the same recursion runs in double.
                bool highPrecision = q < 1e-8;
                if (highPrecision)
                {
                    int pos = order;
                    // pos starts at order, the slot of the block's first sample, so x[pos − j] and
                    // y[pos − j] reach into the previous block's history. Each output is also
                    // written to y[pos] so the following head samples can use it. The recursion is
                    // y[n] = sum of a[j]·x[n−j] minus sum over j ≥ 1 of b[j]·y[n−j].
                    for (int i = 0; i < head; ++i)
                    {
                        DoubleDouble sum = a[0] * x[pos];
                        for (int j = 1; j <= order; ++j)
                            sum += a[j] * x[pos - j] - b[j] * y[pos - j];
                        y[pos] = (double)sum;
                        dataOut[i] = (double)sum;
                        ++pos;
                    }
                    for (int i = head; i < count; ++i)
                    {
                        DoubleDouble sum = a[0] * dataIn[i];
                        for (int j = 1; j <= order; ++j)
                            sum += a[j] * dataIn[i - j] - b[j] * dataOut[i - j];
                        dataOut[i] = (double)sum;
                    }
                }
                else
                {
                    double[] aDouble = new double[a.Length];
                    for (int i = 0; i < a.Length; ++i)
                        aDouble[i] = (double)a[i];
                    double[] bDouble = new double[b.Length];
                    for (int i = 0; i < b.Length; ++i)
                        bDouble[i] = (double)b[i];

                    int pos = order;
                    for (int i = 0; i < head; ++i)
                    {
                        double sum = aDouble[0] * x[pos];
                        for (int j = 1; j <= order; ++j)
                            sum += aDouble[j] * x[pos - j] - bDouble[j] * y[pos - j];
                        y[pos] = sum;
                        dataOut[i] = sum;
                        ++pos;
                    }
                    for (int i = head; i < count; ++i)
                    {
                        double sum = aDouble[0] * dataIn[i];
                        for (int j = 1; j <= order; ++j)
                            sum += aDouble[j] * dataIn[i - j] - bDouble[j] * dataOut[i - j];
                        dataOut[i] = sum;
                    }
                }

                double[] nextX = new double[order];
                double[] nextY = new double[order];
                // The next State holds the last order inputs and outputs, oldest first. A block of
                // at least order samples supplies them itself. A shorter block shifts the combined
                // history instead: with order 3 and count 2, x[2..4] holds the newest old history
                // sample followed by the two new samples.
                if (count >= order)
                {
                    Array.Copy(dataIn, count - order, nextX, 0, head);
                    Array.Copy(dataOut, count - order, nextY, 0, head);
                }
                else
                {
                    Array.Copy(x, count, nextX, 0, order);
                    Array.Copy(y, count, nextY, 0, order);
                }
                return new State(nextX, nextY);
            }

            public override void Dispose()
            {
            }

            class State
            {
                readonly double[] lastX;
                readonly double[] lastY;

                public State(double[] lastX, double[] lastY)
                {
                    this.lastX = lastX;
                    this.lastY = lastY;
                }

                public double[] LastX { get { return lastX; } }
                public double[] LastY { get { return lastY; } }
            }
        }
    }
}
