/*
 * Returns the overflow result for the primary trace straight from ScalarFormulas.OverflowString,
 * converted into the function's result; nothing is drawn.
 */
using Solrilor.Mathematic;

namespace Solrilor.ScalarTables.Common
{
  public class OverFlow : ScalarFunction
  {

    public OverFlow()
			: base(SFuncID.OverFlow, "OverFlow", "OverFlow({0})", "")
    {
    }

    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new OverFlow();
    }

    public override ScalarFunctionResult Calculate()
    {
      Result = ScalarFormulas.OverflowString(PrimaryTrace);

      return Result;
    }

  }
}
