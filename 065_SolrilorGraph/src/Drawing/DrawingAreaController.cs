/*
 * Connects a Windows Forms control to a Drawing. It paints the drawing in the control's Paint
 * event and turns mouse, wheel, key and drag-and-drop input into calls on the element found under
 * the pointer. Pixel positions are first converted to millimetres, scaled by ZoomFactor, and then
 * hit-tested with FindObjectAtPoint. A press on empty area or on a time curve over axis scalings
 * starts a small state machine: a left drag draws a zoom rectangle that is applied on release, a
 * right drag shifts the axis domains, and a right click without movement asks for a popup menu. An
 * element that accepts a press becomes the tracked element and gets all later moves until it lets
 * go, while hover checks are throttled through a timer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Graph.MainDrawings;
using Solrilor.Graph.Misc;
using Solrilor.Graph.Scales;
using Math = System.Math;
using Solrilor.Graph.Mappings;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Subscribes to the control and the drawing in its constructor and removes the same handlers
    /// in Dispose. Dispose does not dispose the control or the drawing.
    /// </summary>
    public class DrawingAreaController : IDisposable
    {
        #region Fields and Properties

        protected Control control;
        private Solrilor.Graph.MainDrawings.Drawing _drawing;
        /// <summary>
        /// Pixel position at which MousePointingAt was last raised. A check at the same pixel does
        /// not raise it again.
        /// </summary>
        private Point _LastMouseMove;
        /// <summary>
        /// Time of the last hover hit-test. A move less than 25 ms after it is deferred to the
        /// timer instead of being tested at once.
        /// </summary>
        private DateTime _LastPointCheck  = DateTime.Now;
		/// <summary>
		/// Forms timer that runs the deferred hover check on the UI thread with the last saved
		/// position. Its interval is reassigned on each deferral.
		/// </summary>
		private Timer _MousePointingCheckHelper = new Timer();
		/// <summary>
		/// Arguments and point saved by the latest deferred move. They are null after the mouse
		/// leaves, which makes a late tick do nothing.
		/// </summary>
		private MouseEventArgs _LastMouseEventArgs;
		private PointF _LastPoint;
		private float _zoomFactor = 1;
	    /// <summary>
	    /// Axis scalings under the mouse-down point, with a copy of each one's mapping at the same
	    /// index. Shifting always starts from these copies. The lists are filled by a press that
	    /// starts axis handling and cleared on mouse up.
	    /// </summary>
	    private List<CartesianAxisScaling> _ManipulatedScalings;
        private List<IntervalBijection> _OriginalScalings;
        /// <summary>
        /// Inactive, Clicked (right button, not yet moved), Shifting or Zooming. Any state other
        /// than Inactive implies the scaling lists were filled by the same press.
        /// </summary>
        private MouseState _MouseState;
        /// <summary>
        /// Drag start and current point, in the millimetres scaled by ZoomFactor that PixelToMm
        /// returns.
        /// </summary>
        private PointF _MouseOriginScaledMM;
		private PointF _MouseCurrentScaledMM;
		/// <summary>
		/// Element hovered at the last check. It is told MouseLeave when the hover moves to another
		/// element or off the control.
		/// </summary>
		private DrawingElement _PreviousPointedObject;
		private SelectionHelper _selectionHelper;
		/// <summary>
		/// Hit-test tolerance for FindObjectAtPoint, and also the smallest drag per axis that
		/// counts as a zoom. Both are in the same scaled millimetres as the mouse points.
		/// </summary>
		private const float maxMouseDistance = 4f;
		private string _name;
		/// <summary>
		/// Kept so Dispose can unsubscribe the very delegates that were added. A new lambda written
		/// in Dispose would not match and would stay attached.
		/// </summary>
		private EventHandler<DrawingElementEventArgs> _popupMenuRequestedHandler;
		private EventHandler<DrawingElementEventArgs> _doubleClickHandler;

		#endregion

        #region Constructors

        /// <summary>
        /// Uses a new SelectionHelper.
        /// </summary>
        public DrawingAreaController(Control control, Solrilor.Graph.MainDrawings.Drawing drawing) :
            this(control, drawing, null) { }

		/// <summary>
		/// Initializes a new instance of <see cref="DrawingAreaController"/>.
		/// </summary>
		/// <remarks>
		/// <para>
		/// The control need not be full-size, ie it could be a small subwindow on a GUI panel
		/// (provided the panel or some ancestor is the actual contoller).
		/// </para>
		/// </remarks>
		/// <param name="control">The <see cref="Control"/> for the drawing.</param>
		/// <param name="drawing">The <see cref="Solrilor.Graph.MainDrawings.Drawing" /> to manage.</param>
		/// <param name="selectionHelper">A <see cref="SelectionHelper"/> to remember selected and
		/// mouse pointed objects</param>
		public DrawingAreaController(Control control, Solrilor.Graph.MainDrawings.Drawing drawing, SelectionHelper selectionHelper)
		{
			this.control = control;
			control.AllowDrop = true;
			// The drawing is given both the control and this controller before any events are
			// hooked.
			_drawing = drawing;
			_drawing.DrawingControl = control;
			_drawing.Controller = this;
			_selectionHelper = selectionHelper == null ? new SelectionHelper() : selectionHelper;

			control.Paint += new PaintEventHandler(Control_OnPaint);
			control.Resize += new EventHandler(Control_OnResize);
			control.MouseDown += new MouseEventHandler(Control_OnMouseDown);
			control.MouseMove += new MouseEventHandler(Control_OnMouseMove);
			control.MouseUp += new MouseEventHandler(Control_OnMouseUp);
			control.MouseWheel += new MouseEventHandler(Control_OnMouseWheel);
			control.MouseLeave += new EventHandler(Control_OnMouseLeave);
            control.MouseDoubleClick += new MouseEventHandler(Control_OnMouseDoubleClick);
            control.KeyDown += new KeyEventHandler(control_KeyDown);
		    control.KeyUp += new KeyEventHandler(control_KeyUp);
		    control.AllowDrop = true;
			control.DragEnter += new DragEventHandler(control_DragEnter);
			control.DragOver += new DragEventHandler(control_DragOver);
			control.DragDrop += new DragEventHandler(control_DragDrop);
			control.DragLeave += new EventHandler(control_DragLeave);
			control.QueryContinueDrag += new QueryContinueDragEventHandler(Control_QueryContinueDrag);

		    // Element changes, popup requests and double clicks from the drawing are forwarded,
		    // and the last two are re-raised with this controller as sender.
		    drawing.DrawingElementChanged += new EventHandler<DrawingElementEventArgs>(Drawing_OnDrawingElementChangedEvent);
			_popupMenuRequestedHandler = (sender, e) => RaisePopupMenuRequestedEvent(e.DrawingElement);
			_doubleClickHandler = (sender, e) => RaiseDoubleClickedEvent(e.DrawingElement);
			drawing.PopupMenuRequested += _popupMenuRequestedHandler;
			drawing.DoubleClick += _doubleClickHandler;

			//mouse pointing check timer: start working on user request
			_MousePointingCheckHelper.Tick += mousePointingCheckHelper_Elapsed;
			// The timer is started only by a deferred mouse move, and this value is replaced on
			// the first deferral.
			_MousePointingCheckHelper.Interval = 40;
		}

        #endregion

        #region Public properties

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public SelectionHelper SelectionHelper
        {
            get { return _selectionHelper; }
        }

        /// <summary>
        /// Setting a new value copies it to every element of the drawing and repaints
        /// synchronously. Assigning the current value does nothing.
        /// </summary>
        public float ZoomFactor
		{
			get
			{
				return _zoomFactor;
			}
			set
			{
				if (_zoomFactor == value)
					return;

				_zoomFactor = value;

				foreach (DrawingElement childElement in _drawing.ThisElementAndBelow)
					childElement.ZoomFactor = value;

				RefreshControlImmediately();
			}
		}

		/// <summary>
		/// True when the view is scaled below 1, for instance 0.5. It is unrelated to the
		/// drag-to-zoom mouse state.
		/// </summary>
		public bool IsZooming
		{
			get { return ZoomFactor < 1; }
		}

		private DrawingElement _trackingDrawingElement;

		/// <summary>
		/// While this is set, presses are ignored, and moves, wheel turns and the next mouse up go
		/// to this element. It is cleared when the element stops tracking, on mouse up, or on a
		/// drop.
		/// </summary>
		public DrawingElement TrackElement
		{
			get { return _trackingDrawingElement; }
			set { _trackingDrawingElement = value; }
		}

		private DrawingElement _previousPointedTargetElement;
		private Keys _lastKey;

		/// <summary>
		/// Element currently under a drag. It has received OnDragEnter and gets OnDragLeave or the
		/// drop.
		/// </summary>
		private DrawingElement PreviousPointedTargetElement
		{
			get { return _previousPointedTargetElement; }
			set { _previousPointedTargetElement = value; }
		}

		#endregion

		#region Event related

		public event EventHandler<DrawingElementEventArgs> PopupMenuRequested;

		public event EventHandler<DrawingElementEventArgs> DoubleClicked;

		public event EventHandler<DrawingElementEventArgs> MousePointingAt;

		public event PaintEventHandler ControlPaint;

		public event EventHandler<DragDropEventArgs> DragOver;
		public event EventHandler<DragDropEventArgs> DragDrop;
		public event EventHandler StartingZooming;

	    private void RaiseStartingZoomingEvent()
	    {
            // Copying the delegate to a local means the null check and the call see the same
            // handler list.
            var handler = StartingZooming;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void RaiseDragOverEvent(DragDropEventArgs args)
		{
            var handler = DragOver;
		    if (handler != null)
                handler(this, args);
		}

		private void RaiseDragDropEvent(DragDropEventArgs args)
		{
		    var handler = DragDrop;
		    if (handler != null)
                handler(this, args);
		}

		private void RaisePopupMenuRequestedEvent(DrawingElement drawingElement)
		{
			if (PopupMenuRequested != null)
				PopupMenuRequested(this, new DrawingElementEventArgs(drawingElement));
		}

		private void RaiseDoubleClickedEvent(DrawingElement drawingElement)
		{
			if (DoubleClicked != null)
				DoubleClicked(this, new DrawingElementEventArgs(drawingElement));
		}

		private void RaiseMousePointingAtEvent(DrawingElement drawingElement)
		{
			if (MousePointingAt != null)
				MousePointingAt(this, new DrawingElementEventArgs(drawingElement));
		}

		#endregion

		#region Control events

		private void Control_OnResize(object sender, EventArgs e)
		{
			control.Invalidate();
		}

		private void Control_OnPaint(object sender, PaintEventArgs e)
		{
			// ControlPaint subscribers draw first, on the same Graphics, so the drawing is painted
			// after their output.
			if (ControlPaint != null)
				ControlPaint(sender, e);

			_drawing.IsDrawing = true;

			// libgdiplus keeps the clip of a partial repaint in pixels but applies it in the page
			// unit the drawing sets (millimetres), which cut the left and top of a changed curve's
			// cell. The drawing is drawn unclipped; only the invalidated area reaches the screen.
			e.Graphics.ResetClip();
			DrawingContext drawingContext = new DrawingContext(e.Graphics);
			drawingContext.ZoomFactor = ZoomFactor;

			// When the context reports zooming, the area passed to the drawing is enlarged by
			// 1/ZoomFactor. For example, an 800 x 600 client at factor 0.5 gives 1600 x 1200.
			RectangleF visibleBounds = control.ClientRectangle;

			if (drawingContext.IsZooming)
				visibleBounds = new RectangleF(visibleBounds.X, visibleBounds.Y, visibleBounds.Width / ZoomFactor, visibleBounds.Height / ZoomFactor);

			_drawing.DrawOn(drawingContext, visibleBounds, System.Drawing.Drawing2D.CoordinateSpace.Device);

			if (_MouseState == MouseState.Zooming)
			{
				// The zoom rectangle is kept in scaled millimetres while this page scale is 1, so
				// each value is multiplied by ZoomFactor. A left edge at 40 scaled mm lands at 20
				// mm for a factor of 0.5.
				drawingContext.graphics.PageUnit = GraphicsUnit.Millimeter;
				drawingContext.graphics.PageScale = 1;

				using (Brush brush = new SolidBrush(Color.FromArgb(120, Color.LightBlue)))
				{
					RectangleF visibleZoomRectangle = GetVisibleZoomRectangle_ScaledMM();
					visibleZoomRectangle = new RectangleF(
						visibleZoomRectangle.X * ZoomFactor,
						visibleZoomRectangle.Y * ZoomFactor,
						visibleZoomRectangle.Width * ZoomFactor,
						visibleZoomRectangle.Height * ZoomFactor);

					drawingContext.graphics.FillRectangle(brush, visibleZoomRectangle);
				}
			}

			_drawing.IsDrawing = false;
		}

		private void Drawing_OnDrawingElementChangedEvent(object sender, DrawingElementEventArgs e)
		{
			HandleDrawingElementChanged(e.DrawingElement);
		}

		private void Control_OnMouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (!_drawing.isDrawn) return;

			if (_drawing != null)
			{
				PointF point_mm = PixelToMm(e);
				DrawingElement drawingElement = _drawing.FindObjectAtPoint(point_mm, maxMouseDistance, MouseAction.DoubleClicked);
			}
		}
        private void control_KeyDown(object sender, KeyEventArgs e)
        {
            // Holds the last key pressed and is cleared by any key release. GetZoomType combines
            // it with Shift.
            _lastKey = e.KeyCode;
        }

        private void control_KeyUp(object sender, KeyEventArgs e)
        {
            _lastKey = Keys.None;
        }

        private void Control_OnMouseDown(object sender, MouseEventArgs e)
        {
			// modified February 2013 so that entire method returns without action if chart not drawn (ie isDrawn == false).
			if (!_drawing.isDrawn)
				return;

       		// if we are tracking, ignore further mouse down events for now
			if (_trackingDrawingElement != null)
				return;

			if (_drawing != null)
			{
				PointF point_mm = PixelToMm(e);

				// Element hit within maxMouseDistance. A null result means the press landed on
				// empty chart area.
				DrawingElement drawingElement = _drawing.FindObjectAtPoint(point_mm, maxMouseDistance, MouseAction.Clicked);

				if (drawingElement != null)
				{
					// The element gets the point offset by its VisibleArea origin, which is the
					// same conversion used for moves, mouse up and hover.
					PointF point_element = point_mm;

					if (drawingElement.VisibleArea != null)
						point_element = new PointF(point_mm.X + drawingElement.VisibleArea.Value.X, point_mm.Y + drawingElement.VisibleArea.Value.Y);

					// An element that returns true takes over the following moves and the mouse
					// up.
					bool trackingStarted = drawingElement.MouseDown(e, point_element, true, MouseState.Clicked);
					if (trackingStarted)
						_trackingDrawingElement = drawingElement;
				}

				// Presses on empty area or on a time curve also begin axis handling. A left press
				// with at least one scaling under the point starts a zoom rectangle. A right press
				// becomes Clicked, which a later move may turn into Shifting. A left press with no
				// scaling leaves the state unchanged.
				if (drawingElement == null || drawingElement is AbstractTimeCurve)
				{
					GetAffectedScalings(point_mm);

					if (e.Button == MouseButtons.Left && _ManipulatedScalings.Count > 0)
					{
						_MouseState = MouseState.Zooming;
					    RaiseStartingZoomingEvent();
					}
					else if (e.Button == MouseButtons.Right)
					{
						_MouseState = MouseState.Clicked;
					}

					// Both ends start at the press point, so the zoom rectangle and the shift
					// delta begin at zero.
					_MouseOriginScaledMM = point_mm;
					_MouseCurrentScaledMM = point_mm;
				}

				_selectionHelper.CurrentSelectedElement = drawingElement;
			}
		}

        private void Control_OnMouseMove(object sender, MouseEventArgs e)
        {
			// modified February 2013 so that entire method returns without action if chart not drawn (ie isDrawn == false).
			if (!_drawing.isDrawn)
				return;
			PointF point_mm = PixelToMm(e);

			//if object is being pragged around, its mouse move event gets called
            //on any mouse move event
			if (_trackingDrawingElement != null)
			{
				// A tracked element receives every move, whatever the mouse state, until its
				// MouseMove returns false.
				PointF point_element = point_mm;

				if (_trackingDrawingElement.VisibleArea != null)
					point_element = new PointF(point_mm.X + _trackingDrawingElement.VisibleArea.Value.X, point_mm.Y + _trackingDrawingElement.VisibleArea.Value.Y);

				bool keepTracking = _trackingDrawingElement.MouseMove(e, point_element, true, MouseState.Inactive, null);

				if (!keepTracking)
					_trackingDrawingElement = null;

				return;
			}

            if (_MouseState != MouseState.Inactive)
            {
				_MouseCurrentScaledMM = point_mm;

				// A right press turns into a shift once the pointer is more than 1 scaled mm away
				// on either axis. From (50, 20) to (50.5, 21.2) the larger difference is 1.2, so
				// shifting starts.
				if (_MouseState == MouseState.Clicked && _ManipulatedScalings.Count > 0)
				{
					double diff = Math.Max(Math.Abs(point_mm.X - _MouseOriginScaledMM.X), Math.Abs(point_mm.Y - _MouseOriginScaledMM.Y));

					if (diff > 1)
						_MouseState = MouseState.Shifting;
				}

				if (_MouseState == MouseState.Shifting)
				{
					// Each domain is set from the snapshot shifted by the total offset since the
					// press, not by the step since the last move. X scalings use the horizontal
					// delta and Y scalings the vertical one.
					for (int i = 0; i < _ManipulatedScalings.Count; i++)
					{
						CartesianAxisScaling scaling = _ManipulatedScalings[i];
						IntervalBijection originalMapping = _OriginalScalings[i];

						if (scaling is XScaling)
						{
							double deltaX = _MouseCurrentScaledMM.X - _MouseOriginScaledMM.X;
							scaling.SetDomain(originalMapping.ShiftBy(deltaX));
						}
						else if (scaling is YScaling)
						{
							double deltaY = _MouseCurrentScaledMM.Y - _MouseOriginScaledMM.Y;
							scaling.SetDomain(originalMapping.ShiftBy(deltaY));
						}
					}

					control.Invalidate();
					return;
				}
				else if (_MouseState == MouseState.Zooming)
				{
					// A zoom drag only repaints, so Control_OnPaint draws the rectangle out to the
					// new point.
					control.Invalidate();
					return;
				}
			}
            else if (_drawing != null)
            {
				// Hover hit-tests run at most about every 25 ms. A move inside that window saves
				// its position and arms the timer, which tests the last saved position if no later
				// move comes first.
				if ((DateTime.Now - _LastPointCheck).TotalMilliseconds < 25)
				{
					//before the timer was used, the mouse move pointing
					//check used to switch mouse action object many times
					//a second ... Therefore we save the args and point and
					//will call the DoMousePointingCheck if the timer
					//elapses - so not the movements is linked to the check...: 
					_LastMouseEventArgs = new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
					_LastPoint = point_mm;
					// Start does nothing on a timer that is already running, so the interval is
					// flipped between 25 and 24. The changed interval restarts the countdown, so
					// the check waits for a pause in movement.
					if (_MousePointingCheckHelper.Interval == 25)
						_MousePointingCheckHelper.Interval = 24;
					else
						_MousePointingCheckHelper.Interval = 25;
					_MousePointingCheckHelper.Start();
					return;
				}
				//maximum one check per 25ms
				_MousePointingCheckHelper.Stop();
				DoMousePointingCheck(point_mm,e);
            }
		}

		private void mousePointingCheckHelper_Elapsed(object sender, EventArgs e)
		{
			// The timer is stopped first, so each arming yields one check.
			_MousePointingCheckHelper.Stop();
			DoMousePointingCheck(_LastPoint,_LastMouseEventArgs);
		}


		private void Control_OnMouseUp(object sender, MouseEventArgs e)
		{
			// modified February 2013 so that entire method returns without action if chart not drawn (ie isDrawn == false).
			if (!_drawing.isDrawn)
				return;

			if (_trackingDrawingElement != null)
			{
				PointF point_mm = PixelToMm(e);
				PointF point_element = point_mm;

				if (_trackingDrawingElement.VisibleArea != null)
					point_element = new PointF(point_mm.X + _trackingDrawingElement.VisibleArea.Value.X, point_mm.Y + _trackingDrawingElement.VisibleArea.Value.Y);

				// Ends tracking. The element gets its final point the same way as on moves.
				_trackingDrawingElement.MouseUp(e, point_element, true, MouseState.Inactive);
				_trackingDrawingElement = null;
			}
			else if (_MouseState == MouseState.Clicked)
			{
				// A right click without enough movement to shift asks for the popup menu, with no
				// element.
				RaisePopupMenuRequestedEvent(null);
			}
			else if (_MouseState == MouseState.Zooming)
			{
				ZoomType zoomType = GetZoomType();
				RectangleF visibleZoomRect = GetVisibleZoomRectangle_ScaledMM();

				List<ZoomInfo> zoom = new List<ZoomInfo>();
				foreach (CartesianAxisScaling scaling in _ManipulatedScalings)
				{
					// Each scaling is zoomed only in the direction chosen by GetZoomType, to the
					// rectangle's edges on that axis.
					if ((scaling is XScaling) && (zoomType == ZoomType.X | zoomType == ZoomType.XY))
					{
						double minX = visibleZoomRect.Left;
						double maxX = visibleZoomRect.Right;

						Interval<double> newZoomDomain = scaling.Mapping.ZoomIn(minX, maxX);
						zoom.Add(new ZoomInfo(scaling, newZoomDomain));
					}
					else if ((scaling is YScaling) && (zoomType == ZoomType.Y | zoomType == ZoomType.XY))
					{
						// For Y, the lower screen edge (the larger millimetre value) is passed
						// first, then the upper one.
						double minY = visibleZoomRect.Bottom;
						double maxY = visibleZoomRect.Top;

						Interval<double> newZoomDomain = scaling.Mapping.ZoomIn(minY, maxY);						
						zoom.Add(new ZoomInfo(scaling, newZoomDomain));
					}
				}

				// A drag under 4 scaled mm on both axes, without Shift+X or Shift+Y, gives None
				// and leaves the domains untouched.
				if (zoomType != ZoomType.None)
					ApplyZoom(zoom);

				control.Invalidate();
			}

			// Every mouse up ends zooming, shifting and a pending click. A shift needs no further
			// step, since the domains were already set while moving.
			_MouseState = MouseState.Inactive;
			_ManipulatedScalings = null;
		}

        private void Control_OnMouseLeave(object sender, EventArgs e)
        {
            if (_PreviousPointedObject != null)
            {
                _PreviousPointedObject.MouseLeave();
                _PreviousPointedObject = null;
            }
            // Clearing the saved arguments makes a timer tick that arrives after the pointer left
            // return early in DoMousePointingCheck.
            _LastMouseEventArgs = null;
            _LastPoint = PointF.Empty;
        }

        private void Control_OnMouseWheel(object sender, MouseEventArgs e)
        {
			MouseWheel(e);
		}

		#endregion

		#region Drag and drop

		private void control_DragEnter(object sender, DragEventArgs e)
		{
		}

		private void control_DragOver(object sender, DragEventArgs e)
		{
			// modified February 2013 so that entire method returns without action if chart not drawn (ie isDrawn == false).
			if (_drawing == null || !_drawing.isDrawn)
				return;

			// Drag coordinates are screen pixels, and the drawing converts them before the drag
			// hit-test.
			PointF p = _drawing.ConvertToClient(new Point(e.X,e.Y));
			this.DoMousePointingDragOverCheck(p,e);
		}

		private void control_DragDrop(object sender, DragEventArgs e)
		{
			PointF point = _drawing.ConvertToClient(new Point(e.X, e.Y));
			// The element under the drop handles it first. A tracked element is then ended with a
			// synthetic left-button mouse up. The controller's DragDrop event is raised only if
			// the element did not mark the arguments handled, and both references are cleared
			// afterwards.
			DragDropEventArgs args = new DragDropEventArgs(e, PreviousPointedTargetElement, point);

			if (PreviousPointedTargetElement != null)
				PreviousPointedTargetElement.OnDragDrop(args);

			if (_trackingDrawingElement != null)
				_trackingDrawingElement.MouseUp(new MouseEventArgs(MouseButtons.Left,1,e.X,e.Y,-1), point, true, MouseState.Clicked);

			if (!args.Handeld)
				RaiseDragDropEvent(args);

			PreviousPointedTargetElement = null;
			_trackingDrawingElement = null;
		}
		
		private void control_DragLeave(object sender, EventArgs e)
		{
			// A drag that leaves the control gives its target MouseLeave, not OnDragLeave.
			if (PreviousPointedTargetElement != null)
			{
				PreviousPointedTargetElement.MouseLeave();

				PreviousPointedTargetElement = null;
			}
		}

		private void Control_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			// When a drag is dropped or cancelled, the mouse-up steps run with the current button
			// and pointer position. This ends any tracking or zoom state the press began.
			switch (e.Action)
			{
				case DragAction.Cancel:
				case DragAction.Drop:
					Control_OnMouseUp(sender, new MouseEventArgs(Control.MouseButtons, 0, Control.MousePosition.X, Control.MousePosition.Y, 0));
					break;
				default:
					break;
			}
		}

		#endregion

		#region Disposing

		public void Dispose()
		{
			// Removes each handler added by the constructor. Method-group delegates compare equal
			// to the ones added, and the two lambdas are removed through their stored fields. The
			// timer is then stopped and disposed.
			control.Paint -= new PaintEventHandler(Control_OnPaint);
			control.Resize -= new EventHandler(Control_OnResize);
			control.MouseDown -= new MouseEventHandler(Control_OnMouseDown);
			control.MouseMove -= new MouseEventHandler(Control_OnMouseMove);
			control.MouseUp -= new MouseEventHandler(Control_OnMouseUp);
			control.MouseWheel -= new MouseEventHandler(Control_OnMouseWheel);
			control.MouseLeave -= new EventHandler(Control_OnMouseLeave);
			control.MouseDoubleClick -= new MouseEventHandler(Control_OnMouseDoubleClick);
            control.KeyDown -= new KeyEventHandler(control_KeyDown);
            control.KeyUp -= new KeyEventHandler(control_KeyUp);

			control.DragEnter -= new DragEventHandler(control_DragEnter);
			control.DragOver -= new DragEventHandler(control_DragOver);
			control.DragDrop -= new DragEventHandler(control_DragDrop);
			control.DragLeave -= new EventHandler(control_DragLeave);
			control.QueryContinueDrag -= new QueryContinueDragEventHandler(Control_QueryContinueDrag);

			_drawing.DrawingElementChanged -= new EventHandler<DrawingElementEventArgs>(Drawing_OnDrawingElementChangedEvent);
			_drawing.PopupMenuRequested -= _popupMenuRequestedHandler;
			_drawing.DoubleClick -= _doubleClickHandler;
			
			//clean up timer helper
			_MousePointingCheckHelper.Tick -= mousePointingCheckHelper_Elapsed;
			_MousePointingCheckHelper.Stop();
			_MousePointingCheckHelper.Dispose();
		}
		#endregion

		#region Public methods

		public void RefreshControlImmediately()
		{
			// Both refresh methods repaint synchronously through Control.Refresh. RefreshControl
			// skips a null control.
			control.Refresh();
		}

		public void RefreshControl()
		{
			if (control != null)
				control.Refresh();
		}

		#endregion

		#region Private methods

		private ZoomType GetZoomType()
		{
			// Shift held alone with X or Y as the last key forces a single-axis zoom, whatever the
			// drag size. Otherwise each axis counts once the drag reaches 4 scaled mm. From (10,
			// 10) to (12, 30) the deltas are 2 and 20, giving Y.
			float deltaX = Math.Abs(_MouseCurrentScaledMM.X - _MouseOriginScaledMM.X);
			float deltaY = Math.Abs(_MouseCurrentScaledMM.Y - _MouseOriginScaledMM.Y);


            if (Control.ModifierKeys == Keys.Shift && _lastKey == Keys.Y)
                return ZoomType.Y;
		    if (Control.ModifierKeys == Keys.Shift && _lastKey == Keys.X)
                return ZoomType.X;
			if (deltaX < maxMouseDistance && deltaY < maxMouseDistance)
				return ZoomType.None;
			if (deltaX >= maxMouseDistance && deltaY >= maxMouseDistance)
				return ZoomType.XY;
			if (deltaX >= maxMouseDistance)
				return ZoomType.X;

			return ZoomType.Y;
		}

	    /// <summary>
	    /// Builds the rectangle used both to draw and to apply a zoom. An XY zoom uses the dragged
	    /// corners, and None returns an empty rectangle. A single-axis zoom takes the dragged range
	    /// on that axis and, across it, the extent shared by every affected scaling's cell.
	    /// </summary>
	    private RectangleF GetVisibleZoomRectangle_ScaledMM()
		{
			if (!_drawing.isDrawn)
				throw new InvalidOperationException(ResZalraNexGraph.DrawingNotEstablished);

			float minX = Math.Min(_MouseOriginScaledMM.X, _MouseCurrentScaledMM.X);
			float maxX = Math.Max(_MouseOriginScaledMM.X, _MouseCurrentScaledMM.X);
			float minY = Math.Min(_MouseOriginScaledMM.Y, _MouseCurrentScaledMM.Y);
			float maxY = Math.Max(_MouseOriginScaledMM.Y, _MouseCurrentScaledMM.Y);

			ZoomType zoomType = GetZoomType();

			if (zoomType == ZoomType.None)
				return new Rectangle();

			if (zoomType == ZoomType.XY)
				return new RectangleF(minX, minY, maxX - minX, maxY - minY);

			// The list is non-empty here, because Zooming is only entered with at least one
			// scaling. Starting from the first cell and intersecting with all of them leaves the
			// overlap of every cell.
			RectangleF eligibleRectangle = _ManipulatedScalings[0].CellBounds;

			foreach (CartesianAxisScaling ms in _ManipulatedScalings)
				eligibleRectangle.Intersect(ms.CellBounds);

			if (zoomType == ZoomType.X)
				return new RectangleF(minX, eligibleRectangle.Y, maxX - minX, eligibleRectangle.Height);
			return new RectangleF(eligibleRectangle.X, minY, eligibleRectangle.Width, maxY - minY);
		}

        protected virtual void HandleDrawingElementChanged(DrawingElement drawingElement)
        {
            // A trace's data can come on a worker (a file opened in the background, a spectrum):
            // the control is invalidated on its own thread, and a closed one not at all.
            if (control.InvokeRequired)
            {
                if (control.IsHandleCreated)
                    control.BeginInvoke(new Action<DrawingElement>(HandleDrawingElementChanged), drawingElement);
                return;
            }
            // Before an element is drawn, the whole control is invalidated instead of its cell.
            if (!drawingElement.IsDrawn)
            {
                control.Invalidate();
            }
            else
            {
				RectangleF bounds = drawingElement.CellBounds;

				// Axes are widened: a vertical one by 1.5 mm above and below, a horizontal one by
				// 10 mm left and right.
				if (drawingElement is CartesianAxis)
					bounds.Inflate((drawingElement as CartesianAxis).IsVertical ? new SizeF(0, 1.5f) : new SizeF(10, 0));

				// The area is converted to pixels at page scale 1, rounded, and grown by 1 pixel
				// per side to cover rounding. At 96 dpi a 10 mm wide cell is about 38 pixels
				// before that.
				Rectangle boundsInClient = Rectangle.Round(MmToPixel(bounds));
				boundsInClient.Inflate(1, 1);
				// Clipped to the client area as Windows clips it (libgdiplus refuses a region
				// beyond its range).
				boundsInClient.Intersect(control.ClientRectangle);
                control.Invalidate(boundsInClient);
            }
        }

		/// <summary>
		/// Collects every visible scaling whose cell contains the point, with a copy of its current
		/// mapping at the same index. Throws when the drawing is not drawn, though
		/// Control_OnMouseDown checks isDrawn first.
		/// </summary>
		private void GetAffectedScalings(PointF point)
		{
			if (!_drawing.isDrawn)
				throw new InvalidOperationException(ResZalraNexGraph.DrawingNotEstablished);

			_ManipulatedScalings = new List<CartesianAxisScaling>();
			_OriginalScalings = new List<IntervalBijection>();

			foreach (DrawingElement detectedElement in _drawing.ThisElementAndBelow)
			{
				if ((detectedElement is CartesianAxisScaling) && !detectedElement.IsInvisible())
				{
					if (detectedElement.CellBounds.Contains(point.X, point.Y))
					{
						_ManipulatedScalings.Add((CartesianAxisScaling)detectedElement);
						_OriginalScalings.Add((IntervalBijection)((CartesianAxisScaling)detectedElement).Mapping.Copy());
					}
				}
			}
		}

		/// <summary>
		/// Public so a host can forward wheel events. A tracked element receives every wheel turn.
		/// Otherwise the element hit with MouseAction.MouseWheel gets it, and a turn over empty
		/// area does nothing.
		/// </summary>
		public void MouseWheel(MouseEventArgs e)
		{
			// modified February 2013 so that entire method returns without action if chart not drawn (ie isDrawn == false).
			if (!_drawing.isDrawn)
				return;

			PointF point_mm = PixelToMm(e);

			if (_trackingDrawingElement != null)
			{
				_trackingDrawingElement.MouseWheel(e, point_mm, true, MouseState.Inactive);
				return;
			}

			if (_drawing != null)
			{
				DrawingElement drawingElement = _drawing.FindObjectAtPoint(point_mm, maxMouseDistance, MouseAction.MouseWheel);

				if (drawingElement != null)
				{
					drawingElement.MouseWheel(e, point_mm, true, MouseState.Inactive);
				}
			}
		}

        public virtual void MouseWheelNotConsumed(DrawingElement element)
        {
             //NOP
        }

		void DoMousePointingCheck(PointF point, MouseEventArgs e)
		{
			// Hover test: records the hit element as pointed in the selection helper and stamps
			// the check time. It tells the previous element MouseLeave when the hit changes, then
			// passes the move to the hit element and takes its cursor, or restores the default
			// cursor over empty area.
			if (e == null)
				return;

			DrawingElement drawingElement = _drawing.FindObjectAtPoint(point, maxMouseDistance, MouseAction.None);
			_selectionHelper.CurrentPointedElement = drawingElement;
			_LastPointCheck = DateTime.Now;

			if (_PreviousPointedObject != drawingElement)
			{
				if (_PreviousPointedObject != null)
					_PreviousPointedObject.MouseLeave();

				_PreviousPointedObject = drawingElement;
			}

			if (drawingElement == null)
			{
				control.Cursor = Cursors.Default;
			}
			else
			{
				if (drawingElement.VisibleArea != null)
					point = new PointF(point.X + drawingElement.VisibleArea.Value.X, point.Y + drawingElement.VisibleArea.Value.Y);

				drawingElement.MouseMove(e, point, true, MouseState.Inactive, null);
				control.Cursor = drawingElement.GetCursor();
			}

			// MousePointingAt fires only when the pixel differs from the last one reported, so a
			// timer re-check at a still pointer raises nothing.
			if (_LastMouseMove.X != e.X || _LastMouseMove.Y != e.Y)
			{
				RaiseMousePointingAtEvent(drawingElement);
				_LastMouseMove = new Point(e.X, e.Y);
			}
		}

		void DoMousePointingDragOverCheck(PointF pointMM, DragEventArgs e)
		{
			// Same pattern for drags: OnDragLeave and OnDragEnter mark a change of target, and the
			// target gets OnDragOver first. The controller's DragOver event is raised when there
			// is no target or the target left the arguments unhandled.
			DrawingElement drawingElement = _drawing.FindObjectAtPoint(pointMM, maxMouseDistance, MouseAction.DragOver);
			_LastPointCheck = DateTime.Now;

			if (PreviousPointedTargetElement != drawingElement)
			{
				if (PreviousPointedTargetElement != null)
				{
					PreviousPointedTargetElement.OnDragLeave();
				}

				PreviousPointedTargetElement = drawingElement;

				if (PreviousPointedTargetElement != null)
				{
					PreviousPointedTargetElement.OnDragEnter();
				}
			}

			DragDropEventArgs args = new DragDropEventArgs(e, PreviousPointedTargetElement, pointMM);

			if (drawingElement == null)
			{
				RaiseDragOverEvent(args);
			}
			else
			{
				drawingElement.OnDragOver(args);

				if (!args.Handeld)
				{
					// let the chart handle the chart event
					RaiseDragOverEvent(args);
				}
			}
		}

        /// <summary>
        /// Sets each new domain in list order. Subclasses can override this to change how a
        /// finished zoom takes effect.
        /// </summary>
        protected virtual void ApplyZoom(IEnumerable<ZoomInfo> zoom)
        {
            foreach (ZoomInfo zoomDef in zoom)
                zoomDef.Scaling.SetDomain(zoomDef.NewDomain); 
        }
		
		/// <summary>
		/// Pairs a scaling with the domain Control_OnMouseUp computed for it.
		/// </summary>
		protected class ZoomInfo
		{
			public CartesianAxisScaling Scaling;
			public Interval<double> NewDomain;

			public ZoomInfo(CartesianAxisScaling scaling, Interval<double> newDomain)
			{
				Scaling = scaling;
				NewDomain = newDomain;
			}
		}
        private enum ZoomType
        {
            None,
            X,
            Y,
            XY
        }

		/// <summary>
		/// Returns the DrawingElement carried in the drag data, or null when the data holds none.
		/// </summary>
		private DrawingElement GetTargetElement(DragEventArgs e)
		{
			DrawingElement targetElement = null;

			if (e.Data.GetDataPresent(typeof(DrawingElement)))
			{
				targetElement = (DrawingElement)e.Data.GetData(typeof(DrawingElement));
			}

			return targetElement;
		}
		
		private PointF PixelToMm(MouseEventArgs e)
		{
			return PixelToMm(new PointF(e.X, e.Y));
		}

		/// <summary>
		/// A temporary Graphics of the control, in millimetres with page scale ZoomFactor, converts
		/// device pixels to page units. At 96 dpi and factor 2, pixel 378 gives 378 / (3.78 × 2) =
		/// 50.
		/// </summary>
		private PointF PixelToMm(PointF pt)
		{
			using (Graphics tempGraphics = control.CreateGraphics())
			{
				PointF[] points = { pt };
				tempGraphics.PageScale = ZoomFactor;
				tempGraphics.PageUnit = GraphicsUnit.Millimeter;
				Solrilor.Utils.GraphicsHelper.TransformPoints(tempGraphics, System.Drawing.Drawing2D.CoordinateSpace.Page, System.Drawing.Drawing2D.CoordinateSpace.Device, points);
				return points[0];
			}
		}

		/// <summary>
		/// Converts the two corners at page scale 1, so the result does not include ZoomFactor.
		/// </summary>
		private RectangleF PixelToMm(RectangleF r)
		{
			PointF p1 = new PointF(r.Left, r.Top);
			PointF p2 = new PointF(r.Right, r.Bottom);

			using (Graphics tempGraphics = control.CreateGraphics())
			{
				PointF[] points = { p1, p2 };
				tempGraphics.PageUnit = GraphicsUnit.Millimeter;
				Solrilor.Utils.GraphicsHelper.TransformPoints(tempGraphics, System.Drawing.Drawing2D.CoordinateSpace.Page, System.Drawing.Drawing2D.CoordinateSpace.Device, points);

				return new RectangleF(points[0], new SizeF(points[1].X - points[0].X, points[1].Y - points[0].Y));
			}
		}

		/// <summary>
		/// Reverse conversion at page scale 1. At 96 dpi a rectangle from (10, 10) to (20, 15) mm
		/// becomes about (38, 38) to (76, 57) pixels.
		/// </summary>
		protected RectangleF MmToPixel(RectangleF r)
		{
			PointF p1 = new PointF(r.Left, r.Top);
			PointF p2 = new PointF(r.Right, r.Bottom);

			using (Graphics tempGraphics = control.CreateGraphics())
			{
				PointF[] points = { p1, p2 };
				tempGraphics.PageUnit = GraphicsUnit.Millimeter;
				Solrilor.Utils.GraphicsHelper.TransformPoints(tempGraphics, System.Drawing.Drawing2D.CoordinateSpace.Device, System.Drawing.Drawing2D.CoordinateSpace.Page, points);

				return new RectangleF(points[0], new SizeF(points[1].X - points[0].X, points[1].Y - points[0].Y));
			}
		}
		#endregion
	}
}
