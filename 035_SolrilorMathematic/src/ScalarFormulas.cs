/*
 * Computes scalar measurements from sampled traces: extremes, averages, RMS, timing, step
 * response, harmonic content and two-signal power and phase quantities. Every public formula reads
 * a ScalarTraceData and returns a ScalarFunctionResult, either as a plain double or wrapped around
 * a ScalarFunctionError when the input is unusable. Period-based formulas rely on a PeriodInfo
 * whose FirstSample..LastSample range limits their sums. The "Periodic" variants instead work on
 * the sliced PeriodicData cached on the trace, together with its periodic sums. Formulas that take
 * two traces first pass both through ScalarTraceData.CoerceXAxis and then index the coerced traces
 * with the same indices. Index outputs are shifted by OffsetToOriginal so callers get positions in
 * the unsliced trace.
 */
using System;
using System.Linq;

using Solrilor.SignalProcessing;
using Solrilor.SignalProcessing.Solrilor;
using Solrilor.SignalProcessing.SignalMath;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.Utils;

namespace Solrilor.Mathematic
{
	public class ScalarFormulas
	{
		/// <summary>
		/// Upper limit on how many harmonics above the fundamental TotalHarmonicDistortion asks
		/// Goertzel for, whatever the sample rate would allow.
		/// </summary>
		const int MAXIMUM_HARMONICS = 50;

		/// <summary>
		/// Returns the signed sample with the largest magnitude. For samples -5 and 3 the result is
		/// -5, not 5. sampleIdx receives its position shifted by OffsetToOriginal.
		/// </summary>
		public static ScalarFunctionResult AbsoluteMaximum(ScalarTraceData trace, out long sampleIdx)
		{
			double absMax = 0;
			double testAbsMax = 0;
			sampleIdx = -1;
			var samples = trace.Samples;

			for (long ix = samples.LowerBound; ix <= samples.UpperBound; ix++)
			{
				double val = samples[ix];
				// The comparison is strict, so the first of several equal magnitudes wins. An
				// all-zero or empty trace never enters this branch, so the result is 0 and the
				// index stays -1 before the offset is added.
				if (Math.Abs(val) > testAbsMax)
				{
					absMax = val;
					testAbsMax = Math.Abs(absMax);
					sampleIdx = ix;
				}
			}

			// Converts the local index into an index of the original trace. This also happens when
			// nothing was found, giving -1 + OffsetToOriginal.
			sampleIdx += trace.OffsetToOriginal;

			return absMax;
		}

		/// <summary>
		/// Apparent Power is the product of Voltage ( RMS ) and Current ( RMS )
		/// </summary>
		/// <param name="primaryTrace"></param>
		/// <param name="refTrace"></param>
		/// <returns></returns>
		public static ScalarFunctionResult ApparentPower(ScalarTraceData primaryTrace, ScalarTraceData refTrace)
		{
			// Both traces are required; a missing reference trace yields the generic no-value
			// error rather than a message.
			if (refTrace == null)
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			ScalarTraceData dIn1;
			ScalarTraceData dIn2;
			// On success, dIn1 and dIn2 are read below with the same sample indices.
			if (!ScalarTraceData.CoerceXAxis(primaryTrace, refTrace, out dIn1, out dIn2))
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.WrongData));

