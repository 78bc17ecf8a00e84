using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
	/// <summary>
	/// Class that implements a scalar function that calculates the Crest Facr of the input signal.
	/// </summary>
	public class CrestFactor : ScalarFunction
	{
		public CrestFactor()
			: base(SFuncID.Crest_Factor, "Crest Factor", "CF({0})", "")
		{
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new CrestFactor();
		}

		/// <summary>
		/// No points are marked; the whole value comes from the shared formula.
		/// </summary>
		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.CrestFactor(PrimaryTrace);

			return Result;
		}

	}
}
