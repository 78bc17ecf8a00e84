/*
 * Looks up a named variable through ExternElements and turns its value into a scalar result. The
 * variable name is the only parameter, and no primary trace is used. Calculate also copies the
 * unit returned by the lookup into Unit.
 */
using Solrilor.Mathematic;

namespace Solrilor.ScalarTables.Common
{
	public class FormulaVariable : ScalarFunction
	{
		public FormulaVariable()
			: base(SFuncID.FormulaVariable, "Formula Variable", "", "",
				new ScalarFunctionParameter_Text(ResScalarFunctions.VariableName, "", ResScalarFunctions.VariableName))
		{
			HasPrimaryTrace = false;
		}

		public override string Abbreviation
		{
			get
			{
				string sScalar = "";
				// A null parameter leaves the abbreviation as an empty string.
				if (Parameters[0] != null)
				{
					sScalar = Parameters[0].ToString();
				}
				return sScalar;
			}
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new FormulaVariable();
		}

		public override ScalarFunctionResult Calculate()
		{
			string varname = "";
			if (Parameters[0] != null)
			{
				varname = Parameters[0].ToString();
			}
			object val = ExternElements.GetVariableValue(varname, out string unit);
			// A string value is treated as an error message and a double as the value; anything
			// else, including null, becomes VariableNotDefined.
			if (val is string)
			{
				Result = new ScalarFunctionResult(new ScalarFunctionError(val.ToString()));
			}
			else if (val is double)
			{
				Result = (double)val;
			}
			else
			{
				Result = new ScalarFunctionResult(ScalarFunctionError.VariableNotDefined);
			}
			Unit = unit; //update unit in table
			return Result;
		}
	}
}
