/*
 * Computes a rise/fall time of the primary trace from two percentage levels, which default to 10
 * and 90, and marks the two positions the formula returns on the waveform.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	
	public class RiseFallTime : ScalarFunction
	{
		public RiseFallTime()
			: base(SFuncID.Rise_Fall_time, "Rise/Fall time", "Slp{1}/{2}({0})", "#",
				new ScalarFunctionParameter_Double("Level 1", "%", 10),
				new ScalarFunctionParameter_Double("Level 2", "%", 90))
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new RiseFallTime();
		}

		public override ScalarFunctionResult Calculate()
		{
			// Parameters[0] and [1] are unboxed straight to double, so both must hold double
			// values. Markers are added whatever the result, with pos1 tagged ClassName(1) and
			// pos2 tagged ClassName(2).
			Result = ScalarFormulas.RiseFallTime(PrimaryTrace, (double)Parameters[0].Value, (double)Parameters[1].Value, out long pos1, out long pos2);

			var sgp = new ScalarPointDescription(ClassName(1), new int[] { _cursor1, _cursor2 });
			PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, pos1, 2f, PointMarker.Plus, sgp));
			var sgp2 = new ScalarPointDescription(ClassName(2), new int[] { _cursor1, _cursor2 });
			PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, pos2, 2f, PointMarker.Plus, sgp2));

			return Result;
		}
	}
}
