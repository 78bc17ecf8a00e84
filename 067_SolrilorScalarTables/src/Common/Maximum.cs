/*
 * Takes the maximum of the primary trace through ScalarFormulas.Maximum and marks the returned
 * position on the waveform with a diamond.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
  public class Maximum : ScalarFunction
  {
    public Maximum()
			: base(SFuncID.Maximum, "Maximum", "Max({0})", "*")
    {
    }

    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new Maximum();
    }

    public override ScalarFunctionResult Calculate()
    {
      long offs;

      Result = ScalarFormulas.Maximum(PrimaryTrace, out offs);

      ScalarPointDescription described = new ScalarPointDescription(
          ClassName(),
          new int[] { _cursor1, _cursor2 });

      // The marker is added whatever Result holds, and offs is passed on as returned with nothing
      // added.
      PrimaryTrace.Waveform.AddPointDescription(
				new PointDescription(
					PrimaryTrace.Waveform,
					PrimaryTrace.BlockNr,
					offs,
					2,
          PointMarker.Diamond, 
				  described));

      return Result;
    }
  }
}
