/*
 * Computes the peak-to-peak value of the primary trace and adds two diamond markers to its
 * waveform at the positions ScalarFormulas.PeakPeak reports through its out parameters.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	
	public class PeakPeak : ScalarFunction
	{
		public PeakPeak()
			: base(SFuncID.Peak_Peak, "Peak-Peak", "PP({0})", "*")
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new PeakPeak();
		}

		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.PeakPeak(PrimaryTrace, out long pos1, out long pos2);

			// Markers are added even when the result carries an error; the indices 1 and 2 passed
			// to ClassName tell the two markers apart.
			var sgp = new ScalarPointDescription(ClassName(1), new int[] { _cursor1, _cursor2 });
			PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, pos1, 2f, PointMarker.Diamond, sgp));
			var sgp2 = new ScalarPointDescription(ClassName(2), new int[] { _cursor1, _cursor2 });
			PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, pos2, 2f, PointMarker.Diamond, sgp2));

			return Result;
		}
	}
}
