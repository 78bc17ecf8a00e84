/*
 * Computes the rectified mean of the primary trace over its detected periods. If period
 * information was returned, it then marks where those periods begin and end on the trace's
 * waveform.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	// RectP -> Rectified Mean Periodic
	
	public class RectifiedMeanPeriodic : ScalarFunction
	{
		public RectifiedMeanPeriodic()
			: base(SFuncID.Rect_Period, "Rectified Mean Periodic", "RectP({0})", "*")
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new RectifiedMeanPeriodic();
		}

		public override ScalarFunctionResult Calculate()
		{
			PeriodicData info = default(PeriodicData);
			Result = ScalarFormulas.RectifiedMeanPeriodic(PrimaryTrace, out info);

			// Markers depend on info.Info being set, not on Result.HasError. PeriodInfo positions
			// are offset by OffsetToOriginal; for example, offset 50 and end 400 give a marker at
			// 450.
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
