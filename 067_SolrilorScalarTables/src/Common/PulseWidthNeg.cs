/*
 * Measures the negative pulse width of the primary trace with DigitalScalarFormulas. When the
 * result has no error, it marks the two positions that call returns as plus-shaped points on the
 * waveform.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	
	public class PulseWidthNeg : ScalarFunction
	{
		public PulseWidthNeg()
			: base(SFuncID.Pulse_Width_neg, "Pulse Width (neg)", "PWneg({0})", "#")
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new PulseWidthNeg();
		}

		public override ScalarFunctionResult Calculate()
		{
			Result = DigitalScalarFormulas.PulseWidthNeg(PrimaryTrace, out double pos1, out double pos2);

			// On an error no markers are added, so pos1 and pos2 are only used when the
			// measurement succeeded.
			if (!Result.HasError)
			{
				var sgp = new ScalarPointDescription(ClassName(1), new int[] { _cursor1, _cursor2 });
				PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, pos1, 2f, PointMarker.Plus, sgp));
				var sgp2 = new ScalarPointDescription(ClassName(2), new int[] { _cursor1, _cursor2 });
				PrimaryTrace.Waveform.AddPointDescription(new PointDescription(PrimaryTrace.Waveform, PrimaryTrace.BlockNr, pos2, 2f, PointMarker.Plus, sgp2));
			}

			return Result;
		}
	}
}
