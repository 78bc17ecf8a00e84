using System;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.VirtualArray.Functions;

namespace Solrilor.SignalProcessing.SignalMath
{
    public static partial class Signal
    {
        /// <summary>
        /// Delegate for implementing custom formulas
        /// </summary>
        /// <param name="index">Sample index</param>
        /// <returns>Value at <paramref name="index"/></returns>
        public delegate double SignalGenerator(long index);

        /// <summary>
        /// Creates an empty virtual array with the given length. The virtual array is filled with a constant value.
        /// </summary>
        /// <param name="length">Length of the virtual array</param>
        /// <param name="value">Value to set at each position</param>
        /// <returns>Virtual array containing a constant value</returns>
        public static VirtualArray<double> Constant(long length, double value)
        {
            var constant = new SignalProcessing.VirtualArray.Functions.Constant<double>(length, value);
            return new VirtualArray<double>(constant);
        }

        /// <summary>
        /// Creates an virtual array filled with random values. Normal distributed and clipped at +-3 * amplitude
        /// </summary>
        /// <param name="length">Length of the virtual array</param>
        /// <param name="amplitude">Sets level of noise</param>
        /// <returns>Virtual array containing normal distributed noise</returns>
        public static VirtualArray<double> Noise(long length, double amplitude)
        {
            return Noise(length, amplitude, 0);
        }

        /// <summary>
        /// Creates an virtual array filled with random values. Normal distributed and clipped at +-3 * amplitude
        /// </summary>
        /// <param name="length">Length of the virtual array</param>
        /// <param name="amplitude">Sets level of noise</param>
        /// <param name="seed">Gives specific number how to read from virtual array</param>
        /// <returns>Virtual array containing normal distributed noise</returns>
        public static VirtualArray<double> Noise(long length, double amplitude, int seed)
        {
            // Each block seeds its own generator from the block index, so the same block always
            // gives the same values regardless of access order.
            var computed = new ComputedData<double>(length, (index, buffer, count) =>
            {
                // Folds the high and low 32 bits of the index with the seed.
                int random_seed = ((int)(index >> 32) ^ (int)(index & 0xffffffff) ^ seed ^ 1234567); // combine hash from index and seed value
                var random = new Random(random_seed);
                int i = 0;
                // Polar method for transforming uniform random variables into normal distribution.
                // Works on two numbers at once, so start at zero and increase counter by two. Last value might be missing.
                while(i < count)
                {
                    double x1;
                    double x2;
                    double w;
                    do
                    {
                        x1 = 2.0 * random.NextDouble() - 1.0;
                        x2 = 2.0 * random.NextDouble() - 1.0;
                        w = x1 * x1 + x2 * x2;
                    } while (w >= 1.0 || w == 0.0);
                    w = amplitude * Math.Sqrt((-2.0 * Math.Log(w) / w));
                    buffer[i] = w * x1;
                    if (i + 1 < count)
                        buffer[i + 1] = w * x2;
                    i += 2;
                }
            });
            return new VirtualArray<double>(computed);
        }

        public static VirtualArray<double> Ramp(long length, double y0, double y1)
        {
            var computed = new ComputedData<double>(length, (index, buffer, count) =>
            {
                // Steps so that the last sample is exactly y1; for example, length 5 from 0 to 1
                // steps by 0.25, and length below 2 stays at y0.
                var incr = length < 2 ? 0.0 : (y1 - y0) / (length - 1);
                var start = y0 + index * incr;
                for (int i = 0; i < count; ++i)
                {
                    buffer[i] = i * incr + start;
                }
            });
            return new VirtualArray<double>(computed);
        }

