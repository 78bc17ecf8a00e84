/*
 * Takes the minimum of the primary trace through ScalarFormulas.Minimum and marks the returned
 * position on the waveform with a diamond.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
  public class Minimum : ScalarFunction
  {
    public Minimum()
      : base(SFuncID.Minimum, "Minimum", "Min({0})", "*")
    {
    }

    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new Minimum();
    }

    public override ScalarFunctionResult Calculate()
    {
      long offs;
      Result = ScalarFormulas.Minimum(PrimaryTrace, out offs);
      ScalarPointDescription described = new ScalarPointDescription(
          ClassName(),
          new int[] { _cursor1, _cursor2 });

      // As in Maximum, the marker is added whatever Result holds, and offs goes in unchanged.
      PrimaryTrace.Waveform.AddPointDescription(
				new PointDescription(
					PrimaryTrace.Waveform,
					PrimaryTrace.BlockNr,
					offs,
					2,
          PointMarker.Diamond, 
				  described)
			);

      return Result;
    }

  }
}
