using Solrilor.Mathematic;

namespace Solrilor.ScalarTables.Common
{
  /// <summary>
  /// Class that implements a scalar function that outputs the number of blocks in a waveform.
  /// </summary>
  public class NumberOfBlocks : ScalarFunction
  {
    public NumberOfBlocks()
      : base(SFuncID.NumBlocks, "Number of Block", "NBlks({0})", "")
    {
    }

    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new NumberOfBlocks();
    }

    /// <summary>
    /// The block count of the primary trace is cast straight to a result.
    /// </summary>
    public override ScalarFunctionResult Calculate()
    {
      Result = (ScalarFunctionResult)PrimaryTrace.NumberOfBlocks;
      return Result;
    }
  }
}
