#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;

#endregion


namespace Solrilor.Graph.Drawing
{
	/// <summary>
	/// liefert von einer Folge von Punkten die Teilstrecken, <br/>
	/// die innerhalb eines bestimmten Bereichs liegen.
	/// </summary>
	public class ClippedLineSegmentBuilder
	{
		/// <summary>
		/// Konstruktor.
		/// </summary>
		/// <param name="clipBounds">Der Bereich, innerhalb dessen Teilstrecken liegen sollen.</param>
		public ClippedLineSegmentBuilder( RectangleF clipBounds )
		{
			// The builder is filled with Add or AddRange and read with Finish. Each part it
			// returns holds only the stretch of the curve that lies inside these bounds.
			this.clipBounds = clipBounds;
			segments = new List<CurveDrawingPart>();
			currSeg = null;
			// NaN means no point has been added yet. CloseSegment checks for it so that it does
			// not produce a single-point part before the first Add.
			xPrev   = Double.NaN;
			yPrev   = Double.NaN;
		}
		
		/// <summary>
		/// fügt einen Punkt der Kurve hinzu. <br/>
		/// Die ermittelten, geclippten Liniensegmente werden der Liste der Segmente angehängt.
		/// </summary>
		/// <param name="x">X-Koordinate des hinzuzufügenden Punktes.</param>
		/// <param name="y">Y-Koordinate des hinzuzufügenden Punktes.</param>
		public void Add(double x, double y)
		{
			// Die Punkte liegen innerhalb oder außerhalb des Darstellungsbereichs.
			// Gibt es einen offenen Streckenzug, wird er entsprechend der Position des hinzugefügten Punktes
			// aktualisiert oder geschlossen.

			double x1 = x;
			// Work on copies so that ClipLine can move the endpoint onto the border while x and y
			// keep the original point. The comparison further down depends on both.
			double y1 = y;
			
			// xPrev and yPrev are passed by ref and may be shifted onto the border. They are reset
			// to the unclipped point at the end of Add.
			ClipResult clip = 
				AuxMath.ClipLine( clipBounds,
				                  ref this.xPrev, ref this.yPrev,
				                  ref x1, ref y1 );
			
			if ( clip != ClipResult.ClipOutside )
			{
				// die Strecke zwischen P(i-1) und P(i) liegt ganz oder teilweise innerhalb.

				// ggf. einen neuen Wegabschnitt anfangen.
				if ( this.currSeg == null )
				{
					currSeg = new List<PointF>();
					// The new part starts at the possibly clipped previous point, so a line coming
					// in from outside starts on the border.
					currSeg.Add( new PointF( (float)xPrev, (float)yPrev ) );
				}
				this.currSeg.Add( new PointF( (float)x1, (float)y1 ) );

				// A moved endpoint means P(i) lies outside. Closing here keeps the next visible
				// stretch from joining this one across the hidden area.
				if ( x1 != x || y1 != y )
				{
					// P(i) ist außerhalb, den Wegabschnitt schließen,
					// da die nachfolgenden Wegabschnitte von P(i) getrennt sein sollen.
					segments.Add( new CurveDrawingPart( CurveDrawingPart.ItemType.LineStretch, currSeg.ToArray() ) );
					this.currSeg = null;
				}
			}
			else
			{
				// P(i-1) UND P(i) außerhalb => keine Strecke
				CloseSegment();
			}
			
			// vorbereiten auf nächsten Punkt
			this.xPrev = x;
			this.yPrev = y;
		}

		/// <summary>
		/// fügt mehrere Punkte der Kurve hinzu. <br/>
		/// Die x- und y-Koordinaten kommen aus parallelen Arrays.
		/// </summary>
		/// <param name="x">X-Koordinaten der hinzuzufügenden Punkte.</param>
		/// <param name="y">Y-Koordinaten der hinzuzufügenden Punkte.</param>
		public void AddRange( double[] x, double[] y )
		{
			// Lengths are checked before any point is added, so a mismatch leaves the builder
			// unchanged.
			if ( x.Length != y.Length )
			{
				throw new ArgumentException( ResZalraNexGraph.DataArraysHaveDifferentLengths );
			}
			
			int n = x.Length;
			for ( int i = 0; i < n; i++ )
			{
				Add( x[i], y[i] );
			}
		}

		/// <summary>
		/// beendet den aktuellen letzten Abschnitt.
		/// </summary>
		/// <returns>Das Ergebnis der Operation.</returns>
		public List<CurveDrawingPart> Finish()
		{
			// Flushes any open part. The returned list is the builder's own list, not a copy, so
			// later Add calls extend it.
			CloseSegment();
			return segments;
		}

		/// <summary>
		/// schließt den aktuellen Liniensegment, <br/>
		/// ggf. wird für den einzelnen Punkt ein Segment mit nur diesem Punkt angehängt.
		/// </summary>
		protected void CloseSegment()
		{
			// A lone inside point with no open part still becomes a one-point part. The bounds
			// test includes the edges.
			if ( currSeg == null 
			     && !Double.IsNaN( xPrev ) && !Double.IsNaN( yPrev )
			     && clipBounds.Left <= xPrev && xPrev <= clipBounds.Right
			     && clipBounds.Top <= yPrev && yPrev <= clipBounds.Bottom )
			{
				// nur ein einzelner Punkt
				currSeg = new List<PointF>();
				currSeg.Add( new PointF( (float)xPrev, (float)yPrev ) );
			}
			
			if ( currSeg != null )
			{
			    segments.Add( new CurveDrawingPart( CurveDrawingPart.ItemType.LineStretch, currSeg.ToArray() ));
				currSeg = null;
			}
		}
		
		#region private data
		/// <summary>Liste der einzelnen Wege des Kurvenlinie.</summary>
		private List<CurveDrawingPart> segments;
		
		/// <summary>am Clippbereich ausgerichtetes Rechteck.</summary>
		private RectangleF clipBounds;

		/// <summary>Liste der Kurvenpunkte jedes der Wege.</summary>
		private List<PointF> currSeg;
		
		/// <summary>Letzter X-Wert, der hinzugefügt wurde.</summary>
		private double xPrev;

		/// <summary>Letzter Y-Wert, der hinzugefügt wurde.</summary>
		private double yPrev;
		#endregion
	}
}
