/*
 * Draws a translucent gray strip next to an ExpanderArrow and centers the expander's ShowText in
 * it, on the side set by the expander's Position. Any other source element gets only the base
 * drawing. The strip is filled with the brush of a pen that AllocateDrawingResources creates and
 * FreeDrawingResources disposes, so OnDrawItself depends on the allocation having run first.
 * DrawShowText rotates the text for left and right expanders and restores the graphics state
 * afterwards.
 */
using System.Drawing;

using Solrilor.Utils;

namespace Solrilor.Graph.Drawing
{
	/// <summary>
	///    This is drawing object that used by the layout drawings (<see cref="ExpanderDrawing"/>) to
	///    visualize the euclidean space.
	/// <remarks>
	///    You do not need to handle any mouse event, as this is done automatically when the 
	///    element is added to the <see cref="DrawingPlane"/> as known as a GridLayoutDrawing.
	/// </remarks>
	/// </summary>
	/// <seealso cref="ExpanderDrawing"/>
	/// <seealso cref="ExpanderArrow"/>
	/// <seealso cref="Solrilor.Graph.Layout"/>
   public class ShadowExpanderDrawing : DrawingElement
   {
      /// <summary>
      /// Null until AllocateDrawingResources runs; its gray color at alpha 150 is used as a fill
      /// through its Brush.
      /// </summary>
      private Pen _WhitePen = null;

      protected override void AllocateDrawingResources()
      {
         // alloc your resources like pens or brushes here
         _WhitePen = new Pen(Color.FromArgb(150,Color.Gray), 0.25f);

         base.AllocateDrawingResources();
      }

      protected override void FreeDrawingResources()
      {
         // Dealloc your resources like pens or brushes here
         _WhitePen.Dispose();

         base.FreeDrawingResources();
      }
      protected override void OnDrawItself(DrawingContext c, DrawingElement SourceElement)
      {
         // Runs the base OnDraw with the context before any shadow strip is added.
         base.OnDraw(c);

         if (SourceElement is ExpanderArrow)
         {
              ExpanderArrow ea = (ExpanderArrow)SourceElement;             
              switch (ea.Expander.Position)
              {
                  case ExpanderPosition.Top:
                      {
                          // Top: a 20-unit-tall strip directly below the arrow's inner bounds,
                          // with the same width; inner bounds (10, 5, 40, 8) give (10, 13, 40,
                          // 20).
                          RectangleF bounds = new RectangleF(SourceElement.InnerBounds.X, SourceElement.InnerBounds.Bottom, SourceElement.InnerBounds.Width, 20.0f);
                          PointF center = DrawingHelper.GetCenterPoint(bounds);

                          c.graphics.FillRectangle(_WhitePen.Brush, bounds);
                          DrawShowText(c, ea, center);
                          
                          break;
                      }
                  case ExpanderPosition.Bottom:
                      {
                          // Bottom: the same 20-unit strip placed directly above the inner bounds.
                          RectangleF bounds = new RectangleF(SourceElement.InnerBounds.X, SourceElement.InnerBounds.Y - 20.0f, SourceElement.InnerBounds.Width, 20.0f);
                          PointF center = DrawingHelper.GetCenterPoint(bounds);

                          c.graphics.FillRectangle(_WhitePen.Brush, bounds);
                          DrawShowText(c, ea, center);

                          break;
                      }                 
                  case ExpanderPosition.Left:
                      {
                          // Left: a 20-unit-wide strip directly to the right of the inner bounds,
                          // with the same height.
                          RectangleF bounds = new RectangleF(SourceElement.InnerBounds.Right, SourceElement.InnerBounds.Y, 20.0f, SourceElement.InnerBounds.Height);
                           PointF center = DrawingHelper.GetCenterPoint(bounds);

                          c.graphics.FillRectangle(_WhitePen.Brush, bounds);
                          DrawShowText(c, ea, center);
                          break;
                      }
                  case ExpanderPosition.Right:
                      {
                          // Right: a 20-unit-wide strip directly to the left of the inner bounds.
                          RectangleF bounds = new RectangleF(SourceElement.InnerBounds.Left - 20.0f, SourceElement.InnerBounds.Y, 20.0f, SourceElement.InnerBounds.Height);
                           PointF center = DrawingHelper.GetCenterPoint(bounds);

                          c.graphics.FillRectangle(_WhitePen.Brush, bounds);
                          DrawShowText(c, ea, center);
                          break;
                      }
              }
         }
      }

      private void DrawShowText(DrawingContext ctx, ExpanderArrow expanderArrow, PointF center)
      {
          // The font is created and disposed on every call.
          using (Font font = new Font("Arial Narrow", 16.0f))
          {

              // The state is saved so that the rotation below can be undone and later drawing is
              // not rotated.
              System.Drawing.Drawing2D.GraphicsState gs = ctx.graphics.Save();

              if (expanderArrow.Expander.Position == ExpanderPosition.Left || expanderArrow.Expander.Position == ExpanderPosition.Right)
              {
                  ctx.graphics.RotateTransform(90.0f);
                  // A 90° rotation maps a world point (x, y) to (−y, x), so drawing at (cy, −cx)
                  // lands on (cx, cy); for example, center (30, 50) is drawn at (50, −30).
                  center = new PointF(center.Y, -center.X);
              }
              DrawingHelper.DrawTextCentered(ctx.graphics, expanderArrow.Expander.ShowText, font, Brushes.White, center);

              ctx.graphics.Restore(gs);
          }
      }
   }
}
