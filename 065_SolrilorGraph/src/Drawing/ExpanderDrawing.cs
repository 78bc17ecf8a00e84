using System;
using System.Drawing;
using Solrilor.Graph.Drawing.SimpleDrawing;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// A container that can fold its content away. A strip with an arrow lies on the side that
    /// faces the rest of the drawing (Position names where the expander sits); clicking it shows
    /// or hides the content and raises ExpandedEvent, so the owner can resize the expander.
    /// </summary>
    public class ExpanderDrawing : DrawingElementContainer
    {
        /// <summary>
        /// Thickness (mm) of the arrow strip.
        /// </summary>
        public const float ArrowSize = 5f;

        private readonly ExpanderArrow _arrow;
        private bool _isExpanded = true;

        public ExpanderDrawing()
            : this(ExpanderPosition.Bottom)
        {
        }

        public ExpanderDrawing(ExpanderPosition position)
        {
            Position = position;
            _arrow = new ExpanderArrow(this);
            base.Add(_arrow);
        }

        public ExpanderPosition Position { get; private set; }

        /// <summary>
        /// Text shown next to the arrow while the pointer is on it and the content is folded.
        /// </summary>
        public string ShowText { get; set; }

        /// <summary>
        /// While locked, the arrow does not fold or unfold the content; IsExpanded still does.
        /// </summary>
        public bool LockExpander { get; set; }

        public event EventHandler ExpandedEvent;

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                foreach (DrawingElement element in Elements)
                    if (element != _arrow)
                        element.Visible = value;
                if (ExpandedEvent != null)
                    ExpandedEvent(this, EventArgs.Empty);
                NeedsRedraw();
            }
        }

        public override void Add(DrawingElement element)
        {
            element.Visible = _isExpanded;
            base.Add(element);
        }

        /// <summary>
        /// The arrow takes the strip on the inner side, the content the rest.
        /// </summary>
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            if (cellBounds != bounds)
            {
                ResetDrawing();
                ApplyDrawingBounds(bounds);
            }
            RectangleF inner = InnerBounds;
            RectangleF arrow, content;
            float size = Math.Min(ArrowSize, Position == ExpanderPosition.Left || Position == ExpanderPosition.Right ? inner.Width : inner.Height);
            switch (Position)
            {
                case ExpanderPosition.Top:
                    arrow = new RectangleF(inner.X, inner.Bottom - size, inner.Width, size);
                    content = new RectangleF(inner.X, inner.Y, inner.Width, inner.Height - size);
                    break;
                case ExpanderPosition.Left:
                    arrow = new RectangleF(inner.Right - size, inner.Y, size, inner.Height);
                    content = new RectangleF(inner.X, inner.Y, inner.Width - size, inner.Height);
                    break;
                case ExpanderPosition.Right:
                    arrow = new RectangleF(inner.X, inner.Y, size, inner.Height);
                    content = new RectangleF(inner.X + size, inner.Y, inner.Width - size, inner.Height);
                    break;
                default:
                    arrow = new RectangleF(inner.X, inner.Y, inner.Width, size);
                    content = new RectangleF(inner.X, inner.Y + size, inner.Width, inner.Height - size);
                    break;
            }
            foreach (DrawingElement element in Elements.ToArray())
                element.SetDrawingBounds(element == _arrow ? arrow : content, c);
        }
    }

    /// <summary>
    /// The clickable strip of an ExpanderDrawing. The chevron points where a click moves the
    /// content; while folded and pointed at, the expander's ShowText is drawn over the drawing.
    /// </summary>
    public class ExpanderArrow : DrawingElement
    {
        private readonly ArrowDrawing _expand;
        private readonly ArrowDrawing _fold;
        private readonly ShadowExpanderDrawing _shadow = new ShadowExpanderDrawing();

        public ExpanderArrow(ExpanderDrawing expander)
        {
            Expander = expander;
            EnableSelection = true;
            ZOrder = 100;
            switch (expander.Position)
            {
                case ExpanderPosition.Top:
                    _expand = new ArrowDrawing(ArrowDrawing.ArrowType.Bottom);
                    _fold = new ArrowDrawing(ArrowDrawing.ArrowType.Top);
                    break;
                case ExpanderPosition.Left:
                    _expand = new ArrowDrawing(ArrowDrawing.ArrowType.Right);
                    _fold = new ArrowDrawing(ArrowDrawing.ArrowType.Left);
                    break;
                case ExpanderPosition.Right:
                    _expand = new ArrowDrawing(ArrowDrawing.ArrowType.Left);
                    _fold = new ArrowDrawing(ArrowDrawing.ArrowType.Right);
                    break;
                default:
                    _expand = new ArrowDrawing(ArrowDrawing.ArrowType.Top);
                    _fold = new ArrowDrawing(ArrowDrawing.ArrowType.Bottom);
                    break;
            }
            Click += ExpanderArrow_Click;
        }

        public ExpanderDrawing Expander { get; private set; }

        private void ExpanderArrow_Click(object sender, EventArgs e)
        {
            if (!Expander.LockExpander)
                Expander.IsExpanded = !Expander.IsExpanded;
        }

        protected override void AllocateDrawingResources()
        {
            _expand.AllocateResources();
            _fold.AllocateResources();
        }

        protected override void FreeDrawingResources()
        {
            _expand.FreeResources();
            _fold.FreeResources();
            _shadow.Dispose();
        }

        protected override void OnDraw(DrawingContext c)
        {
            RectangleF bounds = InnerBounds;
            PointF center = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            (Expander.IsExpanded ? _fold : _expand).Draw(c, center);
            Solrilor.Graph.MainDrawings.Drawing surface = DrawingSurface;
            if (IsMouseOver && !Expander.IsExpanded && !string.IsNullOrEmpty(Expander.ShowText) && surface != null)
                surface.DrawOnTop(c, this, _shadow);
        }
    }
}
