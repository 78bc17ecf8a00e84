/*
 * Computes the mean over whole periods of the primary trace through ScalarFormulas.MeanPeriodic.
 * On success, it marks the first period's start and the last period's end with two crosses.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;

namespace Solrilor.ScalarTables.Common
{
  public class MeanPeriodic : ScalarFunction
  {
    public MeanPeriodic()
			: base(SFuncID.Mean_Period, "Mean Periodic", "MeanP({0})", "*")
    {
    }

    /// <summary>
    /// Clone uses the default constructor, so no state is copied.
    /// </summary>
    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new MeanPeriodic();
    }

    public override ScalarFunctionResult Calculate()
    {
      Result = ScalarFormulas.MeanPeriodic(PrimaryTrace);
      // PeriodInfo is read only when there is no error, and both positions are shifted by
      // OffsetToOriginal. ClassName(1) and ClassName(2) tell the start marker from the end marker.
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
