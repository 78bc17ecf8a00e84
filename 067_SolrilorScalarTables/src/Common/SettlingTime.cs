/*
 * Computes a settling time of the primary trace from two percentage parameters, which default to
 * 10 and 90, and marks the two positions returned by ScalarFormulas.SettlingTime on the waveform.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	
	public class SettlingTime : ScalarFunction
	{
		public SettlingTime()
			: base(SFuncID.Settling_time, "Settling Time", "Tset({0},{1},{2})", "#", new ScalarFunctionParameter_Double("Level 1", "%", 10), new ScalarFunctionParameter_Double("Level 2", "%", 90))
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new SettlingTime();
		}

		public override ScalarFunctionResult Calculate()
		{
			// The second level is passed as its absolute value, so -5 and 5 give the same result;
			// the first level is passed unchanged.
			double a = System.Math.Abs((double)Parameters[1].Value);
			Result = ScalarFormulas.SettlingTime(PrimaryTrace, (double)Parameters[0].Value, a, out long pos1, out long pos2);

			// Markers are added even when the result has an error.
			var sgp = new ScalarPointDescription(ClassName(1), new int[] { _cursor1, _cursor2 });
			PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, pos2, 2F, Graph.Drawing.PointMarker.Plus, sgp));
			var sgp2 = new ScalarPointDescription(ClassName(2), new int[] { _cursor1, _cursor2 });
			PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, pos1, 2F, Graph.Drawing.PointMarker.Plus, sgp2));

			return Result;
		}
	}
}
