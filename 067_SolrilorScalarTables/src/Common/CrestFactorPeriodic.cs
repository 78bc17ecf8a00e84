/*
 * Computes a crest factor over whole periods of the primary trace through
 * ScalarFormulas.CrestFactorPeriodic, which also hands back the period data it used. When period
 * info is present, two crosses mark the first period's start and the last period's end, each
 * shifted by OffsetToOriginal.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
  public class CrestFactorPeriodic : ScalarFunction
  {
    public CrestFactorPeriodic()
			: base(SFuncID.Crest_Factor_Period, "Crest Factor Periodic", "CFP({0})", "")
    {
    }

    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new CrestFactorPeriodic();
    }

    public override ScalarFunctionResult Calculate()
    {
      PeriodicData periodicData;

		  Result = ScalarFormulas.CrestFactorPeriodic(PrimaryTrace, out periodicData);

      // This guard tests the returned period info rather than Result.HasError, so the markers
      // follow whatever period info came back, even when the result carries an error.
      if (periodicData.Info!=null)
      {
        ScalarPointDescription described = new ScalarPointDescription(
                ClassName(1),
                new int[] { _cursor1, _cursor2 });

        PrimaryTrace.Waveform.AddPointDescription(
          new PointDescription(
            PrimaryTrace.Waveform,
            PrimaryTrace.BlockNr,
            PrimaryTrace.OffsetToOriginal + periodicData.Info.StartOfFirstPeriod,
            2,
            PointMarker.Cross,
            described));

        ScalarPointDescription described1 = new ScalarPointDescription(
          ClassName(2),
          new int[] { _cursor1, _cursor2 });

        PrimaryTrace.Waveform.AddPointDescription(new PointDescription(
            PrimaryTrace.Waveform,
            PrimaryTrace.BlockNr,
            PrimaryTrace.OffsetToOriginal + periodicData.Info.EndOfLastPeriod,
            2,
            PointMarker.Cross,
            described1));
      }

      return Result;
    }
  }
}