        /// <summary>
        /// Creates a sine wave as a virtual array.
        /// </summary>
        /// <param name="length">Length of the virtual array</param>
        /// <param name="amplitude">Amplitude</param>
        /// <param name="freq">Frequency in samples</param>
        /// <param name="phase">Phase shift in radians</param>
        /// <returns>Virtual array containing a sine wave</returns>
        public static VirtualArray<double> Sine(long length, double amplitude, double freq, double phase)
        {
            var computed = new ComputedData<double>(length, (index, buffer, count) =>
            {
                // freq is in cycles per sample, and phase is added to an angle in radians.
                double step = freq * Math.PI * 2.0;
                double offsetInSamples = index * freq;
                // Only the fractional cycle of the block start is kept, so the angle stays small
                // for large indices.
                double startPhase = (offsetInSamples - Math.Floor(offsetInSamples)) * Math.PI * 2.0 + phase;
                for (int i = 0; i < count; ++i)
                {
                    buffer[i] = Math.Sin(i * step + startPhase) * amplitude;
                }
            });
            return new VirtualArray<double>(computed);
        }

        /// <summary>
        /// Creates a rectangular wave as a virtual array.
        /// </summary>
        /// <param name="length">Length of the virtual array</param>
        /// <param name="amplitude">Amplitude</param>
        /// <param name="freq">Frequency in Hz</param>
        /// <param name="phase">Phase shift in degree</param>
        /// <param name="samplerate">Sample rate in Hz</param>
        /// <param name="dutycycle">Duty cycle in percent (Range: 0 - 100)</param>
        /// <returns>Virtual array containing a rectangular wave</returns>
        public static VirtualArray<double> Rectangle(long length, double amplitude, double freq, double phase, double samplerate, double dutycycle)
        {
            var computed = new ComputedData<double>(length, (index, buffer, count) =>
            {
                // calculate parameter

                long period = (long)(1.0 / freq * samplerate); // number of sample values per period with selected sample rate
                long highPart = (long)(dutycycle / 100.0 * period); // number of sample values with hight level (row 1)
                long lowPart = period - highPart; // number of sample values with low level (row 2)
                int phasePart = (int)((period / 360.0) * phase); // number of sample values shifted
                long period_index = (index + Math.Min(phasePart, highPart)) % period; // position in period, shifted as the first block starts
                long idx_one = 0, idx_two = 0;

                // calc startpoints in first period

                if (index == 0)
                {
                    idx_one = phasePart;
                    idx_two = 0;
                }
                else if (period_index < highPart)
                {
                    idx_one = period_index;
                    idx_two = 0;
                }
                else if (period_index >= highPart)
                {
                    idx_one = highPart;
                    idx_two = period_index - highPart;
                }

                for (int i = 0; i < count; ++i)
                {
                    if (idx_one < highPart)
                    {
                        buffer[i] = amplitude;
                        ++idx_one;
                    }
                    else if (idx_two < lowPart)
                    {
                        buffer[i] = -amplitude;
                        ++idx_two;
                    }
                    else
                    {
                        idx_one = 0;
                        idx_two = 0;
                        // At the end of a period both counters reset and the same sample is
                        // retried.
                        --i;
                    }
                }
            });
            return new VirtualArray<double>(computed);
        }

        /// <summary>
        /// Creates a triangular wave as a virtual array.
        /// </summary>
        /// <param name="length">Length of the virtual array</param>
        /// <param name="amplitude">Amplitude</param>
        /// <param name="freq">Frequency in Hz</param>
        /// <param name="phase">Phase shift in degree</param>
        /// <param name="samplerate">Sample rate in Hz</param>
        /// <returns>Virtual array containing a triangular wave</returns>
        public static VirtualArray<double> Triangle(long length, double amplitude, double freq, double phase, double samplerate)
        {
            var computed = new ComputedData<double>(length, (index, buffer, count) =>
            {
                // calculate parameters

                double steep = 2 * amplitude / (1 / freq / 2);
                double ds = 1 / samplerate;
                double per180 = 2 * amplitude;
                double phasePart = (per180 / 360) * phase;
                double index1 = 0;
                double index2 = 0;

                // A later block starts as the first sample leaves the edges, the falling one a
                // half-period above the rising one, both moved on by the whole periods before the
                // block (one less, the loop below adds the last); the edges are taken at the
                // absolute index.
                double periodsBefore = Math.Max(0, Math.Floor(index * ds * freq - phase / 360) - 1);
                index1 = 2 * phasePart + 2 * per180 * periodsBefore;
                index2 = index1 + (index > 0 ? per180 : 0);
                bool pltMax = index == 0;
                bool pltMin = index == 0;

                for (long i = 0; i < count; i++)
                {
                    double point1 = ((steep * (index + i)) * ds) - index1;
                    double point2 = (-steep * (index + i)) * ds + index2;

                    if (point1 <= amplitude)
                    {
                        buffer[i] = point1;

                        if (pltMax)
                        {
                            pltMin = false;
                            pltMax = false;
                            index2 += per180;
                        }
                    }
                    else if (point2 >= -amplitude)
                    {
                        buffer[i] = point2;

                        if (pltMin)
                        {
                            pltMin = false;
                            pltMax = false;
                            index1 += per180;
                        }
                    }
                    else
                    {
                        // When neither edge fits, both offsets move by two half-periods and the
                        // sample is retried.
                        index2 += 2 * per180;
                        index1 += 2 * per180;
                        i--;
                    }
                }
            });
            return new VirtualArray<double>(computed);
        }

