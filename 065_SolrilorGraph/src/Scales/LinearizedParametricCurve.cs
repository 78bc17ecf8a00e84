using System;
using System.Collections.Generic;
using System.Drawing;

using Solrilor.Graph.Mappings;


namespace Solrilor.Graph.Scales
{
	/// <summary>
	/// Calculates a polygon-approximation of a parametric curve using an optimized
	/// adaptive recursive subdivision algorithm.
	/// </summary>
	public class LinearizedParametricCurve
	{
		/// <summary>
		/// Polyline vertex: curve parameter, its point, and the polyline length from the first
		/// vertex up to this one.
		/// </summary>
		private class Node
		{
			public double parameter;
			public PointF point;
			public double accLen;
		}

		private double t1;
		private double t2;
		private ParametricCurveFunc curve;

		private List<Node> nodes;

		public LinearizedParametricCurve(ParametricCurveFunc curve, double t1, double t2)
		{
			this.curve = curve;
			this.t1 = t1;
			this.t2 = t2;
			this.Linearize();
		}

		private Node GetNode(double t)
		{
			Node node = new Node();
			node.parameter = t;
			node.point = curve(t);
			node.accLen = 0;
			return node;
		}

		private void Recurse(Node start, Node end, int level)
		{
			double t = 0.618033988750;
			// Splits at the golden ratio, not the midpoint, so a curve that is symmetric about the
			// middle still shows its bulge. The new point lies 0.382 of the way from start to end
			// in parameter.
			Node middle = GetNode(start.parameter * t + end.parameter * (1 - t));

			// a, b and d form the chord's line equation a*x + b*y + d = 0, and c is the squared
			// chord length.
			double a = end.point.Y - start.point.Y;
			double b = start.point.X - end.point.X;
			double c = a * a + b * b;

			double distanceToChord;
			// When start and end coincide there is no chord line, so the distance to the start
			// point is used instead.
			if(c == 0)
			{
				distanceToChord = Math.Sqrt((middle.point.X - start.point.X) * (middle.point.X - start.point.X) +
					(middle.point.Y - start.point.Y) * (middle.point.Y - start.point.Y));
			}
			else
			{
				double d = end.point.X * start.point.Y - start.point.X * end.point.Y;
				distanceToChord = Math.Abs(a * middle.point.X + b * middle.point.Y + d) / Math.Sqrt(c);
			}

			// Subdivision stops once the chord is at most 1 unit long (c <= 1) or the middle point
			// lies within 0.1 of the chord. Nothing else limits the depth, and level is not
			// checked.
			if(c > 1 && distanceToChord > 0.1)
			{
				Recurse(start, middle, level + 1);
				// The middle point is kept only when it is at least 0.1 from both neighbours, so
				// nodes that almost coincide are not added. The first recursion runs before the
				// Add and the second after it, which keeps nodes ordered along the curve.
				if(PointDist(start.point, middle.point) >= 0.1 && PointDist(middle.point, end.point) >= 0.1)
					nodes.Add(middle);
				Recurse(middle, end, level + 1);
			}

		}

		private void Linearize()
		{
			nodes = new List<Node>();
			Node start = GetNode(t1);
			Node end = GetNode(t2);
			nodes.Add(start);
			Recurse(start, end, 1);
			nodes.Add(end);

			// Fills accLen as the running polyline length. LengthToParameter, ParameterToLength
			// and FindSegment all rely on these values never decreasing.
			double accLen = 0;
			nodes[0].accLen = 0;
			for(int n = 1; n < nodes.Count; n++)
			{
				accLen += PointDist(nodes[n].point, nodes[n - 1].point);
				nodes[n].accLen = accLen;
			}
		}

