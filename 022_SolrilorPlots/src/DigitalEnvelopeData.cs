using System;

using Solrilor.Graph.Drawing;

namespace Solrilor.Plots
{
    /// <summary>
    /// Class that is artificial envelope of digital waveform which is easy to renderize to drawing parts.
    /// </summary>
    public class DigitalEnvelopeData : AbstractTimeData
    {
        /// <summary>
        /// Creates digital envelope data.
        /// </summary>
        /// <param name="xData">X values. Should be monotone.</param>
        /// <param name="yMin">Bit packed minimum values. Should have same length as xData.</param>
        /// <param name="yMax">Bit packed maximum values. Should have same length as xData.</param>
        /// <param name="bitMask">Bits inside yMin/yMax arrays that represent panel to show.</param>
        public DigitalEnvelopeData(double[] xData, int[] yMin, int[] yMax, int bitMask) : base(xData)
        {
            // All three arrays must have the same length, because the values are read by a shared
            // index.
            if ((xData.Length != yMin.Length) ||
                (yMin.Length != yMax.Length))
                throw new ArgumentException(ResUIPlot.DataArraysHaveDifferentLengths);

            this.yMin = yMin;
            this.yMax = yMax;
            this.bitMask = bitMask;
        }

        /// <summary>
        /// Creates digital envelope data.
        /// </summary>
        /// <param name="x0">X value of first data point.</param>
        /// <param name="dx">Distance between two data point. Should be positive.</param>
        /// <param name="yMin">Bit packed minimum values.</param>
        /// <param name="yMax">Bit packed maximum values. Should have same length as yMin.</param>
        /// <param name="bitMask">Bits inside yMin/yMax arrays that represent panel to show.</param>
        public DigitalEnvelopeData(double x0, double dx, int[] yMin, int[] yMax, int bitMask) : base(x0, dx, yMin.Length)
        {
            if (yMin.Length != yMax.Length)
                throw new ArgumentException(ResUIPlot.DataArraysHaveDifferentLengths);

            this.yMin = yMin;
            this.yMax = yMax;
            this.bitMask = bitMask;
        }

        protected int[] yMin;
        protected int[] yMax;
        protected int bitMask;

        /// <summary>
        /// Gets y minimum values for Digital envelope (Bit packed).
        /// </summary>
        /// <value>
        /// The minimum y values.
        /// </value>
        public int[] YMin { get { return yMin; } }

        /// <summary>
        /// Gets y maximum values for Digital envelope (Bit packed).
        /// </summary>
        /// <value>
        /// The maximum y values.
        /// </value>
        public int[] YMax { get { return yMax; } }

        /// <summary>
        /// Gets bit mask. Describes what bits to draw in envelope.
        /// </summary>
        /// <value>The bit mask.</value>
        public int BitMask { get { return bitMask; } }

        /// <summary>
        /// Gets the envelope of time data.
        /// </summary>
        /// <param name="xScrn">Precalculated screen coordinates of data values.</param>
        /// <param name="dxMax">Maximal horisontal distance over which there should be averaging.</param>
        /// <returns>Envelope of time data or calulated and average values.</returns>
        public override EnvelopeData GetEnvelope(int start, int end, double[] xScrn, double dxMax)
        {
            // There is no analog envelope of digital data; callers must convert it to drawing
            // parts instead.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the maximum and minimum value of drawable y data.
        /// </summary>
        /// <param name="min">Minimum y value of data.</param>
        /// <param name="max">Maximum y value of data.</param>
        public override void GetYRange(out double min, out double max)
        {
            // The Y range is fixed at 0..1, because each bit is drawn as a 0/1 lane whatever the
            // packed values are.
            min = 0;
            max= 1;
        }

        /// <summary>
        /// Gets the digital minimum data.
        /// </summary>
        /// <returns>Digital minimum data.</returns>
        public int[] GetDigitalMin()
        {
            int[] ret = new int[YMin.Length];

            // The masked bit is reduced to 0 or 1, so it lands at position 0 for any single-bit
            // mask.
            for (int i = 0; i < ret.Length; ++i)
                ret[i] = ((YMin[i] & BitMask) != 0) ? 1 : 0;

            return ret;
        }

        /// <summary>
        /// Gets the digital maximum data.
        /// </summary>
        /// <returns>Digital maximum data.</returns>
        public int[] GetDigitalMax()
        {
            int[] ret = new int[YMax.Length];

            for (int i = 0; i < ret.Length; ++i)
                ret[i] = ((YMax[i] & BitMask) != 0) ? 1 : 0;

            return ret;
        }
    
        /// <summary>
        /// Copies this data.
        /// </summary>
        /// <returns>Copy of this data.</returns>
        public override AbstractTimeData Clone()
        {
            // Copies the arrays element by element, so the clone shares no arrays with this data.
            // ShiftOffset and Tag are copied across as well.
            double[] x = new double[Length];
            int[] yMins = new int[Length];
            int[] yMaxs = new int[Length];
            for (int i = 0; i < x.Length; ++i)
            {
                x [i] = XData[i];
                yMins[i] = YMin[i];
                yMaxs[i] = YMax[i];
            }

            var ret = new DigitalEnvelopeData(x, yMins, yMaxs, BitMask);
            ret.ShiftOffset = ShiftOffset;
            ret.Tag = Tag;

            return ret;
        }
    }
}
