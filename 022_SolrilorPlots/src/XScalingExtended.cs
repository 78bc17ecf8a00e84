/*
 * Clamps a requested x domain before handing it to the base XScaling, choosing the rule by the
 * kind of x axis the plot has. On a logarithmic FFT axis, a lower bound below 0.01 is raised to
 * 0.01; on a linear FFT axis, it is raised to minus the fixed limit. On any other axis, both
 * bounds are held within plus or minus that limit.
 */
using Solrilor.Graph;
using Solrilor.Graph.Scales;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Misc;
using Solrilor.Graph.Mappings;
using Solrilor.Utils.Command;


using System;
using Solrilor.Plots;

namespace Solrilor.Plots
{
    class XScalingExtended : XScaling
    {
        private TransASPlotBase _plotBase;
        public XScalingExtended(TransASPlotBase plotBase, IntervalBijection mapping, ValueHolder<Interval<double>> domainValueHolder, string xAxisUnit) : base(mapping, domainValueHolder, xAxisUnit) {
            _plotBase = plotBase;
        }

        public override void SetDomain(double min, double max)
        {
            TransAsAxisBase xAxis = _plotBase.GetXAxis();
            if (xAxis is TransAsFFTXAxis)
            {
                TransAsFFTXAxis fftAxis = (TransAsFFTXAxis)xAxis;
                double limit = 7.922816251426433e+15;
                if (!fftAxis.Log)
                {
                    if (min < -limit)
                        min = -limit;
                }
                else
                {
                    if (min < 0.01)
                        min = 0.01;
                }

                // Keeps the sign and caps the magnitude; for example, a max of -1e20 becomes minus
                // the limit.
                if (Math.Abs(max) > limit)
                    max = Math.Sign(max) * limit;
            }
            else
            {
                double limit = 7.922816251426433e+15;
                if (Math.Abs(min) > limit)
                    min = Math.Sign(min) * limit;

                if (Math.Abs(max) > limit)
                    max = Math.Sign(max) * limit;
            }
            base.SetDomain(min, max); 
        }
    }
}