			PeriodInfo prInfo = dIn1.PeriodInfo;
			if (prInfo == null || prInfo.NumberOfPeriods <= 0)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPeriods));
			}

			// The sample range comes only from the primary trace's period info. The reference
			// trace is summed over that same range.
			long ix1 = prInfo.FirstSample;
			long ix2 = prInfo.LastSample;

			// Requires a span of at least two index steps, which means three or more samples,
			// before dividing by ix2 - ix1.
			bool ok = (ix2 - ix1) >= 2;
			if (!ok)
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.WrongData));

			double sum1 = 0;
			for (long ix = ix1; ix <= ix2; ix++)
			{
				double val = dIn1.Samples[ix];
				sum1 += val * val;
			}

			double sum2 = 0;
			for (long ix = ix1; ix <= ix2; ix++)
			{
				double val = dIn2.Samples[ix];
				sum2 += val * val;
			}

			// Square root of the product of the two sums of squares, divided by the index span.
			// For sums 8 and 2 over indices 0..4 this gives sqrt(16) / 4 = 1.
			return Math.Sqrt(sum1 * sum2) / (ix2 - ix1);
		}

		/// <summary>
		/// Trapezoidal integral over the whole sample array. Each interior sample counts fully and
		/// each endpoint counts half, and the total is scaled by Dt.
		/// </summary>
		public static ScalarFunctionResult Area(ScalarTraceData trace)
		{
			VirtualArray<double> wv = trace.Samples;
			double sum = trace.Sum;

			// Example: samples 1, 2, 3 with Dt 1 give Sum 6, so 6 - 0.5 - 1.5 = 4, which matches
			// the two trapezoids (1+2)/2 + (2+3)/2.
			return (sum - 0.5 * wv[wv.LowerBound] - 0.5 * wv[wv.UpperBound]) * trace.Dt;
		}


		/// <summary>
		/// Number of periods per minute
		/// </summary>
		/// <param name="trace"></param>
		/// <returns></returns>
		public static ScalarFunctionResult Cadence(ScalarTraceData trace)
		{
			// Fails with NoPeriods when period detection found nothing, which also guards the
			// division below against a zero period count.
			PeriodInfo prInfo = trace.PeriodInfo;
			if (prInfo == null || prInfo.NumberOfPeriods <= 0)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPeriods));
			}

			// Average period in seconds: the sample span covering all whole periods divided by
			// their count, then scaled by Dt. A period of 0.5 s gives 60 / 0.5 = 120 per minute.
			double periodS = ((prInfo.EndOfLastPeriod - prInfo.StartOfFirstPeriod) / prInfo.NumberOfPeriods) * trace.Dt;
			return 60.0 / periodS;
		}

		/// <summary>
		/// Convenience overload that discards the phase marker indices.
		/// </summary>
		public static ScalarFunctionResult Cos_Phi(ScalarTraceData primTrace, ScalarTraceData refTrace)
		{
			double primPhaseIndex1;
			double primPhaseIndex2;
			double refPhaseIndex1;
			double refPhaseIndex2;
			return Cos_Phi(primTrace, refTrace, out primPhaseIndex1, out primPhaseIndex2, out refPhaseIndex1, out refPhaseIndex2);
		}

		/// <summary>
		/// Cosine of the phase difference between the primary and reference traces. Each phase is
		/// measured with GetPhaseSolrilor using that trace's own Baseline and Hysteresis. The four
		/// out indices stay -1 unless a value is returned.
		/// </summary>
		public static ScalarFunctionResult Cos_Phi(ScalarTraceData primTrace, ScalarTraceData refTrace,
			out double primPhaseIndex1, out double primPhaseIndex2, out double refPhaseIndex1, out double refPhaseIndex2)
		{
			primPhaseIndex1 = -1;
			primPhaseIndex2 = -1;
			refPhaseIndex1 = -1;
			refPhaseIndex2 = -1;
			if (refTrace == null)
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			ScalarTraceData dIn1;
			ScalarTraceData dIn2;
			bool stat = ScalarTraceData.CoerceXAxis(primTrace, refTrace, out dIn1, out dIn2);

			// A failed coercion and a missing period count both report NoPeriods. Only the primary
			// trace's periods are checked here.
			if (!stat || dIn1.PeriodInfo == null || dIn1.PeriodInfo.NumberOfPeriods <= 0)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPeriods));
			}

			DoubleResult phase = SignalKernelFunctionsSolrilor.GetPhaseSolrilor(dIn1.Samples, dIn1.Baseline, dIn1.Hysteresis);
			double phase1 = phase.Value;
			if (double.IsNaN(phase1))
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.ErrorNoPhase));
			}
			// Converts the phase from radians to degrees and moves negative results up one turn,
			// so a phase of -π/2 becomes 270.
			phase1 = phase1 / (2.0 * Math.PI) * 360.0;
			if (phase1 < 0)
				phase1 += 360;


			DoubleResult phaseRef = SignalKernelFunctionsSolrilor.GetPhaseSolrilor(dIn2.Samples, dIn2.Baseline, dIn2.Hysteresis);
			double phase2 = phaseRef.Value;
			if (double.IsNaN(phase2))
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.ErrorNoPhase));
			}
			phase2 = phase2 / (2.0 * Math.PI) * 360.0;
			if (phase2 < 0)
				phase2 += 360;


			// Reference phase minus primary phase. For primary 300 and reference 50 this gives
			// -250, which the loop below folds to 110. The cosine of 110° is about -0.342.
			double dphi = -(phase1 - phase2);     // use Cos_Phi sign convention that is used elsewhere in Maxserver

			// Each pass moves the difference by at most one turn in each direction toward the
			// range -180..180. Repeating three times also handles inputs that start more than one
			// turn away.
			for (int ii = 0; ii < 3; ii++)
			{
				if (dphi > 180)
				{
					dphi -= 360;
				}
				if (dphi < -180)
				{
					dphi += 360;
				}
			}

			// Phase marker positions are mapped back to the original, unsliced traces using each
			// trace's own offset.
			primPhaseIndex1 = phase.Index1 + dIn1.OffsetToOriginal;
			primPhaseIndex2 = phase.Index2 + dIn1.OffsetToOriginal;
			refPhaseIndex1 = phaseRef.Index1 + dIn2.OffsetToOriginal;
			refPhaseIndex2 = phaseRef.Index2 + dIn2.OffsetToOriginal;
			// Converts degrees back to radians for Math.Cos. The sign of the difference does not
			// change the cosine.
			return Math.Cos(dphi * 2.0 * Math.PI / 360.0);
		}

		/// <summary>
		/// Peak magnitude divided by RMS over the whole trace, using the cached MinimumIndex,
		/// MaximumIndex and SumSquared.
		/// </summary>
		public static ScalarFunctionResult CrestFactor(ScalarTraceData trace)
		{
			VirtualArray<double> wv = trace.Samples;

			long? minIndex = trace.MinimumIndex;
			long? maxIndex = trace.MaximumIndex;
			if (!minIndex.HasValue || !maxIndex.HasValue)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.MinMaxNotFound));
			}

			double minFound = wv[minIndex.Value];
			double maxFound = wv[maxIndex.Value];

			double sumSqr = trace.SumSquared;

			// The peak is whichever extreme is farther from zero. For samples 0, 0, 0, 4 the RMS
			// is sqrt(16 / 4) = 2, so the crest factor is 2.
			double resMax = Math.Max(Math.Abs(maxFound), Math.Abs(minFound));
			double rms = Math.Sqrt(sumSqr / wv.Length);
			double res = 0;
			// An RMS of zero means every sample is zero. The result is then defined as 1 instead
			// of dividing by zero.
			if (rms == 0)
				res = 1.0;
			else
				res = resMax / rms;

			return res;
		}


		/// <summary>
		/// Convenience overload that discards the periodic data.
		/// </summary>
		public static ScalarFunctionResult CrestFactorPeriodic(ScalarTraceData primTrace)
		{
			PeriodicData perData;
			return CrestFactorPeriodic(primTrace, out perData);
		}

		/// <summary>
		/// Crest factor over the whole-period slice instead of the full trace. Min and max are
		/// scanned directly on the slice, and the RMS uses SumSquaredPeriodic.
		/// </summary>
		public static ScalarFunctionResult CrestFactorPeriodic(ScalarTraceData primTrace, out PeriodicData perData)
		{
			// perData is assigned before the error check, so the out value is set even when the
			// trace's periodic error is returned.
			perData = primTrace.PeriodicData;
			if (!string.IsNullOrEmpty(primTrace.ErrorPeriodic)) {
				return new ScalarFunctionResult(new ScalarFunctionError(primTrace.ErrorPeriodic));
			}

			VirtualArray<double> wv = perData.Data;

			long? minIndex, maxIndex;
			SignalKernelFunctions.ScanMinMax(wv, out minIndex, out maxIndex);

			if (!minIndex.HasValue || !maxIndex.HasValue)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.MinMaxNotFound));
			}

			double minFound = wv[minIndex.Value];
			double maxFound = wv[maxIndex.Value];

			double sumSqr = primTrace.SumSquaredPeriodic;

			double resMax = Math.Max(Math.Abs(maxFound), Math.Abs(minFound));
			double rms = Math.Sqrt(sumSqr / wv.Length);
			double res = 0;
			if (rms == 0)
				res = 1.0;
			else
				res = resMax / rms;

			return res;
		}

		/// <summary>
		/// Percentage of time the signal spends in the positive part of a period. DurationPositive
		/// 3 and DurationNegative 1 give 100 * 3 / 4 = 75.
		/// </summary>
		public static ScalarFunctionResult DutyCycle(ScalarTraceData trace)
		{
			PeriodInfo prInfo = trace.PeriodInfo;
			if (prInfo == null || prInfo.NumberOfPeriods <= 0)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPeriods));
			}

			return 100.0 * prInfo.DurationPositive / (prInfo.DurationPositive + prInfo.DurationNegative);
		}

		/// <summary>
		/// Trapezoidal integral of the squared signal, the same endpoint weighting as Area applied
		/// to SumSquared.
		/// </summary>
		public static ScalarFunctionResult Energy(ScalarTraceData trace)
		{
			VirtualArray<double> wv = trace.Samples;
			double sumSqr = trace.SumSquared;
			// Subtracts half the square of the first and of the last sample from the sum of
			// squares before scaling by Dt.
			return (sumSqr - 0.5 * wv[wv.LowerBound] * wv[wv.LowerBound] - 0.5 * wv[wv.UpperBound] * wv[wv.UpperBound]) * trace.Dt;
		}

		/// <summary>
		/// Reciprocal of the average period in seconds, with the period computed exactly as in
		/// Cadence and Period. A 0.02 s period gives 50.
		/// </summary>
		public static ScalarFunctionResult Frequency(ScalarTraceData trace)
		{
			PeriodInfo prInfo = trace.PeriodInfo;
			if (prInfo == null || prInfo.NumberOfPeriods <= 0)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPeriods));
			}

			double periodS = ((prInfo.EndOfLastPeriod - prInfo.StartOfFirstPeriod) / prInfo.NumberOfPeriods) * trace.Dt;
			return 1.0 / periodS;
		}

		/// <summary>
		/// Magnitude of the component at the detected fundamental frequency over the whole-period
		/// sample range, computed with a single-frequency Goertzel pass.
		/// </summary>
		public static ScalarFunctionResult FundamentalMagnitude(ScalarTraceData primTrace)
		{
			if (primTrace == null)
			{
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );
			}

			PeriodInfo prInfo = primTrace.PeriodInfo;
			if (prInfo == null || prInfo.NumberOfPeriods <= 0)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPeriods));
			}

			VirtualArray<double> samples = primTrace.Samples;
			long ix1 = prInfo.FirstSample;
			long ix2 = prInfo.LastSample;

			bool fail = (ix2 - ix1) < 2;
			// Besides the three-sample minimum, the period range must lie inside the current
			// Samples bounds, because Goertzel reads those indices directly.
			fail |= ((ix1 < samples.LowerBound) || (ix2 > samples.UpperBound));

			if (fail)
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.WrongData));

			double sampleRate = 1.0 / primTrace.Dt;
			// The fundamental is one over the average period in seconds. With 100 samples per
			// period and Dt 0.001 s this is 10 Hz.
			double freq = 1.0 / ((prInfo.EndOfLastPeriod - prInfo.StartOfFirstPeriod) / prInfo.NumberOfPeriods * primTrace.Dt);

			Goertzel goertzel = new Goertzel(samples, ix1, ix2, new[] { freq }, sampleRate);

			double[] mags = goertzel.GetMagnitudes();
			double mag1 = mags[0];

			return mag1;
		}

		public static ScalarFunctionResult FundamentalPower(ScalarTraceData primTrace, ScalarTraceData refTrace)
		{
			long primStartOfFirstPeriod, primEndOfLastPeriod;
			return FundamentalPower(primTrace, refTrace, out primStartOfFirstPeriod, out primEndOfLastPeriod);
		}

		/// <summary>
		/// Product of the fundamental magnitudes of both traces, halved and scaled by their power
		/// factor over the primary trace's period range. The out values give that range in
		/// original-trace indices, or -1 when the function exits before it is known.
		/// </summary>
		public static ScalarFunctionResult FundamentalPower(ScalarTraceData primTrace, ScalarTraceData refTrace,
			out long primStartOfFirstPeriod, out long primEndOfLastPeriod)
		{
			primStartOfFirstPeriod = -1;
			primEndOfLastPeriod = -1;
			if (refTrace == null)
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			ScalarTraceData inData1;
			ScalarTraceData inData2;
			if (!ScalarTraceData.CoerceXAxis(primTrace, refTrace, out inData1, out inData2))
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.WrongData));

			PeriodInfo prInfo = inData1.PeriodInfo;
			if (prInfo == null || prInfo.NumberOfPeriods <= 0)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPeriods));
			}

			VirtualArray<double> maindata = inData1.Samples;
			VirtualArray<double> refdata = inData2.Samples;
			long ix1 = prInfo.FirstSample;
			long ix2 = prInfo.LastSample;

			// The range is reported before the length check, so a too-short range still comes back
			// in the out values together with the WrongData error.
			primStartOfFirstPeriod = ix1 + inData1.OffsetToOriginal;
			primEndOfLastPeriod = ix2 + inData1.OffsetToOriginal;

			bool ok = (ix2 - ix1) >= 2;
			if (!ok)
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.WrongData));

			// Correlation-based power factor over the same range; see CalcPowerFactor for its
			// clamping and its zero case.
			double powFactor = CalcPowerFactor(maindata, refdata, ix1, ix2);

			double sampleRate = 1.0 / primTrace.Dt;
			double freq = 1.0 / ((prInfo.EndOfLastPeriod - prInfo.StartOfFirstPeriod) / prInfo.NumberOfPeriods * primTrace.Dt);

			Goertzel goertzel = new Goertzel(maindata, ix1, ix2, new[] { freq }, sampleRate);
			double[] mains_mags = goertzel.GetMagnitudes();
			double mains_mag1 = mains_mags[0];

			// The same Goertzel instance is reinitialised for the reference trace with the same
			// range and frequency, so both magnitudes belong to one frequency bin.
			goertzel.Initialize(refdata, ix1, ix2, new[] { freq }, sampleRate);
			double[] ref_mags = goertzel.GetMagnitudes();
			double ref_mag1 = ref_mags[0];

			// Magnitudes 10 and 2 with power factor 0.8 give 10 * 2 / 2 * 0.8 = 8.
			return mains_mag1 * ref_mag1 / 2.0 * powFactor;
		}
		
		public static ScalarFunctionResult Maximum(ScalarTraceData trace)
		{
			long maxIndex;
			return Maximum(trace, out maxIndex);
		}

		/// <summary>
		/// Reads the cached extreme indices. Both must exist even though only the maximum is used,
		/// so a trace without a minimum also fails. The returned value is read with the local
		/// index, while maxIndex gets the original-trace index.
		/// </summary>
		public static ScalarFunctionResult Maximum(ScalarTraceData trace, out long maxIndex)
		{
			maxIndex = -1;
            VirtualArray<double> samples = trace.Samples;

            long? minIx = trace.MinimumIndex;
            long? maxIx = trace.MaximumIndex; 

            if (!minIx.HasValue || !maxIx.HasValue)
            {
                return new ScalarFunctionResult(new ScalarFunctionError(Resource.MinMaxNotFound));
            }
            maxIndex = maxIx.Value + trace.OffsetToOriginal;
            return samples[maxIx.Value];
		}

		/// <summary>
		/// Arithmetic mean of all samples, using the cached Sum.
		/// </summary>
		public static ScalarFunctionResult Mean(ScalarTraceData trace)
		{
			VirtualArray<double> wv = trace.Samples;

			double sum = trace.Sum;

			return sum / wv.Length;
		}

		/// <summary>
		/// Mean over the whole-period slice, dividing SumPeriodic by the slice length so that
		/// partial periods at either end do not bias the result.
		/// </summary>
		public static ScalarFunctionResult MeanPeriodic(ScalarTraceData trace)
		{
			PeriodicData perData = trace.PeriodicData;
			if (!string.IsNullOrEmpty(trace.ErrorPeriodic)) {
				return new ScalarFunctionResult(new ScalarFunctionError(trace.ErrorPeriodic));
			}

			VirtualArray<double> wv = perData.Data;

			double sum = trace.SumPeriodic;

			return sum / wv.Length;
		}

		public static ScalarFunctionResult Minimum(ScalarTraceData trace)
		{
			long minIndex;
			return Minimum(trace, out minIndex);
		}

		/// <summary>
		/// Mirror of Maximum: both extremes must be known, and the value is the sample at the
		/// cached minimum.
		/// </summary>
		public static ScalarFunctionResult Minimum(ScalarTraceData trace, out long minIndex)
		{
			minIndex = -1;
            VirtualArray<double> samples = trace.Samples;

			long? minIx = trace.MinimumIndex;
			long? maxIx = trace.MaximumIndex;
			if (!minIx.HasValue || !maxIx.HasValue) {
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.MinMaxNotFound));
			}
			minIndex = minIx.Value + trace.OffsetToOriginal;
			return samples[minIx.Value];
		}

		/// <summary>
		/// Count of complete periods found by period detection, or NoPeriods when there are none.
		/// </summary>
		public static ScalarFunctionResult NumberOfPeriods(ScalarTraceData trace)
		{
			PeriodInfo prInfo = trace.PeriodInfo; ;
			if (prInfo == null || prInfo.NumberOfPeriods <= 0)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPeriods));
			}

			return prInfo.NumberOfPeriods;
		}

		/// <summary>
		/// Text form of Overflow, passed to the caller inside a ScalarFunctionError. Overflow's own
		/// errors are returned unchanged.
		/// </summary>
		public static ScalarFunctionResult OverflowString( ScalarTraceData trace )
		{
			long indx = -1;
			ScalarFunctionResult res = Overflow( trace, out indx );
			if ( res.HasError ) return res;
			string str;
			// Overflow leaves the index at -1 when no sample exceeds the limit, which is reported
			// as "No". Otherwise the time is formatted as a plain whole number when Dt is exactly
			// 1, and as seconds with three decimals in all other cases.
			if ( indx==-1 ) str="No";
			else if ( trace.Dt==1.0 )
				str = string.Format( Resource.YesAt0, res.DoubleValue.ToString( @"N0" ) );
			else
				str = string.Format( Resource.YesAt0, PhysicalUnit.Seconds.NumberToString( res.DoubleValue, "#.000" ) ); 
			return new ScalarFunctionResult( new ScalarFunctionError( str ) ); 
		}
		/// <summary>
		/// return the time of the first overflow in the samples.
		/// </summary>
		/// <param name="trace"></param>
		/// <returns>time of the first overflow</returns>
		public static ScalarFunctionResult Overflow(ScalarTraceData trace)
		{
			long tmpIndx;
			return Overflow(trace, out tmpIndx);
		}

		/// <summary>
		/// Time of the first sample above a threshold just below MaxRange. It needs at least two
		/// samples and valid amplitude range metadata.
		/// </summary>
		public static ScalarFunctionResult Overflow(ScalarTraceData trace, out long overFlowIndex)
		{
			overFlowIndex = -1;
			if (trace == null || trace.Samples == null)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoData));
			}

			VirtualArray<double> samples = trace.Samples;
			if (samples.Length < 2)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NotEnoughData));
			}

            if (!trace.ValidMinMaxRange)
            {
                return new ScalarFunctionResult( new ScalarFunctionError( Resource.NoAmplitudeMetaData ) );
            }

            // The threshold sits 0.001 % of the combined range magnitude below MaxRange. For
            // MaxRange 10 and MinRange -10 it is 10 - 20 * 0.00001 = 9.9998.
            double maxResolution = ((trace.MaxRange) - (Math.Abs(trace.MaxRange) + Math.Abs(trace.MinRange))*0.00001);

			overFlowIndex = -1;

			for ( long i = samples.LowerBound; i <= samples.UpperBound; i++ ) {
				if ( samples[ i ] > maxResolution ) {
					overFlowIndex = i;
					break;
				}
			}

			// When nothing exceeds the threshold the index is still -1, so the returned time is T0
			// - Dt. Callers tell this case apart by the out index.
			double time = trace.T0 + trace.Dt * overFlowIndex;

			return time;
		}

		/// <summary>
		/// Text form of Underflow, built the same way as OverflowString.
		/// </summary>
		public static ScalarFunctionResult UnderflowString( ScalarTraceData trace )
		{
			long indx = -1;
			ScalarFunctionResult res = Underflow( trace, out indx );
			if ( res.HasError ) return res;
			string str;
			if ( indx==-1 ) str="No";
			else if ( trace.Dt==1.0 )
				str = string.Format( Resource.YesAt0, res.DoubleValue.ToString( @"N0" ) );
			else
				str = string.Format( Resource.YesAt0, PhysicalUnit.Seconds.NumberToString( res.DoubleValue, "#.000" ) ); 

			return new ScalarFunctionResult( new ScalarFunctionError( str ) ); 
		}

		public static ScalarFunctionResult Underflow(ScalarTraceData trace)
		{
			long tmpIndx;
			return Underflow(trace, out tmpIndx);
		}

		/// <summary>
		/// Time of the first sample below a threshold just above MinRange. It has the same
		/// preconditions and the same -1 result when nothing is found as Overflow.
		/// </summary>
		public static ScalarFunctionResult Underflow(ScalarTraceData trace, out long underFlowIndex)
		{
			underFlowIndex = -1;
			if (trace == null || trace.Samples == null)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoData));
			}

			VirtualArray<double> samples = trace.Samples;
			if (samples.Length < 2)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NotEnoughData));
			}

			if (!trace.ValidMinMaxRange)
			{
				return new ScalarFunctionResult( new ScalarFunctionError( Resource.NoAmplitudeMetaData ) );
			}

			// Mirror of the overflow threshold: 0.001 % of the span above MinRange.
			double minResolution = trace.MinRange + ((Math.Abs(trace.MaxRange) + Math.Abs(trace.MinRange)) * 0.00001);

			underFlowIndex = -1;

			for (long i = samples.LowerBound; i <= samples.UpperBound; i++)
			{
				if (samples[i] < minResolution)
				{
					underFlowIndex = i;
					break;
				}
			}

			// Uses the local index, so the time is relative to T0 of this trace, as in Overflow.
			double result = trace.T0 + trace.Dt * underFlowIndex;

			return result;
		}

		/// <summary>
		/// Undershoot of a falling step in percent of the step height. The first sample is the
		/// starting level and the last sample is the final level.
		/// </summary>
		public static ScalarFunctionResult OvershootNeg(ScalarTraceData trace)
		{
			VirtualArray<double> wv = trace.Samples;

			if (wv.Length < 2)
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NotEnoughData));

			double cv1 = wv[wv.LowerBound];
			double cv2 = wv[wv.UpperBound];

			double overshoot = cv1;

			// A flat step would divide by zero, and a rising step is handled by OvershootPos, so
			// both are rejected.
			if (cv1 == cv2)
				return new ScalarFunctionResult(new ScalarFunctionError("Cursor1 = Cursor2"));

			if (cv1 < cv2)
				return new ScalarFunctionResult(new ScalarFunctionError("Cursor1 < Cursor2"));

			long index = wv.LowerBound;
			for (long i = wv.LowerBound; i <= wv.UpperBound; i++)
			{
				if (overshoot > wv[i])
				{
					overshoot = wv[i];
					index = i;
				}
			}

			// Example: start 1, end 0, lowest sample -0.1 gives (-1.1 / -1) * 100 - 100 = 10 %. A
			// minimum that never passes the final level gives a value below 100 measured from the
			// other side.
			return (Math.Abs((overshoot - cv1) / (cv2 - cv1) * 100 - 100));
		}

		/// <summary>
		/// Overshoot of a rising step in percent of the step height, using the highest sample
		/// against the first and last samples.
		/// </summary>
		public static ScalarFunctionResult OvershootPos(ScalarTraceData trace)
		{
			VirtualArray<double> wv = trace.Samples;

			if (wv.Length < 2)
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NotEnoughData));

			double cv1 = wv[wv.LowerBound];
			double cv2 = wv[wv.UpperBound];

			double overshoot = cv1;

			if (cv1 == cv2)
				return new ScalarFunctionResult(new ScalarFunctionError("Cursor1 = Cursor2"));

			if (cv1 > cv2)
				return new ScalarFunctionResult(new ScalarFunctionError("Cursor1 > Cursor2"));

			long index = wv.LowerBound;
			for (long i = wv.LowerBound; i <= wv.UpperBound; i++)
			{
				if (overshoot < wv[i])
				{
					overshoot = wv[i];
					index = i;
				}
			}

			// Example: start 0, end 1, highest sample 1.2 gives 1.2 * 100 - 100 = 20 %.
			return (Math.Abs((overshoot - cv1) / (cv2 - cv1) * 100 - 100));
		}

		public static ScalarFunctionResult PeakPeak(ScalarTraceData trace)
		{
			long indexMin, indexMax;
			return PeakPeak(trace, out indexMin, out indexMax);
		}

		/// <summary>
		/// Maximum minus minimum using the cached extreme indices. The out indices come from the
		/// cached original-trace positions.
		/// </summary>
		public static ScalarFunctionResult PeakPeak(ScalarTraceData trace, out long indexMin, out long indexMax)
		{
			indexMin = -1;
			indexMax = -1;
			VirtualArray<double> wv = trace.Samples;

			long? minIndex = trace.MinimumIndex;
			long? maxIndex = trace.MaximumIndex;
			if (!minIndex.HasValue || !maxIndex.HasValue)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.MinMaxNotFound));
			}

			indexMin = trace.MinimumIndexToOriginal.Value;
			indexMax = trace.MaximumIndexToOriginal.Value;
			
			double minFound = wv[minIndex.Value];
			double maxFound = wv[maxIndex.Value];

			return maxFound - minFound;
		}

		/// <summary>
		/// determine period of signal
		/// </summary>
		/// <param name="trace"></param>
		/// <returns></returns>
		public static ScalarFunctionResult Period(ScalarTraceData trace)
		{
			PeriodInfo prInfo = trace.PeriodInfo; ;
			if (prInfo == null || prInfo.NumberOfPeriods <= 0)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPeriods));
			}

			// Average period in seconds: the sample span from the start of the first period to the
			// end of the last, divided by the period count and scaled by Dt. A span of 300 samples
			// over 3 periods with Dt 0.01 gives 1 s.
			return ((prInfo.EndOfLastPeriod - prInfo.StartOfFirstPeriod) / prInfo.NumberOfPeriods) * trace.Dt;
		}

		/// <summary>
		/// Phase of the reference trace relative to the primary trace in degrees, folded into about
		/// -180..180. It is computed like Cos_Phi, but every failure returns the generic no-value
		/// error.
		/// </summary>
		public static ScalarFunctionResult Phase(ScalarTraceData primaryTrace, ScalarTraceData refTrace, out double primPhaseIndex, out double refPhaseIndex)
		{
			primPhaseIndex = -1;
			refPhaseIndex = -1;
			if (refTrace == null )
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			ScalarTraceData dIn1;
			ScalarTraceData dIn2;
			if (!ScalarTraceData.CoerceXAxis(primaryTrace, refTrace, out dIn1, out dIn2))
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			VirtualArray<double> samples = dIn1.Samples;

			DoubleResult phase = SignalKernelFunctionsSolrilor.GetPhaseSolrilor(dIn1.Samples, dIn1.Baseline, dIn1.Hysteresis);
			double phase1 = phase.Value;
			if (double.IsNaN(phase1))
			{
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );
			}
			phase1 = phase1 / (2.0 * Math.PI) * 360.0;
			if (phase1 < 0)
				phase1 += 360;


			DoubleResult phaseRef = SignalKernelFunctionsSolrilor.GetPhaseSolrilor(dIn2.Samples, dIn2.Baseline, dIn2.Hysteresis);
			double phase2 = phaseRef.Value;
			if (double.IsNaN(phase2))
			{
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );
			}
			phase2 = phase2 / (2.0 * Math.PI) * 360.0;
			if (phase2 < 0)
				phase2 += 360;

			// For primary 90° and reference 30° the result is -60. The fold loop below only acts
			// when the difference leaves -180..180.
			double res = -(phase1 - phase2);     // use Phase sign convention that is used elsewhere in Maxserver

			for (int ii = 0; ii < 3; ii++)
			{
				if (res > 180)
				{
					res -= 360;
				}
				if (res < -180)
				{
					res += 360;
				}
			}

			// The primary marker uses the phase result's Index1 and the reference marker uses
			// Index2, each shifted by its own trace offset.
			primPhaseIndex = phase.Index1 + dIn1.OffsetToOriginal;
			refPhaseIndex = phaseRef.Index2 + dIn2.OffsetToOriginal;
			return res;
		}


		/// <summary>
		/// Power factor over every sample of the coerced traces, not limited to whole periods.
		/// </summary>
		public static ScalarFunctionResult PowerFactor(ScalarTraceData primaryTrace, ScalarTraceData refTrace)
		{
			if (refTrace == null)
				 return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			ScalarTraceData dIn1, dIn2;

			// Passes the bounds of the primary samples; the reference samples are read with the
			// same indices.
			if (ScalarTraceData.CoerceXAxis(primaryTrace, refTrace, out dIn1, out dIn2))
				return PowerFactor(dIn1.Samples.LowerBound, dIn1.Samples.UpperBound, dIn1.Samples, dIn2.Samples);

			
			return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );
		}


		/// <summary>
		/// Calculate the power factor of two signals.
		/// This function assumes that the signals have zero DC offset
		/// </summary>
		/// <param name="primaryTrace"></param>
		/// <param name="refTrace"></param>
		/// <returns></returns>
		public static ScalarFunctionResult PowerFactorPeriodic(ScalarTraceData primaryTrace, ScalarTraceData refTrace)
		{
			// Same as PowerFactor but limited to the primary trace's whole-period range, with at
			// least three samples.
			if (refTrace == null)
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			ScalarTraceData dIn1;
			ScalarTraceData dIn2;
			if (!ScalarTraceData.CoerceXAxis(primaryTrace, refTrace, out dIn1, out dIn2))
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			// maindata1
			VirtualArray<double> maindata = dIn1.Samples;
			VirtualArray<double> refdata = dIn2.Samples;

			PeriodInfo prInfo = dIn1.PeriodInfo;
			if (prInfo == null || prInfo.NumberOfPeriods <= 0)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPeriods));
			}

			long ix1 = prInfo.FirstSample;
			long ix2 = prInfo.LastSample;

			bool bOK = (ix2 - ix1) >= 2;
			if (!bOK)
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.WrongData));


			return PowerFactor(ix1, ix2, maindata, refdata);
		}

		/// <summary>
		/// Absolute normalized correlation of two signals over ix1..ix2. This computation is
		/// identical to CalcPowerFactor.
		/// </summary>
		private static ScalarFunctionResult PowerFactor(long ix1, long ix2, VirtualArray<double> d1, VirtualArray<double> d2)
		{
			double sum1 = 0;
			double sum2 = 0;
			double sum12 = 0;

			for (long ix = ix1; ix <= ix2; ix++)
			{
				double s1 = d1[ix];
				sum1 += s1 * s1;

				double s2 = d2[ix];
				sum2 += s2 * s2;

				sum12 += (s1 * s2);
			}

			double fact = Math.Sqrt(sum1 * sum2);
			double res;

			// Zero energy in either signal gives 1. The comparisons against ±fact clamp rounding
			// overshoot so the ratio stays within the range of a cosine.
			if (fact == 0)
				res = 1;
			else
				if (sum12 > fact)
					res = 1;
				else if (sum12 < -fact)
					res = -1;
				else
					res = Math.Abs(sum12) / fact;

			return res;
		}


		/// <summary>
		/// Reactive power over all coerced samples, using each trace's own detected fundamental.
		/// Both traces must have periods, unlike RealPower.
		/// </summary>
		public static ScalarFunctionResult ReactivePower(ScalarTraceData primaryTrace, ScalarTraceData refTrace)
		{
			if (refTrace == null)
				return new ScalarFunctionResult(ScalarFunctionError.GenericNoValue);

			ScalarTraceData dIn1;
			ScalarTraceData dIn2;
			if (ScalarTraceData.CoerceXAxis(primaryTrace, refTrace, out dIn1, out dIn2))
			{
				PeriodInfo prInfo1 = dIn1.PeriodInfo;
				PeriodInfo prInfo2 = dIn2.PeriodInfo;
				// The PeriodInfo of both traces is used here.
				if (prInfo1 == null || prInfo1.NumberOfPeriods <= 0 || prInfo2 == null || prInfo2.NumberOfPeriods <= 0)
					return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPeriods));
				// Each fundamental frequency comes from that trace's own average period and Dt.
				// The sample rate passed on is taken only from the primary trace.
				double sampleFreq1 = 1.0 / ((prInfo1.EndOfLastPeriod - prInfo1.StartOfFirstPeriod) / prInfo1.NumberOfPeriods * dIn1.Dt);
				double sampleFreq2 = 1.0 / ((prInfo2.EndOfLastPeriod - prInfo2.StartOfFirstPeriod) / prInfo2.NumberOfPeriods * dIn2.Dt);

				return ReactivePower(dIn1.Samples.LowerBound, dIn1.Samples.UpperBound, 1.0/dIn1.Dt, dIn1.Samples, sampleFreq1,
									 dIn2.Samples, sampleFreq2);
			}

			return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );
		}

		/// <summary>
		/// Reactive power limited to the primary trace's whole-period range. The reference trace's
		/// periods are checked only after the range length passes.
		/// </summary>
		public static ScalarFunctionResult ReactivePowerPeriodic(ScalarTraceData primaryTrace, ScalarTraceData refTrace)
		{
			if (refTrace == null)
				 return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			ScalarTraceData dIn1;
			ScalarTraceData dIn2;
			if (!ScalarTraceData.CoerceXAxis(primaryTrace, refTrace, out dIn1, out dIn2))
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			VirtualArray<double> maindata = dIn1.Samples;
			VirtualArray<double> refdata = dIn2.Samples;

			PeriodInfo prInfo1 = dIn1.PeriodInfo;
			if (prInfo1 == null || prInfo1.NumberOfPeriods <= 0)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPeriods));
			}

			long ix1 = prInfo1.FirstSample;
			long ix2 = prInfo1.LastSample;

			bool bOK = (ix2 - ix1) >= 2;
			if (!bOK)
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.WrongData));

			PeriodInfo prInfo2 = dIn2.PeriodInfo;
			if (prInfo2 == null || prInfo2.NumberOfPeriods <= 0)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPeriods));
			}
			
			double sampleFreq1 = 1.0 / ((prInfo1.EndOfLastPeriod - prInfo1.StartOfFirstPeriod) / prInfo1.NumberOfPeriods * dIn1.Dt);
			double sampleFreq2 = 1.0 / ((prInfo2.EndOfLastPeriod - prInfo2.StartOfFirstPeriod) / prInfo2.NumberOfPeriods * dIn2.Dt);

			return ReactivePower(ix1, ix2, 1.0/dIn1.Dt, maindata, sampleFreq1, refdata, sampleFreq2);

		}

		/// <summary>
		/// Product of the two RMS values and the sine of the fundamental phase difference. Each
		/// phase comes from a Goertzel pass at that signal's own frequency over the same index
		/// range.
		/// </summary>
		private static ScalarFunctionResult ReactivePower(long ix1, long ix2, double sampleRate, VirtualArray<double> d1, double freqD1, VirtualArray<double> d2, double freqD2)
		{
			double sum1 = 0;
			double sum2 = 0;

			Goertzel goertzel1 = new Goertzel(d1, ix1, ix2, new[] { freqD1 }, sampleRate);
			GoertzelResult[] gertzels1 = goertzel1.GetMagnitudesAndPhases();

			Goertzel goertzel2 = new Goertzel(d2, ix1, ix2, new[] { freqD2 }, sampleRate);
			GoertzelResult[] gertzels2 = goertzel2.GetMagnitudesAndPhases();

			for (long ix = ix1; ix <= ix2; ix++)
			{
				sum1 += d1[ix] * d1[ix];
				sum2 += d2[ix] * d2[ix];
			}

			// The RMS values divide by the index span ix2 - ix1, one less than the number of
			// samples summed.
			double rms1 = Math.Sqrt(sum1 / (ix2 - ix1));
			double rms2 = Math.Sqrt(sum2 / (ix2 - ix1));

			double dphi = gertzels1[0].Phase - gertzels2[0].Phase;

			// dphi is treated as degrees and converted to radians here. A 90° difference with RMS
			// values 2 and 3 gives 6.
			return rms1 * rms2 * Math.Sin(Math.PI / 180.0 * dphi);
		}


		/// <summary>
		/// Real power over all coerced samples, with no period detection involved.
		/// </summary>
		public static ScalarFunctionResult RealPower(ScalarTraceData primaryTrace, ScalarTraceData refTrace)
		{
			if (refTrace == null)
				 return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			ScalarTraceData dIn1;
			ScalarTraceData dIn2;

			if (ScalarTraceData.CoerceXAxis(primaryTrace, refTrace, out dIn1, out dIn2))
				return RealPower(dIn1.Samples.LowerBound, dIn1.Samples.UpperBound, dIn1.Samples, dIn2.Samples);

			return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );
		}

		/// <summary>
		/// Real power limited to the primary trace's whole-period range, with at least three
		/// samples.
		/// </summary>
		public static ScalarFunctionResult RealPowerPeriodic(ScalarTraceData primaryTrace, ScalarTraceData refTrace)
		{
			if (refTrace == null)
				 return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			ScalarTraceData dIn1;
			ScalarTraceData dIn2;
			if (!ScalarTraceData.CoerceXAxis(primaryTrace, refTrace, out dIn1, out dIn2))
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			// maindata1
			VirtualArray<double> maindata = dIn1.Samples;
			VirtualArray<double> refdata = dIn2.Samples;

			PeriodInfo prInfo = dIn1.PeriodInfo;
			if (prInfo == null || prInfo.NumberOfPeriods <= 0)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPeriods));
			}

			long ix1 = prInfo.FirstSample;
			long ix2 = prInfo.LastSample;

			bool bOK = (ix2 - ix1) >= 2;
			if (!bOK)
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.WrongData));


			return RealPower(ix1, ix2, maindata, refdata);
		}

		/// <summary>
		/// Sum of sample products divided by the index span. For products 1, 2, 3 over indices 0..2
		/// this gives 6 / 2 = 3.
		/// </summary>
		private static ScalarFunctionResult RealPower(long ix1, long ix2, VirtualArray<double> d1, VirtualArray<double> d2)
		{
			double sum12 = 0;

			for (long ix = ix1; ix <= ix2; ix++)
			{
				double s1 = d1[ix];
				double s2 = d2[ix];
				sum12 += (s1 * s2);
			}

			return sum12 / (ix2 - ix1);
		}

		/// <summary>
		/// RectifiedMean is used for AC signals (zB. Noise). It is the Average value of the signal.
		/// </summary>
		/// <param name="trace"></param>
		/// <returns></returns>
		public static ScalarFunctionResult RectifiedMean(ScalarTraceData trace)
		{
			VirtualArray<double> wv = trace.Samples;
			double baseLine = trace.EvaluatedBaseline;
			double hysteresis = trace.EvaluatedHysteresis;
			// Evaluating baseline and hysteresis can leave an error on the trace. That error is
			// returned before any sum is read.
			if (!string.IsNullOrEmpty(trace.ErrorBaselineHysteresis))
			{
				return new ScalarFunctionResult(new ScalarFunctionError(trace.ErrorBaselineHysteresis));
			}

			// Mean of absolute sample values: SumAbs over the sample count.
			double sumSqr = trace.SumAbs;

			return sumSqr / wv.Length;
		}


		public static ScalarFunctionResult RectifiedMeanPeriodic(ScalarTraceData trace)
		{
			PeriodicData perData;
			return RectifiedMeanPeriodic(trace, out perData);
		}

		/// <summary>
		/// Mean of absolute values over the whole-period slice. The periodic error is checked
		/// first, then the baseline/hysteresis error.
		/// </summary>
		public static ScalarFunctionResult RectifiedMeanPeriodic(ScalarTraceData trace, out PeriodicData perData)
		{
			perData = trace.PeriodicData;
			if (!string.IsNullOrEmpty(trace.ErrorPeriodic)) {
				return new ScalarFunctionResult(new ScalarFunctionError(trace.ErrorPeriodic));
			}

			VirtualArray<double> wv = perData.Data;
			double baseLine = trace.EvaluatedBaseline;
			double hysteresis = trace.EvaluatedHysteresis;
			if (!string.IsNullOrEmpty(trace.ErrorBaselineHysteresis))
			{
				return new ScalarFunctionResult(new ScalarFunctionError(trace.ErrorBaselineHysteresis));
			}

			// Raw
			double sumSqr = trace.SumAbsPeriodic;

			return sumSqr / wv.Length;
		}

		/// <summary>
		/// Rise or fall time is measured at idx1 and idx2. In other words, the time at which the 
		/// level defined by level1 has been reached for the first time until the time the level2 is
		/// reached, baseline and hysteresis is the levels of the signal.
		/// </summary>
		/// <param name="trace"></param>
		/// <param name="level1"></param>
		/// <param name="level2"></param>
		/// <returns></returns>
		public static ScalarFunctionResult RiseFallTime(ScalarTraceData trace, double level1, double level2)
		{
			long indexMin, indexMax;
			return RiseFallTime(trace, level1, level2, out indexMin, out indexMax);
		}

		/// <summary>
		/// Counts the samples between the first crossing of the lower level and the following first
		/// crossing of the upper level, then scales by Dt. Levels are percentages of the step from
		/// the first to the last sample, so the same code measures rising and falling edges.
		/// </summary>
		public static ScalarFunctionResult RiseFallTime(ScalarTraceData trace, double level1, double level2, out long indexMin, out long indexMax)
		{
			indexMin = -1;
			indexMax = -1;
			VirtualArray<double> samples = trace.Samples;
			if (samples.Length<2) {
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NotEnoughSamples));
			}

			double lvl1 = level1 / 100.0;
			double lvl2 = level2 / 100.0;
			bool ok = true;
			double res = 0.0;

			// The levels are ordered and clamped, so 90/10 behaves like 10/90 and values outside
			// 0..100 are limited to the step endpoints.
			if (lvl1 > lvl2) {
				double tmp = lvl1;
				lvl1 = lvl2;
				lvl2 = tmp;
			}

			if (lvl1 < 0.0)
				lvl1 = 0.0;

			if (lvl2 > 1.0)
				lvl2 = 1.0;

			// Turns fractions into absolute levels. A falling step has a negative delta, so lvl1
			// stays on the starting side.
			double delta = samples[samples.UpperBound] - samples[samples.LowerBound];
			lvl1 = samples[samples.LowerBound] + delta*lvl1;
			lvl2 = samples[samples.LowerBound] + delta*lvl2;

			long i1 = samples.LowerBound;
			// Advances until a sample lies on the other side of lvl1 than the first sample.
			// Example: samples 0, 0.05, 0.2, 0.5, 0.95, 1 with levels 0.1 and 0.9 stop at index 2.
			while (i1 <= samples.UpperBound && (samples[samples.LowerBound]<=lvl1)==(samples[i1]<=lvl1))
			{
				i1++;
			}

			if (i1 > samples.UpperBound)
				 ok = false;

			long i11 = i1;
			// Continues from the first crossing to the first sample past lvl2; in the example this
			// stops at index 4, giving (4 - 2) * Dt.
			while (i1 <= samples.UpperBound && (samples[samples.LowerBound]<=lvl2)==(samples[i1]<=lvl2))
			{
				i1++;
			}

			// A second crossing found only at the last sample is also rejected, which is stricter
			// than the first search.
			if (i1 >= samples.UpperBound)
				ok = false;

			long i2 = i1;

			// Zero elapsed samples count as failure rather than a zero rise time.
			if (i2 - i11 == 0)
			{
				res = 0.0; ok = false;
			}
			else
			{
				res = (i2 - i11) * trace.Dt;
			}

			if (!ok)
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			indexMin = i11 + trace.OffsetToOriginal;
			indexMax = i2 + trace.OffsetToOriginal;
			return res;
		}


		/// <summary>
		/// RMS = root mean square. Used when a signal may be negative.
		/// </summary>
		/// <param name="trace"></param>
		/// <returns></returns>
		public static ScalarFunctionResult RMS(ScalarTraceData trace)
		{
			VirtualArray<double> wv = trace.Samples;
			double baseLine = trace.EvaluatedBaseline;
			double hysteresis = trace.EvaluatedHysteresis;
			if (!string.IsNullOrEmpty(trace.ErrorBaselineHysteresis))
			{
				return new ScalarFunctionResult(new ScalarFunctionError(trace.ErrorBaselineHysteresis));
			}

			// Raw
			double sumSqr = trace.SumSquared;

			// Root mean square over all samples, using the cached SumSquared.
			return Math.Sqrt(sumSqr / wv.Length);
		}

		public static ScalarFunctionResult RMSPeriodic(ScalarTraceData trace)
		{
			PeriodicData perData;
			return RMSPeriodic(trace, out perData);
		}
		
		/// <summary>
		/// RMS over the whole-period slice, dividing SumSquaredPeriodic by the slice length.
		/// </summary>
		public static ScalarFunctionResult RMSPeriodic(ScalarTraceData trace, out PeriodicData perData)
		{
			perData = trace.PeriodicData;
			if (!string.IsNullOrEmpty(trace.ErrorPeriodic)) {
				return new ScalarFunctionResult(new ScalarFunctionError(trace.ErrorPeriodic));
			}

			VirtualArray<double> wv = perData.Data;
			double baseLine = trace.EvaluatedBaseline;
			double hysteresis = trace.EvaluatedHysteresis;
			if (!string.IsNullOrEmpty(trace.ErrorBaselineHysteresis))
			{
				return new ScalarFunctionResult(new ScalarFunctionError(trace.ErrorBaselineHysteresis));
			}

			// Raw
			double sumSqr = trace.SumSquaredPeriodic;

			return Math.Sqrt(sumSqr / wv.Length);
		}

		/// <summary>
		/// Time when the signal has settled around about 2% of the final value (added/minus) start to end
		/// </summary>
		/// <param name="trace"></param>
		/// <param name="startLevelPercentage"></param>
		/// <param name="errorLevelPercentage"></param>
		/// <returns></returns>
		public static ScalarFunctionResult SettlingTime(ScalarTraceData trace, double startLevelPercentage, double errorLevelPercentage)
		{
			long i1, i2;
			return SettlingTime(trace, startLevelPercentage, errorLevelPercentage, out i1, out i2);
		}

		/// <summary>
		/// Time from the first sample that reaches the start level until the last sample outside
		/// the error band around the final value. The step runs from the first to the last sample,
		/// and the out indices are given in original-trace positions.
		/// </summary>
		public static ScalarFunctionResult SettlingTime(ScalarTraceData trace, double startLevelPercentage, double errorLevelPercentage, out long ixs, out long ixe)
		{
			ixs = -1;
			ixe = -1;
			VirtualArray<double> samples = trace.Samples;

			if (samples.Length < 2)
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NotEnoughSamples));

			double stepStart;
			double stepEnd;

			double res = 0;
			long i;
			double percentage;
			double errlevPercentage;
			double e1;
			double e2;

			percentage = startLevelPercentage;
			errlevPercentage = errorLevelPercentage;

			stepStart = samples[samples.LowerBound];
			stepEnd = samples[samples.UpperBound];

			// cv1 = start
			double cv1 = percentage / 100.0 * (stepEnd - stepStart) + stepStart;
			// The band is symmetric around the final value and its width uses the absolute step
			// height, so it works for falling steps too. Start 0, end 1 and 2 % give 0.98..1.02.
			double erlev1 = stepEnd - errlevPercentage / 100.0 * Math.Abs(stepEnd - stepStart);
			double erlev2 = stepEnd + errlevPercentage / 100.0 * Math.Abs(stepEnd - stepStart);
			i = samples.LowerBound;

			// find start point
			if (cv1 >= stepStart)
			{
				// For a rising step, skip samples still below the start level; the else branch
				// does the reverse for a falling step. With a 10 % start level on a 0→1 step the
				// search stops at the first sample of at least 0.1.
				while ((i <= samples.UpperBound) && (samples[i] < cv1))
					i++;
			}
			else
			{
				while ((i <= samples.UpperBound) && (samples[i] > cv1))
					i++;
			}

			// The start level was never reached, so there is no settling time.
			if (i > samples.UpperBound)
			{
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );
			}
			
			ixs = i;
			ixe = i;

			// find end point
			while (i <= samples.UpperBound)
			{
				// ixe ends up at the last sample outside the band. If every sample from the start
				// point on is inside the band, the result is 0.
				if (samples[i] < erlev1 || samples[i] > erlev2)
					ixe = i;

				i++;
			}

			e1 = (ixe - ixs) * trace.Dt;
			e2 = (ixe - ixs) * trace.Dt;

			// correct for possible index offset
			ixe = ixe + trace.OffsetToOriginal;
			ixs = ixs + trace.OffsetToOriginal;

			res = e2;

			return res;
		}

		/// <summary>
		/// Slope. Difference between two endpoints / total time. In volt/sec.
		/// </summary>
		/// <param name="trace"></param>
		/// <returns></returns>
		public static ScalarFunctionResult Slope(ScalarTraceData trace)
		{
			// End-to-end slope: last sample minus first over the elapsed time between them.
			VirtualArray<double> wv = trace.Samples;
			if (wv.Length < 2)
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NotEnoughSamples));

			double cv1 = wv[wv.LowerBound];
			double cv2 = wv[wv.UpperBound];
			double totTime = (wv.UpperBound - wv.LowerBound) * trace.Dt;

			if (totTime == 0)
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			double delta = cv2 - cv1;
			return (delta / totTime);
		}

		/// <summary>
		/// Least-squares slope of sample value against sample index, converted to units per second
		/// by dividing by Dt.
		/// </summary>
		public static ScalarFunctionResult SlopeLinearRegression(ScalarTraceData trace)
		{
			VirtualArray<double> wv = trace.Samples;

			long n = 0;
			double sumI = 0, sumv = 0, sumxv = 0, sumxx = 0;
			for (long i = wv.LowerBound; i <= wv.UpperBound; i++)
			{
				double x = i;
				double v = wv[i];
				sumI += x;
				sumv += v;
				sumxv += x * v;
				sumxx += x * x;
				n++;
			}


			if (n<2)
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			// Example: values 0, 2, 4 at indices 0..2 give (10 - 3 * 6 / 3) / (5 - 9 / 3) = 2 per
			// sample. With Dt 0.5 the result is 4 per second.
			double res = (sumxv - sumI * sumv / n) / (sumxx - sumI * sumI / n);

			double totTime = (wv.Length - 1) * trace.Dt;
			double delta = res / trace.Dt;

			return delta;
		}
	 
	
		/// <summary>
		/// Standard deviation, this test measures the dispersion of the data, also known as the RMS.
		/// (numeric values are not adjusted!)
		/// </summary>
		/// <param name="trace"></param>
		/// <returns></returns>
		public static ScalarFunctionResult StdDev(ScalarTraceData trace)
		{
			// Sample standard deviation with the N - 1 divisor, so at least two samples are
			// needed.
			VirtualArray<double> wv = trace.Samples;

			double N = wv.Length;
			if (N < 2)
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NotEnoughSamples));

			double baseLine = trace.EvaluatedBaseline;
			double hysteresis = trace.EvaluatedHysteresis;
			if (!string.IsNullOrEmpty(trace.ErrorBaselineHysteresis))
			{
				return new ScalarFunctionResult(new ScalarFunctionError(trace.ErrorBaselineHysteresis));
			}

			double sum = trace.Sum;
			double sum2 = trace.SumSquared;

			// Example: samples 1, 2, 3 give Sum 6 and SumSquared 14, so sqrt((14 - 36 / 3) / 2) =
			// 1.
			return Math.Sqrt( (sum2 - sum * sum / N) / (N-1));
		}

		public static ScalarFunctionResult StdDevPeriodic(ScalarTraceData trace)
		{
			PeriodicData perData;
			return StdDevPeriodic(trace, out perData);
		}

		/// <summary>
		/// Sample standard deviation over the whole-period slice, using the periodic sums and the
		/// slice length.
		/// </summary>
		public static ScalarFunctionResult StdDevPeriodic(ScalarTraceData trace, out PeriodicData perData)
		{
			perData = trace.PeriodicData;
			if (!string.IsNullOrEmpty(trace.ErrorPeriodic)) {
				return new ScalarFunctionResult(new ScalarFunctionError(trace.ErrorPeriodic));
			}

			VirtualArray<double> wv = perData.Data;
			double N = wv.Length;
			if (N < 2)
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NotEnoughSamples));


			double baseLine = trace.EvaluatedBaseline;
			double hysteresis = trace.EvaluatedHysteresis;
			if (!string.IsNullOrEmpty(trace.ErrorBaselineHysteresis))
			{
				return new ScalarFunctionResult(new ScalarFunctionError(trace.ErrorBaselineHysteresis));
			}

			// Raw
			double sum = trace.SumPeriodic;
			double sum2 = trace.SumSquaredPeriodic;

			return Math.Sqrt((sum2 - sum * sum / N) / (N - 1));
		}
		/// <summary>
		/// Time of Maximum: time at wich the sample is at its maximum
		/// </summary>
		/// <param name="trace"></param>
		/// <returns></returns>
		public static ScalarFunctionResult TimeAtMaximum(ScalarTraceData trace, out long indexMax)
		{
			// Both cached extreme indices must exist. The time uses the local index from T0, while
			// indexMax is shifted to the original trace.
			indexMax = -1;
			VirtualArray<double> wv = trace.Samples;

			long? minIndex = trace.MinimumIndex;
			long? maxIndex = trace.MaximumIndex;
			if (!minIndex.HasValue || !maxIndex.HasValue)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.MinMaxNotFound));
			}

			indexMax = maxIndex.Value + trace.OffsetToOriginal;
			return trace.T0 + trace.Dt * maxIndex.Value;
		}


		/// <summary>
		/// Time of minimum: time at wich the sample is at its minimum
		/// </summary>
		/// <param name="trace"></param>
		/// <returns></returns>
		public static ScalarFunctionResult TimeAtMinimum(ScalarTraceData trace, out long indexMin)
		{
			// Same rules as TimeAtMaximum, applied to the cached minimum.
			indexMin = -1;
			VirtualArray<double> wv = trace.Samples;

			long? minIndex = trace.MinimumIndex;
			long? maxIndex = trace.MaximumIndex;
			if (!minIndex.HasValue || !maxIndex.HasValue)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.MinMaxNotFound));
			}

			indexMin = minIndex.Value + trace.OffsetToOriginal;
			return trace.T0 + trace.Dt * minIndex.Value;
		}

		public static ScalarFunctionResult TotalHarmonicDistortion(ScalarTraceData trace)
		{
			PeriodicData perData;
			return TotalHarmonicDistortion(trace, out perData);
		}

		/// <summary>
		/// Total harmonic distortion in percent: the root-sum-square of the harmonic magnitudes
		/// over the fundamental magnitude, computed on the whole-period slice. It needs at least
		/// two periods.
		/// </summary>
		public static ScalarFunctionResult TotalHarmonicDistortion(ScalarTraceData trace, out PeriodicData perData)
		{
			perData = trace.PeriodicData;
			if (!string.IsNullOrEmpty(trace.ErrorPeriodic)) {
				return new ScalarFunctionResult(new ScalarFunctionError(trace.ErrorPeriodic));
			}

			PeriodInfo prInfo = perData.Info;
			VirtualArray<double> wv = perData.Data;

			double samples = wv.Length;
			if (samples < 2)
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NotEnoughSamples));

			if (prInfo == null || prInfo.NumberOfPeriods < 2)
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NotEnoughPeriods));

			double sampleRate = 1.0 / trace.Dt;

			double period = prInfo.Period;
			// Period is used as a sample count here, so freq0 = sampleRate / period. For a sample
			// rate of 1000 and a period of 100 this gives 10 Hz.
			double freq0 = 1.0 / (period / sampleRate);
			// Keeps harmonics below the Nyquist frequency and limits their number to
			// MAXIMUM_HARMONICS. In the example, 1000 / 2 / 10 - 1 = 49.
			int numFreqs = Math.Min(MAXIMUM_HARMONICS, (int)(sampleRate / 2.0 / freq0) - 1);

			double[] freqs = new double[1 + numFreqs];

			freqs[0] = freq0;
			// freqs[0] holds the fundamental, and freqs[k] holds harmonic k + 1. In the example
			// these are 20 Hz up to 500 Hz.
			for (int i = 2; i < numFreqs + 2; i++)
			{
				freqs[i - 1] = freq0 * i;
			}

			// A single Goertzel pass over the full slice returns one magnitude per requested
			// frequency, in the same order.
			Goertzel goertzel = new Goertzel(wv, wv.LowerBound, wv.UpperBound, freqs, sampleRate);

			double[] mags = goertzel.GetMagnitudes();

			double sum_f2 = 0;
			for (int i = 1; i < numFreqs + 1; i++)
			{
				sum_f2 += mags[i] * mags[i];
			}
			// Only indices 1..numFreqs are harmonics. Magnitudes 10, 3 and 4 give sqrt(9 + 16) /
			// 10 * 100 = 50 %.
			return Math.Sqrt(sum_f2) / mags[0] * 100;
		}

		/// <summary>
		/// Given distance divided by the time between the start and end positions. A zero interval
		/// returns no value.
		/// </summary>
		public static ScalarFunctionResult Velocity(ScalarTraceData trace, double distance)
		{
			double deltaT = trace.TEnd - trace.TStart;
			if (deltaT == 0)
				return new ScalarFunctionResult( ScalarFunctionError.GenericNoValue );

			return distance / deltaT;
		}

		/// <summary>
		/// Cursor readings taken straight from the trace: the start amplitude minus the end
		/// amplitude.
		/// </summary>
		public static ScalarFunctionResult CursorDeltaAmplitude(ScalarTraceData trace)
		{
			return trace.YValueStart - trace.YValueEnd;
		}

		public static ScalarFunctionResult CursorAmplitude(ScalarTraceData trace)
		{
			return trace.YValueEnd;
		}

		/// <summary>
		/// Start time minus end time, so the result is negative when the end lies after the start.
		/// </summary>
		public static ScalarFunctionResult CursorDeltaPosition(ScalarTraceData trace)
		{
			return trace.TStart - trace.TEnd;
		}


		/// <summary>
		/// Detects periods with the trace's Baseline and Hysteresis, then slices out the
		/// whole-period data.
		/// </summary>
		public static PeriodicData GetPeriodicData(ScalarTraceData trace, out string errorMsg)
		{
			PeriodInfo periodInfo = GetPeriodInfo(trace,  out errorMsg);
			// Returns default both when detection set an error message and when it found no
			// periods without one; in the second case errorMsg stays null.
			if (errorMsg != null) return default(PeriodicData);
			if (periodInfo == null)
				return default(PeriodicData);

			return GetPeriodicData(trace, periodInfo, out errorMsg);
		}

		/// <summary>
		/// If perdiodInfo is null (no periods), then a msg.error =Resource.NoPeriods is returned
		/// </summary>
		/// <param name="trace"></param>
		/// <param name="periodInfo"></param>
		/// <param name="errorMsg"></param>
		/// <returns></returns>
		public static PeriodicData GetPeriodicData(ScalarTraceData trace, PeriodInfo periodInfo, out string errorMsg)
		{
			// Both a missing PeriodInfo and a period count of zero produce the NoPeriods message
			// and default data.
			if (periodInfo == null)
			{
				errorMsg = Resource.NoPeriods;
				return default(PeriodicData);
			}

			if (periodInfo.NumberOfPeriods == 0)
			{
				errorMsg = Resource.NoPeriods;
				return default(PeriodicData);
			}

			errorMsg = null;

			long ix1 = periodInfo.FirstSample;
			long ix2 = periodInfo.LastSample;

			// Slices from FirstSample with an inclusive length. FirstSample 10 and LastSample 19
			// give 10 samples.
			VirtualArray<double> periodData = trace.Samples.Slice(ix1, ix2-ix1+1);
			return new PeriodicData(periodInfo, periodData);
		}


		/// <summary>
		/// Copies Baseline and Hysteresis into locals, because the ref overload may replace NaN or
		/// zero values; those replacements do not reach the trace.
		/// </summary>
		public static PeriodInfo GetPeriodInfo(ScalarTraceData trace, out string errorMsg)
		{
			double baseLine = trace.Baseline;
			double hysteresis = trace.Hysteresis;
			return GetPeriodInfo(trace.Samples, ref baseLine, ref hysteresis, out errorMsg);
		}

		/// <summary>
		/// NaN for both values makes CheckBaseLineHysteresis derive them from the data's min and
		/// max.
		/// </summary>
		public static PeriodInfo GetPeriodInfo(VirtualArray<double> samples, out string errorMsg)
		{
			double baseLine = double.NaN;
			double hysteresis = double.NaN;
			return GetPeriodInfo(samples, ref baseLine, ref hysteresis, out errorMsg);
		}

		/// <summary>
		/// Returns null when no usable baseline or hysteresis can be set, with the reason in
		/// errorMsg. Otherwise period scanning uses the possibly updated values.
		/// </summary>
		public static PeriodInfo GetPeriodInfo(VirtualArray<double> samples, ref double baseline, ref double hysteresis, out string errorMsg)
		{
			bool foundMinMax = CheckBaseLineHysteresis(samples, ref baseline, ref hysteresis, out errorMsg);
			if (!foundMinMax)
				return null;

			return SignalKernelFunctions.ScanPeriods(samples, baseline, hysteresis);
		}

		/// <summary>
		/// Check baseLine & hysteresis for NaN. If baseLine is double.NaN, then scan for min and max
		///in data and set baseLine to be (max+min)/2.
		///If hysteresis is double.NaN scan for min en max in data and let hysteresis = (max-min)/10.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="baseLine"></param>
		/// <param name="hysteresis"></param>
		public static bool CheckBaseLineHysteresis(VirtualArray<double> data, ref double baseLine, ref double hysteresis, out string errorMsg)
		{
			errorMsg = null;
			// The data is scanned only when a value is missing. NaN marks a missing value, and a
			// hysteresis of zero counts as missing too.
			if (double.IsNaN(baseLine) || double.IsNaN(hysteresis) || hysteresis == 0.0)
			{
				long? minIdx;
				long? maxIdx;
				SignalKernelFunctions.ScanMinMax(data, out minIdx, out maxIdx);

				if (!minIdx.HasValue || !maxIdx.HasValue)
				{
					errorMsg = Resource.MinMaxNotFound;
					return false;
				}

				double minVal = data[minIdx.Value];
				double maxVal = data[maxIdx.Value];

				// A constant signal has no crossings, so it is reported as having no periods
				// before any level is derived.
				if (minVal == maxVal)
				{
					errorMsg = Resource.NoPeriods;
					return false;
				}

				// Only missing values are replaced. Example: min -2 and max 4 give baseline 1 and
				// hysteresis 0.6.
				if (double.IsNaN(baseLine))
					baseLine = (minVal + maxVal) / 2.0;

				if (hysteresis == 0.0 || double.IsNaN(hysteresis))
					hysteresis = ((maxVal - minVal) / 10.0);
			}
			return true;
		}

		/// <summary>
		/// Power factor as |Σ a·b| / sqrt(Σ a² · Σ b²) over the inclusive range ix1..ix2.
		/// FundamentalPower uses it as a plain double.
		/// </summary>
		public static double CalcPowerFactor(VirtualArray<double> data1, VirtualArray<double> data2, long ix1, long ix2)
		{
			double sum1 = 0;
			double sum2 = 0;
			double sum12 = 0;

			for (long ix = ix1; ix <= ix2; ix++)
			{
				double s1 = data1[ix];
				sum1 += s1 * s1;

				double s2 = data2[ix];
				sum2 += s2 * s2;

				sum12 += (s1 * s2);
			}

			double fact = Math.Sqrt(sum1 * sum2);
			double res;
			// When either signal has no energy the factor is 1. A correlation above the product is
			// clamped to 1 and one below the negative product to -1; otherwise the absolute ratio
			// is returned.
			if (fact == 0)
				res = 1.0;
			else
				if (sum12 > fact)
					res = 1.0;
				else if (sum12 < -fact)
					res = -1;
				else
					res = Math.Abs(sum12) / fact;

			return res;
		}
	}
}
