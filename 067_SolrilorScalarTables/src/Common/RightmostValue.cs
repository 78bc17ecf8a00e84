/*
 * Takes the rightmost value of the primary trace's waveform from ScalarFunctionTableData and casts
 * the returned cell's Value to a scalar result.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.ScalarTables.ScalarTableA;

namespace Solrilor.ScalarTables.Common
{
	public class RightMostValue : ScalarFunction
	{
		public RightMostValue()
			: base(SFuncID.RightmostValue, "Rightmost Value", "RVal({0})", "*")
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new RightMostValue();
		}

		public override ScalarFunctionResult Calculate()
		{
			// The current Unit is passed to the table helper, and only res.Value is kept from the
			// cell it returns.
			ScalarFunctionTableData.CellResult res = ScalarFunctionTableData.GetRightmostValue(PrimaryTrace.Waveform, Unit, 15, false, Utils.NumberFormattingMode.SIShortNumber);

			Result = (ScalarFunctionResult)res.Value;
			return Result;
		}
	}
}
