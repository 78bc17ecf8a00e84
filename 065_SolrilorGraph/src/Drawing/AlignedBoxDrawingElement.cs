/*
 * Places a box inside the area that the base element assigns. SetDrawingBounds measures the
 * content through the abstract GetContentSize, adds padding, and aligns the result within
 * base.BorderBounds, storing it in _BoxBounds. The overridden BorderBounds then returns that box,
 * so any drawing code that reads BorderBounds works on the aligned box rather than the whole cell.
 * PreferredSize counts margin and padding, while the drawn box counts padding only. Every style
 * setter calls NeedsRedraw only when the value actually changes.
 */
using System;
using System.Drawing;
using Solrilor.Graph.Drawing;

namespace Solrilor.Graph.Drawing
{
    public abstract class AlignedBoxDrawingElement : DrawingElement
    {
        #region Fields

        protected bool fillBackground;

        protected bool showBorder;

        protected float borderWidth;

        protected Color backgroundColor;

        protected Color borderColor;


        #endregion

        #region some settings

        /// <summary>
        /// Defaults applied after the base ones are a white filled background, a black border 0.25
        /// wide and centred content. Derived classes override this, call it first and then replace
        /// values.
        /// </summary>
        protected override void InitializeAttributes()
        {
            base.InitializeAttributes();
            fillBackground = true;
            backgroundColor = Color.White;
            showBorder = true;
            borderColor = Color.Black;
            borderWidth = 0.25f;
            alignment = System.Drawing.ContentAlignment.MiddleCenter;
        }

        public bool FillBackground
        {
            get { return fillBackground; }
            set
            {
                if (fillBackground != value)
                {
                    fillBackground = value;
                    NeedsRedraw();
                }
            }
        }

        public override System.Drawing.Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                if (backgroundColor != value)
                {
                    backgroundColor = value;
                    NeedsRedraw();
                }
            }
        }

        public bool ShowBorder
        {
            get { return showBorder; }
            set
            {
                if (showBorder != value)
                {
                    showBorder = value;
                    NeedsRedraw();
                }
            }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set
            {
                if (borderColor != value)
                {
                    borderColor = value;
                    NeedsRedraw();
                }
            }
        }

        public float BorderWidth
        {
            get { return borderWidth; }
            set
            {
                if (borderWidth != value)
                {
                    borderWidth = value;
                    NeedsRedraw();
                }
            }
        }

        protected ContentAlignment alignment;
        public ContentAlignment Alignment
        {
            get { return alignment; }
            set
            {
                if (alignment != value)
                {
                    alignment = value;
                    NeedsRedraw();
                }
            }
        }


        #endregion

        #region general


        /// <summary>
        /// The brush and pen factories return new objects that the caller disposes. The flag they
        /// receive is IsPrinter and not IsSnapshot, and these base versions ignore it.
        /// </summary>
        protected virtual Brush CreateBackgroundBrush(bool isPrinter)
        {
            return new SolidBrush(this.backgroundColor);
        }

        protected virtual Pen CreateBorderPen(bool isPrinter)
        {
            return new Pen(this.borderColor, this.borderWidth);
        }

        protected abstract SizeF GetContentSize(DrawingContext c);

        /// <summary>
        /// Reads base.BorderBounds, the area set by the base class, not the box this class returns.
        /// x takes the left edge, the centre, or (for every Right alignment, through default) the
        /// right edge. y likewise takes the bottom, the middle, or the top through default. Example
        /// with Left 0, Right 100 and a box 40 wide: left gives 0, centre gives 50 - 20 = 30, and
        /// right gives 60. A box wider than the bounds gets a negative offset from centre or right
        /// and extends past the left edge.
        /// </summary>
        protected virtual RectangleF ComputeBoxPosition(DrawingContext c, SizeF size)
        {
            RectangleF bounds = base.BorderBounds;
            float x;
            switch (Alignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    x = bounds.Left;
                    break;
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    x = (bounds.Left + bounds.Right) / 2 - size.Width / 2;
                    break;
                default:
                    x = bounds.Right - size.Width;
                    break;
            }
            float y;
            switch (Alignment)
            {
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    y = bounds.Bottom - size.Height;
                    break;
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    y = (bounds.Top + bounds.Bottom) / 2 - size.Height / 2;
                    break;
                default:
                    y = bounds.Top;
                    break;
            }
            return new RectangleF(x, y, size.Width, size.Height);
        }

        /// <summary>
        /// Margin is counted only here, for PreferredSize; AddPadding is what sizes the drawn box.
        /// </summary>
        protected virtual SizeF AddMarginAndPadding(SizeF contentSize)
        {
            return new SizeF(contentSize.Width + marginLeft + marginRight + paddingLeft + paddingRight,
                contentSize.Height + marginTop + marginBottom + paddingTop + paddingBottom);
        }
        protected virtual SizeF AddPadding(SizeF contentSize)
        {
            return new SizeF(contentSize.Width + paddingLeft + paddingRight, contentSize.Height + paddingTop + paddingBottom);
        }

        /// <summary>
        /// The box is recomputed on every call, after the base class has handled the new bounds,
        /// because the placement reads base.BorderBounds.
        /// </summary>
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            base.SetDrawingBounds(bounds, c);
            CalculateBoxBounds(c);
        }

        /// <summary>
        /// Aligned box in drawing coordinates, set by CalculateBoxBounds and returned by
        /// BorderBounds.
        /// </summary>
        RectangleF _BoxBounds;

        protected virtual void CalculateBoxBounds(DrawingContext c)
        {
            SizeF size = AddPadding(GetContentSize(c));
            _BoxBounds = ComputeBoxPosition(c, size);
        }

        /// <summary>
        /// Throws InvalidOperationException while cellBounds has no value, so the box can't be read
        /// before bounds are assigned.
        /// </summary>
        public override System.Drawing.RectangleF BorderBounds
        {
            get
            {
                if (!cellBounds.HasValue)
                    throw new InvalidOperationException(ResZalraNexGraph.CellBoundsNotAssigned);
                return _BoxBounds;
            }
        }

        /// <summary>
        /// Clips to CellBounds grown by half a unit on every side, so strokes lying on the cell
        /// edge are not cut off.
        /// </summary>
        protected virtual void InflateClip(DrawingContext c)
        {
            RectangleF clipRect = CellBounds;
            RectangleF newRect = clipRect;
            newRect.Inflate(.5f, .5f);
            c.graphics.SetClip(newRect);
        }
        protected virtual void DrawBackground(DrawingContext c, RectangleF box)
        {
            if (fillBackground)
            {
                using (Brush brush = CreateBackgroundBrush(c.IsPrinter && !c.IsSnapshot))
                {
                    c.graphics.FillRectangle(brush, box);
                }
            }
        }
        /// <summary>
        /// DrawRectangle strokes along the box edges, so part of a wide pen falls outside the box.
        /// </summary>
        protected virtual void DrawBorder(DrawingContext c, RectangleF box)
        {
            if (showBorder)
            {
                using (Pen boxPen = CreateBorderPen(c.IsPrinter && !c.IsSnapshot))
                {
                    c.graphics.DrawRectangle(boxPen, box.X, box.Y, box.Width, box.Height);
                }
            }
        }

        /// <summary>
        /// Example: content 30 x 10 with every margin 1 and every padding 2 gives 30 + 2 + 4 = 36
        /// by 10 + 2 + 4 = 16.
        /// </summary>
        public override SizeF PreferredSize(DrawingContext c)
        {
            return AddMarginAndPadding(GetContentSize(c));
        }

        #endregion

    }
}
