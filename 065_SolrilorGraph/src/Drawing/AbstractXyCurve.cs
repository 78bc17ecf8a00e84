using System;
using System.Collections.Generic;
using System.Drawing;
using Solrilor.Graph.Misc;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// A curve through (x, y) points in the given order, clipped to the curve's area.
    /// </summary>
    public abstract class AbstractXyCurve : AbstractCurve
    {
        protected abstract List<XyData> OnGetData();

        protected override void OnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            ok = true;
            if (DrawingParts != null || xAxis == null || yAxis == null)
                return;
            ClippedLineSegmentBuilder builder = new ClippedLineSegmentBuilder(InnerBounds);
            List<XyData> dataSet = OnGetData();
            List<CurveDrawingPart> parts = new List<CurveDrawingPart>();
            if (dataSet != null)
            {
                foreach (XyData data in dataSet)
                {
                    for (int i = 0; i < data.Length; i++)
                        builder.Add(xAxis.ToScreen(data.XData[i]), yAxis.ToScreen(data.YData[i]));
                    parts.AddRange(builder.Finish());
                    builder = new ClippedLineSegmentBuilder(InnerBounds);
                }
            }
            DrawingParts = parts;
        }

        protected override void DrawPart(Graphics g, CurveDrawingPart part, bool printer)
        {
            if (showLine)
                DrawLines(g, part.Points, printer);
            if (showMarks)
            {
                AbstractPointMarker marker = GetPointMarker();
                if (marker != null)
                    foreach (PointF p in part.Points)
                        marker.Draw(g, p.X, p.Y);
            }
        }

        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            if (DrawingParts == null)
                yield break;
            PointF p = ToContent(ctx.X, ctx.Y);
            double distance = double.MaxValue;
            foreach (CurveDrawingPart part in DrawingParts)
                for (int i = 0; i < part.Points.Length; i++)
                    distance = Math.Min(distance, AuxMath.DistancePointToLine(part.Points[Math.Max(0, i - 1)], part.Points[i], p));
            if (distance < 1.75)
                yield return new PointTestResult(this, distance, 1);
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
            List<XyData> dataSet = OnGetData();
            if (dataSet == null)
                return;
            foreach (XyData data in dataSet)
            {
                double dMin, dMax;
                if (x)
                    data.GetXRange(out dMin, out dMax);
                else
                    data.GetYRange(out dMin, out dMax);
                if (!double.IsNaN(dMin) && (double.IsNaN(min) || dMin < min))
                    min = dMin;
                if (!double.IsNaN(dMax) && (double.IsNaN(max) || dMax > max))
                    max = dMax;
            }
        }
    }
}
