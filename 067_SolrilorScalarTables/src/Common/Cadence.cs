/*
 * Computes the cadence of the primary trace through ScalarFormulas.Cadence. When that succeeds, it
 * marks the measured span on the trace's waveform with two cross markers: one at the start of the
 * first detected period and one at the end of the last. Both markers carry the function's two
 * cursor indices.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
  public class Cadence : ScalarFunction
  {
    public Cadence()
      : base(SFuncID.Cadence, "Cadence", "Cad({0})", "1/min")
    {
    }

    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new Cadence();
    }

    public override ScalarFunctionResult Calculate()
    {
      Result = ScalarFormulas.Cadence(PrimaryTrace);
      // PeriodInfo is read only after a successful result, and both positions are shifted by
      // OffsetToOriginal before the markers are added.
      if (!Result.HasError)
      {
        ScalarPointDescription described = new ScalarPointDescription(
                ClassName(1),
                new int[] { _cursor1, _cursor2 });

        PrimaryTrace.Waveform.AddPointDescription(
          new PointDescription(
            PrimaryTrace.Waveform,
            PrimaryTrace.BlockNr,
            PrimaryTrace.OffsetToOriginal + PrimaryTrace.PeriodInfo.StartOfFirstPeriod,
            2,
            PointMarker.Cross,
            described));

        ScalarPointDescription described1 = new ScalarPointDescription(
          ClassName(2),
          new int[] { _cursor1, _cursor2 });

        PrimaryTrace.Waveform.AddPointDescription(new PointDescription(
            PrimaryTrace.Waveform,
            PrimaryTrace.BlockNr,
            PrimaryTrace.OffsetToOriginal + PrimaryTrace.PeriodInfo.EndOfLastPeriod,
            2,
            PointMarker.Cross,
            described1));
      }

      return Result;
    }

  }
}
