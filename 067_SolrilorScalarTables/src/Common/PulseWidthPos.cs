/*
 * Measures the positive pulse width of the primary trace through
 * DigitalScalarFormulas.PulseWidthPos. It then marks the two positions that call returns, with
 * pos1 tagged ClassName(1) and pos2 tagged ClassName(2).
 */
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	
    public class PulseWidthPos : ScalarFunction
    {
        public PulseWidthPos()
            : base(SFuncID.Pulse_Width_pos, "Pulse Width (pos)", "PWpos({0})", "#")
        { }

        public override AbstractScalarFunction<ExtScalarTraceData> Clone()
        {
            return new PulseWidthPos();
        }

        public override ScalarFunctionResult Calculate()
		{
			Result = DigitalScalarFormulas.PulseWidthPos(PrimaryTrace, out double pos1, out double pos2);

			// Markers are skipped when the result has an error, so in that case the out positions
			// never reach the waveform.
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
