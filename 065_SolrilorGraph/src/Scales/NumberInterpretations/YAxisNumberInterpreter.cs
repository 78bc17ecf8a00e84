/*
 * Number interpreter bound to a CartesianAxis; minor divisions use the base rule when the axis'
 * MarkLength[1] is zero and a single level of 5 otherwise.
 */
namespace Solrilor.Graph.Scales.NumberInterpretations
{
	using Solrilor.Graph.Drawing;

	public class YAxisNumberInterpreter : NumberInterpreter
	{
		private CartesianAxis _axis;

		public CartesianAxis Axis
		{
			get { return _axis; }
		}

		public YAxisNumberInterpreter(CartesianAxis axis)
			: base()
		{
			_axis = axis;
		}

		public override int[] GetMinorDivisions(double majorGrid, int maxLevel)
		{
			if (Axis.MarkLength[1] == 0)
				return base.GetMinorDivisions(majorGrid, maxLevel);
			else
				return new[] { 5 };
		}
	}
}
