/*
 * Reads the Y value of one cursor on the primary trace, picked by the cursor parameter whose
 * default is 'A'. A missing trace, an unset cursor or an invalid cursor gives a NoData error.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
  /// <summary>
  /// Class that implements a scalar function that outputs the amplitude of a cursor.
  /// </summary>
  public class CursorAmplitude : ScalarFunction
  {
    public CursorAmplitude()
      : base(
        SFuncID.Cursor_Readout, 
        "Cursor Amplitude", 
        "{1}({0})",
        "*",
        new ScalarFunctionParameter_Cursor("Cursor", 'A'))
    {
    }

    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new CursorAmplitude();
    }

    public override ScalarFunctionResult Calculate()
    {
      if (PrimaryTrace != null)
      {
        // The parameter value is cast to int and used directly as the CrsInfo index, and the
        // YValue becomes the result by conversion.
        CursorInfo cInfo = PrimaryTrace.CrsInfo[(int)Parameters[0].Value];
        if (cInfo != null && cInfo.IsValid)
          Result = cInfo.YValue;
        else
          Result = new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.NoData));
      }
      else
      {
        Result = new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.NoData));
      }

      return Result;
    }
  }
}