		private static double PointDist(PointF p1, PointF p2)
		{
			double dx = p1.X - p2.X;
			double dy = p1.Y - p2.Y;
			return Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>
		/// The list of vertices of the polygonal approximation.
		/// </summary>
		/// <returns></returns>
		public PointF[] GetPoints()
		{
			PointF[] points = new PointF[nodes.Count];
			for(int n = 0; n < nodes.Count; n++)
			{
				points[n] = nodes[n].point;
			}
			return points;
		}

		/// <summary>
		/// Evaluates the curve at the specified parameter and estimates a unit-length tangent.
		/// </summary>
		/// <param name="parameter"></param>
		/// <param name="point"></param>
		/// <param name="tangent"></param>
		public void GetPointAndTangent(double parameter, out PointF point, out PointF tangent)
		{
			point = curve(parameter);
			tangent = new PointF(0, 0);

			double dt;
			if(parameter >= nodes[nodes.Count - 1].parameter || parameter <= nodes[0].parameter)
			{
				// At or beyond the ends, the step is taken from the average parameter-per-length
				// of the whole curve. Either way it aims at a step about 1/100 of a length unit.
				dt = Math.Abs(nodes[nodes.Count - 1].parameter - nodes[0].parameter) / nodes[nodes.Count - 1].accLen / 100; ;
			}
			else
			{
				int segment = FindSegment(parameter);
				dt = Math.Abs(nodes[segment + 1].parameter - nodes[segment].parameter) / (nodes[segment + 1].accLen - nodes[segment].accLen) / 100;
			}

			// Tunes dt, up to 10 times, until the chord between the two sample points is between
			// 0.001 and 0.1 long. If it never gets there, the tangent stays (0, 0).
			for(int n = 0; n < 10; n++)
			{
				PointF minus = curve(parameter - dt);
				PointF plus = curve(parameter + dt);
				double dist = PointDist(minus, plus);
				if(dist > 10 / 100.0)
					dt /= 10;
				else if(dist < 1 / 1000.0)
					dt *= 10;
				else
				{
					tangent.X = (float)((plus.X - minus.X) / dist);
					tangent.Y = (float)((plus.Y - minus.Y) / dist);
					break;
				}
			}
		}

		/// <summary>
		/// Searches for the nearest point on the curve to a given point.
		/// </summary>
		/// <param name="point">The start point</param>
		/// <param name="side">The side of the curve:
		/// 0 - undistinguished;
		/// negative - left or up;
		/// positive - right or down.</param>
		/// <param name="parameter">The parameter of the nearest point.</param>
		/// <param name="dist">The minimum distance.</param>
		public void SearchPoint(PointF point, int side, out double parameter, out double dist)
		{
			dist = double.PositiveInfinity;
			double totalLength = 0;
			double length = 0;
			for(int n = 1; n < nodes.Count; n++)
			{
				double x0 = nodes[n - 1].point.X;
				double y0 = nodes[n - 1].point.Y;
				double x1 = nodes[n].point.X;
				double y1 = nodes[n].point.Y;
				double A = y1 - y0;
				double B = x1 - x0;
				double C = A * A + B * B;
				if(C == 0)
					continue;
				double lenC = Math.Sqrt(C);
				double D = x1 * y0 - x0 * y1;
				// d is the signed distance from the segment's line and gives the side. t is the
				// projection onto the segment, and only projections inside the segment count.
				double d = (A * point.X - B * point.Y + D) / lenC;
				double t = ((point.X - x0) * B + (point.Y - y0) * A) / lenC;
				if(t >= 0 && t <= lenC)
				{
					if(side == 0 || side < 0 && d < 0 || side > 0 && d > 0)
					{
						d = Math.Abs(d);
						if(d < dist)
						{
							dist = d;
							length = totalLength + t;
						}
					}
				}
				totalLength += lenC;
			}
			// If no segment matched, length stays 0 and the result is the start parameter, while
			// dist stays at infinity.
			parameter = this.LengthToParameter(length);
		}

		/// <summary>
		/// Evaluates the curve's length within specified parameters.
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		public double ParameterToLength(double parameter)
		{
			// This is the length up to the parameter, measured as a straight line from the
			// segment's start vertex to the curve point. It is clamped to [0, total length]
			// outside the node range.
			if(parameter >= nodes[nodes.Count - 1].parameter)
				return nodes[nodes.Count - 1].accLen;
			if(parameter <= nodes[0].parameter)
				return 0;

			int segment = FindSegment(parameter);
			PointF p = curve(parameter);
			return PointDist(p, nodes[segment].point) + nodes[segment].accLen;
		}

		/// <summary>
		/// Finds a polygon segment containing the given parameter.
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		private int FindSegment(double parameter)
		{
			// Use bisection method to quickly find the segment.

			int left = 0;
			int right = nodes.Count - 1;
			while(left < right)
			{
				int middle = (left + right) / 2;
				if(parameter < nodes[middle].parameter)
					right = middle;
				else
					left = middle + 1;
			}

			// Finds the first node whose parameter is greater, then steps back one. This assumes
			// the node parameters increase, as they do when t1 < t2.
			return left - 1;
		}

		/// <summary>
		/// Calculates the parameter corresponding to a given length from the start of the curve.
		/// </summary>
		/// <param name="length"></param>
		/// <returns></returns>
		public double LengthToParameter(double length)
		{
			if(length >= nodes[nodes.Count - 1].accLen)
				return nodes[nodes.Count - 1].parameter;
			if(length <= nodes[0].accLen)
				return nodes[0].parameter;

			// Use bisection method to find the right segment quickly.

			int left = 0;
			int right = nodes.Count - 1;
			while(left < right)
			{
				int middle = (left + right) / 2;
				if(length < nodes[middle].accLen)
					right = middle;
				else
					left = middle + 1;
			}
			int segment = left - 1;

			double rem = length - nodes[segment].accLen;
			double leftParam = nodes[segment].parameter;
			double rightParam = nodes[segment + 1].parameter;

			// Solve the nonlinear equation ParameterToLength(t)=rem by bisection.

			while(true)
			{
				double parameter = (leftParam + rightParam) / 2;

				double dist = PointDist(curve(parameter), nodes[segment].point);

				if(Math.Abs(rem - dist) < 0.001 || parameter == leftParam || parameter == rightParam)
					return parameter;

				if(dist < rem)
					leftParam = parameter;
				else
					rightParam = parameter;
			}
		}

		/// <summary>
		/// Maps arc length [0, total length] (domain A) to the parameter range [t1, t2] (domain B).
		/// </summary>
		public class LengthMapping : IntervalBijection
		{
			private LinearizedParametricCurve crv;

			public LengthMapping(LinearizedParametricCurve crv, double t1, double t2) 
				: base(0, crv.ParameterToLength(t2), t1, t2)
			{
				this.crv = crv;
			}

			public override double MapAToB(double x)
			{
				return crv.LengthToParameter(x);
			}

			public override double MapBToA(double x)
			{
				return crv.ParameterToLength(x);
			}

			public override double Density()
			{
				throw new NotSupportedException();
			}
		}

		public IntervalBijection GetLengthMapping()
		{
			return new LengthMapping(this, t1, t2);
		}
	}
}
