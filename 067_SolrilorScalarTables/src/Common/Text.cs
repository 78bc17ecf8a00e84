/*
 * Carries a fixed name and text value with no trace. The Name parameter becomes the abbreviation,
 * and Calculate wraps the Value parameter in a ScalarFunctionError result.
 */
using Solrilor.Mathematic;

namespace Solrilor.ScalarTables.Common
{
	public class Text : ScalarFunction
	{
		public Text()
			: base(SFuncID.Text, "Text", "Text", "",
				new ScalarFunctionParameter_Text(ResScalarFunctions.Name, "", ResScalarFunctions.Text),
				new ScalarFunctionParameter_Text(ResScalarFunctions.Value, "", ResScalarFunctions.Value))
		{
			HasPrimaryTrace = false;
		}

		public override string Abbreviation
		{
			get
			{
				string sScalar = "";
				if (Parameters[0] != null)
				{
					sScalar = Parameters[0].ToString();
				}
				return sScalar;
			}
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new Text();
		}

		public override ScalarFunctionResult Calculate()
		{
			string text = "";
			if (Parameters[1] != null)
			{
				text = Parameters[1].ToString();
			}
			// The text travels as the error message of the result, so no numeric value is
			// produced; a null parameter yields an empty message.
			Result = new ScalarFunctionResult(new ScalarFunctionError(text));
			return Result;
		}
	}
}
