/*
 * Computes the root mean square of the whole primary trace through ScalarFormulas.RMS; unlike the
 * periodic variant, it adds no markers to the waveform.
 */
using Solrilor.Mathematic;

namespace Solrilor.ScalarTables.Common
{
	// RMS -> Root Mean Square
	
	public class RMS : ScalarFunction
	{
		public RMS()
			: base(SFuncID.RMS, "RMS", "RMS({0})", "*")
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new RMS();
		}

		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.RMS(PrimaryTrace);
			return Result;
		}
	}
}
