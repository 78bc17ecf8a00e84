/*
 * Measures pulse width as the time between two opposite crossings of a baseline level. Each
 * measurement has an overload that discards the crossing positions; the full version returns them
 * shifted by the trace's offset to the original data.
 */
using System;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.SignalMath;
namespace Solrilor.Mathematic
{
	public class DigitalScalarFormulas
	{
		public static ScalarFunctionResult PulseWidthPos(ScalarTraceData trace)
		{
			double start;
			double end;
			return DigitalScalarFormulas.PulseWidthPos(trace, out start, out end);
		}
		public static ScalarFunctionResult PulseWidthPos(ScalarTraceData trace, out double sampleStart, out double sampleEnd)
		{
			VirtualArray<double> samples = trace.Trace.Samples;
			sampleStart = double.NaN;
			sampleEnd = double.NaN;
			// An explicit baseline is used first; a NaN baseline falls back to the evaluated one.
			double level = trace.Baseline;
			if (double.IsNaN(level))
			{
				level = trace.EvaluatedBaseline;
			}
			long length = trace.Length;
			sampleStart = Scalar.FindLevelCrossingPositive(samples, 0L, length, level);
			// A NaN position means no crossing, giving the no-pulse error; on any failure the out
			// positions are not offset.
			if (double.IsNaN(sampleStart))
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPulse));
			}
			// Crossing positions are fractional, so the second search starts at the next whole
			// sample: a rise at 3.4 searches from index 4 over length minus 4.
			long startIndex = (long)Math.Ceiling(sampleStart);
			sampleEnd = Scalar.FindLevelCrossingNegative(samples, startIndex, length - startIndex, level);
			if (double.IsNaN(sampleEnd))
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPulse));
			}
			// The width uses positions local to this trace, before the offset is added.
			ScalarFunctionResult result = new ScalarFunctionResult(trace.Trace.XAxis.ToTime(sampleEnd) - trace.Trace.XAxis.ToTime(sampleStart));
			sampleStart += trace.OffsetToOriginal;
			sampleEnd += trace.OffsetToOriginal;
			return result;
		}
		public static ScalarFunctionResult PulseWidthNeg(ScalarTraceData trace)
		{
			double start;
			double end;
			return DigitalScalarFormulas.PulseWidthNeg(trace, out start, out end);
		}
		public static ScalarFunctionResult PulseWidthNeg(ScalarTraceData trace, out double sampleStart, out double sampleEnd)
		{
			VirtualArray<double> samples = trace.Trace.Samples;
			sampleStart = double.NaN;
			sampleEnd = double.NaN;
			double level = trace.Baseline;
			if (double.IsNaN(level))
			{
				level = trace.EvaluatedBaseline;
			}
			long length = trace.Length;
			// Mirror of the positive case: falling edge first, then the next rising edge.
			sampleStart = Scalar.FindLevelCrossingNegative(samples, 0L, length, level);
			if (double.IsNaN(sampleStart))
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPulse));
			}
			long startIndex = (long)Math.Ceiling(sampleStart);
			sampleEnd = Scalar.FindLevelCrossingPositive(samples, startIndex, length - startIndex, level);
			if (double.IsNaN(sampleEnd))
			{
				return new ScalarFunctionResult(new ScalarFunctionError(Resource.NoPulse));
			}
			ScalarFunctionResult result = new ScalarFunctionResult(trace.Trace.XAxis.ToTime(sampleEnd) - trace.Trace.XAxis.ToTime(sampleStart));
			sampleStart += trace.OffsetToOriginal;
			sampleEnd += trace.OffsetToOriginal;
			return result;
		}
	}
}
