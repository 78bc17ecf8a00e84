/*
 * A grey panel with a thin white border whose Text is shown by one label that fills it.
 */
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Layout;

namespace Solrilor.Scope
{
    public class TooltipMessage : DrawingElementContainer
    {
        private LabelDrawing _label;

        public TooltipMessage()
        {
            this.EnableBorder = true;
            this.BorderColor = System.Drawing.Color.White;
            this.BorderThickness = 0.25f;
            this.BackgroundColor = System.Drawing.Color.LightGray;

            _label = new LabelDrawing();
            _label.DockStyle = DockStyle.Fill;

            Add(_label);
        }

        /// <summary>
        /// Reads and writes the label's text directly; the container keeps no copy of its own.
        /// </summary>
        public override string Text
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }

        protected override void OnDrawItself(DrawingContext ctx, DrawingElement element)
        {
            base.OnDrawItself(ctx, element);
        }
    }

}
