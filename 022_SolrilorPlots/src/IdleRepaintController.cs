using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;

namespace Solrilor.Plots
{
    /// <summary>
    /// Controller of a <see cref="DrawingArea"/>: changed elements are not painted at once but
    /// marked through IUpdateNeeded, so the area repaints once when the application is idle. It
    /// also lists the waveform displays shown in the area, which are disposed with it.
    /// </summary>
    public class IdleRepaintController : DrawingAreaController
    {
        private readonly IUpdateNeeded _updateNeeded;
        private readonly List<WaveformDisplay> _displays = new List<WaveformDisplay>();

        public IdleRepaintController(Control control, Solrilor.Graph.MainDrawings.Drawing drawing, SelectionHelper selectionHelper, IUpdateNeeded updateNeeded)
            : base(control, drawing, selectionHelper)
        {
            _updateNeeded = updateNeeded;
        }

        public List<WaveformDisplay> Displays
        {
            get { return _displays; }
        }

        protected override void HandleDrawingElementChanged(DrawingElement drawingElement)
        {
            if (_updateNeeded != null)
                _updateNeeded.UpdateNeeded = true;
            else
                base.HandleDrawingElementChanged(drawingElement);
        }
    }
}
