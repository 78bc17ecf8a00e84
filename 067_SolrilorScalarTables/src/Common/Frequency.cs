/*
 * Computes the frequency of the primary trace through ScalarFormulas.Frequency and displays a unit
 * of 1/s as Hz. On success, it marks the first period's start and the last period's end with two
 * crosses, each shifted by OffsetToOriginal.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
  /// <summary>
  /// Class that implements a scalar function that calculates the frequency of the input signal.
  /// </summary>
  public class Frequency : ScalarFunction
  {
    public Frequency()
      : base(SFuncID.Frequency, "Frequency", "Freq({0})", "1/#")
    {
    }

    /// <summary>
    /// Clone uses the default constructor, so no state is copied.
    /// </summary>
    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new Frequency();
    }

    public override string Unit
    {
      get
      {
        // 1/s should be displayed as 'Hz'
        string unit = base.Unit;
        // Only the exact string "1/s" is replaced; any other derived unit passes through
        // unchanged.
        if (unit == "1/s")
        {
          return "Hz";
        }

        return unit;
      }
    }

    public override ScalarFunctionResult Calculate()
    {
      Result = ScalarFormulas.Frequency(PrimaryTrace);
      // PeriodInfo is read only after a successful result. ClassName(1) and ClassName(2) keep the
      // start and end markers apart, and both are tagged with the two cursor indices.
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
