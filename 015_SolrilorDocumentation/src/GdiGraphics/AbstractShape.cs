/*
 * Base class for shapes that are defined by a list of points and drawn on a design panel. It keeps
 * selection state, colour and line thickness, and lets the user drag single points with the mouse.
 * The mouse calls run in a fixed order: hovering in MouseMove records which point's handle is
 * under the cursor in pointIndex, a left press on that handle sets isDragging, later moves replace
 * that point after it passes the ManipulatePoint hook, and MouseUp clears both and raises
 * PropertyChanged. Visible changes go through Refresh, which raises RedrawNeeded, and subclasses
 * draw in OnDraw. Coordinates stay in the unit taken from the Snapping at construction, and pixel
 * input is converted using its GridDPI.
 */
using Solrilor.Documentation.Design;
using Solrilor.Graph;
using Solrilor.Interfaces.Gdi;
using Solrilor.Utils.GDI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Documentation.GdiGraphics
{

	public abstract class AbstractShape : IShape, IDrawable, ISelectable
	{
		private Unit _unit;
		private Snapping _snapping;
		private DesignPanel _designPanel;
		/// <summary>
		/// Reset to false at the start of every MouseMove.
		/// </summary>
		protected bool hitTest;
		protected bool isDragging;

		public DesignPanel DesignPanel => _designPanel;

		public abstract void OnDraw(GdiDrawingContext context, RectangleF bounds);

		/// <summary>
		/// Index into pointList of the point whose handle is under the cursor, or -1 when there is
		/// none. It picks the cursor and decides which point a drag moves.
		/// </summary>
		protected int pointIndex = -1;
		protected List<UnitPoint> pointList = new List<UnitPoint>();

	    public Unit Unit => _unit;

        public List<UnitPoint> Points
		{
			get
			{
				return pointList;
			}
			set
			{
				pointList = value;
			}
		}

		private bool _isSelected;
		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}

			internal set
			{
				if (_isSelected == value)
				{
					return;
				}

				_isSelected = value;
				Refresh();
			}
		}

		private Color _color = Color.Black;
		public System.Drawing.Color Color
		{
			get
			{
				return _color;
			}
			set
			{
				if (_color == value)
				{
					return;
				}

				_color = value;
				Refresh();
			}
		}

		private bool _isSelectable = true;
		public bool IsSelectable
		{
			get { return _isSelectable; }
			set
			{
				if (_isSelectable == value)
				{
					return;
				}

				_isSelectable = value;
				Refresh();
			}
		}

		private UnitScalar _lineThickness;
		public UnitScalar LineThickness => _lineThickness;

	    public Snapping Snapping => _snapping;

        public event EventHandler PropertyChanged;
		public event EventHandler RedrawNeeded;

		protected void RaisePropertyChangedEvent()
		{
			PropertyChanged?.Invoke(this, EventArgs.Empty);
		}

		protected void RaiseRedrawNeededEvent()
		{
			RedrawNeeded?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// The line thickness is read as being in the snapping's global unit, which also becomes
		/// this shape's Unit for its whole life.
		/// </summary>
		public AbstractShape(DesignPanel panel, float lineThickness, Snapping snapping)
		{
			_designPanel = panel;
			pointList = new List<UnitPoint>();
			_unit = snapping.GlobalUnit;
			_lineThickness = new UnitScalar(lineThickness, _unit);
			_snapping = snapping;
		}

		/// <summary>
		/// Returns true for any left press, but a drag starts only when an earlier MouseMove has
		/// already found a handle under the cursor. Other buttons return false.
		/// </summary>
		public virtual bool MouseDown(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (pointIndex >= 0)
				{
					isDragging = true;
					return true;
				}
				else
				{
					return true;
				}
			}
			else
			{
				return false;
			}
		}

		public virtual void MouseMove(MouseEventArgs e)
		{
			// Pixel coordinates are converted into the shape's unit through the grid DPI, so they
			// can be compared with the points in pointList and stored there.
			float mouseX = UnitScalar.ConvertToUnit(e.X, _snapping.GridDPI, Unit.Pixel, Unit);
			float mouseY = UnitScalar.ConvertToUnit(e.Y, _snapping.GridDPI, Unit.Pixel, Unit);
			hitTest = false;


			if (isDragging)
			{
				// ManipulatePoint gets the index by ref and may change it, so the write below uses
				// whatever index it leaves.
				var p = ManipulatePoint(ref pointIndex, new UnitPoint(mouseX, mouseY, Unit));
				pointList[pointIndex] = p;
				Refresh();
			}
			else
			{
				UnitPoint mouse = new UnitPoint(mouseX, mouseY, Unit);
				pointIndex = MousePointedIndex(Points, mouse);
			}
		}

		public Cursor CurrentCursor
		{
			get
			{
				if (pointIndex >= 0)
				{
					return System.Windows.Forms.Cursors.Cross;
				}
				else
				{
					return System.Windows.Forms.Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Ends any gesture and raises PropertyChanged even when no point moved.
		/// </summary>
		public virtual void MouseUp(MouseEventArgs e)
		{
			pointIndex = -1;
			isDragging = false;
			RaisePropertyChangedEvent();
		}

		public virtual bool ShapeHitTest(Point pixelPointToTest)
		{
			return ShapeHitTest(pixelPointToTest, this.Points);
		}

		/// <summary>
		/// Treats the points as a closed outline: each point joins the next, and the last joins
		/// back to the first, so A, B, C gives AB, BC and CA. A single point gives a segment from
		/// itself to itself, and an empty list returns false.
		/// </summary>
		protected bool ShapeHitTest(Point pixelPointToTest, List<UnitPoint> points)
		{
			for (int i = 0; i < points.Count; i++)
			{
				UnitPoint startPoint, endPoint;
				if (i + 1 < points.Count)
				{
					startPoint = points[i];
					endPoint = points[i + 1];
				}
				else
				{
					startPoint = points[i];
					endPoint = points[0];
				}

				PointF p1 = startPoint.Convert(Unit.Millimetre);
				PointF p2 = endPoint.Convert(Unit.Millimetre);
				UnitPoint clickPoint = new UnitPoint(pixelPointToTest, Unit.Pixel);
				PointF pointClicked = clickPoint.Convert(Snapping.GridDPI, Unit.Millimetre);

				// Both segment ends are in millimetres and the click is converted from pixels
				// using the grid DPI, so the 2 below is a tolerance of 2 millimetres.
				double dist = AuxMath.DistancePointToLine(p1, p2, pointClicked);

				if (dist < 2d)
				{
					return true;
				}
			}
			return false;
		}

		protected virtual UnitPoint ManipulatePoint(ref int pointIndex, UnitPoint source)
		{
			return source;
		}

		/// <summary>
		/// Returns the first point, in list order, whose GetSizeableRect area of size 6 contains
		/// the mouse, so overlapping handles resolve to the lower index. Returns -1 if none match.
		/// </summary>
		private int MousePointedIndex(List<UnitPoint> points, UnitPoint mouseLocation)
		{
			for (int i = 0; i < points.Count; i++)
			{
				UnitPoint point = points[i];
				PointF contr = point.Convert(_snapping.GridDPI, mouseLocation.Unit);

				PointF myLoc = mouseLocation.Convert(_snapping.GridDPI, mouseLocation.Unit);
				if (RenderElements.GetSizeableRect(contr, 6).Contains(myLoc))
				{
					return i;
				}
			}
			return -1;
		}

		public void Refresh()
		{
			RaiseRedrawNeededEvent();
		}
	}
}
