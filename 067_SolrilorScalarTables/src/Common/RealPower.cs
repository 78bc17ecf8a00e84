/*
 * Computes period-based real power from the primary trace and a reference trace, with its unit
 * built from both traces' Y units rather than a fixed string. On success it marks period
 * boundaries on both waveforms.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	
	public class RealPower : ScalarFunction
	{
		public RealPower()
			: base(SFuncID.RealPower, "Real Power", "Preal({0},{1})", "*", new ScalarFunctionParameter_Trace(ResScalarFunctions.ReferenceTrace))
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new RealPower();
		}

		public override string Unit
		{
			get
			{
				// Null traces map to empty unit strings before GetMixedYUnit combines them with
				// this function's ID.
				string yUnit1 = PrimaryTrace == null ? "" : PrimaryTrace.YUnit;
				string yUnit2 = RefTrace == null ? "" : RefTrace.YUnit;
				return ScalarUtils.GetMixedYUnit(ID, yUnit1, yUnit2);
			}
		}

		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.RealPowerPeriodic(PrimaryTrace, RefTrace);

			// Markers need both traces and an error-free result; both positions come from the
			// primary trace's PeriodInfo, shifted by its OffsetToOriginal.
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
