/*
 * Builds a lazily evaluated IIR filter output from numerator coefficients b and denominator
 * coefficients a. Each output is evaluated directly as y[n] = (sum of b[j]·x[n−j] − sum over k ≥ 1
 * of a[k]·y[n−k]) / a[0], in DoubleDouble precision. ApplyFilter wraps the filter in a new virtual
 * array. The accumulating base hands Calculate one block at a time, together with the State the
 * previous block returned. That State carries the previous block's outputs and the absolute sample
 * offset reached so far.
 */
#region Using Directives

using EvroTo.NumericalLibrary.Analysis;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.VirtualArray.Functions;

#endregion

namespace Solrilor.SignalProcessing.SignalMath
{
    public static partial class Signal
    {
        /// <summary>
        /// Creates a new virtual array by applying the filter to the operand.
        /// </summary>
        public static VirtualArray<double> ApplyFilter(VirtualArray<double> signal, VirtualArray<double> bCoeff, VirtualArray<double> aCoeff)
        {
            IIRFilterDirectForm2Transposed filter = new IIRFilterDirectForm2Transposed(signal, bCoeff, aCoeff);
            return new VirtualArray<double>(filter);
        }

        #region IIRFilterDirectForm2Transposed class
        // see any description of the Direct Form II (or better Transposed)
        internal class IIRFilterDirectForm2Transposed : AccumulatingFunction<double>
        {
            VirtualArray<DoubleDouble> _aCoeff;
            VirtualArray<DoubleDouble> _bCoeff;
            VirtualArray<double> _signal;

            /// <summary>
            /// Copies both coefficient arrays into zero-based DoubleDouble arrays, so index 0 is
            /// each array's first coefficient whatever its lower bound. The input signal is kept as
            /// given and read by absolute index.
            /// </summary>
            public IIRFilterDirectForm2Transposed(VirtualArray<double> signal, VirtualArray<double> bCoeff, VirtualArray<double> aCoeff)
                : base(signal)
            {
                DoubleDouble[] bCoeffTemp = new DoubleDouble[bCoeff.Length];
                for (long i = bCoeff.LowerBound; i <= bCoeff.UpperBound; ++i)
                    bCoeffTemp[i - bCoeff.LowerBound] = (DoubleDouble)bCoeff[i];
                _bCoeff = new VirtualArray<DoubleDouble>(bCoeffTemp);

                DoubleDouble[] aCoeffTemp = new DoubleDouble[aCoeff.Length];
                for (long i = aCoeff.LowerBound; i <= aCoeff.UpperBound; ++i)
                    aCoeffTemp[i - aCoeff.LowerBound] = (DoubleDouble)aCoeff[i];
                _aCoeff = new VirtualArray<DoubleDouble>(aCoeffTemp);

                _signal = signal;
            }

            protected override object Calculate(object stateIn, double[] dataIn, double[] dataOut, int count)
            {
                State lastState = null;
                long startOffset = 0;
                // Without a State from a previous block, the block starts at sample 0 and no
                // earlier outputs exist.
                if (stateIn is State)
                {
                    lastState = (State)stateIn;
                    startOffset = lastState.Offset;
                }

                for (int i = 0; i < dataIn.Length; ++i)
                {
                    // b terms
                    DoubleDouble finalAdd = 0.0;
                    for (int j = 0; j < _bCoeff.Length; ++j)
                    {
                        // Input samples before the start of the signal count as zero, so their
                        // terms are skipped. For b = [0.5, 0.5] and a = [1], y[0] = 0.5·x[0] and
                        // y[n] = 0.5·(x[n] + x[n−1]).
                        if (startOffset + i - j >= 0)
                            finalAdd += _bCoeff[j] * _signal[startOffset + i - j];
                    }

                    // a terms
                    for (int k = 1; k < _aCoeff.Length; ++k)
                    {
                        if (startOffset + i - k >= 0)
                        {
                            // Outputs that lie before this block are read from the end of the
                            // previous block's output array. For k = 2 at i = 0 this is
                            // LastSignal[Length − 2].
                            if (i - k < 0)
                                finalAdd -= _aCoeff[k] * lastState.LastSignal[lastState.LastSignal.Length + i - k];
                            else
                                finalAdd -= _aCoeff[k] * dataOut[i - k];
                        }
                    }

                    // in the book it's actually a 1 as second summand of the a term, but i guess that's wrong
                    finalAdd /= _aCoeff[0];
                    double result = (double)finalAdd;
                    dataOut[i] = result;
                }

                // The returned State keeps this block's output array and advances the absolute
                // offset by count for the next block.
                if (lastState != null)
                    return new State(dataOut, lastState.Offset + count);

                return new State(dataOut, count);
            }

            public override void Dispose()
            {
            }

            class State
            {
                readonly double[] _lastSignal;
                long _offset;

                public State(double[] lastSignal, long offset)
                {
                    _lastSignal = lastSignal;
                    _offset = offset;
                }

                public double[] LastSignal
                {
                  get { return _lastSignal; }
                }

                public long Offset {
                  get { return _offset; }
                }
            }
        }
        #endregion
    }
}
