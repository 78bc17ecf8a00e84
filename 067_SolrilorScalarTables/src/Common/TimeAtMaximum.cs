/*
 * Finds the time of the maximum of the primary trace through ScalarFormulas.TimeAtMaximum and
 * marks the returned position on the waveform with a plus marker.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	
	public class TimeAtMaximum : ScalarFunction
	{
		public TimeAtMaximum()
			: base(SFuncID.TMax, "Time at Maximum", "TMax({0})", "#")
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new TimeAtMaximum();
		}

		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.TimeAtMaximum(PrimaryTrace, out long pos);

			var sgp = new ScalarPointDescription(ClassName(), new int[] { _cursor1, _cursor2 });
			// The marker is added even if the result has an error, at whatever pos the formula
			// set.
			PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, pos, 2f, Graph.Drawing.PointMarker.Plus, sgp));

			return Result;
		}
	}
}
