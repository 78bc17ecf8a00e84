#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using Solrilor.Utils;
using Solrilor.Graph.Misc;

#endregion

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// abstrakte Basisklasse für Kurven, die in einem kartesischen Koordinatensystem gezeichnet <br/>
    /// werden. Z.B. XY-Kurven, Yt-Kurven.
    /// </summary>
    public abstract class AbstractCurve : CartesianDrawingElement
    {
		#region Thickness enumeration
		/// <summary>
		/// Printer line widths, mapped by ConvertLineThickness: thin 0.25, normal 0.5, thick 1.0.
		/// </summary>
		public enum Thickness { thin, normal, thick }
		#endregion
		/// <summary>Farbe der Kurve.</summary>
        protected Color color;
        
		/// <summary>Linienbreite.</summary>
		protected float lineWidth;
		
		/// <summary>Linienmuster.</summary>
		protected float[] linePattern;
		
		/// <summary>Punktmarkierung.</summary>
		protected PointMarker pointMarker;
		protected AbstractPointMarker customPointMarker;
		
		/// <summary>Größe einer Punktmarkierung.</summary>
		protected float pointMarkerSize;
		
		/// <summary>Zeichnet die Linie.</summary>
		protected bool showLine;
		
		/// <summary>Zeichnet Punktmarkierungen.</summary>
		protected bool showMarks;

		/// <summary>
		/// Teile (gekappte Liniensegmente) der Kurve.
		/// </summary>
		public List<CurveDrawingPart> DrawingParts;

		/// <summary>
		/// Farbe der Kurve.
		/// </summary>
		public virtual Color Color 
		{
			get { return color; }
			set 
			{
				if ( color != value )
				{
					color = value;
					NeedsRedraw();
				}
			}
		}

		/// <summary>
		/// Linienzug darstellen.
		/// </summary>
		public bool ShowLine
		{
			get { return showLine; }
			set { if (showLine != value) { showLine = value; NeedsRedraw(); } }
		}

		/// <summary>
		/// Punktmarkierung zeigen.
		/// </summary>
		public bool ShowMarks
		{
			get { return showMarks; }
			set { if (showMarks != value) { showMarks = value; NeedsRedraw(); } }
		}
		
		/// <summary>
		/// Linienbreite.
		/// </summary>
		public float LineWidth
		{
			get { return lineWidth; }
			set { if (lineWidth != value) { lineWidth = value; NeedsRedraw(); } }
		}
		
		/// <summary>
		/// Used only for printer output. Screen output uses LineWidth.
		/// </summary>
		private Thickness _LineWidthPrinting = Thickness.thin;
		
		public Thickness LineWidthPrinting
		{
			get { return _LineWidthPrinting; }
			set { if (_LineWidthPrinting != value) { _LineWidthPrinting = value; NeedsRedraw(); } }
		}
		
		private float ConvertLineThickness(Thickness thickness)
		{
			switch (thickness)
			{
				case Thickness.thin:
					return .25f;
				case Thickness.normal:
					return .5f;
				case Thickness.thick:
					return 1.0f;
				default:
					// Reached only for values outside the enum, such as a cast integer.
					return 0.1f;
			}
		}
		
		/// <summary>
		/// Linienmuster.
		/// </summary>
		public float[] LinePattern
		{
			get { return linePattern; }
			// The check compares array references, so assigning the same array again after editing
			// its elements triggers no redraw.
			set { if (linePattern != value) { linePattern = value; NeedsRedraw(); } }
		}

		/// <summary>
		/// Punktmarkierung.
		/// </summary>
		public PointMarker PointMarker
		{
			get { return pointMarker; }
			set { if (pointMarker != value) { pointMarker = value; NeedsRedraw(); } }
		}

		/// <summary>
		/// Größe einer Punktmarkierung.
		/// </summary>
		public float PointMarkerSize
		{
			get { return pointMarkerSize; }
			set { if (pointMarkerSize != value) { pointMarkerSize = value; NeedsRedraw(); } }
		}
		
		public AbstractPointMarker CustomPointMarker
		{
			get { return customPointMarker; }
			// Redraws on every assignment. This marker is used only when PointMarker is Custom.
			set { customPointMarker = value; NeedsRedraw(); }
		}

		/// <summary>
		/// Curves with an empty name, which is the default, never appear in the legend.
		/// </summary>
		public override bool ShowInLegend { get { return Visible && !String.IsNullOrEmpty( name ); } }

		public override string LegendText { get { return name; } }

		public override void DrawLegendSample( DrawingContext c, RectangleF rect )
		{
			float lineLeft = 0.5f;               // xPos of left line point
			float dx       = 0.5f;               // x increment
			// Points spaced 0.5 apart, with a 0.5 margin on each side. Example: width 10 gives (10
			// - 1) / 0.5 = 18 points.
			int   n        = (int)( (rect.Width - 2*lineLeft) / dx );
			if ( n < 2 )
			{
				// At least two points are needed so the sine phase can divide by n - 1 and
				// DrawLines has a line to draw.
				n = 2;  // minimum of the two line points
			}
			float[] x, y;// x, y the points of the sinusoidal line are put here.
			GetWavyLineForSample( rect.Left + lineLeft, dx, n, (rect.Top + rect.Bottom)/2, out x, out y );

			if ( showLine )
			{
				PointF[] p = new PointF[n];
				for ( int i = 0; i < n; i++ )
				{
					p[i] = new PointF( x[i], y[i] );
				}

				// Printer widths apply only to real printing. Snapshots use the screen width.
				using ( Pen pen = GetLinePen( c.IsPrinter && !c.IsSnapshot ) )
				{
					if ( pen != null )
					{
						c.graphics.DrawLines( pen, p );
					}
				}
			}

			if ( showMarks )
			{
				AbstractPointMarker marker = GetPointMarker();
				if ( marker != null )
				{
					// The marker sits on the middle point. With 18 points that is index 9.
					marker.Draw( c.graphics, x[n/2], y[n/2] );
				}
			}
		}

		/// <summary>
		/// liefert eine wellenförmige X(t)-Kurve für einen Legendeneintrag.
		/// </summary>
		/// <param name="n">Anzahl Punkte der Linie.</param>
		/// <param name="lineLeft">X-Position des ersten Punktes der Linie.</param>
		/// <param name="dx">Abstand auf der X-Achse zwischen den Linienpunkten.</param>
		/// <param name="yc">Y-Position des mittleren Punktes der Linie.</param>
		/// <param name="x">das Feld für die x-Werte.</param>
		/// <param name="y">das Feld für die y-Werte.</param>
		protected void GetWavyLineForSample( float lineLeft, float dx, int n, float yc, out float[] x, out float[] y )
		{
			// die Kurve hat die Amplitude 0.5 (fest) und beschreibt eine volle Sinusperiode.
			// Sie beginnt am ersten Punkt (links) auf der Null-Linie und endet am letzten Punkt (rechts) wieder dort.

			float a = 0.5f;
			x = new float[n];
			y = new float[n];
			for ( int i = 0; i < n; i++ )
			{
				x[i] = lineLeft + i * dx;
				// The phase runs from 0 at the first point to 2π at the last, so the wave starts
				// and ends on yc. n = 1 would give 0/0.
				double ph = i / (double)(n - 1) * 2 * System.Math.PI;
				// The amplitude of 0.5 keeps the sample within yc ± 0.5.
				y[i] = yc - (float)(a * System.Math.Sin( ph ));
			}
		}

		/// <summary>
		/// initialisiert das Zeichnungsobjekt.
		/// </summary>
		protected override void InitializeAttributes()
		{
			base.InitializeAttributes();

			color = Color.Empty;
			lineWidth = 0.25f;
			linePattern = null;
			customPointMarker = null;
			showLine = true;
			showMarks = false;
			pointMarker = PointMarker.None;
			pointMarkerSize = 2.0f;
			ZOrder = 50;
		}
		
		/// <returns>Die Punktmarkierung für die Kurve. null bedeutet: keine Punktmarkierung</returns>
		protected virtual AbstractPointMarker GetPointMarker()
		{
			// Built-in kinds create a new marker on each call using the current color and size.
			// Custom returns the shared instance, which may be null.
			switch (pointMarker)
			{
				case PointMarker.None:
					return null;
				case PointMarker.Custom:
					return customPointMarker;
				case PointMarker.Circle:
					return new CircleMarker( Color, pointMarkerSize );
				case PointMarker.Cross:
					return new CrossMarker( Color, pointMarkerSize );
				case PointMarker.Diamond:
					return new DiamondMarker( Color, pointMarkerSize );
				case PointMarker.Pentagon:
					return new PentagonMarker( Color, pointMarkerSize );
				case PointMarker.Plus:
					return new PlusMarker( Color, pointMarkerSize );
				case PointMarker.Square:
					return new SquareMarker( Color, pointMarkerSize );
				case PointMarker.Star:
					return new StarMarker( Color, pointMarkerSize );
				case PointMarker.TriangleDown:
					return new TriangleDownMarker( Color, pointMarkerSize );
				case PointMarker.TriangleLeft:
					return new TriangleLeftMarker( Color, pointMarkerSize );
				case PointMarker.TriangleRight:
					return new TriangleRightMarker( Color, pointMarkerSize );
				case PointMarker.TriangleUp:
					return new TriangleUpMarker( Color, pointMarkerSize );
				case PointMarker.Dot:
					return new DotMarker( Color, pointMarkerSize );
				default:
					return null;
			}
		}

        /// <returns>Stift mit Linienart und -breite</returns>
        protected Pen GetLinePen(bool printer)
        {
			Pen pen;
			// The printer width comes from the Thickness mapping. The screen width is LineWidth as
			// set.
			if (printer)
				pen = new Pen(Color, ConvertLineThickness(LineWidthPrinting));
			else
				pen = new Pen( Color, LineWidth );
			// set the dash pattern if present
			if (linePattern != null)
			{
				AuxPaint.SetPenDashPattern( pen, printer, linePattern );
			}
			return pen;
        }

		/// <summary>
		/// Ressourcen allokieren, die von diesem Objekt gebraucht werden, aber kein Logical Drawing sind.
		/// </summary>
		protected override void AllocateDrawingResources()
		{
			base.AllocateDrawingResources();
		}

		/// <summary>
		/// Ressourcen deallokieren, die von diesem Objekt gebraucht werden, aber kein Logical Drawing sind.
		/// </summary>
		protected override void FreeDrawingResources()
		{
			base.FreeDrawingResources();
		}
		
		/// <summary>zeichnet die Strecken mit den aktuellen Parametern.</summary>
		protected void DrawLines( Graphics g, PointF[] points, bool printer )
		{			
			try
			{
				// A part with fewer than two points draws no line.
				if ( points.Length > 1 )
				{
					using ( Pen pen = GetLinePen( printer ) )
					{
						if ( printer )
						{
							// Bevel joins apply to printer output only.
							pen.LineJoin = LineJoin.Bevel;
						}
		
						GraphicsPath path = new GraphicsPath();
						path.AddLines( points );

						g.DrawPath( pen, path );
						path.Dispose();
					}
				}
			}
			catch ( System.Exception )
			{
				// here we do nothing
				// sometimes it happens, that the GDI+-Chain throws an exception
			}
		}

		/// <summary>
		/// ResetDrawing
		/// Die gekapptenKurventeile werden ungültig, werden aber bei der nächsten Darstellung neu ermittelt.
		/// </summary>
		protected override void OnResetDrawing()
		{
			base.OnResetDrawing();
			// OnDraw draws nothing while DrawingParts is null, so the parts must be rebuilt before
			// the next draw.
			DrawingParts = null;
		}

		/// <summary>
		/// OnDomainChanged
		/// Die gekapptenKurventeile werden ungültig, werden aber bei der nächsten Darstellung neu ermittelt.
		/// </summary>
		protected override void OnScalingDomainChanged( bool xChanged, bool yChanged )
		{
			// A change of the scaling domain makes the clipped coordinates stale, so they are
			// dropped here as well.
			DrawingParts = null;
		}

		protected override void OnDraw( DrawingContext c ) 
		{
			if ( DrawingParts == null )
			{
				return;
			}

			foreach ( CurveDrawingPart part in DrawingParts )
			{
				DrawPart( c.graphics, part, c.IsPrinter && !c.IsSnapshot );
			}
		}

		/// <summary>
		/// zeichnet einen Teil der Kurve.
		/// </summary>
		protected abstract void DrawPart( Graphics g, CurveDrawingPart part, bool printer );
		
		#region private data
		/// <summary>
		/// The empty default keeps unnamed curves out of the legend.
		/// </summary>
		protected string name = "";

		public override string Name { get { return name; } set { name = value; NeedsRedraw(); } }
		#endregion
	}
}
