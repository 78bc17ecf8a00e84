/*
 * Draws a paper view's design content into the element's inner bounds. When the view has no design
 * panel, it draws a centered hint text instead. OnDraw builds a GDI context from the drawing
 * context, asks GetDesignPanel which panel to show, and converts the bounds to the target unit
 * before drawing.
 */
using System.Collections.Generic;
using System.Drawing;
using Solrilor.Graph.Drawing;
using Solrilor.Interfaces.Gdi;
using Solrilor.Utils;
using Solrilor.Utils.GDI;

namespace Solrilor.Documentation.Design
{
    public class PaperViewImage : DrawingElement
    {
        PaperView _paperView;

        public PaperView PaperView
        {
            get { return _paperView; }
        }

        public PaperViewImage(PaperView paperView)
        {
            _paperView = paperView;
        }


        protected override void OnDraw(DrawingContext c)
        {
            RectangleF imgRect = RectangleF.Empty;

            // A pixel page unit gets the rectangle in pixels; every other page unit, printers
            // included, gets millimeters.
            Unit toPrinterUnit = c.graphics.PageUnit == GraphicsUnit.Pixel ? Unit.Pixel : Unit.Millimeter;
            // InnerBounds is read as millimeters. ConvertF below turns it into the chosen unit
            // using only the horizontal DPI.
            UnitRectangle printerRect = new UnitRectangle(this.InnerBounds, Unit.Millimeter);
            
            GdiDrawingContext drawContext = new GdiDrawingContext(c.graphics, c.IsPrinter);

            DesignPanel designPanel = GetDesignPanel(this.PaperView);
            if (designPanel != null)
            {
                designPanel.DrawOn(drawContext , printerRect.ConvertF(c.graphics.DpiX, toPrinterUnit));
            }
            else
            {
                DrawingHelper.RenderText(c.graphics, ResDocPlugin.AddPageToDocumentationWindow, _paperView.Font, Brushes.Black, printerRect.ConvertF(c.graphics.DpiX, toPrinterUnit), ContentAlignment.MiddleCenter);
            }
        }

        /// <summary>
        /// Returns the selection's active panel if there is one, otherwise the view's first panel,
        /// otherwise null. The cast expects an ElementSelection to be registered with the view's
        /// service locator.
        /// </summary>
        public static DesignPanel GetDesignPanel(PaperView paperView)
        {
            List<DesignPanel> designPanels = paperView.GetDesignPanels();
			var elementSelection = (Elements.ElementSelection)paperView.ServiceLocator.GetService(typeof(Elements.ElementSelection));
            
            if (elementSelection.ActiveDesignPanel != null)
		    {
			    return elementSelection.ActiveDesignPanel;
		    }
            if (designPanels.Count > 0)
            {
                return designPanels[0];
            }
            return null;
        }
    }
}
