// Stands in for the offsetting part of the Clipper 6 polygon library (namespace ClipperLib), of
// which only the members ClipperHelper calls are written here. NuGet serves only Clipper2, whose
// API differs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ClipperLib
{
    /// <summary>
    /// A point with integer coordinates; the constructor drops the fractional parts.
    /// </summary>
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(double x, double y)
        {
            X = (long)x;
            Y = (long)y;
        }
    }

    public enum JoinType
    {
        jtSquare,
        jtRound,
        jtMiter,
    }

    public enum EndType
    {
        etClosedPolygon,
    }

    /// <summary>
    /// A node of a PolyTree: one outline and the outlines nested in it.
    /// </summary>
    public class PolyNode
    {
        internal List<IntPoint> m_polygon = new List<IntPoint>();
        internal List<PolyNode> m_Childs = new List<PolyNode>();

        public List<PolyNode> Childs
        {
            get { return m_Childs; }
        }
    }

    /// <summary>
    /// Result of ClipperOffset.Execute; its Childs are the outer outlines.
    /// </summary>
    public class PolyTree : PolyNode
    {
    }

    /// <summary>
    /// Offsets closed polygons by a distance: outwards for a positive delta, inwards for a negative
    /// one. Joins are mitred; a mitre longer than MiterLimit times the distance is squared off.
    /// </summary>
    public class ClipperOffset
    {
        private readonly List<List<IntPoint>> _paths = new List<List<IntPoint>>();

        public ClipperOffset(double miterLimit, double arcTolerance)
        {
            MiterLimit = miterLimit;
            ArcTolerance = arcTolerance;
        }

        public double MiterLimit { get; set; }

        public double ArcTolerance { get; set; }

        /// <summary>
        /// Only closed polygons with mitred joins are offset; other join types are treated as
        /// mitred. Repeated points are dropped.
        /// </summary>
        public void AddPath(List<IntPoint> path, JoinType joinType, EndType endType)
        {
            var clean = new List<IntPoint>();
            foreach (IntPoint p in path)
            {
                if (clean.Count == 0 || clean[clean.Count - 1].X != p.X || clean[clean.Count - 1].Y != p.Y)
                    clean.Add(p);
            }
            while (clean.Count > 1 && clean[0].X == clean[clean.Count - 1].X && clean[0].Y == clean[clean.Count - 1].Y)
                clean.RemoveAt(clean.Count - 1);
            if (clean.Count >= 3)
                _paths.Add(clean);
        }

        public void Execute(ref PolyTree polytree, double delta)
        {
            polytree = new PolyTree();
            foreach (List<IntPoint> path in _paths)
            {
                List<IntPoint> outline = OffsetPath(path, delta);
                if (outline != null)
                    polytree.m_Childs.Add(new PolyNode { m_polygon = outline });
            }
        }

        private static double Area(IList<IntPoint> path)
        {
            double area = 0;
            for (int i = 0, j = path.Count - 1; i < path.Count; j = i++)
                area += ((double)path[j].X + path[i].X) * ((double)path[j].Y - path[i].Y);
            return -area / 2;
        }

        /// <summary>
        /// Moves every edge by delta along its outward normal and joins neighbouring edges at the
        /// crossing of the moved edges. Returns null when an inward offset makes the polygon vanish.
        /// </summary>
        private List<IntPoint> OffsetPath(List<IntPoint> path, double delta)
        {
            var points = new List<IntPoint>(path);
            double area = Area(points);
            if (area == 0)
                return null;
            // Outward normals below assume a counter-clockwise outline (positive area).
            if (area < 0)
                points.Reverse();

            int n = points.Count;
            var normals = new double[n, 2];
            for (int i = 0; i < n; i++)
            {
                IntPoint a = points[i], b = points[(i + 1) % n];
                double dx = b.X - a.X, dy = b.Y - a.Y;
                double length = Math.Sqrt(dx * dx + dy * dy);
                normals[i, 0] = dy / length;
                normals[i, 1] = -dx / length;
            }

            double limit = MiterLimit > 2 ? 2 / (MiterLimit * MiterLimit) : 0.5;
            var result = new List<IntPoint>();
            for (int i = 0; i < n; i++)
            {
                int k = (i + n - 1) % n;
                double n1x = normals[k, 0], n1y = normals[k, 1];
                double n2x = normals[i, 0], n2y = normals[i, 1];
                double px = points[i].X, py = points[i].Y;
                double sin = n1x * n2y - n2x * n1y;
                double cos = n1x * n2x + n1y * n2y;
                double r = 1 + cos;
                bool convex = sin * delta >= 0;
                if (r >= limit || !convex)
                {
                    // Mitre: the moved edges cross at p + (n1 + n2) * delta / (1 + cos).
                    double q = delta / Math.Max(r, 1e-9);
                    if (!convex && r < limit)
                        q = delta;
                    result.Add(Round(px + (n1x + n2x) * q, py + (n1y + n2y) * q));
                }
                else
                {
                    // Too sharp: square the corner off across the bisector.
                    double dx = Math.Tan(Math.Atan2(sin, cos) / 4);
                    result.Add(Round(px + delta * (n1x - n1y * dx), py + delta * (n1y + n1x * dx)));
                    result.Add(Round(px + delta * (n2x + n2y * dx), py + delta * (n2y - n2x * dx)));
                }
            }

            // An inward offset deeper than the polygon turns the outline inside out: its area
            // changes sign, or, as for a rectangle, every edge points backwards.
            if (Area(result) <= 0 || (result.Count == n && Enumerable.Range(0, n).All(i => EdgeDot(points, result, i) < 0)))
                return null;
            return result;
        }

        private static double EdgeDot(List<IntPoint> a, List<IntPoint> b, int i)
        {
            int j = (i + 1) % a.Count;
            return ((double)a[j].X - a[i].X) * ((double)b[j].X - b[i].X) + ((double)a[j].Y - a[i].Y) * ((double)b[j].Y - b[i].Y);
        }

        private static IntPoint Round(double x, double y)
        {
            return new IntPoint(Math.Round(x), Math.Round(y));
        }
    }
}
