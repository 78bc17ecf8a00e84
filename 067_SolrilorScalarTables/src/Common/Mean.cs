/*
 * Returns the mean of the primary trace as computed by ScalarFormulas.Mean; no markers are added.
 */
using Solrilor.Mathematic;

namespace Solrilor.ScalarTables.Common
{
  public class Mean : ScalarFunction
  {
    public Mean()
			: base(SFuncID.Mean, "Mean", "Mean({0})", "*")
    {
    }

    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new Mean();
    }

    public override ScalarFunctionResult Calculate()
    {
      Result = ScalarFormulas.Mean(PrimaryTrace);
      return Result;
    }
  }
}
