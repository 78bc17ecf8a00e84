/*
 * Holds a text and a PointF position, both set once by the constructor and exposed only through
 * read-only properties.
 */
namespace Solrilor.Plots
{
	using System.Drawing;
	
	public class MarkerDescriptionDrawingPart
	{
		#region Fields
		
		private string _text;
		
		private PointF _point;		
		
		#endregion
		
		#region Constructor
		
		public MarkerDescriptionDrawingPart(string text, PointF point)
		{
			this._text = text;
			this._point = point;
		}
		
		#endregion
		
		#region Properties
		
		public string Text 
		{
			get
			{
				return this._text;
			}
		}
		
		public PointF Position
		{
			get
			{
				return this._point;
			}
		}
		
		#endregion
	}
}
