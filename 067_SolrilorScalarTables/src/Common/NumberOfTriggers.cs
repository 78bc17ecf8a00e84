using Solrilor.Mathematic;

namespace Solrilor.ScalarTables.Common
{
	/// <summary>
	/// Class that implements a scalar function that outputs the number of blocks in a waveform.
	/// </summary>
	public class NumberOfTriggers : ScalarFunction
	{
		public NumberOfTriggers()
			: base(SFuncID.NumTriggers, "Number of Triggers", "NTrg({0})", "")
		{
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new NumberOfTriggers();
		}

		/// <summary>
		/// Trigger count is reported as the number of blocks, the same value NumberOfBlocks gives.
		/// </summary>
		public override ScalarFunctionResult Calculate()
		{
			Result = (ScalarFunctionResult)PrimaryTrace.NumberOfBlocks;
			return Result;
		}
	}
}
