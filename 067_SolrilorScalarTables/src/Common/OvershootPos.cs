/*
 * Computes the positive overshoot of the primary trace and adds a diamond point description,
 * tagged with the current cursors, to the trace's waveform.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	public class OvershootPos : ScalarFunction
	{
		public OvershootPos()
			: base(SFuncID.Overshoot_pos, "Overshoot+", "+OvrSht({0})", "%")
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new OvershootPos();
		}

		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.OvershootPos(PrimaryTrace);

			var sgp = new ScalarPointDescription(ClassName(), new int[] { _cursor1, _cursor2 });
			// The marker position is OffsetToOriginal alone, the trace's first sample in the
			// waveform, and does not depend on the computed result.
			PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, PrimaryTrace.OffsetToOriginal, 2f, PointMarker.Diamond, sgp));

			return Result;
		}
	}
}
