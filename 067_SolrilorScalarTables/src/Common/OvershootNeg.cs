/*
 * Computes the negative overshoot of the primary trace through ScalarFormulas.OvershootNeg and
 * places one diamond marker on its waveform.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
  public class OvershootNeg : ScalarFunction
  {
    public OvershootNeg()
			: base(SFuncID.Overshoot_neg, "Overshoot-", "-OvrSht({0})", "%")
    {
    }

    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new OvershootNeg();
    }

    public override ScalarFunctionResult Calculate()
    {
      Result = ScalarFormulas.OvershootNeg(PrimaryTrace);

      ScalarPointDescription described = new ScalarPointDescription(
         ClassName(),
         new int[] { _cursor1, _cursor2 });

      // The diamond sits at OffsetToOriginal with no further offset added, and it is added whether
      // or not Result has an error.
      PrimaryTrace.Waveform.AddPointDescription(
        new PointDescription(
          PrimaryTrace.Waveform,
          PrimaryTrace.BlockNr,
          PrimaryTrace.OffsetToOriginal,
          2,
          PointMarker.Diamond,
          described));

      return Result;
    }
  }
}
