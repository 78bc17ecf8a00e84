/*
 * Sets up a TransASPlot variant whose cursors A and B start hidden and whose Y axes use the range
 * returned by DigitalDataUtils.GetYAxisRange(4), passed to SetDomain with its second element
 * first. The constructor adjusts the bands that exist by then, and the CreateHorizontalBand
 * override does the same for each band it builds.
 */
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Utils.Command;

namespace Solrilor.Plots
{
    public class TransASPlotMarkerPlus : TransASPlot
    {
        public TransASPlotMarkerPlus(CommandStack commandStack, WaveformDisplay display)
            : base(commandStack, display)
        {
            CursorA.Visible = false;
            CursorB.Visible = false;
            foreach (var band in horizontalBand)
            {
                // The foreach casts every Y axis to TransAsAxisBase, so an axis of any other type
                // throws InvalidCastException here.
                foreach (TransAsAxisBase b in band.YAxes)
                {
                    double[] Yrange = DigitalDataUtils.GetYAxisRange(4);
                    b.SetDomain(Yrange[1], Yrange[0]);
                }
            }
        }
        protected override HorizontalBand CreateHorizontalBand()
        {
            var band = base.CreateHorizontalBand();
            foreach (TransAsAxis a in band.YAxes)
            {
                // Bands created later also get marker mode and the four-level range, not only
                // those present in the constructor.
                a.MarkerPlusMode = true;
                double[] Yrange = DigitalDataUtils.GetYAxisRange(4);
                a.SetDomain(Yrange[1], Yrange[0]);
            }
            return band;
        }
    }
}
