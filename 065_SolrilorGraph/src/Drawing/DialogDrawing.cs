/*
 * Sets up a panel as a dialog inside a drawing, with a round white border on a black background.
 * It keeps itself within its container's right border, and hit tests report it only while the
 * point lies inside its border bounds.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using Solrilor.Graph.Misc;
using Solrilor.Graph.Layout;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.MainDrawings;

#endregion

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Panel mit runder Umrandung, das als Dialog innerhalb einer Zeichnung dargestellt wird.
    /// </summary>
	public class DialogDrawing : PanelDrawing
	{
        public DialogDrawing( )
        : base()
        {
            BorderType = BorderType.Round;
            DockStyle = DockStyle.None;
            EnableBorder = true;
            BorderThickness = 0.5f;
            BorderColor = Color.White;
            EnableBackground = true;
            BackgroundColor = Color.Black;
            BubbleEvent = true;
        }

        /// <summary>
        /// Yields at most one result, which refers to this element, and yields nothing when the
        /// point is outside BorderBounds.
        /// </summary>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            if (BorderBounds.Contains(ctx.X, ctx.Y)) 
            {
                yield return new PointTestResult(this, 0, 1);
            }
        }

        protected override void OnLocationChanged()
        {
        	DrawingElementContainer cnt = Container;
            if (cnt == null)
                return;

            // Only the right edge is checked: with a container right border of 200, a width of 50
            // and an XPos of 180, XPos becomes 150.
            if (XPos + Width > cnt.BorderBounds.Right)
                XPos = cnt.BorderBounds.Right - Width;
        }

		protected override void OnSizeChanged()
		{
        	DrawingElementContainer cnt = Container;
		}
	}
}
