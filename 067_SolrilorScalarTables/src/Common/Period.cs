/*
 * Computes the period of the primary trace. Only when that succeeds, it marks the start of the
 * first and the end of the last detected period on the waveform.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	
	public class Period : ScalarFunction
	{
		public Period()
			: base(SFuncID.Period, "Period", "Per({0})", "#")
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new Period();
		}

		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.Period(PrimaryTrace);

			if (!Result.HasError)
			{
				var sgp = new ScalarPointDescription(ClassName(1), new int[] { _cursor1, _cursor2 });
				// PeriodInfo positions are shifted by OffsetToOriginal into waveform coordinates;
				// for example, offset 100 and start 20 put the marker at 100 + 20 = 120.
				PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, PrimaryTrace.OffsetToOriginal + PrimaryTrace.PeriodInfo.StartOfFirstPeriod, 2f, PointMarker.Plus, sgp));
				var sgp2 = new ScalarPointDescription(ClassName(2), new int[] { _cursor1, _cursor2 });
				PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, PrimaryTrace.OffsetToOriginal + PrimaryTrace.PeriodInfo.EndOfLastPeriod, 2f, PointMarker.Plus, sgp2));
			}

			return Result;
		}
	}
}
