/*
 * Computes cos(phi) between the primary trace and a reference trace, chosen by the single trace
 * parameter, through ScalarFormulas.Cos_Phi. That call also returns four x positions through out
 * arguments. Two of them mark the primary waveform and two mark the reference waveform, so each
 * trace shows a pair of crosses.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
	public class Cos_phi : ScalarFunction
	{
		public Cos_phi()
			: base(
				SFuncID.Cos_phi,
				"Cos(phi)",
				"CosPhi({0},{1})",
				"",
				new ScalarFunctionParameter_Trace(ResScalarFunctions.ReferenceTrace))
		{
		}


		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new Cos_phi();
		}


		public override ScalarFunctionResult Calculate()
		{
			double xValHabs, xVal2Habs, xValHrel, xVal2Hrel;

			Result = ScalarFormulas.Cos_Phi(PrimaryTrace, RefTrace, out xValHabs, out xVal2Habs, out xValHrel, out xVal2Hrel);

			// The markers depend only on both traces being present, not on Result.HasError. The
			// first description object is shared by the first marker on each trace and the second
			// by the second marker, which pairs the markers across the two waveforms.
			if (PrimaryTrace != null && RefTrace != null)
			{
				ScalarPointDescription described = new ScalarPointDescription(
						ClassName(1),
						new int[] { _cursor1, _cursor2 });

				ScalarPointDescription described2 = new ScalarPointDescription(
						ClassName(2),
						new int[] { _cursor1, _cursor2 });

				PrimaryTrace.Waveform.AddPointDescription(
					new PointDescription(
						PrimaryTrace.Waveform,
						PrimaryTrace.BlockNr,
						xValHabs,
						2,
						Solrilor.Graph.Drawing.PointMarker.Cross, described));

				PrimaryTrace.Waveform.AddPointDescription(
					new PointDescription(
						PrimaryTrace.Waveform,
						PrimaryTrace.BlockNr,
						xVal2Habs,
						2,
						Solrilor.Graph.Drawing.PointMarker.Cross,
						described2));

				RefTrace.Waveform.AddPointDescription(
					new PointDescription(
						RefTrace.Waveform,
						RefTrace.BlockNr,
						xValHrel,
						2,
						PointMarker.Cross, described));

				RefTrace.Waveform.AddPointDescription(
					new PointDescription(
						RefTrace.Waveform,
						RefTrace.BlockNr,
						xVal2Hrel,
						2,
						PointMarker.Cross,
						described2));
			}

			return Result;
		}
	}
}
