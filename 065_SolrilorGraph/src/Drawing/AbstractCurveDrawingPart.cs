/*
 * Base for curve parts that carries one caller-defined Tag object.
 */
namespace Solrilor.Graph.Drawing
{
	public abstract class AbstractCurveDrawingPart
	{
		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		#region private data
		private object _tag;
		#endregion
	}
}
