/*
 * Computes the rectified mean of the whole primary trace through ScalarFormulas.RectifiedMean and
 * returns it without adding any waveform markers.
 */
using Solrilor.Mathematic;

namespace Solrilor.ScalarTables.Common
{
	// Rect -> Rectified value (Rectified mean)
	
	public class RectifiedMean : ScalarFunction
	{
		public RectifiedMean()
			: base(SFuncID.Rect, "Rectified Mean", "Rect({0})", "*")
		{ }

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new RectifiedMean();
		}

		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.RectifiedMean(PrimaryTrace);
			return Result;
		}
	}
}
