/*
 * Computes the duty cycle of the primary trace through ScalarFormulas.DutyCycle. When no error
 * comes back, it marks the first period's start and the last period's end on the waveform with two
 * crosses.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
  /// <summary>
  /// Class that implements a scalar function that calculates the Duty Cycle of the input signal.
  /// </summary>
  public class DutyCycle : ScalarFunction
  {
    public DutyCycle()
			: base(SFuncID.Duty_Cycle, "Duty Cycle", "DtyCle({0})", "%")
    {
    }

    /// <summary>
    /// Clone builds a fresh instance through the default constructor, so no Result or marker state
    /// is carried over.
    /// </summary>
    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new DutyCycle();
    }

    public override ScalarFunctionResult Calculate()
    {
      Result = ScalarFormulas.DutyCycle(PrimaryTrace);
      // PeriodInfo is read only on success, and both positions are shifted by OffsetToOriginal.
      // ClassName(1) and ClassName(2) tell the start and end markers apart, while both carry the
      // two cursor indices.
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
