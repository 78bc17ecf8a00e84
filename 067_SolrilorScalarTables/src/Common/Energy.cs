/*
 * Returns the energy of the primary trace as computed by ScalarFormulas.Energy, with no markers;
 * the unit pattern is "*²·#".
 */
using Solrilor.Mathematic;

namespace Solrilor.ScalarTables.Common
{
  public class Energy : ScalarFunction
  {
    public Energy()
		: base(SFuncID.Energy, "Energy", "Energy({0})", "*²·#")
    {
    }

    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new Energy();
    }

    public override ScalarFunctionResult Calculate()
    {
      Result = ScalarFormulas.Energy(PrimaryTrace);
      return Result;
    }
  }
}
