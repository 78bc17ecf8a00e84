/*
 * Turns per-column minimum and maximum samples of one bit of a digital signal into a filled band
 * on screen. The constructor stores the arrays and works out the shift for the bit mask.
 * PrepareDrawing must run before DrawOn, because it fills the point lists that DrawOn reads
 * through DrawingPoints. Each column yields a low or high screen level for its minimum and for its
 * maximum, and the two rows are joined into one closed polygon. DrawOn fills and outlines that
 * polygon and can add a boxed marker label at the top of the signal row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Solrilor.Utils;
using System.Windows.Forms;

namespace Solrilor.Plots
{
    public class DigitalEnvelopeDrawingPart : AbstractDigitalCurveDrawingPart
    {
        #region fields

        private List<PointF> _drawingPoints = new List<PointF>();
        private List<int> _yPoints = new List<int>();

        /// <summary>
        /// The per-column raw minimum words, raw maximum words and screen x positions are read by
        /// the same index.
        /// </summary>
        private int[] _yMin;
        private int[] _yMax;
        private double[] _xPos;
        private Int32 _bitMask;
        /// <summary>
        /// One more than the floored base-2 log of the mask, so shifting by _bitIndex - 1 moves a
        /// single-bit mask down to bit 0: a mask of 8 gives log 3, _bitIndex 4 and a shift of 3.
        /// </summary>
        private Int32 _bitIndex;
        private float _yPos;
        private float _height;
        private string _text;
        /// <summary>
        /// Screen x of the plot's left edge, which keeps the label visible; it stays 0 when the
        /// shorter constructor is used.
        /// </summary>
        private int _xLeftScreenPos;

        #endregion

        #region constructor
        public DigitalEnvelopeDrawingPart(double[] xPos, int[] yMin, int[] yMax, 
            Int32 bitMask, float yPos, float height)
        {
            _yMin = yMin;
            _yMax = yMax;
            _height = height;
            _xPos = xPos;

            _bitMask = bitMask;
            _bitIndex = (int)(Math.Log(_bitMask, 2)) + 1;
            _yPos = yPos;
        }

        public DigitalEnvelopeDrawingPart(double[] xPos, int[] yMin, int[] yMax,
            Int32 bitMask, float yPos, float height, string markerName, int xLeftScreenPos)
            : this(xPos, yMin, yMax, bitMask, yPos, height)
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
                return _text;
            }
            set
            {
                _text = value;
            }
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the prepared points; each read allocates a new
        /// array.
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

        #region private methods
        private int GetMinData(int index)
        {
            // Yields 0 or 1 for a single-bit mask: a masked word of 8 with mask 8 becomes 8 >> 3 =
            // 1.
            return (_yMin[index] & _bitMask) >> (_bitIndex - 1);
        }

        private int GetMaxData(int index)
        {
            return (_yMax[index] & _bitMask) >> (_bitIndex - 1);
        }
        #endregion

        public override void PrepareDrawing(Graphics g)
        {
            _drawingPoints.Clear();
            _yPoints.Clear();
            try
            {
            // Screen y grows downward, so a 0 bit sits at the bottom of the row and a 1 bit at its
            // top.
            float yZero = _yPos + _height;
            float yHigh = _yPos;

            // With one column or none, no polygon is built and both lists stay empty.
            if (_yMin.Length > 1)
            {
                PointF[] drawingPoints = new PointF[_yMin.Length * 2];
                int[] yPoints = new int[_yMin.Length * 2];

                // Minimum points fill the first half from left to right and maximum points fill
                // the second half from the end backward, so the outline runs along the minimum and
                // returns along the maximum. For 3 columns, column 0 goes to indices 0 and 5,
                // column 1 to 1 and 4, and column 2 to 2 and 3.
                int count = _yMax.Length * 2 - 1;
                for (int i = 0; i < _yMin.Length; i++)
                {
                    bool yMin = GetMinData(i) == 0;
                    bool yMax = GetMaxData(i) == 0;
                    float xPos = (float)_xPos[i];

                    float pointYValue = yMin ? yZero : yHigh;
                    float pointYValue1 = yMax ? yZero : yHigh;

                    drawingPoints[i] = new PointF(xPos, pointYValue);
                    drawingPoints[count] = new PointF(xPos, pointYValue1);

                    // YPoints stays parallel to DrawingPoints and holds the bit value at each
                    // polygon vertex.
                    yPoints[i] = GetMinData(i);
                    yPoints[count] = GetMaxData(i);

                    count--;
                }
                _drawingPoints.AddRange(drawingPoints);
                _yPoints.AddRange(yPoints);
            }
            }
            catch (Exception )
            {
                // An exception while building, such as an index outside one of the arrays, leaves
                // both lists empty rather than half-filled.
                _drawingPoints.Clear();
                _yPoints.Clear();
            }
            
        }

        public void DrawOn(Graphics g, Pen p, Brush b, bool ShowMarkerDescription)
        {
            float yHigh = _yPos;

            if (_yMin.Length > 1)
            {
                // A null brush draws only the outline.
                if (b != null)
                {
                    g.FillPolygon(b, DrawingPoints);
                }
                g.DrawPolygon(p, DrawingPoints);
            }
           
            //draw the Marker name as a text
            if (!string.IsNullOrEmpty(MarkerName) & ShowMarkerDescription && _xPos[_xPos.Length-1] > _xLeftScreenPos)
            {
                //some graphical settings:
                Font dataFont = new Font("Arial Narrow", 8f);
                // The label is drawn only when a name exists, the flag is set and the part's last
                // x lies right of the left edge. Its x is clamped to that edge, so a part starting
                // at x -40 with the edge at 10 gets its label at 12.
                SizeF size = GraphicsHelper.MeasureDisplayString(g, MarkerName, dataFont);
                
                const float xGAP = 2f;
                const float yGAP = 0f;

                //in which x position the marker text is located:
                double xPos = _xPos[0] < _xLeftScreenPos ? _xLeftScreenPos : _xPos[0];

                RectangleF textRect = new RectangleF((float)(xPos + xGAP), yHigh, size.Width + xGAP, size.Height + yGAP);
                // The border uses the curve pen's color at width 1, and the gray fill and black
                // text follow inside the same box.
                using (Pen pen = new Pen(p.Color, 1))
                {
                    g.DrawRectangle(pen, textRect.X, textRect.Y, textRect.Width, textRect.Height);
                    g.FillRectangle(Brushes.LightGray, textRect);
                    g.DrawText(MarkerName, dataFont, Brushes.Black, new PointF(textRect.X + 1, textRect.Y + textRect.Height / 2f - size.Height / 2f));
                }
            }


        }
    }
}
