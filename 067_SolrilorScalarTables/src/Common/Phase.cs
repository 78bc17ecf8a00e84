/*
 * Computes the phase between the primary trace and a reference trace chosen through the single
 * trace parameter. It marks the time points tp and tr that ScalarFormulas.Phase returns on each
 * trace's waveform.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	
	public class Phase : ScalarFunction
	{
		public Phase()
			: base(SFuncID.Phase, "Phase", "Phase({0},{1})", "°", new ScalarFunctionParameter_Trace(ResScalarFunctions.ReferenceTrace))
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new Phase();
		}

		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.Phase(PrimaryTrace, RefTrace, out double tp, out double tr);

			// Both traces must be present before markers are placed, and the same point
			// description sgp is shared by both markers.
			if (PrimaryTrace != null && RefTrace != null)
			{
				var sgp = new ScalarPointDescription(ClassName(), new int[] { _cursor1, _cursor2 });
				PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, tp, 2f, PointMarker.Plus, sgp));
				RefTrace.Waveform.AddPointDescription(new PointDescription(RefTrace.Waveform, RefTrace.BlockNr, tr, 2f, PointMarker.Plus, sgp));
			}

			return Result;
		}
	}
}
