/*
 * Computes the standard deviation of the primary trace over its detected periods. If period
 * information is returned, it marks the first period's start and the last period's end on the
 * waveform.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	// SDevP -> StdDev Periodic
	
	public class StdDevPeriodic : ScalarFunction
	{
		public StdDevPeriodic()
			: base(SFuncID.StdDev_Period, "StdDev Periodic", "SDevP({0})", "*")
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new StdDevPeriodic();
		}

		public override ScalarFunctionResult Calculate()
		{
			PeriodicData info = default(PeriodicData);
			Result = ScalarFormulas.StdDevPeriodic(PrimaryTrace, out info);

			// Markers are gated on a non-null info.Info rather than on Result.HasError. PeriodInfo
			// positions are shifted by OffsetToOriginal into waveform coordinates.
			if (info.Info != null)
			{
				var sgp = new ScalarPointDescription(ClassName(1), new int[] { _cursor1, _cursor2 });
				PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, PrimaryTrace.OffsetToOriginal + info.Info.StartOfFirstPeriod, 2f, PointMarker.Plus, sgp));
				var sgp2 = new ScalarPointDescription(ClassName(2), new int[] { _cursor1, _cursor2 });
				PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, PrimaryTrace.OffsetToOriginal + info.Info.EndOfLastPeriod, 2f, PointMarker.Plus, sgp2));
			}
			return Result;
		}
	}
}
