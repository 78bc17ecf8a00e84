/*
 * Adds a replaceable reference waveform, XRef, to the axis base and raises XRefChanged on every
 * assignment, including null or the instance already held.
 */
using System;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.MainDrawings;
using Solrilor.Graph.Scales;
using Solrilor.Utils.Command;

namespace Solrilor.Plots
{
    public class TransAsXYAxis : TransAsAxisBase
    {
        TpcWaveformBase xRef;
        public TransAsXYAxis(ScaleSide side, CartesianAxisScaling axisScaling, CommandStack commandStack,
            DrawingElement ParentElement, TransASPlotBase plot)
            : base(side, axisScaling, commandStack, ParentElement, plot)
        {

        }
        public TpcWaveformBase XRef
        {
            get { return xRef; }
            // The axis owns its reference waveform: replacing it disposes the old one, unless the
            // same instance is set again.
            set
            {
                if (xRef != null && !ReferenceEquals(xRef, value))
                {
                    xRef.Dispose();
                }
                xRef = value;
                // The event fires only after the old waveform is disposed and the new one is
                // stored, so handlers read the new value through XRef.
                OnXRefChanged();
            }
        }
        public event EventHandler XRefChanged;
        private void OnXRefChanged()
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null delegate to invoke.
            EventHandler h = XRefChanged;
            if (h != null)
            {
                h(this, EventArgs.Empty);
            }
        }
    }
}
