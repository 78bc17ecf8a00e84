using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
  /// <summary>
  /// Class that implements a scalar function that outputs the time of a cursor.
  /// </summary>
  public class CursorPosition : ScalarFunction
  {
    public CursorPosition()
      : base(
        SFuncID.Cursor_Position, 
        "Cursor Position", "T{1}({0})", "#",
        new ScalarFunctionParameter_Cursor("Cursor", 'A'))
    {
    }

    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new CursorPosition();
    }

    /// <summary>
    /// Returns the time of the selected cursor, or a NoData error when there is no primary trace.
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
