/*
 * Draws an optional message as white centred text over a grey fill with alpha 150 of 255, and
 * draws nothing when Text is null or empty. The brush and font are created and disposed within
 * each draw call, so the element holds no drawing resources between draws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;

namespace Solrilor.Scope
{
    public class MessageDrawing : DrawingElement
    {

        private string _message;
        
        public string Text
        {
            get { return _message; }
            set { _message = value; }
        }

        public MessageDrawing()
        {
        }

        protected override void OnDrawItself(DrawingContext c, DrawingElement SourceElement)
        {
            if (!String.IsNullOrEmpty(Text))
            {
                base.OnDraw(c);
                using (Brush brush = new SolidBrush(Color.FromArgb(150, Color.Gray)))
                {
                    c.graphics.FillRectangle(brush, this.InnerBounds);
                    PointF CenterPoint = DrawingHelper.GetCenterPoint(this.InnerBounds);
                    using (Font font = new Font("Arial Narrow", 16))
                    {
                        DrawingHelper.DrawTextCentered(c.graphics, Text, font, Brushes.White, CenterPoint);
                    }
                }
            }
        }

        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            // Any point inside the inner bounds reports a hit, whether or not a message is set.
            if (InnerBounds.Contains(ctx.Point))
            {
                yield return new PointTestResult(this, 0, 1);
            }
        }
    }
}
