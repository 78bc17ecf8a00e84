using System;
using System.Collections.Generic;
using System.Drawing;
using Solrilor.Graph.Misc;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// A curve over time data (TimeData samples or EnvelopeData min/max pairs). Before drawing,
    /// the visible samples are mapped to screen millimetres: sparse samples become line stretches
    /// clipped to the curve's area, samples denser than two per pixel are merged into a min/max
    /// envelope polygon with its upper and lower border lines.
    /// </summary>
    public abstract class AbstractTimeCurve : AbstractCurve
    {
        /// <summary>
        /// Largest distance (mm) from a line at which the curve counts as hit.
        /// </summary>
        protected const double HitDistance = 1.75;

        protected abstract List<AbstractTimeData> OnGetData();

        protected override void OnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            ok = true;
            if (DrawingParts != null || xAxis == null || yAxis == null)
                return;
            RectangleF clip = InnerBounds;
            // Width of one device pixel in millimetres.
            double pixel = 25.4 / c.graphics.DpiX;
            List<CurveDrawingPart> parts = new List<CurveDrawingPart>();
            List<AbstractTimeData> dataSet = OnGetData();
            if (dataSet != null)
            {
                foreach (AbstractTimeData data in dataSet)
                {
                    if (data == null || data.Length == 0)
                        continue;
                    double[] xScrn = xAxis.Mapping.MapBToA(data.XData);
                    int start, end;
                    GetVisibleRange(xScrn, clip, out start, out end);
                    if (start > end)
                        continue;
                    EnvelopeData envelope = data as EnvelopeData;
                    TimeData timeData = data as TimeData;
                    if (timeData != null && (end - start + 1) > 2 * clip.Width / pixel)
                    {
                        envelope = timeData.GetEnvelope(start, end, xScrn, pixel);
                        envelope.ShiftOffset = timeData.ShiftOffset;
                        xScrn = xAxis.Mapping.MapBToA(envelope.XData);
                        start = 0;
                        end = envelope.Length - 1;
                    }
                    if (envelope != null)
                    {
                        AddEnvelopeParts(parts, envelope, xScrn, start, end, clip);
                    }
                    else if (timeData != null)
                    {
                        ClippedLineSegmentBuilder builder = new ClippedLineSegmentBuilder(clip);
                        for (int i = start; i <= end; i++)
                            builder.Add(xScrn[i], yAxis.ToScreen(timeData.YData[i] + timeData.ShiftOffset));
                        parts.AddRange(builder.Finish());
                    }
                }
            }
            DrawingParts = parts;
        }

        /// <summary>
        /// First and last sample index to draw: the samples inside the area plus one neighbour on
        /// each side, so lines leaving the area are drawn up to its edge.
        /// </summary>
        private static void GetVisibleRange(double[] xScrn, RectangleF clip, out int start, out int end)
        {
            start = 0;
            while (start < xScrn.Length && !(xScrn[start] >= clip.Left))
                start++;
            end = xScrn.Length - 1;
            while (end >= 0 && !(xScrn[end] <= clip.Right))
                end--;
            if (start > end && start < xScrn.Length && end >= 0)
            {
                // No sample inside, but a line may still cross the area.
                int tmp = start;
                start = end;
                end = tmp;
                return;
            }
            if (start > 0)
                start--;
            if (end < xScrn.Length - 1)
                end++;
        }

        private void AddEnvelopeParts(List<CurveDrawingPart> parts, EnvelopeData envelope, double[] xScrn, int start, int end, RectangleF clip)
        {
            List<PointF> upper = new List<PointF>();
            List<PointF> lower = new List<PointF>();
            for (int i = start; i <= end + 1; i++)
            {
                bool valid = i <= end && AuxMath.AreFinite(xScrn[i], envelope.YMin[i], envelope.YMax[i]);
                if (valid)
                {
                    float x = (float)Math.Max(clip.Left, Math.Min(clip.Right, xScrn[i]));
                    upper.Add(new PointF(x, Clamp(yAxis.ToScreen(envelope.YMax[i] + envelope.ShiftOffset), clip)));
                    lower.Add(new PointF(x, Clamp(yAxis.ToScreen(envelope.YMin[i] + envelope.ShiftOffset), clip)));
                    continue;
                }
                // A gap (NaN) or the end closes the current run of points.
                if (upper.Count > 0)
                {
                    List<PointF> polygon = new List<PointF>(upper);
                    for (int k = lower.Count - 1; k >= 0; k--)
                        polygon.Add(lower[k]);
                    parts.Add(new CurveDrawingPart(CurveDrawingPart.ItemType.EnvelopePolygon, polygon.ToArray()));
                    parts.Add(new CurveDrawingPart(CurveDrawingPart.ItemType.EnvelopeBorder, upper.ToArray()));
                    parts.Add(new CurveDrawingPart(CurveDrawingPart.ItemType.EnvelopeBorder, lower.ToArray()));
                    if (envelope.LeftBorder)
                        parts.Add(new CurveDrawingPart(CurveDrawingPart.ItemType.EnvelopeLeftRightBorder, new PointF[] { upper[0], lower[0] }));
                    if (envelope.RightBorder)
                        parts.Add(new CurveDrawingPart(CurveDrawingPart.ItemType.EnvelopeLeftRightBorder, new PointF[] { upper[upper.Count - 1], lower[lower.Count - 1] }));
                    upper.Clear();
                    lower.Clear();
                }
            }
        }

        private static float Clamp(double y, RectangleF clip)
        {
            return (float)Math.Max(clip.Top, Math.Min(clip.Bottom, y));
        }

        /// <summary>
        /// The preparation of a plain cartesian element, for curves that build their drawing
        /// parts themselves.
        /// </summary>
        protected void CartesianDrawingElementOnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            base.OnPrepareDrawing(c, pass, out ok);
        }

        protected virtual Brush GetEnvelopeBrush(bool printer)
        {
            return new SolidBrush(Color);
        }

        protected override void DrawPart(Graphics g, CurveDrawingPart part, bool printer)
        {
            switch (part.Type)
            {
                case CurveDrawingPart.ItemType.LineStretch:
                    if (showLine)
                        DrawLines(g, part.Points, printer);
                    if (showMarks)
                    {
                        AbstractPointMarker marker = GetPointMarker();
                        if (marker != null)
                            foreach (PointF p in part.Points)
                                marker.Draw(g, p.X, p.Y);
                    }
                    break;
                case CurveDrawingPart.ItemType.EnvelopePolygon:
                    if (part.Points.Length > 2)
                        using (Brush brush = GetEnvelopeBrush(printer))
                            g.FillPolygon(brush, part.Points);
                    break;
                default:
                    DrawLines(g, part.Points, printer);
                    break;
            }
        }

        /// <summary>
        /// Shortest distance from the point to the polyline.
        /// </summary>
        protected virtual double CalculateDistanceToPoint(PointF point, PointF[] points)
        {
            if (points.Length == 1)
                return AuxMath.DistancePointToLine(points[0], points[0], point);
            double distance = double.MaxValue;
            for (int i = 1; i < points.Length; i++)
                distance = Math.Min(distance, AuxMath.DistancePointToLine(points[i - 1], points[i], point));
            return distance;
        }

        /// <summary>
        /// Hit test against the prepared parts: inside an envelope or near a line.
        /// </summary>
        protected virtual PointTestResult? CheckPoint(float x, float y)
        {
            if (DrawingParts == null)
                return null;
            PointF p = new PointF(x, y);
            double distance = double.MaxValue;
            foreach (CurveDrawingPart part in DrawingParts)
            {
                if (part.Points.Length == 0)
                    continue;
                if (part.Type == CurveDrawingPart.ItemType.EnvelopePolygon)
                {
                    if (AuxMath.PointInPolygon(p, part.Points))
                        distance = 0;
                }
                else
                {
                    distance = Math.Min(distance, CalculateDistanceToPoint(p, part.Points));
                }
            }
            if (distance < HitDistance)
                return new PointTestResult(this, distance, 1);
            return null;
        }

        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            PointF p = ToContent(ctx.X, ctx.Y);
            PointTestResult? result = CheckPoint(p.X, p.Y);
            if (result.HasValue)
                yield return result.Value;
        }

        public override void GetXRange(out double min, out double max)
        {
            GetRange(true, out min, out max);
        }

        public override void GetYRange(out double min, out double max)
        {
            GetRange(false, out min, out max);
        }

        private void GetRange(bool x, out double min, out double max)
        {
            min = double.NaN;
            max = double.NaN;
            List<AbstractTimeData> dataSet = OnGetData();
            if (dataSet == null)
                return;
            foreach (AbstractTimeData data in dataSet)
            {
                if (data == null || data.Length == 0)
                    continue;
                double dMin, dMax;
                if (x)
                {
                    data.GetXRange(out dMin, out dMax);
                }
                else
                {
                    data.GetYRange(out dMin, out dMax);
                    dMin += data.ShiftOffset;
                    dMax += data.ShiftOffset;
                }
                if (!double.IsNaN(dMin) && (double.IsNaN(min) || dMin < min))
                    min = dMin;
                if (!double.IsNaN(dMax) && (double.IsNaN(max) || dMax > max))
                    max = dMax;
            }
        }
    }
}
