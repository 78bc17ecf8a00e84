/*
 * Draws a bordered element and then renders its LayoutDrawing into the inner bounds in page
 * coordinates. Optional BeforeDrawing and AfterDrawing callbacks receive the layout just before
 * and just after that rendering. The layout can be set only through the constructor; when it is
 * null, both callbacks are skipped.
 */
using System;
using System.Drawing.Drawing2D;

using Solrilor.Graph.Layout;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// The SurfaceDrawing allows an <see cref="ILayout"/> model to be used in a drawing.
    /// </summary>
    public class SurfaceDrawing : BorderDrawingElement
    {

        private LayoutDrawing _layoutDrawing;

        public SurfaceDrawing(LayoutDrawing layout)
        {
            this.LayoutDrawing = layout;
        }

        public LayoutDrawing LayoutDrawing
        {
            get { return _layoutDrawing; }
            private set { _layoutDrawing = value; }
        }

        public Action<LayoutDrawing> BeforeDrawing { get; set; }
        public Action<LayoutDrawing> AfterDrawing { get; set; }


        protected override void OnDraw(DrawingContext c)
        {
            base.OnDraw(c);


            if (this.LayoutDrawing != null)
            {
                if (BeforeDrawing != null)
                    BeforeDrawing(LayoutDrawing);

                // The inner bounds are taken after the base drawing, so the layout fills the area
                // inside the border.
                this.LayoutDrawing.DrawOn(c, this.InnerBounds, CoordinateSpace.Page);

                if (AfterDrawing != null)
                    AfterDrawing(LayoutDrawing);
            }
        }

    }
}
