/*
 * Computes the slope of the primary trace by linear regression through
 * ScalarFormulas.SlopeLinearRegression and returns it without adding markers to the waveform.
 */
using Solrilor.Mathematic;

namespace Solrilor.ScalarTables.Common
{
	// SlopeL -> Slope Linear Regression
	
	public class SlopeLinearRegression : ScalarFunction
	{
		public SlopeLinearRegression()
			: base(SFuncID.Slope_LinearRegression, "Slope (Lin. Regr.)", "SlopeL({0})", "*/#")
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new SlopeLinearRegression();
		}

		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.SlopeLinearRegression(PrimaryTrace);
			return Result;
		}
	}
}
