using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Solrilor.Graph.Drawing.SimpleDrawing;
using Solrilor.Graph.Layout;
using DockStyle = Solrilor.Graph.Layout.DockStyle;
using AnchorStyles = Solrilor.Graph.Layout.AnchorStyles;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Base of every element of a drawing tree. All lengths are millimetres. CellBounds is the
    /// area the element got from its container (placed by DockStyle when its layout uses docking),
    /// BorderBounds is that area less the margins, InnerBounds the border area less the padding.
    /// Changes are reported up the tree with NeedsRedraw, so the root drawing can repaint.
    /// </summary>
    public abstract class DrawingElement : DragDropElement, IDisposable, ILayoutProperties
    {
        #region Fields

        protected RectangleF? cellBounds;
        protected float marginLeft, marginRight, marginTop, marginBottom;
        protected float paddingLeft, paddingRight, paddingTop, paddingBottom;
        protected Color _backgroundColor = Color.Transparent;

        /// <summary>
        /// Set once the element has been drawn with assigned bounds; hit tests need it.
        /// </summary>
        protected internal bool isDrawn;

        private string _name;
        private ILayout _layout;
        private DockStyle _dockStyle = DockStyle.Fill;
        private AnchorStyles _anchor = AnchorStyles.None;
        private float _xPos, _yPos, _width, _height;
        private PointF _layoutOrigin;
        private bool _visible = true;
        private int _zOrder;
        private float _zoomFactor = 1f;
        private bool _resourcesAllocated;
        private RectangleF? _visibleArea;
        private DrawingElement _visibleAreaOwner;
        private bool _isMouseOver;
        private bool _isPressed;
        private Timer _clickTimer;
        private readonly List<ISimpleDrawing> _simpleDrawings = new List<ISimpleDrawing>();

        #endregion

        protected DrawingElement()
        {
            AdaptRenderWidth = true;
            AdaptRenderHeight = true;
            InitializeAttributes();
        }

        /// <summary>
        /// Sets the default look; runs from the constructor, before the subclass constructors.
        /// </summary>
        protected virtual void InitializeAttributes()
        {
        }

        #region Tree

        public virtual string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// The layout that places this element; null when the container gives it bounds directly.
        /// </summary>
        public virtual ILayout Layout
        {
            get { return _layout; }
            set { _layout = value; }
        }

        public DrawingElementContainer Container { get; internal set; }

        /// <summary>
        /// What the container stored with the element (grid cell, layout cell, tile group ...).
        /// </summary>
        public object ContainerData { get; internal set; }

        /// <summary>
        /// The root drawing of the tree, or null while the element is not in a drawing.
        /// </summary>
        public Solrilor.Graph.MainDrawings.Drawing DrawingSurface
        {
            get
            {
                DrawingElement top = this;
                while (top.Container != null)
                    top = top.Container;
                return top as Solrilor.Graph.MainDrawings.Drawing;
            }
        }

        /// <summary>
        /// This element followed by all elements below it, depth first.
        /// </summary>
        public IEnumerable<DrawingElement> ThisElementAndBelow
        {
            get
            {
                yield return this;
                DrawingElementContainer container = this as DrawingElementContainer;
                if (container != null)
                    foreach (DrawingElement child in container.Elements.ToArray())
                        foreach (DrawingElement e in child.ThisElementAndBelow)
                            yield return e;
            }
        }

        /// <summary>
        /// The elements that go onto paper: like ThisElementAndBelow, without invisible parts.
        /// </summary>
        public IEnumerable<DrawingElement> ThisElementAndBelowPrinting
        {
            get
            {
                if (!Visible)
                    yield break;
                yield return this;
                DrawingElementContainer container = this as DrawingElementContainer;
                if (container != null)
                    foreach (DrawingElement child in container.Elements.ToArray())
                        foreach (DrawingElement e in child.ThisElementAndBelowPrinting)
                            yield return e;
            }
        }

        public virtual void RemoveItself()
        {
            if (Container != null)
                Container.Remove(this);
        }

        #endregion

        #region Layout properties

        public DockStyle DockStyle
        {
            get { return _dockStyle; }
            set { _dockStyle = value; NeedsRedraw(); }
        }

        public AnchorStyles Anchor
        {
            get { return _anchor; }
            set { _anchor = value; NeedsRedraw(); }
        }

        public float XPos
        {
            get { return _xPos; }
            set
            {
                _xPos = value;
                OnLocationChanged();
                NeedsRedraw();
            }
        }

        public float YPos
        {
            get { return _yPos; }
            set
            {
                _yPos = value;
                OnLocationChanged();
                NeedsRedraw();
            }
        }

        public virtual float Width
        {
            get { return _width; }
            set
            {
                _width = value;
                OnSizeChanged();
                NeedsRedraw();
            }
        }

        public virtual float Height
        {
            get { return _height; }
            set
            {
                _height = value;
                OnSizeChanged();
                NeedsRedraw();
            }
        }

        public SizeF Size
        {
            get { return new SizeF(Width, Height); }
            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }

        public PointF Location
        {
            get { return new PointF(XPos, YPos); }
        }

        public float ActualWidth
        {
            get { return cellBounds.HasValue ? cellBounds.Value.Width : Width; }
        }

        public float ActualHeight
        {
            get { return cellBounds.HasValue ? cellBounds.Value.Height : Height; }
        }

        /// <summary>
        /// When false the element keeps its own Width even if the given area is narrower, e.g. the
        /// content of a scrollable layout.
        /// </summary>
        public bool AdaptRenderWidth { get; set; }

        public bool AdaptRenderHeight { get; set; }

        protected virtual void OnLocationChanged()
        {
        }

        protected virtual void OnSizeChanged()
        {
        }

        public float MarginLeft { get { return marginLeft; } set { marginLeft = value; NeedsRedraw(); } }
        public float MarginRight { get { return marginRight; } set { marginRight = value; NeedsRedraw(); } }
        public float MarginTop { get { return marginTop; } set { marginTop = value; NeedsRedraw(); } }
        public float MarginBottom { get { return marginBottom; } set { marginBottom = value; NeedsRedraw(); } }
        public float PaddingLeft { get { return paddingLeft; } set { paddingLeft = value; NeedsRedraw(); } }
        public float PaddingRight { get { return paddingRight; } set { paddingRight = value; NeedsRedraw(); } }
        public float PaddingTop { get { return paddingTop; } set { paddingTop = value; NeedsRedraw(); } }
        public float PaddingBottom { get { return paddingBottom; } set { paddingBottom = value; NeedsRedraw(); } }

        public void SetMargin(float margin)
        {
            marginLeft = marginRight = marginTop = marginBottom = margin;
            NeedsRedraw();
        }

        public void SetPadding(float padding)
        {
            SetPadding(padding, padding);
        }

        public void SetPadding(float x, float y)
        {
            paddingLeft = paddingRight = x;
            paddingTop = paddingBottom = y;
            NeedsRedraw();
        }

        public void SetPaddingX(float x)
        {
            paddingLeft = paddingRight = x;
            NeedsRedraw();
        }

        public void SetPaddingY(float y)
        {
            paddingTop = paddingBottom = y;
            NeedsRedraw();
        }

        /// <summary>
        /// Converts an x position of the drawing into one relative to the area the element was
        /// placed in, the reference of XPos.
        /// </summary>
        public float ToRelXPos(float x)
        {
            return x - _layoutOrigin.X;
        }

        public float ToRelYPos(float y)
        {
            return y - _layoutOrigin.Y;
        }

        #endregion

        #region Bounds

        public bool CellBoundsAssigned
        {
            get { return cellBounds.HasValue; }
        }

        public virtual RectangleF CellBounds
        {
            get
            {
                if (!cellBounds.HasValue)
                    throw new InvalidOperationException(ResZalraNexGraph.CellBoundsNotAssigned);
                return cellBounds.Value;
            }
        }

        public virtual RectangleF BorderBounds
        {
            get { return Deflate(CellBounds, marginLeft, marginTop, marginRight, marginBottom); }
        }

        public virtual RectangleF InnerBounds
        {
            get { return Deflate(BorderBounds, paddingLeft, paddingTop, paddingRight, paddingBottom); }
        }

        private static RectangleF Deflate(RectangleF r, float left, float top, float right, float bottom)
        {
            return new RectangleF(r.Left + left, r.Top + top, Math.Max(0, r.Width - left - right), Math.Max(0, r.Height - top - bottom));
        }

        /// <summary>
        /// Lays the element out in the given area (millimetres of the drawing).
        /// </summary>
        public virtual void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            RectangleF? old = cellBounds;
            ApplyDrawingBounds(bounds);
            if (old != cellBounds)
            {
                OnResetDrawing();
                OnSetDrawingBounds(bounds, c);
            }
        }

        /// <summary>
        /// Called when SetDrawingBounds gave the element new bounds.
        /// </summary>
        protected virtual void OnSetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
        }

        /// <summary>
        /// Stores the cell bounds for the given area: where the element's layout uses docking, the
        /// DockStyle picks the part of the area (None: XPos/YPos/Width/Height inside it).
        /// </summary>
        protected void ApplyDrawingBounds(RectangleF bounds)
        {
            _layoutOrigin = bounds.Location;
            RectangleF r = bounds;
            if (Layout != null && Layout.UseDockStyle)
            {
                switch (DockStyle)
                {
                    case DockStyle.None:
                        r = new RectangleF(bounds.X + XPos, bounds.Y + YPos, Width, Height);
                        break;
                    case DockStyle.Top:
                        r = new RectangleF(bounds.X, bounds.Y, bounds.Width, Math.Min(Height, bounds.Height));
                        break;
                    case DockStyle.Bottom:
                        r = new RectangleF(bounds.X, bounds.Bottom - Math.Min(Height, bounds.Height), bounds.Width, Math.Min(Height, bounds.Height));
                        break;
                    case DockStyle.Left:
                        r = new RectangleF(bounds.X, bounds.Y, Math.Min(Width, bounds.Width), bounds.Height);
                        break;
                    case DockStyle.Right:
                        r = new RectangleF(bounds.Right - Math.Min(Width, bounds.Width), bounds.Y, Math.Min(Width, bounds.Width), bounds.Height);
                        break;
                }
            }
            if (!AdaptRenderWidth && Width > r.Width)
                r.Width = Width;
            if (!AdaptRenderHeight && Height > r.Height)
                r.Height = Height;
            cellBounds = r;
        }

        /// <summary>
        /// Takes the placed bounds over as the element's location and size.
        /// </summary>
        protected void ApplyLocationAndSize()
        {
            if (!cellBounds.HasValue)
                return;
            _xPos = cellBounds.Value.X - _layoutOrigin.X;
            _yPos = cellBounds.Value.Y - _layoutOrigin.Y;
            _width = cellBounds.Value.Width;
            _height = cellBounds.Value.Height;
        }

        /// <summary>
        /// Preferred size including margins and padding; NaN where the element takes what it gets.
        /// </summary>
        public virtual SizeF PreferredSize(DrawingContext c)
        {
            return new SizeF(float.NaN, float.NaN);
        }

        /// <summary>
        /// The part of the element's content that is shown, in content coordinates; set by a
        /// scrollable layout. Null when the element is not scrolled.
        /// </summary>
        public RectangleF? VisibleArea
        {
            get { return _visibleArea; }
        }

        public void SetVisibleArea(ILayout owner, RectangleF area, bool includeElementsBelow)
        {
            _visibleArea = area;
            _visibleAreaOwner = owner == null ? null : owner.DrawingElement;
            DrawingElementContainer container = this as DrawingElementContainer;
            if (includeElementsBelow && container != null)
                foreach (DrawingElement child in container.Elements)
                    child.SetVisibleArea(owner, area, true);
            NeedsRedraw();
        }

        #endregion

        #region Appearance

        public virtual Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                OnBackgroundColorChanged();
                NeedsRedraw();
            }
        }

        protected internal virtual void OnBackgroundColorChanged()
        {
        }

        public bool IsBackgroundTransparent
        {
            get { return BackgroundColor.A == 0; }
        }

        public virtual bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                    return;
                _visible = value;
                if (VisibilityChanged != null)
                    VisibilityChanged(this, EventArgs.Empty);
                NeedsRedraw();
            }
        }

        public event EventHandler VisibilityChanged;

        /// <summary>
        /// True when the element or one of its containers is hidden.
        /// </summary>
        public bool IsInvisible()
        {
            return !Visible || (Container != null && Container.IsInvisible());
        }

        public int ZOrder
        {
            get { return _zOrder; }
            set { _zOrder = value; }
        }

        public float ZoomFactor
        {
            get { return _zoomFactor; }
            set { _zoomFactor = value; }
        }

        public bool IsDrawn
        {
            get { return isDrawn; }
        }

        #endregion

        #region Legend

        public virtual bool ShowInLegend
        {
            get { return false; }
        }

        public virtual string LegendText
        {
            get { return Name; }
        }

        /// <summary>
        /// Draws the sample shown in front of the legend text.
        /// </summary>
        public virtual void DrawLegendSample(DrawingContext c, RectangleF rect)
        {
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Reports a change; the root drawing repaints the element. Changes made while the
        /// drawing is being painted (layout work) are not reported, they are painted already.
        /// </summary>
        public void NeedsRedraw()
        {
            Solrilor.Graph.MainDrawings.Drawing surface = DrawingSurface;
            if (surface != null && surface.IsDrawing)
                return;
            DrawingElementContainer container = Container ?? this as DrawingElementContainer;
            if (container != null)
                container.BubbleElementChanged(this);
        }

        /// <summary>
        /// Reports a change; with resetDrawing, what was computed for the current bounds is
        /// dropped first, so it is computed anew.
        /// </summary>
        public void NeedsRedraw(bool resetDrawing)
        {
            if (resetDrawing)
                ResetDrawing();
            NeedsRedraw();
        }

        /// <summary>
        /// Drops what was computed for the current bounds, e.g. curve points or graduations.
        /// </summary>
        public void ResetDrawing()
        {
            OnResetDrawing();
        }

        protected virtual void OnResetDrawing()
        {
        }

        protected virtual void AllocateDrawingResources()
        {
        }

        protected virtual void FreeDrawingResources()
        {
        }

        private void EnsureResources()
        {
            if (_resourcesAllocated)
                return;
            _resourcesAllocated = true;
            AllocateDrawingResources();
            foreach (ISimpleDrawing drawing in _simpleDrawings)
                drawing.AllocateResources();
        }

        /// <summary>
        /// One preparation pass before drawing; ok is false when the element wants another pass.
        /// </summary>
        public void PrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            ok = true;
            if (IsInvisible() || !cellBounds.HasValue)
                return;
            EnsureResources();
            OnPrepareDrawing(c, pass, out ok);
        }

        protected virtual void OnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            ok = true;
        }

        protected virtual void OnDraw(DrawingContext c)
        {
        }

        /// <summary>
        /// Draws this element and all elements below it whose ZOrder lies in [start, end], lower
        /// ZOrder first, elements of equal ZOrder in tree order. end returns the highest ZOrder
        /// drawn.
        /// </summary>
        public void DrawZOrder(DrawingContext c, int start, ref int end)
        {
            List<DrawingElement> elements = new List<DrawingElement>();
            foreach (DrawingElement e in c.IsPrinter ? ThisElementAndBelowPrinting : ThisElementAndBelow)
                if (e.ZOrder >= start && e.ZOrder <= end)
                    elements.Add(e);
            int last = start;
            // OrderBy is stable, so tree order is kept among equal ZOrders.
            foreach (DrawingElement e in System.Linq.Enumerable.OrderBy(elements, e => e.ZOrder))
            {
                e.Draw(c);
                last = e.ZOrder;
            }
            end = last;
        }

        private void Draw(DrawingContext c)
        {
            if (IsInvisible() || !cellBounds.HasValue)
                return;
            EnsureResources();
            GraphicsState state = c.graphics.Save();
            try
            {
                if (_visibleArea.HasValue)
                {
                    // Scrolled content: clip to the scrolling element's place on screen, then shift
                    // the content by the scroll offset.
                    if (_visibleAreaOwner != null && _visibleAreaOwner.cellBounds.HasValue)
                        c.graphics.SetClip(_visibleAreaOwner.cellBounds.Value, CombineMode.Intersect);
                    c.graphics.TranslateTransform(-_visibleArea.Value.X, -_visibleArea.Value.Y);
                }
                OnDraw(c);
                isDrawn = true;
            }
            catch (Exception)
            {
                // As in LayoutDrawing.DrawOn, a failing element is left out rather than breaking
                // the paint; here the other elements are still drawn.
            }
            finally
            {
                c.graphics.Restore(state);
            }
        }

        /// <summary>
        /// Draws the element outside the tree order, e.g. on top of sourceElement.
        /// </summary>
        public void DrawItself(DrawingContext c, DrawingElement sourceElement)
        {
            EnsureResources();
            GraphicsState state = c.graphics.Save();
            try
            {
                OnDrawItself(c, sourceElement);
            }
            finally
            {
                c.graphics.Restore(state);
            }
        }

        protected virtual void OnDrawItself(DrawingContext c, DrawingElement sourceElement)
        {
            OnDraw(c);
        }

        /// <summary>
        /// Registers a small symbol the element draws; its resources live with the element's.
        /// </summary>
        public void AddSimpleDrawing(ISimpleDrawing drawing)
        {
            _simpleDrawings.Add(drawing);
            if (_resourcesAllocated)
                drawing.AllocateResources();
        }

        protected void DrawSimpleDrawings(DrawingContext c, PointF center)
        {
            foreach (ISimpleDrawing drawing in _simpleDrawings)
            {
                drawing.SetDrawingBounds(InnerBounds);
                drawing.Draw(c, center);
            }
        }

        public virtual void CopyToClipboard()
        {
        }

        /// <summary>
        /// Repaints the drawing's control now instead of at the next paint.
        /// </summary>
        public void RedrawImmediately()
        {
            NeedsRedraw();
            Solrilor.Graph.MainDrawings.Drawing surface = DrawingSurface;
            if (surface != null && surface.Controller != null)
                surface.Controller.RefreshControlImmediately();
        }

        /// <summary>
        /// Text of the tooltip shown for the element; null for none.
        /// </summary>
        public virtual string GetToolTipText()
        {
            return null;
        }

        #endregion

        #region Mouse

        /// <summary>
        /// Selectable elements are hit inside their border and get clicks.
        /// </summary>
        public bool EnableSelection { get; set; }

        /// <summary>
        /// When set, mouse events of the elements below are passed on to this element as well.
        /// </summary>
        public bool BubbleEvent { get; set; }

        /// <summary>
        /// Whether the element takes drops; its OnDragOver/OnDragDrop decide what is accepted.
        /// </summary>
        public bool AllowDrop { get; set; }

        public bool IsMouseOver
        {
            get { return _isMouseOver; }
        }

        public event EventHandler Click;

        /// <summary>
        /// Raised repeatedly while the left button is held on the element.
        /// </summary>
        public event EventHandler ClickTimer;

        protected PointF ToContent(float x, float y)
        {
            return _visibleArea.HasValue ? new PointF(x + _visibleArea.Value.X, y + _visibleArea.Value.Y) : new PointF(x, y);
        }

        public virtual IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            if (EnableSelection && cellBounds.HasValue && BorderBounds.Contains(ToContent(ctx.X, ctx.Y)))
                yield return new PointTestResult(this, 0, 2);
        }

        /// <summary>
        /// Returns true when the element wants all further mouse moves until the button is
        /// released.
        /// </summary>
        public virtual bool MouseDown(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            bool tracking = false;
            if (EnableSelection && e.Button == MouseButtons.Left)
            {
                _isPressed = true;
                if (ClickTimer != null)
                {
                    _clickTimer = new Timer();
                    _clickTimer.Interval = 500;
                    _clickTimer.Tick += ClickTimer_Tick;
                    _clickTimer.Start();
                }
                tracking = true;
            }
            if (Container != null && Container.BubbleEvent)
                tracking |= Container.MouseDown(e, mousePosMm, false, mouseState);
            return tracking;
        }

        private void ClickTimer_Tick(object sender, EventArgs e)
        {
            _clickTimer.Interval = 100;
            if (ClickTimer != null)
                ClickTimer(this, EventArgs.Empty);
        }

        private void StopClickTimer()
        {
            if (_clickTimer == null)
                return;
            _clickTimer.Stop();
            _clickTimer.Tick -= ClickTimer_Tick;
            _clickTimer.Dispose();
            _clickTimer = null;
        }

        /// <summary>
        /// Pointer moves over the element, or any move while it tracks the mouse; returns whether
        /// tracking goes on.
        /// </summary>
        public virtual bool MouseMove(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState, CartesianAxis axis)
        {
            if (!_isMouseOver)
            {
                _isMouseOver = true;
                NeedsRedraw();
            }
            return true;
        }

        public virtual void MouseUp(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            StopClickTimer();
            bool wasPressed = _isPressed;
            _isPressed = false;
            if (wasPressed && e.Button == MouseButtons.Left && cellBounds.HasValue && BorderBounds.Contains(mousePosMm) && Click != null)
                Click(this, EventArgs.Empty);
            if (Container != null && Container.BubbleEvent)
                Container.MouseUp(e, mousePosMm, false, mouseState);
        }

        public virtual void MouseLeave()
        {
            StopClickTimer();
            if (_isMouseOver)
            {
                _isMouseOver = false;
                NeedsRedraw();
            }
        }

        public virtual void MouseWheel(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            if (Container != null && Container.BubbleEvent)
                Container.MouseWheel(e, mousePosMm, false, mouseState);
        }

        public virtual Cursor GetCursor()
        {
            return Cursors.Default;
        }

        /// <summary>
        /// Asks the root drawing to show the context menu for this element.
        /// </summary>
        protected void RequestPopupMenu()
        {
            DrawingElementContainer container = Container ?? this as DrawingElementContainer;
            if (container != null)
                container.BubblePopupMenu(this);
        }

        /// <summary>
        /// True when the mouse event belongs to a double click.
        /// </summary>
        protected bool CheckForDoubleClick(MouseEventArgs e)
        {
            return e.Clicks > 1;
        }

        /// <summary>
        /// Elements held by this element; a plain element holds none.
        /// </summary>
        public virtual IEnumerable<DrawingElement> ContainedElements
        {
            get { yield break; }
        }

        protected internal void RequestDoubleClick()
        {
            DrawingElementContainer container = Container ?? this as DrawingElementContainer;
            if (container != null)
                container.BubbleDoubleClick(this);
        }

        #endregion

        #region Drag and drop

        public virtual void OnDragEnter()
        {
        }

        public virtual void OnDragOver(DragDropEventArgs e)
        {
        }

        public virtual void OnDragDrop(DragDropEventArgs e)
        {
        }

        public virtual void OnDragLeave()
        {
        }

        #endregion

        #region Disposing

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;
            StopClickTimer();
            if (_resourcesAllocated)
            {
                _resourcesAllocated = false;
                FreeDrawingResources();
                foreach (ISimpleDrawing drawing in _simpleDrawings)
                    drawing.FreeResources();
            }
        }

        #endregion
    }
}
