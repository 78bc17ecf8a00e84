using Solrilor.Mathematic;

namespace Solrilor.ScalarTables.Common
{
	/// <summary>
	/// Class that implements a scalar function that outputs the number of periods in a waveform.
	/// </summary>
	public class NumberOfPeriods : ScalarFunction
	{
		public NumberOfPeriods()
			: base(SFuncID.NumPeriods, "Number of Periods", "NPer({0})", "")
		{
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new NumberOfPeriods();
		}

		public override ScalarFunctionResult Calculate()
		{
			// A period detection error string takes precedence, so a failed detection is never
			// shown as a count.
			if (!string.IsNullOrEmpty(PrimaryTrace.ErrorPeriodic))
			{
				Result = new ScalarFunctionResult(new ScalarFunctionError(PrimaryTrace.ErrorPeriodic));
			}
			else
			{
				Result = (ScalarFunctionResult)PrimaryTrace.PeriodInfo.NumberOfPeriods;
			}

			return Result;
		}
	}
}
