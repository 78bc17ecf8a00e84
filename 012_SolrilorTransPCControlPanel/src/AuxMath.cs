using System;
namespace Solrilor.TransPC.ControlPanel
{
	/// <summary>
	/// Provides several basic mathematical functions and routines, used by the control panel for ADCs.
	/// </summary>
	public sealed class AuxMath
	{  
		private AuxMath() {}
    
    /// <summary>
    /// Returns true if x is a power of 2.
    /// </summary>
    public static bool IsAPowerOf2(int x) {
      // Once we reach 1 from a power of 2, if we decrement 1 from it, none of the 1s will agree on the number
      // and then a bitwise-and between the number and itself decremented by 1 will result in zero. Other numbers
      // will always have agreeing 1s.
      return (x & (x - 1)) == 0;
    }

    /// <summary>
    /// Checks if the two values are 'about equal'. Being 'about equal' here means that
    /// the difference `a - b` is less than `relativeTolerance` multiplied by the largest absolute value
    /// `max(abs(a),abs(b))`. It is a robust way to compare two floating point numbers, allowing for rounding errors.
    /// </summary>
    /// <param name="a">The first value.</param>
    /// <param name="b">The second value.</param>
    /// <param name="relativeTolerance">The given relative tolerance. Must be between 0 and 1.</param>
    /// <returns>true if the values are about equal</returns>
    public static bool AreEqual(double a, double b, double relativeTolerance) {
      // Tolerance scales with the larger magnitude. For 100 and 101 with 0.01, the difference 1 is
      // within 1.01, so they are equal.
      double largestAbsoluteValue = Math.Max(Math.Abs(a), Math.Abs(b));

      // special case - both are exactly 0
      if (largestAbsoluteValue == 0) {
        return true;
      }

      return Math.Abs(a - b) <= relativeTolerance * largestAbsoluteValue;
    }
    
    /// <summary>
    /// Returns true if <paramref name="x"/> is neither a NaN or an infinity
    /// (in other words, if it is a 'real number')
    /// </summary>
    public static bool IsFinite(double x) {
      return !double.IsNaN(x) && !double.IsInfinity(x);
    }

    /// <summary>
    /// Returns a 'rounded' version of <paramref name="x"/>, rounded to the closest
    /// element of <paramref name="factors"/> multiplied (or divided by) an integral power
    /// of the ratio between the last item and the first item in <paramref name="factors"/>.
    /// </summary>
    /// <param name="x">The value.</param>
    /// <param name="factors">
    /// A list of positive factors in ascending order, e.g. 1, 2, 5.
    /// </param>
    /// <example>
    /// Calling <c>RoundGeometric(321, 1, 2, 5)</c> yields 250.
    /// </example>
    public static double RoundGeometric(double x, params double[] factors) {
      // Rounding needs a ratio between the last and first factors, so one factor is rejected
      // before any work.
      if (factors.Length < 2) {
        throw new ArgumentException("Need at least two factors", "factors");
      }
 
      // Zero has no logarithm, so it is returned as is.
      if (x == 0) return 0;

      // NaN and infinities pass through unchanged instead of reaching Math.Log.
      if (double.IsInfinity(x) || double.IsNaN(x)) return x;

      // if x is negative, round it as positive number and then return the opposite
      if (x < 0) return -RoundGeometric(-x, factors);

      double f1 = factors[0];
      if (f1 <= 0 || double.IsNaN(f1) || double.IsInfinity(f1)) {
        throw new ArgumentException("Invalid factor", "factors");
      }

      double fm = factors[factors.Length - 1] / f1;
      if (fm <= 0 || double.IsNaN(fm) || double.IsInfinity(fm)) {
        throw new ArgumentException("Invalid factor", "factors");
      }

      // calculate the factor that places x between f1 and fn
      double power = Math.Pow(fm, Math.Floor(Math.Log(x / f1, fm)));

      // put x in range f1 < x < fn
      x = x / power;
      // calculate the ratios between x and factors[] and choose the one
      // that is closest to 1
      double closestRatio = fm;
      int closestRatioIndex = -1;
      for (int i = 0; i < factors.Length; ++i) {
        double f = factors[i];
        if (f <= 0 || double.IsNaN(f) || double.IsInfinity(f)) {
          throw new ArgumentException("Invalid factor", "factors");
        }
        // Validation runs inside the search loop, so a bad factor after the first throws only when
        // it is reached.
        if ((i > 0) && (factors[i - 1] >= factors[i])) {
          throw new ArgumentException("List not in ascending order", "factors");
        }

        double ratio = x / f;
        if (ratio < 1) ratio = 1/ratio;
  
        if (ratio < closestRatio) {
          closestRatio = ratio;
          closestRatioIndex = i;
        }
      }

      return factors[closestRatioIndex] * power;
    }
  }
}
