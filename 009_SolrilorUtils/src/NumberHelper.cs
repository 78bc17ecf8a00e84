using System;

namespace Solrilor.Utils
{
	/// <summary>
	/// Rounding helpers for sample and time arithmetic.
	/// </summary>
	public static class NumberHelper
	{
		/// <summary>
		/// Rounds to a whole number, halves away from zero (0.5 gives 1, -2.5 gives -3).
		/// </summary>
		public static double Round(double value)
		{
			return Math.Round(value, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Rounds to 12 decimals, which removes floating-point residue such as 2.9999999999996.
		/// </summary>
		public static double Round12(double value)
		{
			return Math.Round(value, 12);
		}

		/// <summary>
		/// Rounds up at the given decimal, e.g. 12.31 with 1 gives 12.4.
		/// </summary>
		public static double CeilingAfterDecimal(double value, int decimals)
		{
			double factor = Math.Pow(10, decimals);
			return Math.Ceiling(Math.Round(value * factor, 9)) / factor;
		}
	}
}
