/*
 * Computes a period-based power factor from the primary trace and a reference trace. On success it
 * places two markers taken from the primary trace's period information, one on each trace's
 * waveform.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;

namespace Solrilor.ScalarTables.Common
{
	
	public class PowerFactor : ScalarFunction
	{
		public PowerFactor()
			: base(SFuncID.Power_Factor, "Power Factor", "PF({0},{1})", "", new ScalarFunctionParameter_Trace(ResScalarFunctions.ReferenceTrace))
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new PowerFactor();
		}
		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.PowerFactorPeriodic(PrimaryTrace, RefTrace);

			// Markers need both traces and an error-free result. Both positions come from the
			// primary trace's PeriodInfo: the first period's start goes on the primary waveform
			// and the last period's end on the reference waveform.
			if (PrimaryTrace != null && RefTrace != null && !Result.HasError)
			{
				var sgp = new ScalarPointDescription(ClassName(), new int[] { _cursor1, _cursor2 });
				PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, PrimaryTrace.OffsetToOriginal + PrimaryTrace.PeriodInfo.StartOfFirstPeriod, 2f, PointMarker.Plus, sgp));
				RefTrace.Waveform.AddPointDescription(new PointDescription(RefTrace.Waveform, RefTrace.BlockNr, PrimaryTrace.OffsetToOriginal + PrimaryTrace.PeriodInfo.EndOfLastPeriod, 2f, PointMarker.Plus, sgp));
			}

			return Result;
		}
	}
}
