using System;
using System.Collections.Generic;

namespace Solrilor.Utils
{
	/// <summary>
	/// Angle conversion, fraction test and the natural cubic spline used by the formula functions.
	/// </summary>
	public static class MathHelper
	{
		public static double DegreeToRadiant(double degree)
		{
			return degree * Math.PI / 180.0;
		}

		public static double RadiantToDegree(double radiant)
		{
			return radiant * 180.0 / Math.PI;
		}

		/// <summary>
		/// True when the value has a fractional part, e.g. 0.5 or -2.25; false for whole numbers.
		/// </summary>
		public static bool HasFraction(double value)
		{
			return value != Math.Truncate(value);
		}

		/// <summary>
		/// Natural cubic spline through the points (x0, y0, x1, y1, ...; x ascending). For segment
		/// i (key i, from x[i] to x[i+1]) the list holds y0, m, c2, c3 and t, so that
		/// y(x) = y0 + m(x - t) + c2(x - t)^2 + c3(x - t)^3 with t = x[i]. Fewer than two points give
		/// no segment.
		/// </summary>
		public static Dictionary<int, List<double>> CubicSpline(double[] points)
		{
			int n = points.Length / 2;
			Dictionary<int, List<double>> ret = new Dictionary<int, List<double>>();
			if (n < 2)
				return ret;

			double[] x = new double[n];
			double[] y = new double[n];
			for (int i = 0; i < n; i++)
			{
				x[i] = points[2 * i];
				y[i] = points[2 * i + 1];
			}

			// Second derivatives M (zero at both ends) from the tridiagonal system, Thomas algorithm.
			double[] m2 = new double[n];
			double[] c = new double[n];
			double[] d = new double[n];
			for (int i = 1; i < n - 1; i++)
			{
				double h0 = x[i] - x[i - 1];
				double h1 = x[i + 1] - x[i];
				double rhs = 6.0 * ((y[i + 1] - y[i]) / h1 - (y[i] - y[i - 1]) / h0);
				double diag = 2.0 * (h0 + h1) - h0 * c[i - 1];
				c[i] = h1 / diag;
				d[i] = (rhs - h0 * d[i - 1]) / diag;
			}
			for (int i = n - 2; i > 0; i--)
				m2[i] = d[i] - c[i] * m2[i + 1];

			for (int i = 0; i < n - 1; i++)
			{
				double h = x[i + 1] - x[i];
				double slope = (y[i + 1] - y[i]) / h - h * (2.0 * m2[i] + m2[i + 1]) / 6.0;
				ret.Add(i, new List<double> { y[i], slope, m2[i] / 2.0, (m2[i + 1] - m2[i]) / (6.0 * h), x[i] });
			}
			return ret;
		}
	}
}
