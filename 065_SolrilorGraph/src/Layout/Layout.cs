/*
 * Splits its BorderBounds into a grid whose inner dividers are the offsets in xPosLay and yPosLay,
 * measured from the left and top edges. RecalculateLayout raises RecalculateLayoutEvent. Its
 * handlers receive the layout and can fill the offsets through XPosLay and YPosLay, which return
 * the arrays themselves. SetDrawingBounds recalculates only when the bounds change or
 * InvalidateLayout was called. It then gives every child the rectangle named by the
 * LayoutCellReference in its ContainerData.
 */
using Solrilor.Graph.Layout;
using System;
using System.Drawing;
using Solrilor.Graph.Drawing;

namespace Solrilor.Graph.Layout
{
    public class Layout : DrawingElementContainer
    {
        public class RecalculateEventArgs : EventArgs
        {
            public Layout layout;
            public RectangleF bounds;
            public DrawingContext ctx;
            public RecalculateEventArgs(Layout layout, RectangleF bounds, DrawingContext ctx)
            {
                this.layout = layout;
                this.bounds = bounds;
                this.ctx = ctx;
            }
        }

        /// <summary>
        /// Stores a first and last row and column. The single-cell constructor uses the same index
        /// for both, and the rectangle is computed on demand, so it follows later divider changes.
        /// </summary>
        public class LayoutCellReference
        {
            private Layout _layout;
            private int _row1, _row2;
            private int _col1, _col2;
            public LayoutCellReference(Layout layout, int row, int col)
            {
                _layout = layout;
                _row1 = row;
                _row2 = row;
                _col1 = col;
                _col2 = col;
            }
            public LayoutCellReference(Layout layout, int row1, int row2, int col1, int col2)
            {
                _layout = layout;
                _row1 = row1;
                _row2 = row2;
                _col1 = col1;
                _col2 = col2;
            }

            public RectangleF GetRectangle()
            {
                return _layout.GetCellSpanBounds(_row1, _row2, _col1, _col2);
            }
        }

        protected float[] xPosLay;

        protected float[] yPosLay;

        public float[] XPosLay
        {
            get { return xPosLay; }
        }

        public float[] YPosLay
        {
            get { return yPosLay; }
        }

        protected string LayoutName;
        private bool _LayoutChanged;

        /// <summary>
        /// n columns have n - 1 inner dividers, so a count below 1 gives a negative array length
        /// and throws.
        /// </summary>
        public Layout(int numRows, int numColumns)
        {
            xPosLay = new float[numColumns - 1];
            yPosLay = new float[numRows - 1];
        }

        public Layout(string LayoutName, int numRows, int numColumns)
            : this(numRows, numColumns)
        {

            this.LayoutName = LayoutName;
        }

        public RectangleF GetCellBounds(int row, int col)
        {
            return GetCellSpanBounds(row, row, col, col);
        }

        /// <summary>
        /// rowSpan and colSpan act as last indices, not counts. Take three columns with dividers 30
        /// and 70 on Left 0, Right 100, with no padding. Columns 1 to 1 give 30..70. Columns 2 to 2
        /// find no divider at index 2, so they end at Right, giving 70..100. Padding is taken off
        /// each cell, and a negative size is clamped to 0.
        /// </summary>
        public RectangleF GetCellSpanBounds(int row, int rowSpan, int col, int colSpan)
        {
            RectangleF bounds = BorderBounds;
            float xmin = bounds.Left + (col == 0 ? 0 : xPosLay[col - 1]) + paddingLeft;
            float xmax = (colSpan < xPosLay.Length ? bounds.Left + xPosLay[colSpan] : bounds.Right) - paddingRight;
            float ymin = bounds.Top + (row == 0 ? 0 : yPosLay[row - 1]) + paddingTop;
            float ymax = (rowSpan < yPosLay.Length ? bounds.Top + yPosLay[rowSpan] : bounds.Bottom) - paddingBottom;
            float width = xmax - xmin;
            float height = ymax - ymin;
            if (width < 0) width = 0;
            if (height < 0) height = 0;
            return new RectangleF(xmin, ymin, width, height);
        }
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            bool recalc = (!cellBounds.HasValue || cellBounds.Value != bounds);
            if (recalc || _LayoutChanged)
            {
                ResetDrawing();
                cellBounds = bounds;
                RecalculateLayout(c);
                _LayoutChanged = false;
            }

            // Children are placed on every call, even without a recalculation. Each child's
            // ContainerData must be a LayoutCellReference or the cast throws.
            foreach (DrawingElement o in this.Elements)
            {
                LayoutCellReference cellRef = (LayoutCellReference)o.ContainerData;
                RectangleF boundsForChild = cellRef.GetRectangle();
                o.SetDrawingBounds(boundsForChild, c);
            }

            // Runs only when the bounds changed, not after InvalidateLayout alone.
            if (recalc)
            {
                OnSetDrawingBounds(bounds, c);
            }
        }

        protected event EventHandler<RecalculateEventArgs> recalculateLayoutEvent;
        public event EventHandler<RecalculateEventArgs> RecalculateLayoutEvent
        {
            add { recalculateLayoutEvent += value; }
            remove { recalculateLayoutEvent -= value; }
        }
        protected virtual void RecalculateLayout(DrawingContext c)
        {
            RaiseChangedEvent(new RecalculateEventArgs(this, BorderBounds, c));
        }
        /// <summary>
        /// Takes effect at the next SetDrawingBounds and does not request a redraw itself.
        /// </summary>
        public void InvalidateLayout()
        {
            _LayoutChanged = true;
        }
        protected virtual void RaiseChangedEvent(RecalculateEventArgs args)
        {
            // Copy to a temporary variable to be thread safe.
            EventHandler<RecalculateEventArgs> handler = recalculateLayoutEvent;
            if (handler != null)
            {
                handler(this, args);
            }
        }


        public void Add(DrawingElement element, int row, int col)
        {
            Add(element, new LayoutCellReference(this, row, col));
        }
        public void Add(DrawingElement element, int row, int col, int containerIndex)
        {
            Add(element, new LayoutCellReference(this, row, col), containerIndex);
        }
        /// <summary>
        /// row2 and col2 are the last row and column covered, so (0, 1, 0, 2) spans rows 0 to 1 and
        /// columns 0 to 2.
        /// </summary>
        public void Add(DrawingElement element, int row1, int row2, int col1, int col2)
        {
            Add(element, new LayoutCellReference(this, row1, row2, col1, col2));
        }
    }


}
