/*
 * Computes period-based reactive power from the primary trace and a reference trace, deriving its
 * unit from both traces' Y units. On success it marks the primary trace's first-period start on
 * the primary waveform and its last-period end on the reference waveform.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	
	public class ReactivePower : ScalarFunction
	{
		public ReactivePower()
			: base(SFuncID.ReactivePower, "Reactive Power", "Preact({0},{1})", "", new ScalarFunctionParameter_Trace(ResScalarFunctions.ReferenceTrace))
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new ReactivePower();
		}

		public override string Unit
		{
			get
			{
				// A missing trace contributes an empty unit string, so the getter works before
				// traces are assigned. ScalarUtils.GetMixedYUnit then combines the two units using
				// this function's ID.
				string yUnit1 = PrimaryTrace == null ? "" : PrimaryTrace.YUnit;
				string yUnit2 = RefTrace == null ? "" : RefTrace.YUnit;
				return ScalarUtils.GetMixedYUnit(ID, yUnit1, yUnit2);
			}
		}

		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.ReactivePowerPeriodic(PrimaryTrace, RefTrace);

			// Markers need both traces and an error-free result, because PeriodInfo is read from
			// the primary trace for both positions.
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
