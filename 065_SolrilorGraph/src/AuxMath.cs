using System;
using System.Drawing;

namespace Solrilor.Graph
{
    /// <summary>
    /// Numeric helpers of the graph: finiteness checks, min/max scans, 1-2-5 rounding for scale
    /// divisions, point-to-segment distances and line clipping for hit tests and curve drawing.
    /// </summary>
    public static class AuxMath
    {
        /// <summary>
        /// Direction in which a value is moved onto a series: Up/Ceil give the smallest entry not
        /// below the value, Down the largest entry not above it, Nearest the closest entry.
        /// </summary>
        public enum RoundingMode
        {
            Nearest,
            Up,
            Down,
            Ceil
        }

        public static bool IsFinite(double x)
        {
            return !double.IsNaN(x) && !double.IsInfinity(x);
        }

        public static bool AreFinite(params double[] values)
        {
            foreach (double v in values)
                if (!IsFinite(v))
                    return false;
            return true;
        }

        /// <summary>
        /// |a - b| relative to the larger magnitude; 0 when both are 0.
        /// </summary>
        public static double RelativeDifference(double a, double b)
        {
            double m = Math.Max(Math.Abs(a), Math.Abs(b));
            return m == 0 ? 0 : Math.Abs(a - b) / m;
        }

        /// <summary>
        /// Smallest and largest value of data, NaN ignored; NaN/NaN when nothing is left.
        /// </summary>
        public static void GetMinMax(double[] data, out double min, out double max)
        {
            min = double.PositiveInfinity;
            max = double.NegativeInfinity;
            foreach (double v in data)
            {
                if (double.IsNaN(v))
                    continue;
                if (v < min) min = v;
                if (v > max) max = v;
            }
            if (min > max)
            {
                min = double.NaN;
                max = double.NaN;
            }
        }

        /// <summary>
        /// Distance of p to the segment a-b (to a itself when a and b coincide).
        /// </summary>
        public static double DistancePointToLine(PointF a, PointF b, PointF p)
        {
            return DistancePointToLine(a.X, a.Y, b.X, b.Y, p.X, p.Y);
        }

        public static double DistancePointToLine(double x1, double y1, double x2, double y2, double x, double y)
        {
            double dx = x2 - x1, dy = y2 - y1;
            double len2 = dx * dx + dy * dy;
            double t = len2 == 0 ? 0 : ((x - x1) * dx + (y - y1) * dy) / len2;
            t = Math.Max(0, Math.Min(1, t));
            double ex = x1 + t * dx - x, ey = y1 + t * dy - y;
            return Math.Sqrt(ex * ex + ey * ey);
        }

