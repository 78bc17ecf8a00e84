using System;
using System.Collections.Generic;
using Solrilor.Utils.Collections;
using Solrilor.SignalProcessing.SignalMath;
using Solrilor.Utils;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.SignalProcessing.Waveform
{
	public partial class Waveform
	{
		#region Waveform Filtering

		/// <summary>
		/// Applies a low-pass to this waveform.
		/// </summary>
		/// <param name="characteristic"></param>
		/// <param name="order">Order of the filter.</param>
		/// <param name="freq">Cutoff frequency.</param>
		/// <param name="ripple"></param>
		/// <returns>A filtered waveform.</returns>
		public Waveform LowPass(FilterCharacteristic characteristic, Double ripple, Int32 order, Double freq)
		{
			// The cutoff is passed as a frequency normalized to the sample rate, e.g. 100 Hz with
			// Dt = 0.001 s gives 0.1.
			Waveform result = new Waveform(this, Signal.LowPass(Samples, characteristic, ripple, order, (freq * _xAxis.Dt)));
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// Applies a high-pass to this waveform.
		/// </summary>
		/// <param name="characteristic"></param>
		/// <param name="ripple"></param>
		/// <param name="order">Order of the filter.</param>
		/// <param name="freq">Cutoff frequency.</param>
		/// <returns>A filtered waveform.</returns>
		public Waveform HighPass(FilterCharacteristic characteristic, Double ripple, Int32 order, Double freq)
		{
			Waveform result = new Waveform(this, Signal.HighPass(Samples, characteristic, ripple, order, (freq * _xAxis.Dt)));
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// Applies a band-pass to this waveform.
		/// </summary>
		/// <param name="characteristic"></param>
		/// <param name="ripple"></param>
		/// <param name="order">Order of the filter.</param>
		/// <param name="freq">Center frequency.</param>
		/// <param name="bw">Bandwidth (i.e. width of the pass region).</param>
		/// <returns>A filtered waveform.</returns>
		public Waveform BandPass(FilterCharacteristic characteristic, Double ripple, Int32 order, Double freq, Double bw)
		{
			// Center frequency and bandwidth are both normalized by Dt in the same way as the
			// cutoff.
			Waveform result = new Waveform(this, Signal.BandPass(Samples, characteristic, ripple, order, freq * _xAxis.Dt, bw * _xAxis.Dt));
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// Applies a band-stop to this waveform.
		/// </summary>
		/// <param name="characteristic"></param>
		/// <param name="ripple"></param>
		/// <param name="order">Order of the filter.</param>
		/// <param name="freq">Center frequency.</param>
		/// <param name="bw">Bandwidth (i.e. width of the stop region).</param>
		/// <returns>A filtered waveform.</returns>
		public Waveform BandStop(FilterCharacteristic characteristic, Double ripple, Int32 order, Double freq, Double bw)
		{
			Waveform result = new Waveform(this, Signal.BandStop(Samples, characteristic, ripple, order, freq * _xAxis.Dt, bw * _xAxis.Dt));
			result.MetaData = MetaData;
			return result;
		}

		#endregion
		#region Waveform generation

		/// <summary>
		/// Generates a ramp series
		/// </summary>
		/// <param name="xAxis">X-axis declaration</param>
		/// <param name="length">Number of samples</param>
		/// <param name="y0">start value</param>
		/// <param name="y1">end value</param>
		public static Waveform Ramp(XAxis xAxis, long length, Double y0, Double y1)
		{
			return new Waveform(Signal.Ramp(length, y0, y1), xAxis);
		}

		/// <summary>
		/// Generates a sine series
		/// </summary>
		/// <param name="xAxis">X-axis declaration</param>
		/// <param name="length">Number of samples</param>
		/// <param name="amplitude">amplitude value</param>
		/// <param name="freq">frequency</param>
		/// <param name="phase">phase angle</param>
		public static Waveform Sine(XAxis xAxis, long length, Double amplitude, Double freq, Double phase)
		{
			// The phase is advanced by 2*pi*freq*T0 so the sine is aligned to absolute time rather
			// than to the first sample; e.g. T0 = 0.25, freq = 1 adds pi/2.
			return new Waveform(Signal.Sine(length, amplitude, (freq * xAxis.Dt), phase + (xAxis.T0 * freq * 2 * Math.PI)), xAxis);
		}

		/// <summary>
		/// Generates a noise series
		/// </summary>
		/// <param name="xAxis">X-axis declaration</param>
		/// <param name="length">Number of samples</param>
		/// <param name="amplitude">amplitude value</param>
		public static Waveform Noise(XAxis xAxis, long length, Double amplitude)
		{
			return new Waveform(Signal.Noise(length, amplitude), xAxis);
		}

		/// <summary>
		/// Generates a noise series
		/// </summary>
		/// <param name="xAxis">X-axis declaration</param>
		/// <param name="length">Number of samples</param>
		/// <param name="amplitude">amplitude value</param>
		/// <param name="seed">noise initialization value</param>
		public static Waveform Noise(XAxis xAxis, long length, Double amplitude, Int32 seed)
		{
			return new Waveform(Signal.Noise(length, amplitude, seed), xAxis);
		}

		/// <summary>
		/// Generates a series with constant values
		/// </summary>
		/// <param name="xAxis">X-axis declaration</param>
		/// <param name="length">Number of samples</param>
		/// <param name="amplitude">amplitude value</param>
		public static Waveform Constant(XAxis xAxis, long length, Double amplitude)
		{
			return new Waveform(Signal.Constant(length, amplitude), xAxis);
		}
		
		/// <summary>
		/// Generates a series with values read equation from function delegate
		/// </summary>
		/// <param name="length">Number of samples</param>
		public static Waveform Generate(XAxis xAxis, long length, WaveformGenerator f)
		{

			// The generator receives absolute times through ToTime, so it sees T0 + i * Dt rounded
			// to 12 digits.
			return new Waveform(Signal.Generate(length, i => f(xAxis.ToTime(i))), xAxis);
		}

		/// <summary>
		/// Generates a rectangle series with used frequency
		/// </summary>
		/// <param name="xAxis">X-axis declaration</param>
		/// <param name="length">Number of samples</param>
		/// <param name="amplitude">amplitude value</param>
		/// <param name="freq">frequency</param>
		/// <param name="phase">phase angle</param>
		/// <param name="dutycycle">ratio between on- and off-time for rectangle signals</param>
		public static Waveform Rectangle(XAxis xAxis, long length, Double amplitude, Double freq, Double phase, Double dutycycle)
		{
			// Rectangle and Triangle take the sample rate 1/Dt and the frequency unnormalized,
			// unlike Sine.
			return new Waveform(Signal.Rectangle(length, amplitude, freq, phase, 1.0 / xAxis.Dt, dutycycle), xAxis);
		}

		/// <summary>
		/// Generates a triangle series with used frequency
		/// </summary>
		/// <param name="xAxis">X-axis declaration</param>
		/// <param name="length">Number of samples</param>
		/// <param name="amplitude">amplitude value</param>
		/// <param name="freq">frequency</param>
		/// <param name="phase">phase angle</param>
		public static Waveform Triangle(XAxis xAxis, long length, Double amplitude, Double freq, Double phase)
		{
			return new Waveform(Signal.Triangle(length, amplitude, freq, phase, 1.0 / xAxis.Dt), xAxis);
		}
		#endregion
		#region Waveform merging

		/// <summary>
		/// Merges a list of waveforms into one waveform. The resulting waveform gets the given xAxis.
		/// </summary>
		/// <param name="waveforms">The waveform list to be merged.</param>
		/// <param name="insertMark">Specifies if a mark should be inserted into the gaps.</param>
		/// <param name="xAxis">The xAxis of the merged waveform.</param>
		/// <returns>The merged signal as wavefrom.</returns>
		public static Waveform Merge(List<Waveform> waveforms, bool insertMark, XAxis xAxis)
		{
			List<VirtualArray<double>> samps = new List<VirtualArray<double>>();
			for (int i = 0; i < waveforms.Count; i++)
			{
				samps.Add(waveforms[i].Samples);
			}
			// Only the given xAxis is used; the axes of the merged waveforms are ignored.
			return new Waveform(Signal.Merge(samps, insertMark), xAxis);
		}
		#endregion
		#region Waveform differentiation and integration

		/// <summary>
		/// Calculate the 5-point differentiate
		/// </summary>
		/// <param name="keepLength">Will duplicate the last two values, to keep the original length</param>
		public Waveform Differentiate5Point(bool keepLength)
		{
			// The derivative is scaled by 1/Dt to give units per time.
			Waveform result = new Waveform(this, Signal.Differentiate5Point(Samples, (1.0 / _xAxis.Dt), keepLength));
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// Calculate the 3-point differentiate
		/// </summary>
		/// <param name="keepLength">Will duplicate the last value, to keep the original length</param>
		public Waveform Differentiate3Point(bool keepLength)
		{
			Waveform result = new Waveform(this, Signal.Differentiate3Point(Samples, (1.0 / _xAxis.Dt), keepLength));
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// Calculate the 2-point differentiate
		/// </summary>
		public Waveform Differentiate2Point()
		{
			Waveform result = new Waveform(this, Signal.Differentiate2Point(Samples, (1.0 / _xAxis.Dt)));
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// Calculate the integral using the rectangle rule
		/// </summary>
		public Waveform IntegrateRectangle()
		{
			Waveform result = new Waveform(this, Signal.IntegrateRectangle(Samples, _xAxis.Dt));
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// Calculate the integral using the trapezoidal rule
		/// </summary>
		public Waveform IntegrateTrapezoidal()
		{
			Waveform result = new Waveform(this, Signal.IntegrateTrapezoidal(Samples, _xAxis.Dt));
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// Calculate the rotation number interpolation
		/// </summary>
		public Waveform IpolRotNr()
		{
			// The result keeps the x-axis of this waveform and shifts it by any lower bound of the
			// returned samples.
			Waveform result = new Waveform(this, Signal.InterpolierteUmdrehungszahl(Samples));
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// Calculate the frequency demodulation
		/// </summary>
		public Waveform FrqDemod(Double h, Double baseLine, Double hysteresis)
		{
			Waveform result = new Waveform(this, Signal.FrqDemod(Samples, h, baseLine, hysteresis));
			result.MetaData = MetaData;
			return result;
		}
		#endregion
		#region Waveform Phase

		public static Waveform Phase(Waveform x, Waveform y)
		{
			// The result takes x's axis; the axes of x and y are not coerced before computing the
			// phase.
			return new Waveform(x, (Signal.Phase(x.Samples, y.Samples)));
		}

		public static Waveform Phase(Waveform x, Double levelX, Double hysteresisX, Waveform y, Double levelY, Double hysteresisY)
		{
			return new Waveform(x, Signal.Phase(x.Samples, levelX, hysteresisX, y.Samples, levelY, hysteresisY));
		}
		#endregion
		#region Waveform resampling/slicing

		/// <summary>
		/// Slice a waveform using times instead of sample indexes.
		/// </summary>
		/// <param name="tStart">Start time</param>
		/// <param name="tEnd">End time</param>
		/// <param name="zeroBasedSlice">Slice with zero based index</param>
		public Waveform Slice(Double tStart, Double tEnd, Boolean zeroBasedSlice = false)
		{
			Double dblStart = _xAxis.ToSamples(tStart);
			Double dblEnd = _xAxis.ToSamples(tEnd);
			// The start is rounded up and the end rounded down, with a tolerance, so only samples
			// inside [tStart, tEnd] are kept; e.g. indices 1.3 to 4.7 keep samples 2 to 4, while
			// 2.0000000000001 still counts as 2.
			long startStart = (long)Math.Ceiling(dblStart - SampleIndexTolerance);
			long endSample = (long)Math.Floor(dblEnd + SampleIndexTolerance);
			return SliceSamples(startStart, endSample, zeroBasedSlice);
		}

		/// <summary>
		/// Slice a waveform using times instead of sample indexes or pad with yPad...
		/// </summary>
		public Waveform Slice(Double tStart, Double tEnd, Double yPadLeft, Double yPadRight)
		{
			Double dblStart = _xAxis.ToSamples(tStart);
			Double dblEnd = _xAxis.ToSamples(tEnd);
			long startStart = (long)Math.Ceiling(dblStart - SampleIndexTolerance);
			long endSample = (long)Math.Floor(dblEnd + SampleIndexTolerance);
			// The range may lie partly or fully outside the waveform; PadOrSliceSamples fills
			// those places with the pad values.
			long length = endSample - startStart + 1L;
			return PadOrSliceSamples(startStart, length, yPadLeft, yPadRight);
		}

		/// <summary>
		/// Slice waveform using start and end sample index of input waveform as argument.
		/// The new XAxis is shifted according to start sample.
		/// </summary>
		/// <param name="startIndex">Start index</param>
		/// <param name="endIndex">End index</param>
		/// <param name="zeroBasedSlice">Slice with zero based index</param>
		public Waveform SliceSamples(long startIndex, long endIndex, Boolean zeroBasedSlice = false)
		{
			long length = (endIndex - startIndex) + 1L;
			// Both ends must lie within the samples; an end before the start gives length 0 or
			// less, which this check does not reject.
			if ((startIndex < 0) || ((startIndex + length) > Length))
				throw new ArgumentException("Specified range lies outside of the samples");

			// The full range returns this same instance rather than a copy, so callers must not
			// dispose the result separately.
			if ((startIndex == 0) && (length == Length))
				return this;

			VirtualArray<double> sampsSlice;
			if (zeroBasedSlice)
				sampsSlice = _samples.ZeroBasedSlice(startIndex, length);
			else
				sampsSlice = _samples.Slice(startIndex, length);

			// The trigger sample is shifted by startIndex, keeping it pinned to the same sample as
			// before.
			Waveform result = new Waveform(sampsSlice, new XAxis(
				_xAxis.T0 + (startIndex * _xAxis.Dt),
				_xAxis.Dt,
				_xAxis.TrigSample - startIndex,
				_xAxis.Unit,
				_xAxis.AbsTime),
				_yUnit);
			result.MetaData = MetaData;
			result._sharesSamples = true;
			return result;
		}

		private Waveform PadOrSliceSamples(long startIndex, long length, double yPadLeft, double yPadRight)
		{
			// As with SliceSamples, the full range returns this instance itself.
			if ((startIndex == 0) && (length == Length))
				return this;

			// A negative startIndex moves T0 before the original start, matching the left padding.
			XAxis xAxisSlice = new XAxis(
				_xAxis.T0 + (startIndex * _xAxis.Dt),
				_xAxis.Dt,
				_xAxis.TrigSample - startIndex,
				_xAxis.Unit,
				_xAxis.AbsTime);

			Waveform result = new Waveform(Signal.PadOrSlice(_samples, startIndex, startIndex + length - 1, yPadLeft, yPadRight),
				xAxisSlice, _yUnit);

			result.MetaData = MetaData;
			result._sharesSamples = result._samples.DataSource == _samples.DataSource;
			return result;
		}

		/// <summary>
		/// Resample waveform with new t0 and delta t value.
		/// </summary>
		/// <param name="newT0">New t0 value</param>
		/// <param name="newDt">New delta time or distance between a dot and its neighbours on the new time base (X-axis)</param>
		/// <param name="trigSample">New trigger sample</param>
		/// <param name="unit">Sets x-axis unit</param>
		/// <param name="newLength">New length</param>
		public Waveform ResampleLinearInterpolate(Double newT0, Double newDt, Double trigSample, String unit, long newLength)
		{
			Double start = _xAxis.ToSamples(newT0);
			// Step is the source-sample distance between new samples, e.g. newDt = 0.002 over Dt =
			// 0.001 gives 2.
			Double step = newDt / _xAxis.Dt;

			XAxis newXAxis = new XAxis(newT0, newDt, trigSample, unit, _xAxis.AbsTime);
			Waveform result = new Waveform(Signal.ResampleLinearInterpolate(_samples, start, step,
				newLength, 0, 0), newXAxis);

			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// Resample waveform with new t0 and delta t value.
		/// </summary>
		/// <param name="newT0">New t0 value</param>
		/// <param name="newDt">New delta time or distance between a dot and its neighbours on the new time base (X-axis)</param>
		/// <param name="newLength">New length</param>
		public Waveform ResampleLinearInterpolate(Double newT0, Double newDt, long newLength)
		{
			return ResampleLinearInterpolate(newT0, newDt, _xAxis.TrigSample, _xAxis.Unit, newLength);
		}

		/// <summary>
		/// Resample waveform using the xAxis of a template
		/// </summary>
		/// <param name="template">Base waveform</param>
		public Waveform ResampleLinearInterpolate(Waveform template)
		{
			// Template's trigger sample and unit are not taken; the ones of this waveform stay.
			return ResampleLinearInterpolate(template.TMin, template.XAxis.Dt, template.Length);
		}

		/// <summary>
		/// Resample waveform resample all, using the xAxis of a template
		/// </summary>
		/// <param name="template">Base waveform</param>
		public Waveform ResampleLinearInterpolateAll(Waveform template)
		{
			return ResampleLinearInterpolate(template.XAxis.T0, template.XAxis.Dt, template.XAxis.TrigSample, template.XAxis.Unit, template.Length);
		}

		/// <summary>
		/// Reverse the sample order of this waveform and return the reversed waveform
		/// </summary>
		public Waveform Reverse()
		{
			// Only the samples are reversed; the x-axis is reused unchanged, so times no longer
			// match the original samples.
			// The reversed view reads, and on Dispose would dispose, this waveform's samples.
			return new Waveform(Samples.Reverse(), XAxis, YUnit) { _sharesSamples = true };
		}
		#endregion

		/// <summary>
		/// Helper method to merge continuous waveforms back together again
		/// <param name="insertMarkSamples">Specifies if a mark should be inserted into the gaps</param>
		/// <param name="waveforms">Waveform list to be merged</param>
		/// </summary>
		public static Waveform ContinuousMerging(Boolean insertMarkSamples, List<Waveform> waveforms)
		{
			// Get XAxis for first Waveform
			XAxis xAxis = waveforms[0].XAxis;

			// Merge back
			return Merge(waveforms, insertMarkSamples, xAxis);
		}
		#region Waveform Math Operators

		/// <summary>
		/// Positive waveform
		/// </summary>
		public static Waveform operator +(Waveform a)
		{
			// Shares the samples rather than copying them, and does not carry over the meta data.
			return new Waveform(a, a.Samples);
		}

		/// <summary>
		/// Negative waveform
		/// </summary>
		public static Waveform operator -(Waveform a)
		{
			return new Waveform(a, Signal.Negate(a.Samples));
		}
		#endregion
		#region Waveform Add Operators

		/// <summary>
		/// Add waveform to double a (same as waveform + double)
		/// </summary>
		public static Waveform operator +(Double a, Waveform b)
		{
			// Scalar-first addition goes through the waveform-first operator, so both orders give
			// the same result.
			return b + a;
		}

		/// <summary>
		/// Add waveform with double b (same as waveform + double)
		/// </summary>
		public static Waveform operator +(Waveform a, Double b)
		{
			return new Waveform(a, Signal.Add(a.Samples, b));
		}

		/// <summary>
		/// Set Value to Index
		/// </summary>
		public static Waveform SetValue(Waveform a, Double value, int index)
		{
			return new Waveform(a, Signal.SetValue(a.Samples, value, index));
		}

		/// <summary>
		/// Add waveform a and waveform b
		/// </summary>
		public static Waveform operator +(Waveform a, Waveform b)
		{
			// a and b are local copies, so coercion replaces them only inside this operator; the
			// caller's waveforms stay untouched.
			CoerceXAxis(ref a, ref b);
			return new Waveform(a, Signal.Add(a.Samples, b.Samples));
		}
		#endregion
		#region Waveform Substract Operators

		/// <summary>
		/// Substract waveform from double a (same as double - waveform)
		/// </summary>
		public static Waveform operator -(Double a, Waveform b)
		{
			return new Waveform(b, Signal.Subtract(a, b.Samples));
		}

		/// <summary>
		/// Substract double b from waveform a (same as waveform - double)
		/// </summary>
		public static Waveform operator -(Waveform a, Double b)
		{
			return new Waveform(a, Signal.Subtract(a.Samples, b));
		}

		/// <summary>
		/// Substract waveform b from waveform a (same as a.waveform - b.waveform)
		/// </summary>
		public static Waveform operator -(Waveform a, Waveform b)
		{
			CoerceXAxis(ref a, ref b);
			return new Waveform(a, Signal.Subtract(a.Samples, b.Samples));
		}
		#endregion
		#region Waveform Multiply Operators

		/// <summary>
		/// Multiply double a with waveform b (same as double * waveform)
		/// </summary>
		public static Waveform operator *(Double a, Waveform b)
		{
			return new Waveform(b, Signal.Multiply(a, b.Samples));
		}

		/// <summary>
		/// Multiply waveform a with double b (same as waveform * double)
		/// </summary>	
		public static Waveform operator *(Waveform a, Double b)
		{
			return new Waveform(a, Signal.Multiply(a.Samples, b));
		}

		/// <summary>
		/// Multiply waveform a with waveform b (same as a.waveform * b.waveform)
		/// </summary>
		public static Waveform operator *(Waveform a, Waveform b)
		{
			CoerceXAxis(ref a, ref b);
			return new Waveform(a, Signal.Multiply(a.Samples, b.Samples));
		}
		#endregion
		#region Waveform Divide Operators

		/// <summary>
		/// Divide double a by waveform b (same as double / waveform)
		/// </summary>
		public static Waveform operator /(Double a, Waveform b)
		{
			return new Waveform(b, Signal.Divide(a, b.Samples));
		}

		/// <summary>
		/// Divide waveform a by double b (same as waveform / double)
		/// </summary>
		public static Waveform operator /(Waveform a, Double b)
		{
			return new Waveform(a, Signal.Divide(a.Samples, b));
		}

		/// <summary>
		/// Divide waveform a by waveform b (same as a.waveform / b.waveform)
		/// </summary>
		public static Waveform operator /(Waveform a, Waveform b)
		{
			CoerceXAxis(ref a, ref b);
			return new Waveform(a, Signal.Divide(a.Samples, b.Samples));
		}
		#endregion
		#region Waveform Modulus Operators

		/// <summary>
		/// Calculates modulus of double a by waveform b (same as double % waveform)
		/// </summary>
		public static Waveform operator %(Double a, Waveform b)
		{
			return new Waveform(b, Signal.Modulo(a, b.Samples));
		}

		/// <summary>
		/// Calculates modulus of waveform a by double b (same as waveform % double)
		/// </summary>
		public static Waveform operator %(Waveform a, Double b)
		{
			return new Waveform(a, Signal.Modulo(a.Samples, b));
		}

		/// <summary>
		/// Calculates modulus of waveform a by waveform b (same as a.waveform % b.waveform)
		/// </summary>
		public static Waveform operator %(Waveform a, Waveform b)
		{
			CoerceXAxis(ref a, ref b);
			return new Waveform(a, Signal.Modulo(a.Samples, b.Samples));
		}
		#endregion

		/// <summary>
		/// Helper method to coerce two wavefore xAxis for basic calclulations (cropping, resampling the finer waveform)
		/// Note, that the referenced waveforms are replaced; nothing is written back into the original waveform
		/// </summary>
		/// <param name="a">reference of first waveform</param>
		/// <param name="b">reference of second waveform</param>
		public static Boolean CoerceXAxis(ref Waveform a, ref Waveform b)
		{
			// Absolute values are used so a negative Dt compares by step size only.
			double dtA = Math.Abs(a.XAxis.Dt);
			double dtB = Math.Abs(b.XAxis.Dt);

			double dtMax = Math.Max(dtA, dtB);

			// Relative tolerances: dt must agree to 1e-12, T0 to within 1e-6 of a step.
			bool equalDt = (Math.Abs(dtA - dtB) / dtMax) < 1e-12;

			// Both waveforms of same length, same t0, same dt
			bool equalT0 = (Math.Abs(a.XAxis.T0 - b.XAxis.T0) / dtMax) < 1E-6;

			if ((a.Length == b.Length) && equalT0 && equalDt)
				return true;

			if (equalT0 && equalDt)
			{
				// Same timing but different lengths: the longer one is cut to the shorter, keeping
				// the common start.
				if (a.Length > b.Length)
					a = a.SliceSamples(0, b.Length - 1);
				else
					b = b.SliceSamples(0, a.Length - 1);
				return true;
			}

			// XAxis completely different, find overlay.
			Double startTime = Math.Max(a.TMin, b.TMin);
			Double endTime = Math.Min(a.TMax, b.TMax);

			if (endTime < startTime) // no samples in Combination
			{
				// No overlap gives two empty waveforms based on a's axis, and false is returned.
				a = new Waveform(a, new Double[] {});
				b = new Waveform(a, new Double[] {});
				return false;
			}

			// The coarser waveform is cropped to the overlap and the finer one is resampled onto
			// it, so no new samples are interpolated in the coarser one.
			if (dtA > dtB)
			{
				a = a.Slice(startTime, endTime);
				b = b.ResampleLinearInterpolate(a);
				return true;
			}

			b = b.Slice(startTime, endTime);
			a = a.ResampleLinearInterpolate(b);
			return true;
		}

		/// <summary>
		/// Absolute waveform
		/// </summary>
		public Waveform Abs()
		{
			Waveform result = new Waveform(this, Signal.Abs(Samples));
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// Sqrt waveform
		/// </summary>
		public Waveform Sqrt()
		{
			Waveform result = new Waveform(this, Signal.Sqrt(Samples));
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// Limit waveform
		/// </summary>
		/// <param name="min">lower limitation</param>
		/// <param name="max">upper limitation</param>
		public Waveform Limit(Double min, Double max)
		{
			Waveform result = new Waveform(this, Signal.Limit(Samples, min, max));
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// natural logarithm of waveform
		/// </summary>
		public Waveform Log()
		{
			Waveform result = new Waveform(this, Signal.ApplyFunction(Samples, Math.Log));
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// exponential function using the waveform as argument 
		/// </summary>
		public Waveform Exp()
		{
			Waveform result = new Waveform(this, Signal.ApplyFunction(Samples, Math.Exp));
			result.MetaData = MetaData;
			return result;
		}

		/// <summary>
		/// Apply given function on waveform
		/// </summary>
		/// <param name="x">Waveform with unknown values</param>
		/// <param name="f">Function mapping double value on double value</param>
		/// <returns>new waveform</returns>
		public static Waveform ApplyFunction(Waveform x, Signal.UnaryFunction f)
		{
			return new Waveform(x, Signal.ApplyFunction(x.Samples, f));
		}

		/// <summary>
		/// Apply given function to two waveforms
		/// </summary>
		/// <param name="x">Waveform with unknown values</param>
		/// <param name="y">Waveform with unknown values</param>
		/// <param name="f">Binary function mapping two double values on one double value</param>
		/// <returns>new waveform</returns>
		public static Waveform ApplyFunction(Waveform x, Waveform y, Signal.BinaryFunction f)
		{
			// After coercion x and y share the timing, and the result takes x's axis.
			CoerceXAxis(ref x, ref y);
			return new Waveform(x, Signal.ApplyFunction(x.Samples, y.Samples, f));
		}
	}
}
