using System;
using Solrilor.Graph.Scales;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// An element drawn in the coordinates of an x and a y scaling (curves, markers, trigger
    /// levels). It is told when a scaling's domain or screen range changes.
    /// </summary>
    public abstract class CartesianDrawingElement : DrawingElement
    {
        protected CartesianAxisScaling xAxis;
        protected CartesianAxisScaling yAxis;

        public CartesianAxisScaling XAxis
        {
            get { return xAxis; }
            set
            {
                if (xAxis != null)
                    xAxis.DomainChanged -= Scaling_DomainChanged;
                xAxis = value;
                if (xAxis != null)
                    xAxis.DomainChanged += Scaling_DomainChanged;
                OnScalingDomainChanged(true, false);
            }
        }

        public CartesianAxisScaling YAxis
        {
            get { return yAxis; }
            set
            {
                if (yAxis != null)
                    yAxis.DomainChanged -= Scaling_DomainChanged;
                yAxis = value;
                if (yAxis != null)
                    yAxis.DomainChanged += Scaling_DomainChanged;
                OnYAxisScalingChanged(value);
            }
        }

        private void Scaling_DomainChanged(object sender, EventArgs e)
        {
            OnScalingDomainChanged(sender == xAxis, sender == yAxis);
        }

        /// <summary>
        /// A scaling's domain or screen range changed; what was computed from it is stale.
        /// </summary>
        protected virtual void OnScalingDomainChanged(bool xChanged, bool yChanged)
        {
            NeedsRedraw();
        }

        protected virtual void OnYAxisScalingChanged(CartesianAxisScaling yScaling)
        {
            OnScalingDomainChanged(false, true);
        }

        /// <summary>
        /// Range of the element's x values (for auto scaling); NaN when it has none.
        /// </summary>
        public virtual void GetXRange(out double min, out double max)
        {
            min = double.NaN;
            max = double.NaN;
        }

        /// <summary>
        /// Time of the element's last trigger; NaN when it has none.
        /// </summary>
        public virtual void GetLastTrigger(out double trigger)
        {
            trigger = double.NaN;
        }

        public virtual void GetYRange(out double min, out double max)
        {
            min = double.NaN;
            max = double.NaN;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (xAxis != null)
                    xAxis.DomainChanged -= Scaling_DomainChanged;
                if (yAxis != null)
                    yAxis.DomainChanged -= Scaling_DomainChanged;
            }
            base.Dispose(disposing);
        }
    }
}
