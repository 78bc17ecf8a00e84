/*
 * Draws a thin gray frame around the element's inner bounds. The 0.25-wide pen is created when
 * drawing resources are allocated and disposed when they are freed.
 */
using Solrilor.Graph;
using System.Drawing;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Scales;

namespace Solrilor.Plots
{
    public class ScopeBorder : DrawingElement{
		Pen _borderPen;
		
		protected override void AllocateDrawingResources(){
            this._borderPen = new Pen(Brushes.Gray, 0.25f);
		}
		
		protected override void FreeDrawingResources(){
			if(this._borderPen != null) this._borderPen.Dispose();
		}

		protected override void OnDraw(DrawingContext c){
			
			base.OnDraw(c);

			Graphics g= c.graphics;

			g.DrawRectangle(this._borderPen, InnerBounds.X, InnerBounds.Y, InnerBounds.Width, InnerBounds.Height);
		}
    }
}
