/*
 * Builds a button as a container whose only direct child is a PanelDrawing docked to fill it. An
 * element passed in goes into that panel, and a simple drawing is kept on the button itself.
 * OnDraw paints a translucent white highlight over BorderBounds while the mouse is over the
 * button, then the simple drawings centred in InnerBounds, then the base drawing.
 */
using Solrilor.Graph.Drawing.SimpleDrawing;
using Solrilor.Graph.Layout;
using Solrilor.Utils;
using System.Collections.Generic;
using System.Drawing;

namespace Solrilor.Graph.Drawing
{
    public class ButtonDrawing : DrawingElementContainer
    {
        Brush _SelectionBrush;

        PanelDrawing _panel = new PanelDrawing();

        /// <summary>
        /// Defaults are a white border turned on, selection enabled, a size of 20 by 7, and bubbled
        /// events.
        /// </summary>
        public ButtonDrawing()
        {
            _panel.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
            Add(_panel);

            BorderColor = Color.White;
            EnableBorder = true;
            EnableSelection = true;

            Width = 20;
            Height = 7;

            Name = "ButtonDrawing";

            BubbleEvent = true;
        }

        /// <summary>
        /// The element's DockStyle is overwritten with Fill so it takes the whole panel.
        /// </summary>
        public ButtonDrawing(DrawingElement element)
            : this()
        {
            element.DockStyle = DockStyle.Fill;
            _panel.Add(element);

        }

        public ButtonDrawing(ISimpleDrawing simpleDrawing) : 
            this()
        {
            this.AddSimpleDrawing(simpleDrawing);
        }

        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            

            return base.PointTest(ctx);
        }

         /// <summary>
         /// The brush exists only between AllocateDrawingResources and FreeDrawingResources, and
         /// OnDraw uses it whenever the mouse is over the button.
         /// </summary>
         protected override void AllocateDrawingResources()
        {
            _SelectionBrush = new SolidBrush(Color.FromArgb(200, Color.White));
        }

        protected override void FreeDrawingResources()
        {
            _SelectionBrush.Dispose();
        }

        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            base.SetDrawingBounds(bounds, c);
        }

        public override RectangleF CellBounds
        {
            get
            {
                return base.CellBounds;
            }
        }

        public override float Height
        {
            get 
            {
                return base.Height;   
            }
            set
            {
                base.Height = value;   
            }
        }

        protected override void OnDraw(DrawingContext c)
        {
             if (this.IsMouseOver)
            {
                c.graphics.FillRectangle(_SelectionBrush, this.BorderBounds);
            }

            var center = DrawingHelper.GetCenterPoint(this.InnerBounds);
            this.DrawSimpleDrawings(c, center);


            base.OnDraw(c);
        }
    }
}
