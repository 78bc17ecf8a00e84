/*
 * Computes the standard deviation of the whole primary trace through ScalarFormulas.StdDev; no
 * waveform markers are added.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	
	public class StdDev : ScalarFunction
	{
		public StdDev()
			: base(SFuncID.StdDev, "StdDev", "SDev({0})", "*")
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new StdDev();
		}

		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.StdDev(PrimaryTrace);
			return Result;
		}
	}
}
