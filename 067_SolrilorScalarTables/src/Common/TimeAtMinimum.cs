/*
 * Time-at-minimum scalar function: ScalarFormulas computes the result and returns the minimum's
 * sample position, where a square marker tagged with both cursor indices is placed on the primary
 * trace's waveform.
 */
using Solrilor.Mathematic;
using Solrilor.ScalarTables.Common;
using Solrilor.Graph.Drawing;
using Solrilor.Plots;

namespace Solrilor.ScalarTables.Common
{
	/// <summary>
	/// Calculate the time of the x-value with the minimum
	/// </summary>
	public class TimeAtMinimum : ScalarFunction
	{
		public TimeAtMinimum()
			: base(SFuncID.TMin, "Time at Minimum", "TMin({0})", "#")
		{
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new TimeAtMinimum();
		}

		public override ScalarFunctionResult Calculate()
		{
			long _t;

			Result = ScalarFormulas.TimeAtMinimum(PrimaryTrace, out _t);
			ScalarPointDescription pd = new ScalarPointDescription(
				ClassName(),
				new int[] { _cursor1, _cursor2 });
			// The marker uses the position from _t as returned, with no OffsetToOriginal added.
			PrimaryTrace.Waveform.AddPointDescription(
				new PointDescription(PrimaryTrace.Waveform,
				PrimaryTrace.BlockNr, _t,
				2f,
				PointMarker.Square,pd));
			
			return Result;
		}
	}
}
