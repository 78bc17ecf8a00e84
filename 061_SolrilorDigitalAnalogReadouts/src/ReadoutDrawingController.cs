/*
 * A drawing-area controller that reacts to a drawing-element change only by setting the
 * UpdateNeeded flag on the object it was given, leaving the repaint to whoever checks that flag.
 */
namespace Solrilor.DigitalAnalogReadouts
{
    using System.Windows.Forms;
    using Solrilor.Graph.Drawing;

    public class ReadoutDrawingController : DrawingAreaController
    {
        private IUpdateNeeded _updateNeeded;

        
        public ReadoutDrawingController(Control control, Solrilor.Graph.MainDrawings.Drawing drawing, IUpdateNeeded updateNeeded)
            : base(control, drawing)
        {
            _updateNeeded = updateNeeded;
           
        }

        protected override void HandleDrawingElementChanged(DrawingElement drawingElement)
        {
            _updateNeeded.UpdateNeeded = true;
        }
    }
    }
