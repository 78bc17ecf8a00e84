using System;
using Solrilor.Graph.Drawing;

namespace Solrilor.Plots
{
    /// <summary>
    /// The values of a digital bus over time: YData[i] is the bus value from XData[i] on.
    /// </summary>
    public class BusTimeData : AbstractTimeData
    {
        private readonly int[] yData;

        public BusTimeData(double[] xData, int[] yData)
            : base(xData)
        {
            if (xData.Length != yData.Length) throw new ArgumentException(ResUIPlot.DataArraysHaveDifferentLengths);
            this.yData = yData;
        }

        public int[] YData
        {
            get { return yData; }
        }

        /// <summary>
        /// A bus is drawn as a band of values, never as an envelope.
        /// </summary>
        public override EnvelopeData GetEnvelope(int start, int end, double[] xScrn, double dxMax)
        {
            throw new NotSupportedException();
        }

        public override void GetYRange(out double min, out double max)
        {
            min = 0;
            max = 1;
        }

        public override AbstractTimeData Clone()
        {
            BusTimeData result = new BusTimeData((double[])xData.Clone(), (int[])yData.Clone());
            result.ShiftOffset = ShiftOffset;
            result.Tag = Tag;
            return result;
        }
    }
}
