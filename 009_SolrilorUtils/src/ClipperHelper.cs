using ClipperLib;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Solrilor.Utils
{
    /// <summary>
    /// Helper class for inflate method.
    /// </summary>
    public class ClipperHelper
    {
        /// <summary>
        /// Convert points to path.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <returns></returns>
        public static List<IntPoint> ConvertToPath(PointF[] points)
        {
            List<IntPoint> path = new List<IntPoint>();

            for (int i = 0; i < points.Length; i++)
            {
                // Coordinates become integers, so fractional parts are lost. Scale the points
                // first if sub-unit precision matters.
                path.Add(new IntPoint(points[i].X, points[i].Y));
            }

            return path;
        }

        /// <summary>
        /// Inflate the polygon with the specified off-sett.
        /// </summary>
        /// <param name="points">The points.</param>
        /// <param name="inflateX">The inflate x.</param>
        /// <returns></returns>
        public static PointF[] InflatePolygon(PointF[] points, double inflateX)
        {
            List<IntPoint> path = ConvertToPath(points);

            // With miter limit 2, corners whose miter would reach beyond twice the offset are
            // squared off; with inflateX 5, no spike reaches more than 10 units. 0.25 is the arc
            // tolerance, which miter joins do not use.
            ClipperOffset clipperOffset = new ClipperOffset(2.0, 0.25);
            clipperOffset.AddPath(path, JoinType.jtMiter, EndType.etClosedPolygon);
            
            PolyTree polygons2 = new PolyTree();
            // A negative inflateX shrinks the polygon and may remove it entirely, giving an empty
            // result.
            clipperOffset.Execute(ref polygons2, inflateX);

            List<PointF> results = new List<PointF>();

            // Only top-level outlines are read, so holes are skipped. Several outlines are
            // concatenated into one point array.
            foreach (PolyNode item in polygons2.Childs)
            {
                for (int i = 0; i < item.m_polygon.Count; i++)
                {
                    results.Add(new PointF(item.m_polygon[i].X, item.m_polygon[i].Y));
                }
            }

            return results.ToArray();
        }
    }
}
