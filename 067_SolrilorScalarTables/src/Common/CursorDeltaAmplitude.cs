/*
 * Subtracts the Y value of cursor 2 from that of cursor 1 on the primary trace, with default
 * cursors 'B' and 'A'. A missing trace or an unset or invalid cursor yields NoData.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
  /// <summary>
  /// Class that implements a scalar function that outputs the difference of the amplitude of two cursors.
  /// </summary>
  public class CursorDeltaAmplitude : ScalarFunction
  {
    public CursorDeltaAmplitude()
      : base(
        SFuncID.Cursor_Difference_Value,
        "Cursor Delta Amplitude",
        "{1}-{2}({0})",
        "*",
        new ScalarFunctionParameter_Cursor("Cursor 1", 'B'),
        new ScalarFunctionParameter_Cursor("Cursor 2", 'A'))
    {
    }

    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new CursorDeltaAmplitude();
    }

    public override ScalarFunctionResult Calculate()
    {
      // A missing primary trace gives NoData.
      if (PrimaryTrace == null)
      {
        return new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.NoData));
      }

      // Each parameter value is cast to int and used as an index into CrsInfo.
      CursorInfo cInfo1 = PrimaryTrace.CrsInfo[(int)Parameters[0].Value];
      CursorInfo cInfo2 = PrimaryTrace.CrsInfo[(int)Parameters[1].Value];
      
      // Both cursors must exist and be valid, and these early returns leave Result at its earlier
      // value.
      if (cInfo1 == null || cInfo2 == null || !cInfo1.IsValid || !cInfo2.IsValid)
      {
        return new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.NoData));
      }

      // Example: cursor 1 at 3.0 and cursor 2 at 1.5 give 1.5; swapping the two cursors flips the
      // sign.
      Result = cInfo1.YValue - cInfo2.YValue;

      return Result;
    }
  }
}
