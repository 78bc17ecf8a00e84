/*
 * Holds one contiguous run of signal samples together with an XAxis that maps sample indices to
 * times, and builds new blocks by slicing, resampling, reduction, shifting, filtering and
 * element-wise math. Most transforms hand the samples to the Signal class, aliased here as
 * SignalMath, and wrap the result with the template constructor so the source's time axis is kept.
 * Operations on two blocks first run CoerceXAxis, which trims or resamples both onto a shared time
 * grid. BlockCollection assigns Index and Parent, and Shift(Waveform) uses Index to find the
 * matching block in another waveform.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Solrilor.Utils;
using Solrilor.Utils.Collections;

using Solrilor.SignalProcessing.SignalMath;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.SignalProcessing.Waveform
{
    using SignalMath = global::Solrilor.SignalProcessing.SignalMath.Signal;

    public class Block
    {
        /// <summary>
        /// Slack in sample units when a time is turned into an index, so a position of
        /// 4.99999999999 or 5.00000000001 still counts as sample 5 rather than being rounded away.
        /// </summary>
        public const double SampleIndexTolerance = 1e-10;

        /// <summary>
        /// Position within the owning BlockCollection; -1 while the block belongs to none.
        /// </summary>
        public int Index { get; internal set; } = -1;

        #region Constructors and Destructors

        public Block()
        {
            // Empty sample array with a default axis; Length is 0 and TMax is then the time of
            // index -1.
            Samples = new VirtualArray<double>(new double[0]);
            this.XAxis = new XAxis();
        }

        public Block(VirtualArray<double> samples, XAxis xAxis)
        {
            // Samples are stored through AsZeroBased and AsReadOnly, and the index arithmetic in
            // this class (Length, SliceSamples) counts from 0.
            Samples = samples.AsZeroBased().AsReadOnly();
            this.XAxis = xAxis;
        }

        /// <summary>
        /// Keeps the template's axis but shifts it by the new samples' LowerBound, so a result
        /// array that does not start at index 0 stays aligned in time with the template.
        /// </summary>
        public Block(Block template, VirtualArray<double> newSamples) : this(newSamples, template.XAxis.ShiftBySamples(newSamples.LowerBound))
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Verweis auf die über diesem Block liegende Waveform
        /// </summary>
        public Waveform Parent { get; internal set; }

        public VirtualArray<double> Samples { get; }

        /// <summary>
        /// Publicly settable; Copy clones it, but Reverse hands the same instance to the new block,
        /// so both blocks then refer to one axis object.
        /// </summary>
        public XAxis XAxis { get; set; }

        /// <summary>
        /// Anzahl der Samples im Block
        /// </summary>
        public long Length => Samples?.Length ?? 0;

        /// <summary>
        /// Anfangszeitpunkt der Zeitachse
        /// </summary>
        public double TMin => this.XAxis.T0;

        /// <summary>
        /// Endezeitpunkt der Zeitachse
        /// </summary>
        public double TMax => this.XAxis.ToTime(this.Length - 1);

        /// <summary>
        /// Indexbereich der im Block liegt
        /// </summary>
        /// <param name="tStart"></param>
        /// <param name="tEnd"></param>
        /// <returns></returns>
        public bool WithinRange(double tStart, double tEnd)
        {
            // Times may arrive in either order; they are swapped and then clamped to the block's
            // own time span before being converted to sample positions.
            if (tStart > tEnd)
            {
                var temp = tStart;
                tStart = tEnd;
                tEnd = temp;
            }

            if (tStart < TMin) tStart = TMin;
            if (tEnd > TMax) tEnd = TMax;

            double firstSample = this.XAxis.ToSamples(tStart);
            double lastSample = this.XAxis.ToSamples(tEnd);

            // The result depends only on the sign of the converted positions; any non-negative
            // pair yields true.
            if (firstSample < 0 || lastSample < 0)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Copy, Coerce
        /// <summary>
        /// Only the axis is cloned, so the copy and this block do not share an XAxis instance.
        /// </summary>
        public Block Copy()
        {
            // (Referenz kopieren, AUsnahme von Waveform)
            return new Block(this.Samples, this.XAxis.Clone());
        }

        public Waveform ToWaveform()
        {
            // Wraps a copy in a new Waveform with an empty name; when this block has a Parent,
            // that waveform's metadata is copied across by a dynamic call resolved at runtime.
            var newWfm = new Waveform(this.Copy(), "");
            if (this.Parent != null)
            {
                dynamic metaData = newWfm.MetaData;
                dynamic parent = this.Parent.MetaData;
                metaData.Copy(parent);
            }

            return newWfm;
        }

        /// <summary>
        /// Puts two blocks on one time grid and replaces the caller's variables through ref.
        /// Matching Dt (relative difference under 1e-12) and matching T0 (difference under a
        /// millionth of the larger step) means only the longer block is cut to the shorter length.
        /// Otherwise only the overlapping time range is kept: the block with the larger absolute Dt
        /// is sliced to it, and the other block is resampled onto that slice. If the ranges do not
        /// overlap, both blocks become null and the method returns false.
        /// </summary>
        public static bool CoerceXAxis(ref Block blockA, ref Block blockB)
        {
            var absDtA = Math.Abs(blockA.XAxis.Dt);
            var absDtB = Math.Abs(blockB.XAxis.Dt);
            var maxAbsDt = Math.Max(absDtA, absDtB);
            var isSimilarDt = Math.Abs(absDtA - absDtB) / maxAbsDt < 1e-12;

            // t0 needs at least 2 most significant digits of precision
            var isSimilarT0 = Math.Abs(blockA.XAxis.T0 - blockB.XAxis.T0) / maxAbsDt < 1e-6;

            // no coercion needed if arrays are already in same time space
            if ((blockA.Length == blockB.Length) && isSimilarT0 && isSimilarDt)
            {
                return true;
            }

            if (isSimilarT0 && isSimilarDt)
            {
                // simple cut of longer array which has same t0, same dt
                if (blockA.Length > blockB.Length)
                {
                    // SliceSamples takes an inclusive end, hence the shorter length minus 1.
                    blockA = blockA.SliceSamples(0, blockB.Length - 1);
                }
                else
                {
                    blockB = blockB.SliceSamples(0, blockA.Length - 1);
                }
                return true;
            }

            double tStart = Math.Max(blockA.TMin, blockB.TMin);
            double tEnd = Math.Min(blockA.TMax, blockB.TMax);

            if (tEnd < tStart)
            {
                blockA = null;
                blockB = null;
                return false;     // regions don't overlap
            }


            // 1. Koerzierung: cut so every array has same t0
            if (absDtA > absDtB)
            {
                // Block B ist genauer
                blockA = blockA.Slice(tStart, tEnd);
                blockB = blockB.ResampleLinearInterpolate(blockA);
                return true;
            }

            // Also reached when Dt matches but T0 differs, or when B has the larger step: B is
            // sliced and A is resampled onto it.
            blockB = blockB.Slice(tStart, tEnd);
            blockA = blockA.ResampleLinearInterpolate(blockB);

            return true;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Absolutwert aller Samples bilden 
        /// </summary>
        /// <returns></returns>
        public Block Abs()
        {
            // Within this namespace SignalMath is an alias for the Signal class, not for the
            // namespace; the template constructor keeps this block's axis.
            return new Block(this, SignalMath.Abs(this.Samples));
        }

        public Block Sqrt()
        {
            return new Block(this, SignalMath.Sqrt(this.Samples));
        }

        /// <summary>
        /// Limits the samples to the range between 'min' and 'max'.
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public Block Limit(double min, double max)
        {
            return new Block(this, SignalMath.Limit(this.Samples, min, max));
        }

        /// <summary>
        /// Logarithm of the samples (natural logarithm).
        /// </summary>
        /// <returns></returns>
        public Block Log()
        {
            return new Block(this, SignalMath.ApplyFunction(this.Samples, Math.Log));
        }

        /// <summary>
        /// Exponential function of the samples.
        /// </summary>
        /// <returns></returns>
        public Block Exp()
        {
            return new Block(this, SignalMath.ApplyFunction(this.Samples, Math.Exp));
        }

        public Block StdDev(double width)
        {
            // Width is a window size in samples, accepted from 1.5 to 100000 and rounded to the
            // nearest integer, so 1.5 becomes 2.
            if (width < 1.5 || width > 100000)
            {
                throw new ArgumentException("Invalid value");
            }

            // Unlike Abs, the result takes a clone of the axis directly, so no LowerBound shift is
            // applied.
            return new Block(SignalMath.StdDev(this.Samples, (int)Math.Round(width)), this.XAxis.Clone());
        }

        /// <summary>
        /// Computes the variance of the signal. Width specifies the number of
        /// samples that are to be summed up for local variance calculation.
        /// </summary>
        /// <param name="width"></param>
        /// <returns></returns>
        public Block Variance(double width)
        {
            if (width < 1.5 || width > 100000)
            {
                throw new ArgumentException("Invalid value");
            }

            // Same width rule and axis handling as StdDev.
            return new Block(SignalMath.Variance(this.Samples, (int)Math.Round(width)), this.XAxis.Clone());
        }


        public static Block ApplyFunction(Block x, SignalMath.UnaryFunction f)
        {
            return new Block(x, SignalMath.ApplyFunction(x.Samples, f));
        }

        /// <summary>
        /// x and y are local copies of the references, so CoerceXAxis can trim or resample them
        /// without touching the caller's blocks; the result uses the coerced x as its axis
        /// template.
        /// </summary>
        public static Block ApplyFunction(Block x, Block y, SignalMath.BinaryFunction f)
        {
            if (!CoerceXAxis(ref x, ref y))
            {
                throw new ArgumentException("Time ranges of the blocks do not overlap");
            }
            return new Block(x, SignalMath.ApplyFunction(x.Samples, y.Samples, f));
        }


        ///////////////////////////////////////////////////////////////////////////
        // Verändung der Länge, Slicen

        /// <summary>
        /// Blocklänge verändern/verkürzen
        /// </summary>
        /// <param name="tStart"></param>
        /// <param name="tEnd"></param>
        /// <param name="zeroBasedSlice"></param>
        /// <returns></returns>
        public Block Slice(double tStart, double tEnd, bool zeroBasedSlice = false)
        {
            // Reversed bounds are swapped, then clamped to TMin and TMax, so the requested range
            // is limited to the block's time span.
            if (tStart > tEnd)
            {
                var temp = tStart;
                tStart = tEnd;
                tEnd = temp;
            }

            if (tStart < TMin) tStart = TMin;
            if (tEnd > TMax) tEnd = TMax;

            var firstSample = this.XAxis.ToSamples(tStart);
            var lastSample = this.XAxis.ToSamples(tEnd);

            // Fractional positions are rounded inward, the start up and the end down, so only
            // samples inside the range are kept. Example: positions 2.5 and 7.5 become indices 3
            // and 7.
            var startIndex = (long)Math.Ceiling(firstSample - SampleIndexTolerance);
            var endIndex = (long)Math.Floor(lastSample + SampleIndexTolerance);

            return this.SliceSamples(startIndex, endIndex, zeroBasedSlice);
        }

        /// <summary>
        /// Blocklänge verändern/verkürzen aber mit Aufpufferung links und rechts wenn der
        /// Block kleiner wird
        /// </summary>
        /// <param name="tStart"></param>
        /// <param name="tEnd"></param>
        /// <param name="yPadLeft"></param>
        /// <param name="yPadRight"></param>
        /// <returns></returns>
        public Block Slice(double tStart, double tEnd, double yPadLeft, double yPadRight)
        {
            // Unlike the other Slice, the times are neither swapped nor clamped, so the range may
            // reach past either end of the block, and the pad values are passed on for that case.
            var firstSample = this.XAxis.ToSamples(tStart);
            var lastSample = this.XAxis.ToSamples(tEnd);

            var startIndex = (long)Math.Ceiling(firstSample - SampleIndexTolerance);
            // Length counts both ends: positions 3 to 7 give 5 samples.
            var length = (long)Math.Floor(lastSample + SampleIndexTolerance) - startIndex + 1;

            return this.PadOrSliceSamples(startIndex, length, yPadLeft, yPadRight);
        }

        public Block SliceSamples(long startIndex, long endIndex, bool zeroBasedSlice = false)
        {
            // endIndex is inclusive, so 0 to 9 selects 10 samples.
            var length = endIndex - startIndex + 1;

            // A negative start or an end past the last sample throws here.
            if (startIndex < 0 || (startIndex + length) > this.Length)
            {
                throw new ArgumentException("Specified range lies outside of the samples");
            }

            // Slicing all samples means returning this
            if (startIndex == 0 && length == this.Length)
            {
                // Returns the same instance, not a copy.
                return this;
            }

            // The new axis moves T0 forward by startIndex steps and the trigger index back by the
            // same amount, so every kept sample keeps its time. Example: T0 0, Dt 0.001 and
            // TrigSample 100 sliced from 20 give T0 0.02 and TrigSample 80.
            VirtualArray<double> samples;
            if (zeroBasedSlice)
            {
                samples = this.Samples.ZeroBasedSlice(startIndex, length);
            }
            else
            {
                samples = this.Samples.Slice(startIndex, length);
            }

            // Achtung: xAxis.T0 muss un den StartInex erhöht werden. Bei Slices sind die Samples immer bei 0 beginnend
            return new Block(samples, new XAxis(this.XAxis.T0 + startIndex * this.XAxis.Dt, this.XAxis.Dt, this.XAxis.TrigSample - startIndex, this.XAxis.Unit, this.XAxis.AbsTime));

        }

        /// <summary>
        /// Slicen des Blocks
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="length"></param>
        /// <param name="yPadLeft"></param>
        /// <param name="yPadRight"></param>
        /// <returns></returns>
        public Block PadOrSliceSamples(long startIndex, long length, double yPadLeft, double yPadRight)
        {
            // Slicing all samples means returning this
            if (startIndex == 0 && length == this.Length)
            {
                // Same shortcut as SliceSamples; beyond it there is no range check, and
                // out-of-range parts are left to Signal.PadOrSlice with the pad values.
                return this;
            }

            VirtualArray<double> samples;
            samples = SignalMath.PadOrSlice(this.Samples, startIndex, startIndex + length - 1, yPadLeft, yPadRight);

            // Achtung: xAxis.T0 muss un den StartInex erhöht werden. Bei Slices sind die Samples immer bei 0 beginnend
            return new Block(samples, new XAxis(this.XAxis.T0 + startIndex * this.XAxis.Dt, this.XAxis.Dt, this.XAxis.TrigSample - startIndex, this.XAxis.Unit, this.XAxis.AbsTime));
        }
        #endregion

        #region Resampling, ResampleLinearInterpolate
        ///////////////////////////////////////////////////////////////////////////
        // Resampling


        /// <summary>
        /// resamples linear interpolate
        /// </summary>
        /// <param name="newT0"></param>
        /// <param name="newDt"></param>
        /// <param name="newLength"></param>
        /// <returns></returns>
        public Block ResampleLinearInterpolate(double newT0, double newDt, long newLength)
        {
            // Keeps this block's trigger sample and unit; only the time origin, step and length
            // come from the arguments.
            return this.ResampleLinearInterpolate(newT0, newDt, this.XAxis.TrigSample, this.XAxis.Unit, newLength);
        }

        public Block ResampleLinearInterpolate(Block template)
        {
            // Takes only TMin, Dt and Length from the template; ResampleLinearInterpolateAll also
            // takes the template's trigger sample and unit.
            return this.ResampleLinearInterpolate(template.TMin, template.XAxis.Dt, template.Length);
        }

        public Block ResampleLinearInterpolateAll(Block template)
        {
            return this.ResampleLinearInterpolate(template.XAxis.T0, template.XAxis.Dt, template.XAxis.TrigSample, template.XAxis.Unit, template.Length);
        }

        public Block ResampleLinearInterpolate(double newT0, double newDt, double trigSample, string unit, long newLength)
        {
            // first is the fractional source position of the new start time, and step is the
            // number of source samples per new sample. Example: a new Dt twice the old one with
            // first at 10.5 reads source positions 10.5, 12.5, 14.5 and onwards.
            double first = this.XAxis.ToSamples(newT0);
            double step = newDt / this.XAxis.Dt;

            // x-Axis-Eigenschaften aus Properties des alten Blocks erben
            XAxis newAxis = new XAxis(newT0, newDt, trigSample, unit, this.XAxis.AbsTime);

            // create new block
            return new Block(SignalMath.ResampleLinearInterpolate(this.Samples, first, step, newLength, 0, 0), newAxis);
        }


        ///////////////////////////////////////////////////////////////////////////
        // DataReduction

        /// <summary>
        ///  reduziert den Block mit dem angegebenen Verfahren langsam um den Faktor
        /// </summary>
        /// <param name="type"></param>
        /// <param name="factor"></param>
        /// <returns></returns>
        public Block Reduce(DataReductionType type, int factor)
        {
            // 1. erster AXis mit der requested dt  => new T0 und dt
            var xAxis = this.XAxis;

            // The trigger position is truncated to a whole sample before it is passed to the
            // reduction.
            double trigSample = xAxis.TrigSample;
            long trigSampleIndex = (long)trigSample;

            DataReductionEngine engine;
            // The engine returned through out supplies EffectiveFactor, IgnoreSamples and
            // NewTrigSample, and the new axis is built from these values.
            var sArray = SignalMath.Reduce(this.Samples, type, factor, trigSampleIndex, 0, out engine);

            // 2. 
            /**********************
             * Example:
             * ignSamples == 2
             * factor == 3
             * 
             *   |   |   |   |   |   |   |   |
             *     ^       ^       ^
             *     
             * *********************/

            // length = number of src values
            // newLength = length/factor

            double invDt = 1d / xAxis.Dt;
            // 1 / effDt equals Dt * EffectiveFactor, and T0 moves by IgnoreSamples * Dt. Example:
            // Dt 0.001, factor 4 and 2 ignored samples give Dt 0.004 and T0 + 0.002. AbsTime is
            // not passed to the new axis.
            double effDt = invDt / engine.EffectiveFactor;

            // 3. neue XAxis
            return new Block(sArray, new XAxis(xAxis.T0 + (engine.IgnoreSamples / invDt), 1.0 / effDt, engine.NewTrigSample, xAxis.Unit));
        }

        public Block Reverse()
        {
            // The axis is passed as is, neither cloned nor mirrored, so the reversed samples are
            // read against the same times.
            return new Block(this.Samples.Reverse(), this.XAxis);
        }
        #endregion

        #region Shifting
        /// <summary>
        /// Moves the whole block in time; the samples are shared and only the axis changes.
        /// </summary>
        public Block Shift(double time)
        {
            return new Block(this.Samples, this.XAxis.ShiftByTime(time));
        }

        /// <summary>
        /// Aligns this block's trigger time with that of the template's block at the same Index
        /// when CollectionHelper.WithinRange accepts that Index; otherwise it returns a copy with
        /// unchanged timing. Example: a template trigger at 1.5 and an own trigger at 1.2 shift
        /// this block by 0.3.
        /// </summary>
        public Block Shift(Waveform wfmTemplate)
        {
            // block liegt in der Template Waveform ?

            if (CollectionHelper.WithinRange(wfmTemplate.Blocks, this.Index))
            {
                // Verschiebung berechnen
                double diff = wfmTemplate.Blocks[Index].XAxis.TrigTime - this.XAxis.TrigTime;
                return new Block(this.Samples, this.XAxis.ShiftByTime(diff));
            }
            else
            {
                return Copy();
            }
        }
        #endregion

        #region Filters, STatistics

        ///////////////////////////////////////////////////////////////////////////
        // Filter

        public Block LowPass(FilterCharacteristic characteristic, double ripple, int order, double freq)
        {
            // Cutoff frequencies are multiplied by Dt, which gives cycles per sample for the
            // Signal filters. Example: 50 at Dt 0.001 becomes 0.05.
            return new Block(this, SignalMath.LowPass(Samples, characteristic, ripple, order, (freq * XAxis.Dt)));
        }

        public Block HighPass(FilterCharacteristic characteristic, double ripple, int order, double freq)
        {
            return new Block(this, SignalMath.HighPass(Samples, characteristic, ripple, order, freq * XAxis.Dt));
        }

        public Block BandPass(FilterCharacteristic characteristic, double ripple, int order, double freq, double bw)
        {
            // Centre frequency and bandwidth are both scaled by Dt in the same way.
            return new Block(this, SignalMath.BandPass(Samples, characteristic, ripple, order, freq * XAxis.Dt, bw * XAxis.Dt));
        }

        public Block BandStop(FilterCharacteristic characteristic, double ripple, int order, double freq, double bw)
        {
            return new Block(this, SignalMath.BandStop(Samples, characteristic, ripple, order, freq * XAxis.Dt, bw * XAxis.Dt));
        }

        public Block Median(double width)
        {
            double dWidt = width;

            // Widths below 3 or above 100000 return this block unchanged instead of throwing,
            // unlike Smooth and StdDev.
            if ((dWidt < 3) || (dWidt > 100000))
            {
                return this;
            }

            return new Block(SignalMath.Median(Samples, (int)Math.Round(dWidt)), XAxis.Clone());
        }

        public Block Smooth(double width)
        {
            if (width < 1.5 || width > 100000)
            {
                throw new ArgumentException("Invalid value");
            }

            // Moving mean over the rounded width, with the same bounds as StdDev.
            return new Block(SignalMath.Mean(Samples, (int)Math.Round(width)), XAxis.Clone());
        }

        public Block Differentiate5Point(bool keepLength)
        {
            // Differentiators receive the sample rate 1 / Dt and integrators receive Dt, so
            // results are scaled by time rather than by sample count.
            return new Block(this, SignalMath.Differentiate5Point(Samples, 1 / XAxis.Dt, keepLength));
        }

        public Block Differentiate3Point(bool keepLength)
        {
            return new Block(this, SignalMath.Differentiate3Point(Samples, 1 / XAxis.Dt, keepLength));
        }

        public Block Differentiate2Point()
        {
            return new Block(this, SignalMath.Differentiate2Point(Samples, 1 / XAxis.Dt));
        }

        public Block IntegrateRectangle()
        {
            return new Block(this, SignalMath.IntegrateRectangle(Samples, XAxis.Dt));
        }

        public Block IntegrateTrapezoidal()
        {
            return new Block(this, SignalMath.IntegrateTrapezoidal(Samples, XAxis.Dt));
        }

        public Block IpolRotNr()
        {
            return new Block(this, SignalMath.InterpolierteUmdrehungszahl(Samples));
        }

        public Block FrqDemod(double h, double baseLine, double hysteresis)
        {
            return new Block(this, SignalMath.FrqDemod(Samples, h, baseLine, hysteresis));
        }

        public static Block Phase(Block x, Block y)
        {
            // Unlike the binary ApplyFunction, the phase functions take x and y as they are,
            // without CoerceXAxis; the result uses the axis of x.
            return new Block(x, SignalMath.Phase(x.Samples, y.Samples));
        }

        public static Block Phase(Block x, double levelX, double hysteresisX, Block y, double levelY, double hysteresisY)
        {
            return new Block(x, SignalMath.Phase(x.Samples, levelX, hysteresisX, y.Samples, levelY, hysteresisY));
        }
        #endregion
    }
}
