#region Using directives

using System.Drawing;

#endregion

namespace Solrilor.Graph.Drawing
{
	/// <summary>
	/// CurveDrawingPart
	/// a part of a curve, used by class AbstractCurve.
	/// </summary>
	public class CurveDrawingPart
	{
		#region ItemType enumeration
		/// <summary>
		/// ClippedLineSegmentBuilder produces only LineStretch. The envelope kinds describe the
		/// filled area and its border lines.
		/// </summary>
		public enum ItemType { LineStretch,
			EnvelopePolygon, EnvelopeBorder, EnvelopeLeftRightBorder }
		#endregion

		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="type">Art des Kurventeils.</param>
		/// <param name="points">Punkte des Kurventeils.</param>
		public CurveDrawingPart( ItemType type, PointF[] points )
		{
			Type   = type;
			// The array is stored as given, not copied.
			Points = points;
		}

		public ItemType Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public PointF[] Points
		{
			get { return _points; }
			set { _points = value; }
		}

		/// <summary>
		/// Free for callers. The class itself never reads it.
		/// </summary>
		public object Tag
		{
			get { return _tag;  }
			set { _tag = value; }
		}

		#region private data

		private object   _tag;
		public  ItemType _type;
		public  PointF[] _points;

		#endregion
	}
}
