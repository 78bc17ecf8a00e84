using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;

namespace Solrilor.Plots
{
    /// <summary>
    /// Plot grid that zooms by mouse wheel and, while the cursor only moves, forwards point tests
    /// to the elements it contains before reporting itself.
    /// </summary>
    public class TransASGrid : CartesianGrid
    {
        public TransASGrid(CartesianAxis xAxis, CartesianAxis yAxis, CartesianAxis[] relatedYAxises)
            : base(xAxis, yAxis, relatedYAxises)
        {
        }

        protected override Brush CreateBackgroundBrush(bool printer)
        {
            return base.CreateBackgroundBrush(printer);
        }

        protected override Pen CreateMarkPen(int level, bool printer)
        {
            // Printed marks are always black with the width chosen per level; screen marks keep
            // the base behaviour.
            if (printer)
            {
                Color line_color = Color.Black;
                // Levels beyond the markWidths table fall back to a quarter-width line, so any
                // level can be printed without an index error.
                float width = level >= markWidths.Length ? 0.25f : markWidths[level];
                return new Pen(line_color, width);
            }
            else
            {
                return base.CreateMarkPen(level, printer);
            }
        }

        protected override Pen CreateGridPen(int level, bool printer)
        {
            return base.CreateGridPen(level, printer);
        }

        /// <summary> Return the general mouse cursor for this drawing element. </summary>
        public override Cursor GetCursor()
        {
            return Cursors.Arrow;
        }

        /// <summary> Test if this element lies within the required distance from the position given in the context. </summary>
        /// <returns> The results (if any) are yielded back to the caller. </returns>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            // Hit-testing is only done while tracking; during a drag or other action the grid
            // yields nothing, so it does not compete with the dragged element.
            if (ctx.State != MouseAction.None) // only while the user just moves the cursor
            {
                yield break;
            }

            float x = ctx.X, y = ctx.Y;     // position in mm

            foreach (DrawingElement elm in ContainedElements)
            {
                // Elements that are not drawn or are invisible are skipped, so hidden traces are
                // never hit.
                if (elm.IsDrawn == false || elm.IsInvisible())
                {
                    continue;
                }

                // Contained elements are asked only when the cursor lies in their cell and are
                // yielded before the grid itself, so a trace or label under the cursor is offered
                // ahead of the grid.
                if (elm.CellBounds.Contains(ctx.X, ctx.Y))
                {
                    foreach (PointTestResult res in elm.PointTest(ctx))
                    {                      
                        yield return res;
                    }
                }
            }

            // Grid is active for snapping
            if (BorderBounds.Contains(x, y))
            {
                // Distance 0 means the grid always matches anywhere inside its border, which keeps
                // it available for snapping.
                yield return new PointTestResult(this, 0, 1); 
            }
        }

        // 2017-08: new definiftin: SHIFT: Zoom x axis; CTRL: Zoom x, and all vertical axises
        //                          Nothing: Zoom all vertical exes
        public override void MouseWheel(MouseEventArgs e, PointF mousePosMm, bool isSender,
                               MouseState mouseState)
        {
            /////////// Zoom only XAxis
            if (Control.ModifierKeys == Keys.Shift)
            {
                // Shift alone zooms only the time axis. The test is for equality, so Shift
                // combined with another modifier falls through to the vertical zoom.
                XAxis.MouseWheel(e, mousePosMm, isSender, MouseState.ZoomingWheel);
            }

            /////////// Zoom XAxis and y Axises
            else if (Control.ModifierKeys == Keys.Control)
            {
                TransAsAxisBase ax = XAxis as TransAsAxisBase;
                // With Ctrl the time axis and every value axis get the same wheel event. Each
                // value axis is cast to TransAsAxisBase and used without a null check, so every
                // entry in YAxes must be of that type.
                XAxis.MouseWheel(e, mousePosMm, isSender, MouseState.ZoomingWheel);

                for (int yi = 0; yi < YAxes.Length; yi++)
                {
                    TransAsAxisBase axy = YAxes[yi] as TransAsAxisBase;
                    axy.MouseWheel(e, mousePosMm, isSender, MouseState.ZoomingWheel);
                }
            }

            /////////// Zoom only Y Axises
            else
            {
                // With no modifier, or an unmatched combination, only the value axes zoom.
                for (int yi = 0; yi < YAxes.Length; yi++)
                {
                    TransAsAxisBase axy = YAxes[yi] as TransAsAxisBase;
                    axy.MouseWheel(e, mousePosMm, isSender, MouseState.ZoomingWheel);                    
                }
            }
        }
    }
}
