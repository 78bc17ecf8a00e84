/*
 * Turns one bit of sampled digital words into a stepped line on screen. PrepareDrawing must run
 * before DrawOn: it masks each sample down to 0 or 1, maps it to the bottom or top of the signal
 * row, and adds vertical edges wherever the value changes. It stores the points and their bit
 * values in parallel lists. DrawOn strokes those points as a polyline and, when asked, places a
 * boxed marker label at the top of the row, clamped to the plot's left edge.
 */
using System;
using System.Collections.Generic;
using Solrilor.Utils;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Plots
{
    public class DigitalLineDrawingPart : AbstractDigitalCurveDrawingPart
    {
        #region fields

        private List<PointF> _drawingPoints = new List<PointF>();
        private List<int> _yPoints = new List<int>();
        
        private int[] _digitalData;
        private double[] _xPos;
        private Int32 _bitMask;
        /// <summary>
        /// The floored log2 of the mask plus one, so a mask of 4 gives 3 and a shift of 2.
        /// </summary>
        private Int32 _bitIndex;
        private float _yPos;
        private float _height;
        private string _markerName;
        /// <summary>
        /// Stays 0 unless the marker constructor is used.
        /// </summary>
        private int _xLeftScreenPos;

        #endregion

        #region constructor
        /// <summary>
        /// initializes a new instance of DrawingPart for TimeData
        /// </summary>
        /// <param name="xPos">the X-screen positions of the samples</param>
        /// <param name="points">indicating the integer values of the digital data</param>
        /// <param name="bitMask">the mask of the respective Bit in the digital data</param>
        /// <param name="yPos">the Y-screen position of the respective signal</param>
        /// <param name="height">the height of one digital sample</param>
        public DigitalLineDrawingPart(double[] xPos, int[] points,
            Int32 bitMask, float yPos, float height)
        {
         
            _digitalData = points;
            _height = height;
            _xPos = xPos;

            _bitMask = bitMask;
            _bitIndex = (int)(Math.Log(_bitMask, 2)) + 1;
            _yPos = yPos;
            
        }

        /// <summary>
        /// constructor which allows to create a digital drawing part with a markerName
        /// </summary>
        public DigitalLineDrawingPart(double[] xPos, int[] points, Int32 bitMask, float yPos, float height,
            string markerName, int xLeftScreenPos)
            : this(xPos, points, bitMask, yPos, height)
        {
            this.MarkerName = markerName;
            this._xLeftScreenPos = xLeftScreenPos;
        }
        #endregion

        #region properties

        public string MarkerName
        {
            get
            {
                return _markerName;
            }
            set
            {
                _markerName = value;
            }
        }

        /// <summary>
        /// Returns a fresh copy of the prepared points on each read.
        /// </summary>
        public PointF[] DrawingPoints
        {
            get
            {
                return _drawingPoints.ToArray();
            }
        }

        public int[] YPoints
        {
            get { return _yPoints.ToArray(); }
        }
        #endregion

        private int GetData(int index)
        {
            // Yields 0 or 1 when the mask has exactly one bit set.
            return (_digitalData[index] & _bitMask) >> (_bitIndex - 1);
        }

        public override void PrepareDrawing(Graphics g)
        {
            _drawingPoints.Clear();
            _yPoints.Clear();
            try
            {
            float yZero = _yPos + _height;
            float yHigh = _yPos;

            // -1 never equals a masked bit, so the first sample always starts the line.
            int prevY = -1;
            PointF startingPoint = PointF.Empty;
            int yData = 0;

            for (int i = 0; i < _digitalData.Length; i++)
            {
                yData = GetData(i);

                startingPoint = new PointF((float)_xPos[i], yData == 0 ? yZero : yHigh);

                // On a change, a point at the new x with the previous level is added first, which
                // makes a vertical edge. Bits 0,0,1,1 at x 0,1,2,3 give (0,low), (2,low),
                // (2,high), and then (3,high) from the final add.
                if (yData != prevY)
                {
                    if (i - 1 >= 0)
                    {
                        int y = GetData(i - 1);
                        PointF edge = new PointF(startingPoint.X, y == 0 ? yZero : yHigh);
                        _drawingPoints.Add(edge);
                        _yPoints.Add(y);
                    }
                    _drawingPoints.Add(startingPoint);
                    _yPoints.Add(yData);
                }
                
                prevY = yData;
            }

            // Adds the last sample again so the line reaches the final x; a run of equal samples
            // otherwise contributes only its first point.
            _drawingPoints.Add(startingPoint);
            _yPoints.Add(yData);
            }
            catch (Exception )
            {
                // An exception leaves both lists empty.
                _drawingPoints.Clear();
                _yPoints.Clear();
            }
        }

        public void DrawOn(Graphics g, Pen p0, Pen p1, bool ShowMarkerDescription)
        {
            // With fewer than two samples nothing is drawn, not even the label.
            if (_digitalData.Length > 1)
            {
                try
                {
                // An OverflowException raised anywhere in this block ends the drawing without an
                // error.
                float yHigh = _yPos;

                // p1 draws the signal, while p0 only lends its color to the label border.
                g.DrawLines(p1, DrawingPoints);

                //draw the Marker name as a text
                if (!string.IsNullOrEmpty(MarkerName) & ShowMarkerDescription && _xPos[_xPos.Length-1] > _xLeftScreenPos)
                {
                    //some graphical settings:
                    Font dataFont = new Font("Arial Narrow", 8f);
                    // The label shows when a name exists, the flag is set and the last sample lies
                    // right of the left edge. It starts 2 pixels right of the first x or of the
                    // edge, whichever is greater.
                    SizeF size = GraphicsHelper.MeasureDisplayString(g, MarkerName, dataFont);
                    const float xGAP = 2;
                    const float yGAP = 1;

                    //in which x position the marker text is located:
                    double xPos = _xPos[0] < _xLeftScreenPos ? _xLeftScreenPos : _xPos[0];

                    // The integer rectangle makes the box one pixel taller than the measured text,
                    // and the text is centered vertically inside it.
                    Rectangle textRect = new Rectangle((int)(xPos + xGAP), (int)yHigh, (int)(size.Width + xGAP), (int)(size.Height + yGAP));
                    using (Pen pen = new Pen(p0.Color, 1))
                    {
                        g.DrawRectangle(pen, textRect);
                        g.FillRectangle(Brushes.LightGray, textRect);
                        g.DrawText(MarkerName, dataFont, Brushes.Black, new PointF(textRect.X + 1, textRect.Y + (textRect.Height / 2f - size.Height / 2f)));
                    }
                }
                }

                catch (OverflowException )
                {

                }

                
            }
        }
    }
}
