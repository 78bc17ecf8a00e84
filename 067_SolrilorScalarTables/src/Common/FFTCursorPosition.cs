using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
  /// <summary>
  /// Class that implements a scalar function that outputs the frequency of a cursor.
  /// </summary>
  public class FFTCursorPosition : ScalarFunction
  {
    public FFTCursorPosition()
      : base(
        SFuncID.Cursor_Position_FFT, 
        "Cursor Position", "Frq{1}({0})", "Hz",
        new ScalarFunctionParameter_Cursor("Cursor", 'A'))
    {
    }

    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new FFTCursorPosition();
    }

    /// <summary>
    /// Returns the cursor frequency, or a NoData error when there is no primary trace.
    /// </summary>
    public override ScalarFunctionResult Calculate()
    {
      int crsInd = (int)Parameters[0].Value;

      if (PrimaryTrace != null)
        Result = PrimaryTrace.CrsInfo[crsInd].TValue;
      else
        Result = new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.NoData));

      return Result;
    }
  }
}