        /// <summary>
        /// Creates a virtual array filled with the given calculation.
        /// </summary>
        /// <param name="length">Length of the generated virtual array</param>
        /// <param name="f">Delegate containing calculation</param>
        /// <returns>Virtual array filled with the calculation</returns>
        public static VirtualArray<double> Generate(long length, SignalGenerator f)
        {
            var computed = new ComputedData<double>(length, (index, buffer, count) =>
            {
                for (int i = 0; i < count; ++i)
                {
                    buffer[i] = f(index + i);
                }
            });
            return new VirtualArray<double>(computed);
        }

        public static VirtualArray<double> Merge(System.Collections.Generic.List<VirtualArray<double>> virtualArrays, bool insertMark)
        {
            // Merged with mark values, where mark index 0 gets the negative and other indices the
            // positive absolute value of the larger of min and max.
            var computed = new MergeData<double>(virtualArrays, insertMark,
                                                 () => new Tuple<double, double>(double.MaxValue, double.MinValue),
                                                 (min, max, markIndex) => 
                                                  markIndex == 0 ?
                                                    max > min ? -Math.Abs(max) : -Math.Abs(min)
                                                  : max > min ? Math.Abs(max) : Math.Abs(min)
                                            );
            return new VirtualArray<double>(computed);
        }

        public class RampPart
        {
            private double _y0;
            private double _y1;
            private long _length;

            public double Y0
            {
                get { return _y0; }
                set { _y0 = value; }
            }

            public double Y1
            {
                get { return _y1; }
                set { _y1 = value; }
            }

            public long Length
            {
                get { return _length; }
            }

            public RampPart(long length, double y0, double y1)
            {
                _length = length;
                _y0 = y0;
                _y1 = y1;
            }
        }

        public static VirtualArray<double> CreateSignal(System.Collections.Generic.List<Signal.RampPart> list,
                                                        int nrOfPeriods)
        {
            System.Collections.Generic.List<IDataSource<double>> signalPartsList = new System.Collections.Generic.List<IDataSource<double>>();
            for (int i = 0; i < list.Count; ++i)
            {
                Signal.RampPart part = list[i];
                VirtualArray<double> signalPart = Ramp(part.Length, part.Y0, part.Y1);
                signalPartsList.Add(signalPart);
            }
            // The ramps are joined into one period, which is then repeated nrOfPeriods times.
            VirtualArray<double> singleSignal = VirtualArray<double>.MergeVirtualArrays(signalPartsList);

            System.Collections.Generic.List<IDataSource<double>> dataSourceList = new System.Collections.Generic.List<IDataSource<double>>();

            for (int i = 0; i < nrOfPeriods; ++i)
            {
                dataSourceList.Add(singleSignal);
            }
            VirtualArray<double> mergedSignals = VirtualArray<double>.MergeVirtualArrays(dataSourceList);

            return mergedSignals;
        }
    }
}
