/*
 * Builds a two-dimensional chart from a Layout grid holding a title, x and y scalings, two
 * Cartesian axes, a background grid, a legend and any number of curves. SetupDrawing creates these
 * in a fixed order: domains first, then the scalings that share them, then the visible elements
 * built on the scalings, and last the legend placement. On each layout recalculation,
 * Layout_OnRecalculateLayoutEvent measures the title, axes and legend to set the layout's split
 * positions. Curves added without a colour get the least used entry of a shared static palette.
 * Auto-scaling sets an axis domain from the ranges of all visible Cartesian elements.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Layout;
using Solrilor.Graph.Misc;
using Solrilor.Graph.Mappings;
using Solrilor.Graph.Scales;
using ContentAlignment = System.Drawing.ContentAlignment;
using Solrilor.Utils;


namespace Solrilor.Graph.MainDrawings
{
	/// <summary>
	/// Summary description for Plot2D.
	/// </summary>
	public class Plot2D : Drawing
	{
		#region Attributes

		/// <summary>
		/// Selects which range AutoScaleImpl and ScanAutoScaleMinMax read from each element.
		/// </summary>
		protected enum Axis
		{
			X = 0,
			Y = 1
		}

		protected XScaling xScaling;
		protected YScaling yScaling;
		protected CartesianAxis xAxis;
		protected CartesianAxis yAxis;
		protected CartesianGrid grid;
		protected Legend legend;
		protected BoxLabel title;
		protected Layout.Layout layout;
		/// <summary>
		/// Each holder is handed to its scaling at setup, so the axis range lives in one shared
		/// object per axis.
		/// </summary>
		protected ValueHolder<Interval<double>> xAxisDomain;
		protected ValueHolder<Interval<double>> yAxisDomain;
		/// <summary>
		/// Zero means the size is measured on every layout pass; any other value is used as is.
		/// </summary>
		protected float xAxisHeight;
		protected float yAxisWidth;
		protected Plot2DLegendPlacement legendPlacement;

		/// <summary>
		/// Shared by every Plot2D instance and built on first use by GetColorForNewTrace.
		/// </summary>
		protected static List<Color> traceColourList;

		#endregion


		#region Construtors
		public Plot2D()
		{
			SetupDrawing();
		}

		/// <summary>
		/// SetupDrawing runs first because Title and the axes refer to objects it creates.
		/// </summary>
		public Plot2D(string title, string xAxisLabel, string yAxisLabel)
		{
			SetupDrawing();
			this.Title = title;
			this.XAxis.Label = xAxisLabel;
			this.YAxis.Label = yAxisLabel;
		}

		public Plot2D(string title, double xMin, double xMax, string xAxisLabel, double yMin, double yMax, string yAxisLabel)
		{
			SetupDrawing();
			this.Title = title;
			this.XAxis.Label = xAxisLabel;
			this.XAxis.SetDomain(xMin, xMax);
			this.YAxis.Label = yAxisLabel;
			this.YAxis.SetDomain(yMin, yMax);
		}
		#endregion


		#region Properties
		public ValueHolder<Interval<double>> XAxisDomainValueHolder
		{
			get { return xAxisDomain; }
			set
			{
				xAxisDomain = value;
				// Also points the x axis scaling at the new holder, so the field and the scaling
				// read the same domain.
				this.xAxis.AxisScaling.DomainValueHolder = value;
			}
		}
       
		public ValueHolder<Interval<double>> YAxisDomainValueHolder
		{
			get { return yAxisDomain; }
			set
			{
				yAxisDomain = value;
				this.yAxis.AxisScaling.DomainValueHolder = value;
			}
		}

		public CartesianAxis XAxis
		{
			get { return xAxis; }
			set { xAxis = value; }
		}

		public CartesianAxis YAxis
		{
			get { return yAxis; }
			set { yAxis = value; }
		}

		public CartesianGrid Grid
		{
			get { return grid; }
			set { grid = value; }
		}

		public string Title
		{
			get { return title.Text; }
			set { title.Text = value; }
		}

		public string TitleFontFamilyName
		{
			get { return title.LabelFontFamilyName; }
			set { title.LabelFontFamilyName = value; }
		}

		public float TitleFontEmSize
		{
			get { return title.LabelFontEmSize; }
			set { title.LabelFontEmSize = value; }
		}

		public FontStyle TitleFontStyle
		{
			get { return title.LabelFontStyle; }
			set { title.LabelFontStyle = value; }
		}

		public Color TitleTextColor
		{
			get { return title.LabelTextColor; }
			set { title.LabelTextColor = value; }
		}


		public float XAxisHeight
		{
			get { return xAxisHeight; }
			set { xAxisHeight = value; }
		}

		public float YAxisWidth
		{
			get { return yAxisWidth; }
			set { yAxisWidth = value; }
		}
        
		public Plot2DLegendPlacement LegendPlacement
		{
			get { return legendPlacement; }
			set
			{
				legendPlacement = value;
				// Re-places and restyles the legend at once.
				this.PlaceLegend(this.legendPlacement);
			}
		}
		#endregion



		#region Methods

		/// <summary>
		/// Binds the curve to both axis scalings and assigns a palette colour only when it has
		/// none. The curve goes into the same layout cell as the grid.
		/// </summary>
		public void AddCurve(AbstractCurve w)
		{
			w.XAxis = this.xAxis.AxisScaling;
			w.YAxis = this.yAxis.AxisScaling;
			if (w.Color.IsEmpty)
			{
				w.Color = GetColorForNewTrace();
			}
			this.layout.Add(w, 1, 1);
		}


		/// <summary>
		/// Curves are removed from the inner layout, and one not held there is left alone; every
		/// other element goes to the base container.
		/// </summary>
		public override void Remove(DrawingElement element)
		{
			if (element is AbstractCurve)
			{
				if (this.layout.Contains(element))
				{
					this.layout.Remove(element);
				}
			}
			else
			{
				base.Remove(element);
			}
		}


		public void AutoScaleX()
		{
			this.AutoScaleImpl(Axis.X, false, 1.02);
		}

		public void AutoScaleY()
		{
			this.AutoScaleImpl(Axis.Y, false, 1.02);
		}

		public void AutoScale()
		{
			this.AutoScaleX();
			this.AutoScaleY();
		}

		/// <summary>
		/// Zero axis sizes leave both to be measured in Layout_OnRecalculateLayoutEvent; the legend
		/// defaults to the x axis row.
		/// </summary>
		protected override void InitializeAttributes()
		{
			base.InitializeAttributes();
			this.xAxisHeight = 0;
			this.yAxisWidth = 0;
			this.legendPlacement = Plot2DLegendPlacement.XAxis;
		}


		protected virtual void SetupDrawing()
		{
			// Both domains start at -1 to 1 until they are set or auto-scaled.
			this.xAxisDomain = new ValueHolder<Interval<double>>(new Interval<double>(-1.0, 1.0));
			this.yAxisDomain = new ValueHolder<Interval<double>>(new Interval<double>(-1.0, 1.0));

			this.layout = new Layout.Layout(3, 4);
			this.layout.RecalculateLayoutEvent += Layout_OnRecalculateLayoutEvent;
			this.layout.SetMargin(1.0f);

			Add(this.layout);

			this.xScaling = new XScaling(new LinearMapping(0.0, 1.0, 0.0, 1.0), xAxisDomain, "");
			this.layout.Add(this.xScaling, 0, 2, 1, 1);
			this.yScaling = new YScaling(new LinearMapping(0.0, 1.0, 0.0, 1.0), yAxisDomain);
			this.layout.Add(this.yScaling, 1, 1, 0, 2);

			// The scalings must already exist because the axes are built from them, and every line
			// below uses objects this call creates.
			this.CreateVisibleElements();
			this.yAxis.LabelAlignment = ContentAlignment.MiddleLeft;
			this.title.Alignment = ContentAlignment.TopCenter;
			this.title.SetPaddingY(1.0f);

			this.title.LabelFontFamilyName = "Arial";
			this.title.LabelFontEmSize = 14.0f;
			this.title.LabelFontStyle = FontStyle.Regular;

			this.grid.ShowMarks = true;
			this.grid.MarkMaxLevel = 1;
			this.grid.ShowGrid = true;
			this.grid.GridMaxLevel = 0;
			this.grid.GridColors[0] = Color.LightGray;
			this.grid.GridColors[1] = Color.WhiteSmoke;
			this.grid.ShowBorder = true;
			this.grid.BorderColor = Color.Black;
			this.grid.FillBackground = true;
			this.grid.BackgroundColor = Color.White;

			this.layout.Add(this.title, 0, 1);
			this.layout.Add(this.grid, 1, 1, 1, 1);
            this.layout.Add(this.xAxis, 2, 2, 0, 3);
			this.layout.Add(this.yAxis, 0, 2, 0, 0);

			// Entries are collected on demand, so curves added or removed later appear without
			// touching the legend.
			this.legend.GetEntriesEvent += Legend_OnGetEntriesEvent;
            this.PlaceLegend(this.legendPlacement);
		}

		
		
		protected void Legend_OnGetEntriesEvent(object sender, GetEntriesEventArgs e)
		{
			DrawingElement[] atoms = this.GetObjectsOfType<AbstractCurve>();
			e.Entries.AddRange(atoms);
		}

		
		/// <summary>
		/// Use this method to create all visible elements (like axes, grids)
		/// </summary>
		protected virtual void CreateVisibleElements()
		{
			// Overrides must assign all five fields, since SetupDrawing uses each of them right
			// after this call.
			this.XAxis = new CartesianAxis(CartesianAxis.ScaleSide.Bottom, this.xScaling, this);
			this.YAxis = new CartesianAxis(CartesianAxis.ScaleSide.Left, this.yScaling, this);
			this.grid = new CartesianGrid(XAxis, YAxis, null);
			this.legend = new Legend();
			this.title = new BoxLabel();
		}

        /// <summary>
        /// Sets four padded strips around the plot area: title height on top, x axis height at the
        /// bottom, y axis width on the left and a right strip. It then writes the split positions.
        /// </summary>
        protected virtual void Layout_OnRecalculateLayoutEvent(object sender, Layout.Layout.RecalculateEventArgs e)
		{
			float paddingVertical = e.layout.PaddingBottom + e.layout.PaddingTop;
			float paddingHorizontal = e.layout.PaddingLeft + e.layout.PaddingRight;

			SizeF size1 = title.PreferredSize(e.ctx);
			// An empty title takes no height, whatever it measures.
			if ((float.IsNaN(size1.Height)) || (this.title.Text == ""))
			{
				size1.Height = 0f;
			}
			float yLayout1 = size1.Height;



			float yLayout2, xLayout1, xLayout2;
			if (this.xAxisHeight == 0)
			{
				SizeF size2 = xAxis.PreferredSize(e.ctx);
				if (float.IsNaN(size2.Height))
				{
					size2.Height = 12.0f;
				}
				yLayout2 = size2.Height;
			}
			else
			{
				yLayout2 = this.xAxisHeight;
			}


			if (this.yAxisWidth == 0)
			{
				SizeF size2 = yAxis.PreferredSize(e.ctx);
				if (float.IsNaN(size2.Width))
				{
					size2.Width = 20;
				}
				// Rounds up to a multiple of 5: 23 becomes 25 and 25 stays 25.
				xLayout1 = (float)(Math.Ceiling(size2.Width / 5.0f) * 5.0f);
			}
			else
			{
				xLayout1 = this.yAxisWidth;
			}


			// Right strip width, used unless the legend is placed on the right.
			xLayout2 = 3;

			SizeF sizeLegend = this.legend.PreferredSize(e.ctx);
			switch (legendPlacement)
			{
				case Plot2DLegendPlacement.TitleBar:
					if (yLayout1 < sizeLegend.Height)
					{
						yLayout1 = sizeLegend.Height;
					}
					break;
				case Plot2DLegendPlacement.Right:
					xLayout2 = sizeLegend.Width;
					break;
				case Plot2DLegendPlacement.XAxis:
					if (this.xAxisHeight == 0)
					{
						// The legend shares this row with the axis label. When the axis height is
						// measured and the legend is taller, the label height is swapped for the
						// legend height: axis 30, label 12 and legend 18 give 36.
						using (Font fnt = new Font(xAxis.LabelFontFamilyName, xAxis.LabelFontEmSize, xAxis.LabelFontStyle))
						{
							float axisHeight = e.ctx.graphics.MeasureText(xAxis.Label, fnt).Height;
							if (sizeLegend.Height > axisHeight)
							{
								yLayout2 = yLayout2 - axisHeight + sizeLegend.Height;
							}
						}
					}
					break;
				default:
					break;
			}


			// Top and bottom padding of 1 each turn a title height of 20 into 22.
			yLayout1 = yLayout1 + paddingVertical;
			yLayout2 = yLayout2 + paddingVertical;
			xLayout1 = xLayout1 + paddingHorizontal;
			xLayout2 = xLayout2 + paddingHorizontal;


			e.layout.XPosLay[0] = xLayout1;
			// Width 400 with strips 27 and 5 gives splits at 27, 395 and 400.
			e.layout.XPosLay[1] = e.bounds.Width - xLayout2;
			e.layout.XPosLay[2] = e.bounds.Width;
			e.layout.YPosLay[0] = yLayout1;
			e.layout.YPosLay[1] = e.bounds.Height - yLayout2;
		}



		/// <summary>
		/// Detaching first keeps the legend from being added twice. The default alignments are then
		/// restored before a case overrides them, and with None the legend stays detached.
		/// </summary>
		protected void PlaceLegend(Plot2DLegendPlacement p)
		{
			if (legend.Container != null)
			{
				legend.Container.Remove(legend);
			}
			title.Alignment = ContentAlignment.TopCenter;
			xAxis.LabelAlignment = ContentAlignment.MiddleCenter;

			switch (p)
			{
				case Plot2DLegendPlacement.Overlay:
					this.layout.Add(legend, 1, 1);
					legend.Alignment = ContentAlignment.TopRight;
					legend.Columns = 1;
					legend.SetMargin(4.0f);
					legend.ShowBorder = true;
					legend.SetPadding(1.0f, 1.0f);
					break;
				case Plot2DLegendPlacement.Right:
					this.layout.Add(legend, 1, 2);
					legend.Alignment = ContentAlignment.MiddleRight;
					legend.Columns = 1;
					legend.SetMargin(0.0f);
					legend.MarginLeft = 1.0f;
					legend.ShowBorder = false;
					legend.SetPadding(1.0f, 1.0f);
					break;
				case Plot2DLegendPlacement.TitleBar:
					this.layout.Add(legend, 0, 1);
					title.Alignment = ContentAlignment.MiddleLeft;
					legend.Alignment = ContentAlignment.BottomRight;
					legend.Columns = 99;
					legend.SetMargin(0.0f);
					legend.MarginBottom = 1.0f;
					legend.ShowBorder = false;
					legend.SetPadding(0.0f);
					break;
				case Plot2DLegendPlacement.XAxis:
					this.layout.Add(this.legend, 2, 1);
					xAxis.LabelAlignment = ContentAlignment.TopLeft;
					legend.Alignment = ContentAlignment.BottomRight;
					legend.Columns = 99;
					legend.SetMargin(0.0f);
					legend.MarginTop = 1.0f;
					legend.ShowBorder = false;
					legend.SetPadding(0.0f);
					break;
				case Plot2DLegendPlacement.None:
					break;
				default:
					break;
			}
		}


		/// <summary>
		/// Nothing changes when no visible element reports a range, since min stays at +infinity,
		/// or when min equals max.
		/// </summary>
		protected virtual void AutoScaleImpl(Axis axis, bool round, double enlarge)
		{
			double minval, maxval;
			this.ScanAutoScaleMinMax(axis, out minval, out maxval);
			CartesianAxis drawedAxis = (axis == Axis.X) ? this.XAxis : this.YAxis;

			if (maxval > minval)
			{
				if (round)
				{


					double steplen = AuxMath.SelectFromSeries((maxval - minval) * 0.05,
							new double[] { 1, 2, 5, 10 }, AuxMath.RoundingMode.Nearest);

					// The 0.01 tolerance keeps a value just past a step boundary on that boundary:
					// with step 5, min 5.02 gives floor(1.014) times 5 = 5 and max 97 gives
					// ceil(19.39) times 5 = 100.
					minval = Math.Floor((minval / steplen) + 0.01) * steplen;
					maxval = Math.Ceiling((maxval / steplen) - 0.01) * steplen;
				}
				drawedAxis.SetDomain(minval, maxval);
				// The axis first gets the exact range, then its scaling domain is replaced by the
				// mapping stretched by the enlarge factor.
				drawedAxis.AxisScaling.SetDomain(drawedAxis.AxisScaling.Mapping.Stretch(enlarge));
			}
		}

		protected void ScanAutoScaleMinMax(Axis axis, out double min, out double max)
		{
			// Any real range replaces these seeds; if no element qualifies they are returned as
			// they are.
			min = Double.PositiveInfinity;
			max = Double.NegativeInfinity;

			CartesianDrawingElement[] atomArr = this.GetObjectsOfType<CartesianDrawingElement>();

			foreach (CartesianDrawingElement atom in atomArr)
			{
				if (atom != null)
				{
					if (atom.Visible)
					{
						double atomMin, atomMax;

						if (axis == Axis.X)
						{
							atom.GetXRange(out atomMin, out atomMax);
						}
						else
						{
							atom.GetYRange(out atomMin, out atomMax);
						}

						if (atomMin < min)
						{
							min = atomMin;
						}
						if (atomMax > max)
						{
							max = atomMax;
						}
					}
				}
			}
		}

		/// <summary>
		/// 34 fixed entries; their order decides which colour wins a tie.
		/// </summary>
		protected static void InitTraceColourList()
		{
			traceColourList = new List<Color>();
			traceColourList.Add(Color.FromArgb(0, 0, 255));
			traceColourList.Add(Color.FromArgb(0, 204, 51));
			traceColourList.Add(Color.FromArgb(255, 0, 0));
			traceColourList.Add(Color.FromArgb(255, 200, 0));
			traceColourList.Add(Color.FromArgb(255, 0, 210));
			traceColourList.Add(Color.FromArgb(168, 0, 239));
			traceColourList.Add(Color.FromArgb(0, 204, 255));
			traceColourList.Add(Color.FromArgb(204, 153, 0));
			traceColourList.Add(Color.FromArgb(255, 153, 204));
			traceColourList.Add(Color.FromArgb(204, 153, 255));
			traceColourList.Add(Color.FromArgb(164, 204, 0));
			traceColourList.Add(Color.FromArgb(255, 128, 64));
			traceColourList.Add(Color.FromArgb(0, 153, 0));
			traceColourList.Add(Color.FromArgb(0, 153, 153));
			traceColourList.Add(Color.FromArgb(0, 153, 255));
			traceColourList.Add(Color.FromArgb(0, 204, 0));
			traceColourList.Add(Color.FromArgb(0, 204, 153));
			traceColourList.Add(Color.FromArgb(0, 255, 0));
			traceColourList.Add(Color.FromArgb(0, 255, 153));
			traceColourList.Add(Color.FromArgb(0, 255, 255));
			traceColourList.Add(Color.FromArgb(153, 153, 0));
			traceColourList.Add(Color.FromArgb(153, 153, 153));
			traceColourList.Add(Color.FromArgb(153, 153, 255));
			traceColourList.Add(Color.FromArgb(153, 204, 0));
			traceColourList.Add(Color.FromArgb(153, 204, 153));
			traceColourList.Add(Color.FromArgb(153, 204, 255));
			traceColourList.Add(Color.FromArgb(153, 255, 0));
			traceColourList.Add(Color.FromArgb(153, 255, 153));
			traceColourList.Add(Color.FromArgb(153, 255, 255));
			traceColourList.Add(Color.FromArgb(255, 0, 153));
			traceColourList.Add(Color.FromArgb(255, 153, 153));
			traceColourList.Add(Color.FromArgb(255, 153, 255));
			traceColourList.Add(Color.FromArgb(255, 204, 0));
			traceColourList.Add(Color.FromArgb(255, 204, 153));
		}



		protected Color GetColorForNewTrace()
		{
			int minCount = Int32.MaxValue;
			Color minCountColour = Color.Empty;

			if (traceColourList == null)
			{
				InitTraceColourList();
			}

			// Keeps the entry used by the fewest curves. The strict comparison keeps the earliest
			// entry on ties, so the first curve gets the first palette colour.
			foreach (Color col in traceColourList)
			{
				int colCound = ColourCountExistingTraces(col);
				if (colCound < minCount)
				{
					minCount = colCound; minCountColour = col;
				}
			}
			return minCountColour;
		}




		/// <summary>
		/// A curve counts as a use when its colour is within 0.01 of the given colour by
		/// ColourDistance, so near matches count too.
		/// </summary>
		protected int ColourCountExistingTraces(Color color)
		{
			int count = 0;
			foreach (AbstractCurve w in this.GetObjectsOfType<AbstractCurve>())
			{
				float distance = ColourDistance(color, w.Color);
				if (distance < 0.01)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Weighted RGB distance whose red and blue weights depend on the mean red. Dividing by 3
		/// times 255 gives 0 for identical colours and about 0.9998 for black against white.
		/// </summary>
		protected float ColourDistance(Color c1, Color c2)
		{
			float rmean;
			float r, g, b;

			// Integer division: R values 0 and 255 give 127, not 127.5.
			rmean = (c1.R + c2.R) / 2;
			r = c1.R - c2.R;
			g = c1.G - c2.G;
			b = c1.B - c2.B;
			return (float)(Math.Sqrt((((512 + rmean) * r * r) / 256) + 4 * g * g + (((767 - rmean) * b * b) / 256)) / (3 * 255));
		}
		#endregion 
	} 
}
