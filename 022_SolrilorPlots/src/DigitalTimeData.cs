using System;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;

namespace Solrilor.Plots
{
    /// <summary>
    /// class DigitalTimeData
    /// defines a class for digital time data
    /// </summary>
    public class DigitalTimeData : AbstractTimeData
    {
        protected int[] yData;
        protected int bitMask;

        public DigitalTimeData(double[] xData, int[] yData, int bitMask)
            : base(xData)
        {
            // Each y value belongs to the x at the same index, so the lengths must match.
            if (xData.Length != yData.Length) throw new ArgumentException(ResUIPlot.DataArraysHaveDifferentLengths);
            this.yData = yData;
            this.bitMask = bitMask;
        }

        /// <summary>
        /// The length comes from yData, so no length check is needed here.
        /// </summary>
        public DigitalTimeData(double x0, double dx, int[] yData, int bitMask)
            : base(x0, dx, yData.Length)
        {
            this.yData = yData;
            this.bitMask = bitMask;
        }
        #region properties

        public int[] YData
        {
            get { return yData; }
        }


        public int BitMask
        {
            get { return bitMask; }
        }
        #endregion

        /// <summary>
        /// Not supported for digital data, so callers must not request envelopes here.
        /// </summary>
        public override EnvelopeData GetEnvelope(int start, int end, double[] xScrn, double dxMax)
        {
            throw new NotSupportedException();
        }

       /// <summary>
        /// helper method for drawing the waveforms. For each waveform this method
        /// returns the range of the y data points.
        /// Needed for drawing the y scale and the baseline.
        /// </summary>
        /// <param name="min">the minimum data value</param>
        /// <param name="max">the maximum data value</param>
        public override void GetYRange(out double min, out double max)
        {
            // A masked single bit is 0 or 1, so the range is fixed.
            min = 0;
            max = 1;
        }

        #region access to data points

        public int[] GetDigitalData()
        {
            int[] result = new Int32[yData.Length];
            for (int i = 0; i < result.Length; i++)
            {
                // The shift equals the bit's zero-based position. For example, BitMask 4 shifts by
                // 2, giving 0 or 1.
                result[i] = (yData[i] & BitMask) >> (int)Math.Log(BitMask, 2);
            }
            return result;

        }
        #endregion

        public override AbstractTimeData Clone()
        {
            // Copies element by element so the clone shares no arrays with this instance.
            double[] xData = new double[Length];
            int[] yData = new int[Length];
            for (int i = 0; i < xData.Length; i++)
            {
                xData[i] = XData[i];
                yData[i] = YData[i];
            }
            DigitalTimeData result = new DigitalTimeData(xData, yData, BitMask);
            result.ShiftOffset = ShiftOffset;
            result.Tag = Tag;
            return result;
        }

    }
}
