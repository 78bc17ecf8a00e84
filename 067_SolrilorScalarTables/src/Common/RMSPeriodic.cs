/*
 * Computes the RMS of the primary trace over its detected periods. When period information comes
 * back, it marks the start of the first and the end of the last period on the waveform.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	
	public class RMSPeriodic : ScalarFunction
	{
		public RMSPeriodic()
			: base(SFuncID.RMS_Period, "RMS Periodic", "RMSP({0})", "*")
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new RMSPeriodic();
		}

		public override ScalarFunctionResult Calculate()
		{
			PeriodicData info = default(PeriodicData);
			Result = ScalarFormulas.RMSPeriodic(PrimaryTrace, out info);

			// The check is on info.Info rather than Result.HasError, and a null Info skips the
			// markers. Period positions are shifted by OffsetToOriginal into waveform coordinates.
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
