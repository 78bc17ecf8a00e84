/*
 * Draws a text label and, while the owning channel box reports its scalar values as not
 * calculated, an exclamation mark near the label's right edge. All three constructors share one
 * setup that stores the box and registers the exclamation drawing with the label.
 */
using System.Drawing;

using Solrilor.Utils;
using Solrilor.Graph.Drawing.SimpleDrawing;
using Solrilor.Graph.Drawing;

namespace Solrilor.Scope
{
    public class LabelDrawingWithExclamation : LabelDrawing
    {
        private ChannelBox _ChannelBox;
        ExclamationDrawing _ExclamationDrawing;

        private void Initialize(ChannelBox box)
        {
            _ChannelBox = box;
            _ExclamationDrawing = new ExclamationDrawing();
            AddSimpleDrawing(_ExclamationDrawing);
        }

        public LabelDrawingWithExclamation(ChannelBox box)
        {
            Initialize(box);
        }

        public LabelDrawingWithExclamation(ChannelBox box, string text, Font font) : base(text, font)
        {
            Initialize(box);
        }

        public LabelDrawingWithExclamation(ChannelBox box, string text) : base(text)
        {
            Initialize(box);
        }

        protected override void OnDraw(DrawingContext c)
        {
            base.OnDraw(c);

            if (_ChannelBox.ScalarValuesNotCalculated)
            {
                var ptCenter = DrawingHelper.GetCenterPoint(InnerBounds);
                // Keeps the vertical centre but moves X to 2.5 units inside the right edge, so the
                // mark sits at the end of the label.
                ptCenter = new PointF(InnerBounds.Right - 2.5f, ptCenter.Y);
                _ExclamationDrawing.Draw(c, ptCenter);
            }
        }
    }
}
