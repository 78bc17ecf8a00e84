/*
 * Computes the slope of the primary trace and marks the trace's first and last samples on the
 * waveform with diamond markers.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	// Slp -> Slope
	
	public class Slope : ScalarFunction
	{
		public Slope()
			: base(SFuncID.Slope, "Slope", "Slope({0})", "*/#")
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new Slope();
		}

		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.Slope(PrimaryTrace);

			var sgp = new ScalarPointDescription(ClassName(1), new int[] { _cursor1, _cursor2 });
			// OffsetToOriginal is the position of the first sample of the trace within the waveform.
			PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, PrimaryTrace.OffsetToOriginal, 2F, Graph.Drawing.PointMarker.Diamond, sgp));
			var sgp2 = new ScalarPointDescription(ClassName(2), new int[] { _cursor1, _cursor2 });
			// The last sample sits Length - 1 past the start; for example, offset 100 and length
			// 50 put the second marker at 100 + 50 - 1 = 149.
			PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, PrimaryTrace.OffsetToOriginal + PrimaryTrace.Length - 1, 2F, Graph.Drawing.PointMarker.Diamond, sgp2));

			return Result;
		}
	}
}