        /// <summary>
        /// Even-odd test whether p lies inside the polygon.
        /// </summary>
        public static bool PointInPolygon(PointF p, PointF[] polygon)
        {
            bool inside = false;
            for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
            {
                if ((polygon[i].Y > p.Y) != (polygon[j].Y > p.Y) &&
                    p.X < (polygon[j].X - polygon[i].X) * (p.Y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) + polygon[i].X)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>
        /// Leading decimal digit of |h|, e.g. 0.05 gives 5 and 200 gives 2.
        /// </summary>
        public static int Mantissa10(double h)
        {
            h = Math.Abs(h);
            if (!IsFinite(h) || h == 0)
                return 0;
            double m = h / Math.Pow(10, Math.Floor(Math.Log10(h)));
            // 9.9999... from rounding counts as 10, i.e. leading digit 1.
            int digit = (int)Math.Floor(m + 1e-9);
            return digit >= 10 ? 1 : digit;
        }

        /// <summary>
        /// Moves x onto the 1-2-5 series (..., 0.5, 1, 2, 5, 10, ...).
        /// </summary>
        public static double Round125(double x, RoundingMode mode)
        {
            return SelectFromSeries(x, new double[] { 1, 2, 5, 10 }, mode);
        }

        /// <summary>
        /// Moves x onto a series that repeats every decade: series holds the ascending values of
        /// one decade (e.g. 1, 2, 5, 10 or 10, 13, ..., 100), scaled by powers of ten.
        /// </summary>
        public static double SelectFromSeries(double x, double[] series, RoundingMode mode)
        {
            if (!IsFinite(x) || x <= 0)
                return x;
            double scale = Math.Pow(10, Math.Floor(Math.Log10(x / series[0])));
            double[] candidates = new double[series.Length + 2];
            // The last entry of the decade below and the first of the decade above close the gaps
            // at both ends.
            candidates[0] = series[series.Length - 1] * scale / 10;
            for (int i = 0; i < series.Length; i++)
                candidates[i + 1] = series[i] * scale;
            candidates[series.Length + 1] = series[0] * scale * 10;
            return SelectFromList(x, candidates, mode);
        }

        /// <summary>
        /// Picks an entry of an ascending list for x; outside the list the nearest end is taken.
        /// </summary>
        public static double SelectFromList(double x, double[] list, RoundingMode mode)
        {
            // A relative tolerance keeps a value that equals an entry up to rounding on that entry.
            double tol = Math.Abs(x) * 1e-12;
            switch (mode)
            {
                case RoundingMode.Up:
                case RoundingMode.Ceil:
                    foreach (double v in list)
                        if (v >= x - tol)
                            return v;
                    return list[list.Length - 1];
                case RoundingMode.Down:
                    for (int i = list.Length - 1; i >= 0; i--)
                        if (list[i] <= x + tol)
                            return list[i];
                    return list[0];
                default:
                    double best = list[0];
                    foreach (double v in list)
                        if (Math.Abs(v - x) < Math.Abs(best - x))
                            best = v;
                    return best;
            }
        }

        /// <summary>
        /// Clips the segment (x1,y1)-(x2,y2) to the rectangle (Liang-Barsky). Moved end points are
        /// written back; a segment with a NaN end point or wholly outside is ClipOutside.
        /// </summary>
        public static ClipResult ClipLine(RectangleF bounds, ref double x1, ref double y1, ref double x2, ref double y2)
        {
            if (!AreFinite(x1, y1, x2, y2))
                return ClipResult.ClipOutside;
            double dx = x2 - x1, dy = y2 - y1;
            double t0 = 0, t1 = 1;
            double[] p = { -dx, dx, -dy, dy };
            double[] q = { x1 - bounds.Left, bounds.Right - x1, y1 - bounds.Top, bounds.Bottom - y1 };
            for (int i = 0; i < 4; i++)
            {
                if (p[i] == 0)
                {
                    if (q[i] < 0)
                        return ClipResult.ClipOutside;
                    continue;
                }
                double r = q[i] / p[i];
                if (p[i] < 0)
                {
                    if (r > t1) return ClipResult.ClipOutside;
                    if (r > t0) t0 = r;
                }
                else
                {
                    if (r < t0) return ClipResult.ClipOutside;
                    if (r < t1) t1 = r;
                }
            }
            if (t0 == 0 && t1 == 1)
                return ClipResult.ClipInside;
            double ox = x1, oy = y1;
            if (t1 < 1) { x2 = ox + t1 * dx; y2 = oy + t1 * dy; }
            if (t0 > 0) { x1 = ox + t0 * dx; y1 = oy + t0 * dy; }
            return ClipResult.ClipClipped;
        }
    }

    /// <summary>
    /// Pen settings shared by curves and grids.
    /// </summary>
    public static class AuxPaint
    {
        /// <summary>
        /// Gives the pen a dash pattern (lengths in pen widths). Screen and paper use the same
        /// pattern.
        /// </summary>
        public static void SetPenDashPattern(Pen pen, bool printer, float[] pattern)
        {
            pen.DashPattern = pattern;
        }
    }
}
