/*
 * Draws a graduated scale. Each graduation line becomes a tick placed along a straight segment or
 * a LinearizedParametricCurve and drawn along the left normal of the path's tangent; level-0 lines
 * also get a text label. The Draw overloads do everything in one call: they create pens, brush and
 * font from the ScalePaintAttributes through ScalePaintResources and dispose them in a finally
 * block. Alternatively, PrepareDrawing stores positions and tangents in the marks list, and
 * DrawMarks and DrawTexts then draw from it with pens, lengths and fonts supplied by the caller.
 * These two must follow PrepareDrawing, since marks is null until then.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using Solrilor.Graph.Mappings;
using Solrilor.Graph.Misc;

namespace Solrilor.Graph.Scales
{
	public class ScalePainter
	{
		/// <summary>
		/// Holds the position and unit tangent of one graduation line; PrepareDrawing computes them
		/// once and every DrawMarks or DrawTexts call reuses them.
		/// </summary>
		private struct Mark
		{
			public GraduationLine Line;
			public PointF Position;
			public PointF Tangent;

			public Mark(GraduationLine line, PointF position, PointF tangent)
			{
				this.Line = line;
				this.Position = position;
				this.Tangent = tangent;
			}
		}


		public ScalePaintAttributes Attr
		{
			get { return attr; }
			set { attr = value; }
		}
		private ScalePaintAttributes attr = new ScalePaintAttributes();

		public ScalePainter(ScalePaintAttributes attr)
		{
			this.attr = attr;
		}

		/// <summary>
		/// Replaced by each PrepareDrawing call; null before the first one.
		/// </summary>
		List<Mark> marks;

		public virtual void PrepareDrawing(Graphics graphics, PointF p1, PointF p2,
			IntervalBijection mapping, IEnumerable<GraduationLine> graduation)
		{
			marks = new List<Mark>();

			double xDist = p2.X - p1.X;
			double yDist = p2.Y - p1.Y;
			double pathLen_px = Math.Sqrt(xDist * xDist + yDist * yDist);
			// pathOffset_px equals -First*pathCoef_px, so the start of the domain maps to the
			// start of the path.
			double pathCoef_px = pathLen_px / (mapping.DomainA.Last - mapping.DomainA.First);
			double pathOffset_px = -mapping.DomainA.First * pathCoef_px;
			// Unit vector from p1 to p2. If p1 equals p2, its components are NaN, so every
			// position below is non-finite and every tick is skipped.
			PointF tangent = new PointF((float)(xDist / pathLen_px), (float)(yDist / pathLen_px));

			foreach(GraduationLine tick in graduation)
			{
				// Gives the pixel distance from p1. With p1 (0,0), p2 (100,0) and DomainA [0, 10],
				// pathCoef_px is 10, so a value that MapBToA sends to 2.5 lands 25 px along, at
				// (25, 0). A non-finite result, for example from a DomainA with equal ends, drops
				// the tick.
				double tickPos = mapping.MapBToA(tick.Value) * pathCoef_px + pathOffset_px;
				if(!AuxMath.IsFinite(tickPos))
					continue;


				PointF position = new PointF(
					(float)(p1.X + tangent.X * tickPos),
					(float)(p1.Y + tangent.Y * tickPos));

				if(!AuxMath.AreFinite(position.X, position.Y))
					continue;

				// This overload has no side flag, so the tangent is used unchanged and ticks go
				// along its left normal.
				PointF lineTangent = tangent;

				marks.Add(new Mark(tick, position, lineTangent));
			}
		}


		public virtual void PrepareDrawing(Graphics graphics, LinearizedParametricCurve crv,
			IEnumerable<GraduationLine> graduation, bool ticksLeft)
		{
			marks = new List<Mark>();

			foreach(GraduationLine tick in graduation)
			{
				PointF pos, tangent;
				// The graduation value is passed directly as the curve parameter. When no
				// difference step settles, the tangent stays (0, 0) and this tick has zero length.
				crv.GetPointAndTangent(tick.Value, out pos, out tangent);

				if(!AuxMath.AreFinite(pos.X, pos.Y, tangent.X, tangent.Y))
					continue;

				// Reversing the tangent mirrors the normal, so ticks and labels move to the other
				// side of the curve.
				if(ticksLeft)
				{
					tangent.X = -tangent.X;
					tangent.Y = -tangent.Y;
				}

				marks.Add(new Mark(tick, pos, tangent));
			}
		}


		public virtual void DrawMarks(Graphics graphics, Pen pen, int level, float length)
		{
			// Draws only marks of exactly this level; a negative length draws the ticks on the
			// opposite side.
			if(length == 0)
				return;

			foreach(Mark mark in marks)
			{
				if(mark.Line.Level == level)
					DrawGraduationLine(graphics, pen, mark.Position, mark.Tangent, length);
			}
		}

		public virtual void DrawTexts(
			Graphics graphics, Font font, Brush brush, float distance)
		{
			float lengthB = Math.Abs(distance);

			foreach(Mark mark in marks)
			{
				if(mark.Line.Level != 0)
					continue;
				
				PointF tangent = mark.Tangent;				
				// A negative distance flips the tangent, which places labels on the other side at
				// the absolute distance.
				if(distance < 0)
				{
					tangent.X = -tangent.X;
					tangent.Y = -tangent.Y;
				}
				
				string s = NumberToString(mark.Line.Value, mark.Line.RoundingGrid);
				
				DrawGraduationText(graphics, s, font, brush, mark.Position, tangent, lengthB);
			}
		}



		public virtual void Draw(Graphics graphics, PointF p1, PointF p2,
			IntervalBijection mapping, IEnumerable<GraduationLine> graduation, bool drawTicks, bool ticksLeft, bool drawPath)
		{
			ScalePaintResources res = new ScalePaintResources(graphics, attr);

			try
			{
				double xDist = p2.X - p1.X;
				double yDist = p2.Y - p1.Y;
				double pathLen_px = Math.Sqrt(xDist * xDist + yDist * yDist);
				double pathCoef_px = pathLen_px / (mapping.DomainA.Last - mapping.DomainA.First);
				double pathOffset_px = -mapping.DomainA.First * pathCoef_px;


				PointF tangent = new PointF((float)(xDist / pathLen_px), (float)(yDist / pathLen_px));

				foreach(GraduationLine tick in graduation)
				{
					double tickPos = mapping.MapBToA(tick.Value) * pathCoef_px + pathOffset_px;
					if(!AuxMath.IsFinite(tickPos))
						continue;


					PointF position = new PointF(
						(float)(p1.X + tangent.X * tickPos),
						(float)(p1.Y + tangent.Y * tickPos));

					if(!AuxMath.AreFinite(position.X, position.Y))
						continue;

					PointF lineTangent = tangent;
					if(ticksLeft)
					{
						lineTangent.X = -lineTangent.X;
						lineTangent.Y = -lineTangent.Y;
					}

					// With drawTicks false, the length is 0, so labels still appear but sit right
					// at the path. Levels beyond MarkLengths_mm also get length 0 and no tick.
					float lineLength = drawTicks ? res.GetMarkLength(tick.Level) : 0;
					if(lineLength > 0)
						DrawGraduationLine(graphics, res.GetMarkPen(tick.Level), position, lineTangent, lineLength);

					if(tick.Level == 0 && res.GetFont() != null)
					{
						string s = NumberToString(tick.Value, tick.RoundingGrid);
						DrawGraduationText(graphics, s, res.GetFont(), res.GetBrush(), position, lineTangent, lineLength);
					}
				}

				if(drawPath)
					DrawPath(graphics, res.GetPathPen(), new PointF[] { p1, p2 });
			}
			finally
			{
				res.Dispose();
			}
		}


		public virtual void Draw(Graphics graphics, LinearizedParametricCurve crv, 
			IEnumerable<GraduationLine> graduation, bool ticksLeft)
		{
			ScalePaintResources res = new ScalePaintResources(graphics, attr);

			try
			{

				foreach(GraduationLine tick in graduation)
				{
					PointF pos, tangent;
					crv.GetPointAndTangent(tick.Value, out pos, out tangent);

					if(!AuxMath.AreFinite(pos.X, pos.Y, tangent.X, tangent.Y))
						continue;

					if(ticksLeft)
					{
						tangent.X = -tangent.X;
						tangent.Y = -tangent.Y;
					}

					// Unlike the straight overload, this one draws a label only when its level has
					// a positive tick length.
					float length = res.GetMarkLength(tick.Level);
					if(length > 0)
					{
						DrawGraduationLine(graphics, res.GetMarkPen(tick.Level), pos, tangent, length);

						if(tick.Level == 0 && res.GetFont() != null)
						{
							string s = NumberToString(tick.Value, tick.RoundingGrid);
							DrawGraduationText(graphics, s, res.GetFont(), res.GetBrush(), pos, tangent, length);
						}
					}
				}

				DrawPath(graphics, res.GetPathPen(), crv.GetPoints());
			}
			finally
			{
				res.Dispose();
			}
		}

		protected virtual string NumberToString(double x, double resolution)
		{
			// Rounds the resolution down to a power of ten; the 1.01 factor keeps an exact power
			// such as 0.1 from dropping to 0.01 through log rounding. For example, resolution 0.25
			// gives log10(0.2525) = -0.598, floored to -1, so 1.2345 is shown as 1.2 in the
			// current culture.
			resolution = Math.Pow(10, Math.Floor(Math.Log10(resolution * 1.01)));
			x = Math.Round(x / resolution) * resolution;
			return x.ToString();
		}

		protected virtual void DrawPath(Graphics graphics, Pen pen, PointF[] path)
		{
			// Skips segments with a non-finite endpoint, which breaks the line there; fewer than
			// two points draw nothing.
			for(int n = 1; n < path.Length; n++)
			{
				if(AuxMath.AreFinite(path[n - 1].X, path[n - 1].Y, path[n].X, path[n].Y))
				{
					graphics.DrawLine(pen, path[n - 1].X, path[n - 1].Y, path[n].X, path[n].Y);
				}
			}
		}

		protected virtual void DrawGraduationText(Graphics graphics, string s, Font font, Brush fontBrush,
			PointF position, PointF tangent, float distance)
		{
			SizeF ssize = Solrilor.Utils.PageText.MeasureText(graphics, s, font);
			float h = ssize.Height;
			float w = ssize.Width;

			// The label anchor lies distance + h/3 along the left normal (-tangent.Y, tangent.X),
			// just beyond the end of the tick.
			float l = distance + h / 3;
			float x = position.X - l * tangent.Y;
			float y = position.Y + l * tangent.X;

			// On a mostly horizontal path the text is centred horizontally. Otherwise its right
			// edge touches the anchor when the normal points left, and its left edge touches it in
			// all other cases. For example, tangent (1, 0) gives normal (0, 1), which points down
			// on screen, so the label is centred below the tick.
			if(Math.Abs(tangent.Y) < 0.5f)
				x -= w / 2;
			else if(tangent.Y >= 0)
				x -= w;

			// Vertically the same logic applies: the text is centred on a mostly vertical path,
			// its bottom edge sits at the anchor when the normal points up (tangent.X < 0), and
			// its top edge sits there otherwise.
			if(Math.Abs(tangent.X) < 0.5f)
				y -= h / 2;
			else if(tangent.X < 0)
				y -= h;

			Solrilor.Utils.PageText.DrawText(graphics, s, font, fontBrush, x, y);
		}

		protected virtual void DrawGraduationLine(Graphics graphics, Pen pen, PointF position, PointF tangent, float length)
		{
			// The end point is the position plus length times the left normal; for tangent (1, 0)
			// the tick runs from (x, y) to (x, y + length).
			graphics.DrawLine(pen,
				position.X,
				position.Y,
				position.X - tangent.Y * length,
				position.Y + tangent.X * length);
		}

		public class ScalePaintAttributes
		{
			public ScalePaintAttributes()
			{
				pathPen = new PenDescription(Color.Black, 0.1f);
				markPens = new PenDescription[] {
					new PenDescription(Color.Black, 0.1f),
					new PenDescription(Color.Black, 0.1f),
					new PenDescription(Color.Black, 0.1f)  };

				// Defaults cover levels 0 to 2, with the longest mark for major lines; deeper
				// levels get length 0 and therefore no tick.
				markLengths_mm = new float[] { 6, 4, 2.5f };

				font = new FontDescription("Arial", 10, FontStyle.Regular);
				textColor = Color.Black;
			}

			public void SetColor(Color color)
			{
				// Requires markPens to be non-null; the font description is left unchanged.
				pathPen.Color = color;
				for(int n = 0; n < markPens.Length; n++)
				{
					this.markPens[n].Color = color;
				}
				this.textColor = color;
			}

			/// <summary>
			/// Describes additional drawing of the scale path before ticks are drawn.
			/// </summary>
			public PenDescription      PathPen      { get { return pathPen; }      set { pathPen = value; } }
			PenDescription pathPen;

			/// <summary>
			/// Describes only ticks, no text.
			/// </summary>
			public PenDescription[] MarkPens        { get { return markPens; }        set { markPens = value; } }
			PenDescription[] markPens;

			/// <summary>
			/// Describes only ticks, no text.
			/// </summary>
			public float[]      MarkLengths_mm     { get { return markLengths_mm; }     set { markLengths_mm = value; } }
			float[] markLengths_mm;

			/// <summary>
			/// Drawing additional text on the scale ticks, main division only.
			/// </summary>
			public FontDescription     Font         { get { return font; }         set { font = value; } }
			FontDescription font;

			public Color	TextColor { get { return textColor; } set { textColor = value; } }
			Color textColor;

	
			/// <summary>
			/// Gets default tick lengths for a given graphics context.
			/// </summary>
			/// <param name="graphics"></param>
			/// <param name="index">Index of tick length.</param>
			/// <returns>Length of the tick with the given index. If no length is given, returns 0.</returns>
			public float GetMarkLength(Graphics graphics, int index)
			{
				if(markLengths_mm == null)
					return 0;

				if(index >= markLengths_mm.Length)
					return 0;

				return markLengths_mm[index];
			}

			/// <summary>
			/// Gets the pen of the tick with the given index.
			/// </summary>
			/// <param name="index">Index of tick pen.</param>
			/// <returns>Tick pen with the given index. If the index is beyond the 
			/// existing pens, returns the last pen.</returns>
			public PenDescription GetMarkPen(int index)
			{
				if(markPens == null)
					return pathPen;

				// Levels beyond the array reuse the last pen, so with three pens level 5 gets pen
				// 2.
				if(index >= markPens.Length)
					index = markPens.Length - 1;
				if(index >= markPens.Length)
					return pathPen;

				return markPens[index];
			}
		}

		public class ScalePaintResources : IDisposable
		{
			/// <summary>
			/// MarkPens and MarkLengths_mm must be non-null here, because their lengths are read
			/// without checks. Everything created here has to be released through Dispose.
			/// </summary>
			public ScalePaintResources(Graphics graphics, ScalePaintAttributes attr)
			{
				pathPen = attr.PathPen.CreatePen(graphics);

				markPens = new Pen[attr.MarkPens.Length];
				for(int n = 0; n < markPens.Length; n++)
				{
					markPens[n] = attr.MarkPens[n].CreatePen(graphics);
				}

				brush = new SolidBrush(attr.TextColor);

				font = attr.Font.CreateFont();

				markLengths_px = new float[attr.MarkLengths_mm.Length];
				for(int n = 0; n < markLengths_px.Length; n++)
				{
					markLengths_px[n] = attr.MarkLengths_mm[n];
				}
			}

			public Pen GetPathPen()
			{
				return pathPen;
			}

			public float GetMarkLength(int index)
			{
				if(markLengths_px == null)
					return 0f;

				if(index >= markLengths_px.Length)
					return 0f;

				return markLengths_px[index];
			}

			public Pen GetMarkPen(int index)
			{
				if(markPens == null)
					return pathPen;

				if(index >= markPens.Length)
					index = markPens.Length - 1;
				if(index >= markPens.Length)
					return pathPen;

				return markPens[index];
			}

			public Font GetFont()
			{
				return font;
			}

			public Brush GetBrush()
			{
				return brush;
			}

			public void Dispose()
			{
				// Each reference is set to null after disposal, so a second Dispose call disposes
				// nothing twice.
				if(pathPen != null)
				{
					pathPen.Dispose();
					pathPen = null;
				}

				for(int n = 0; n < markPens.Length; n++)
				{
					if(markPens[n] != null)
					{
						markPens[n].Dispose();
						markPens[n] = null;
					}
				}

				if(brush != null)
				{
					brush.Dispose();
					brush = null;
				}

				if(font != null)
				{
					font.Dispose();
					font = null;
				}
			}

			private Pen pathPen;
			private Pen[] markPens;
			private Brush brush;
			private Font font;
			private float[] markLengths_px;
		}
	}
}
