using System;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Data of a time curve: ascending x values (times) with y data defined by the subclass.
    /// ShiftOffset moves the curve vertically when it is drawn; the data itself is unchanged.
    /// </summary>
    public abstract class AbstractTimeData : AbstractCurveData
    {
        protected double[] xData;

        protected AbstractTimeData(double[] xData)
        {
            this.xData = xData;
        }

        /// <summary>
        /// Equidistant times x0, x0 + dx, ... for n samples.
        /// </summary>
        protected AbstractTimeData(double x0, double dx, int n)
        {
            xData = new double[n];
            for (int i = 0; i < n; i++)
                xData[i] = x0 + i * dx;
        }

        public double[] XData
        {
            get { return xData; }
        }

        public int Length
        {
            get { return xData.Length; }
        }

        public double ShiftOffset { get; set; }

        public override void GetXRange(out double min, out double max)
        {
            AuxMath.GetMinMax(xData, out min, out max);
        }

        /// <summary>
        /// Min/max envelope of the samples start..end: neighbouring samples whose screen x
        /// (xScrn) lies within dxMax of the first of a group are merged into one envelope point.
        /// </summary>
        public abstract EnvelopeData GetEnvelope(int start, int end, double[] xScrn, double dxMax);

        public abstract AbstractTimeData Clone();
    }
}
