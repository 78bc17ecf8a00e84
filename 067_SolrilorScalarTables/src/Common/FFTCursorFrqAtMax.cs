/*
 * Finds the sample with the largest value among the primary trace's samples, marks it with a cross
 * and returns its position scaled by Dt.
 */
using System;
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
  /// <summary>
  /// Class that implements a scalar function that outputs the frequence of max. amplitude
  /// inside a range defined by two cursors.
  /// </summary>
  public class FFTCursorFrqAtMax : ScalarFunction
  {
    public FFTCursorFrqAtMax()
			: base(SFuncID.FrqAtMax_FFT, "Frequency at Maximum", "FrqMax", "Hz")
    {
    }
    
    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new FFTCursorFrqAtMax();
    }

    public override ScalarFunctionResult Calculate()
    {
      VirtualArray<double> traceData = PrimaryTrace.Samples;
      
      double max = 0;
      
      // Starting from negative infinity lets the first compared value win, and the strict > keeps
      // the earliest of equal maxima. If no value is ever larger, as with no samples or all NaN,
      // posAtMax stays 0.
      double maxInWorkSet = Double.NegativeInfinity;
      
      long posAtMax = 0;
      
      for (long i = traceData.LowerBound; i <= traceData.UpperBound; i++)
      {
        double value = traceData[i];
        
        if (value > maxInWorkSet)
        {
          max = value;
          maxInWorkSet = max;
          posAtMax = i;
        }
      }
      
      posAtMax += PrimaryTrace.OffsetToOriginal;
      
      ScalarPointDescription described = new ScalarPointDescription(
        ClassName(),
        new int[] { _cursor1, _cursor2 });

      PrimaryTrace.Waveform.AddPointDescription(
        new PointDescription(
          PrimaryTrace.Waveform,
          PrimaryTrace.BlockNr,
          posAtMax,
          2,
          PointMarker.Cross,
          described));
      
      // Example: a peak at index 5 with OffsetToOriginal 100 and Dt 0.5 gives 105 × 0.5 = 52.5.
      Result = posAtMax*PrimaryTrace.Dt;

      return Result;
    }
  }
}
