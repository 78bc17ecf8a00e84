using System;
using System.Globalization;
using System.Text;

namespace EvroTo.NumericalLibrary.Analysis
{
	/// <summary>
	/// Real number with at least twice the precision of a double.
	/// Supports all basic arithmetic operations.
	/// All functions are static so the number may be used as generic type.
	/// </summary>
	[Serializable]
public		struct DoubleDouble : IFormattable, IComparable<DoubleDouble>, IEquatable<DoubleDouble>
	{
		private static class UCMath { 
			public static double Log2(double x) { return Math.Log(x) * 1.4426950408889634; }
		}
		private static class IEEE {
			public static bool IsFinite(double x) { return !double.IsNaN(x) && !double.IsInfinity(x); }
		}

		#region Fields

		/// <summary>
		/// Relative precision of a double-double number (2^-106).
		/// </summary>
		public const double Eps = 1.23259516440783e-32;

		/// <summary>
		/// Represents the not-a-number (NaN) constant.
		/// </summary>
		public static readonly DoubleDouble NaN = new DoubleDouble(Double.NaN, Double.NaN);

		/// <summary>
		/// Represents positive infinity.
		/// </summary>
		public static readonly DoubleDouble PositiveInfinity = new DoubleDouble(Double.PositiveInfinity, Double.PositiveInfinity);

		/// <summary>
		/// Represents negative infinity.
		/// </summary>
		public static readonly DoubleDouble NegativeInfinity = new DoubleDouble(Double.NegativeInfinity, Double.NegativeInfinity);

		/// <summary>
		/// 				   π
		/// </summary>
		public static readonly DoubleDouble PI = new DoubleDouble(3.1415926535897931, 1.2246467991473532E-16);

		/// <summary>
		/// 				   2π
		/// </summary>
		public static readonly DoubleDouble TwoPi = new DoubleDouble(6.2831853071795862, 2.4492935982947064E-16);


		/// <summary>
		/// 				   π/2
		/// </summary>
		public static readonly DoubleDouble PiHalf = new DoubleDouble(1.5707963267948966, 6.123233995736766E-17);

		/// <summary>
		/// 				   e
		/// The base of natural logarithms.
		/// </summary>
		public static readonly DoubleDouble E = new DoubleDouble(2.7182818284590451, 1.4456468917292502E-16);

		/// <summary>
		/// 				   ln 2
		/// </summary>
		public static readonly DoubleDouble Ln2 = new DoubleDouble(6.9314718055994529E-01, 2.3190468138462996E-17);

		/// <summary>
		/// 				   ln 10
		/// </summary>
		public static readonly DoubleDouble Ln10 = new DoubleDouble(2.3025850929940459, -2.1707562233822494E-16);

		/// <summary>
		/// 				   180/π, for conversion from radians to degrees.
		/// </summary>
		public static readonly DoubleDouble RadToDeg = (DoubleDouble)180 / DoubleDouble.PI;

		/// <summary>
		/// 				   π/180, for conversion from degrees to radians.
		/// </summary>
		public static readonly DoubleDouble DegToRad = DoubleDouble.PI / 180.0;

		/// <summary>
		/// Explicit high part of double-double number.
		/// </summary>
		private double hi;

		/// <summary>
		/// Explicit low part of double-double number.
		/// </summary>
		private double lo;

		/// <summary>
		/// 10^17, written as a long literal.
		/// </summary>
		private const long l17 = 100000000000000000L; // 1e17

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a new double double value.
		/// </summary>
		/// <param name="x">String presentation of desired value.
		/// Parsed using invariant culture.</param>
		public DoubleDouble(string x)
		{
			// A null string gives NaN rather than an exception, while Parse on its own reports
			// null as a format error.
			if (x==null) {
				hi = lo = Double.NaN;
				return;
			}
			var dblVal = Parse(x, CultureInfo.InvariantCulture);
			hi = dblVal.hi;
			lo = dblVal.lo;
		}


		/// <summary>
			 /// Constructs a new double double value given the high and lowp parts.
			 /// </summary>
			 /// <param name="hi">Double to be converted to double double.</param>
			 /// <param name="lo">The difference between the original double and double double value is (original - (double)doubleDoubleVal).
			 /// The sum hi + lo should be a good double double approximation the desired number. The lo part then holds the required precision.
			 /// Can be used to form a double-double from hi and lo parts of another double-double
			 /// value, by setting hi and lo to the high and low parts of the double-double.
			 /// </param>
		private DoubleDouble(double hi, double lo)
		{
			// A NaN or infinite high part is copied into lo as well. This way IsFinite, which
			// checks both parts, and the equality operator treat every special value the same.
			if (double.IsNaN(hi) || double.IsInfinity(hi)) {
				this.hi = this.lo = hi;
			} else {
				this.hi = hi;
				this.lo = lo;
			}
		}

		/// <summary>
		/// 	Returns random value in the range [0, 1) with unit distribution. Random
		/// is generated from 115 random bits.
		/// </summary>
		public static DoubleDouble Random(Random generator) {
		  if (generator == null)
			throw new ArgumentNullException("generator");
		  
		  // Four draws give 30 + 30 + 30 + 25 = 115 bits. They are combined with r3 as the most
		  // significant part, each step dividing by the range of the next draw, so the result is
		  // in [0, 1).
		  var r0 = (DoubleDouble)generator.Next(1 << 30);
		  var r1 = (DoubleDouble)generator.Next(1 << 30);
		  var r2 = (DoubleDouble)generator.Next(1 << 30);
		  var r3 = (DoubleDouble)generator.Next(1 << 25);

		  return (((r0/(1 << 30) + r1)/(1 << 30) +
				   r2)/(1 << 30) +  r3) / (1 << 25);
		}
		
		
		#endregion

		#region Conversion Operators



		/// <summary>
		/// The leading part of the double-double representation. This 
		/// part has the same value as (double)this). 
		/// </summary>
		public double HighPart { get { return hi; } }

		/// <summary>
		/// The trailing part of the double-double representation. 
		/// This part has the value of (this - (double)this).
		/// </summary>
		public double LowPart { get { return lo; } }


		/// <summary>
		/// Converts a double to a double-double.
		/// </summary>
		/// <param name="x">The value to convert.</param>
		/// <returns>The double-double representation of the double.</returns>
		public static implicit operator DoubleDouble(double x) {
			return new DoubleDouble(x, 0.0);
		}

		/// <summary>
		/// Convert a long integer to a double-double.
		/// </summary>
		/// <param name="x">The value to convert.</param>
		/// <returns>The double-double representation of the long integer.</returns>
		public static implicit operator DoubleDouble(long x) {
			// A long above 2^53 may not fit in a double, so the rounding error is kept in lo. For
			// example, 2^53 + 1 gives h = 2^53 and l = 1.
			double h = x;
			double l = x - (long)h;
			return new DoubleDouble(h, l);
		}

		/// <summary>
		/// Convert an integer to a double-double.
		/// </summary>
		/// <param name="x">The value to convert.</param>
		/// <returns>The double-double representation of the integer.</returns>
		public static implicit operator DoubleDouble(int x) {
			return new DoubleDouble(x, 0.0);
		}



		/// <summary>
		/// Converts a double-double to a double.
		/// </summary>
		/// <param name="x">The value to convert.</param>
		/// <returns>The double representation of the double-double.</returns>
		public static explicit operator double(DoubleDouble x) { return x.hi; }

		/// <summary>
		/// Converts a double-double to a long integer.
		/// </summary>
		/// <param name="x">The value to convert.</param>
		/// <returns>The long integer representation of the double-double.</returns>
		public static explicit operator long(DoubleDouble x) {
			// This truncates toward zero. lo can carry the value across an integer boundary, so
			// the fraction hi - h is added to lo before truncating.
			long h = (long)x.hi;
			double d = x.hi - h + x.lo;
			return h + (long)d;
		}

		/// <summary>
		/// Converts a double-double to an integer.
		/// </summary>
		/// <param name="x">The value to convert.</param>
		/// <returns>The integer representation of the double-double.</returns>
		public static explicit operator int(DoubleDouble x) { return (int)(x.hi + x.lo); }

		#endregion

		#region Math Functions


		/// <summary>
		/// Returns the absolute value of a double-double-precision floating-point number.
		/// </summary>
		/// <param name="x">The number to find the absolute value of</param>
		/// <returns>The absolute value of x</returns>
		public static DoubleDouble Abs(DoubleDouble x) {
			return x < 0.0 ? -x : x;
		}




		/// <summary>
		/// Returns the square root of a double-double-precision floating-point number.
		/// </summary>
		/// <param name="x">The number to square root</param>
		/// <returns>The square root of x. 
		/// <para>If x is NaN, -infinity, or &lt; 0, then the value of NaN is returned.</para>
		/// <para>If x is +infinity then +infinity is returned.</para></returns>
		public static DoubleDouble Sqrt(DoubleDouble x) {
			// Non-finite inputs are sorted out first. +∞ gives +∞, and NaN or -∞ give NaN.
			if (IsFinite(x)) {
				if (x > 0.0) {
					// Compute float approximation to sqrt
					// Strategy is to compute z = y*y - x, then adjust float approximation
					// to account for z, giving a y2 = y + y*(z/2).
					double y = 1.0/Math.Sqrt(x.hi); // double approximation to 1/sqrt(x)
					// Both the multiplication by 1/sqrt(x) and the single correction step are done
					// in double precision. The step y2 + (x - y2^2)*(1/sqrt(x))/2 gives the full
					// DoubleDouble result, because y2^2 is formed exactly as (ty, err) by
					// BasicMul.
					double y2 = x.hi*y; // double approximation to sqrt(x)
					double ty, err;
					BasicMul(y2, y2, out ty, out err);
					DoubleDouble r = new DoubleDouble(ty, err);

					// The subtraction x - r must be done in DoubleDouble. In double precision x -
					// y2^2 would be pure rounding noise.
					double yd = (x - r).hi * (y*0.5);
					ty = y2 + yd;
					// This two-sum renormalises y2 + yd into a high part and the rounding error of
					// that sum.
					double tyMty2 = ty - y2;
					err = y2 - (ty - tyMty2) + (yd - tyMty2);
					return new DoubleDouble(ty, err);
				} else {
					// Zero of either sign returns 0.0, and negative values return NaN.
					if (x == 0.0)
						return 0.0;
					return NaN;
				}
			} else {
				if (IsPositiveInfinity(x))
					return x;

				return NaN;
			}
		}



		/// <summary>
		/// Returns sqrt(x^2 + y^2).
		/// </summary>
		public static DoubleDouble Hypot(DoubleDouble x, DoubleDouble y) {
			// The direct formula is tried first. It is only redone by scaling when the squares
			// underflowed to a zero result from non-zero inputs, or overflowed to infinity.
			DoubleDouble h = Sqrt(x * x + y * y);
			if (h == 0.0) {
				// Sqrt can result in underflow if x or y is very small
				if (x == 0.0 && y == 0.0)
					return 0.0;
				// Need to compute h more precisely
				return HypotSafe(x, y);
			} else if (IsInfinity(h))
				// May have had overflow in sqrt
				return HypotSafe(x, y);
			else
				return h;
		}

		private static DoubleDouble HypotSafe(DoubleDouble x, DoubleDouble y) {
			x = Abs(x);
			y = Abs(y);

			// Dividing the smaller magnitude by the larger keeps the ratio r at or below 1, so 1 +
			// r*r can neither overflow nor underflow. For example, Hypot(3e200, 4e200) gives
			// 4e200*sqrt(1 + 0.5625) = 5e200.
			if (x > y) {
				var r = y/x;
				return x*Sqrt(1.0 + r*r);
			} else {
				if (y == 0.0)
					return 0.0;
				var r = x/y;
				return y*Sqrt(1.0 + r*r);
			}
		}



		/// <summary>
		/// Returns the floor of the argument
		/// </summary>
		/// <param name="x">Floating point value to take floor of</param>
		/// <returns>Largest (closer to positive infinity) floating point value that is integral  and 
		/// less than or equal to this number.</returns>
		public static DoubleDouble Floor(DoubleDouble x) {

			double newHi = Math.Floor(x.hi);
			double newLo = 0.0;

			// When hi is already an integer, the fractional part, if any, lives in lo. lo is
			// floored, and the pair is renormalised with a two-sum, because hi + floor(lo) can
			// round.
			if (newHi == x.hi) {
				// High part is integral, so need to test low part.
				newLo = Math.Floor(x.lo);
				// Can't do simple assignment for newHi=newLo, as could 
				// have rounding problems, so do a normalize calculation instead. Typically is fast.
				double s = newHi + newLo;
				newLo -= (s - newHi);
				newHi = s;
			}

			return new DoubleDouble(newHi, newLo);
		}

		/// <summary>
		/// Returns the ceiling of the argument
		/// </summary>
		/// <param name="x">Floating point value to take ceiling of</param>
		/// <returns>Smallest (closer to negative infinity) floating point value that is integral and 
		/// greater than or equal to this number.</returns>
		public static DoubleDouble Ceiling(DoubleDouble x) {
			double newHi = Math.Ceiling(x.hi);
			double newLo = 0.0;

			if (newHi == x.hi) {
				// High part is integral, so need to test low part.
				newLo = Math.Ceiling(x.lo);
				// Can't do simple assignment for newHi=newLo, as could 
				// have rounding problems, so do a normalize calculation instead. Typically is fast.
				double s = newHi + newLo;
				newLo -= (s - newHi);
				newHi = s;
			}

			return new DoubleDouble(newHi, newLo);
		}

		/// <summary>
		/// Returns the closest integral value, as DoubleDouble.
		/// </summary>
		/// <param name="x">The floating point value to round</param>
		/// <returns>The closest integral value represented in a floating point.
		/// <para>If two integers are equally close, then the result is the integral value that is even.</para>
		/// <para>If the argument is NaN or infinity or zero, then the result is the same.</para></returns>
		public static DoubleDouble Round(DoubleDouble x) {
			double newHi = Math.Round(x.hi);
			double newLo;

			// When hi is integral, the rounding is decided by lo alone. Otherwise lo is smaller
			// than half an ulp of hi, so it can only matter on an exact .5 tie in hi.
			if (newHi == x.hi) {
				newLo = Math.Round(x.lo);
				// Do a normalize calculation instead; rounding problems might occur.
				double s = newHi + newLo;
				newLo -= (s - newHi);
				newHi = s;
			} else {
				newLo = 0.0;

				// A tie in the high part is decided by the sign of the low part.
				if (Math.Abs(newHi - x.hi) == 0.5) {
					if (newHi > x.hi && x.lo < 0.0) {
						newHi -= 1.0;
					} else if (newHi < x.hi && x.lo > 0.0) {
						newHi += 1.0;
					}
				}
			}

			return new DoubleDouble(newHi, newLo);
		}


		/// <summary>
		/// Returns true if both parts of the number are neither infinite nor NaN.
		/// </summary>
		public static bool IsFinite(DoubleDouble x) {
			return DoubleDouble.IEEE.IsFinite(x.hi) && DoubleDouble.IEEE.IsFinite(x.lo);
		}

		/// <summary>
		/// Returns true if the number is NaN.
		/// </summary>
		public static bool IsNaN(DoubleDouble x) {
			return double.IsNaN(x.hi);
		}

		/// <summary>
		/// Returns true if the number is positive or negative infinity.
		/// </summary>
		public static bool IsInfinity(DoubleDouble x) {
			return double.IsInfinity(x.hi);
		}

		/// <summary>
		/// Returns true if the number is positive infinity.
		/// </summary>
		public static bool IsPositiveInfinity(DoubleDouble x) {
			return double.IsPositiveInfinity(x.hi);
		}

		/// <summary>
		/// Returns true if the number is negative infinity.
		/// </summary>
		public static bool IsNegativeInfinity(DoubleDouble x) {
			return double.IsNegativeInfinity(x.hi);
		}


		private static DoubleDouble SinTaylor(DoubleDouble x) {
		  // The argument is divided by 27 so the series converges in few terms. The loop sums
		  // sin(x)/x as 1 - x^2/6 + x^4/120 - ..., with d holding (2k+1)! as n steps by 2.
		  x /= 27.0;
		  DoubleDouble sum = 1.0;

		  DoubleDouble xxNeg = -(x*x), elem = xxNeg;
		  double n = 2, d = 6;
		  while (true) {
			DoubleDouble ratio = elem/d;
			sum += ratio;

			if (Abs(ratio.hi) < 1.0e-32)
				break;

			elem *= xxNeg;
			n += 2;
			d *= n*(n + 1);
		  }
		  DoubleDouble p = sum*x;

		  // Triple-angle formula sin(3x) = 3 sin(x) - 4 sin^3(x), applied three times
		  // to undo the division by 27.
		  for (int i = 0; i < 3; ++i)
			p *= (3.0 - 4.0*p*p);

		  return p;
		}

		private static DoubleDouble LnTaylor(DoubleDouble x) {
			// Each step maps x to x/(1 + sqrt(1 + x)), which is sqrt(1 + x) - 1. This takes the
			// square root of the argument 1 + x, so after three steps ln(1 + x) is eight times the
			// ln of the reduced value.
			x = x / (1.0 + Sqrt(1.0 + x));
			x = x / (1.0 + Sqrt(1.0 + x));
			x = x / (1.0 + Sqrt(1.0 + x));
			// The reduced value is used through ln(1 + x) = 2*atanh(x/(2 + x)). The loop sums the
			// atanh series 1 + t^2/3 + t^4/5 + ..., so the final factor 16 is 2 for atanh times 8
			// for the three root steps.
			DoubleDouble xp1Term = x / (2.0 + x);
			double determinator = 3.0;
			DoubleDouble xp1TermSqr = xp1Term*xp1Term;
			DoubleDouble elem = xp1TermSqr;
			DoubleDouble sum = 1.0;
			while (true) {
				DoubleDouble add = elem/determinator;
				sum += add;
				if (Abs(add) < 1E-32)
					break;

				elem *= xp1TermSqr;
				determinator += 2;
			}
			return 16*xp1Term*sum;
		}

		/// <summary>
		/// This returns expm1(x), not exp(x), so callers add 1 when they need exp. A zero input
		/// gives exactly 0.
		/// </summary>
		private static DoubleDouble ExpTaylor(DoubleDouble x) {
			if (x == 0.0)
				return 0.0;
			// scale x down by a power of two so the series converges fast
			var power = (int)Math.Floor(UCMath.Log2(Math.Abs(x.hi)));
			power += 9;
			if (power > 0) {
				double scale = Math.Pow(2.0, power);
				x = new DoubleDouble(x.hi/scale, x.lo/scale);
			}
			// The sum is 1 + x/2! + x^2/3! + ..., so x*sum is the series for expm1 of the reduced
			// argument.
			DoubleDouble sum = 1.0, power2 = x;
			double div = 2, fact = 2;
			while (true) {
				DoubleDouble inc = power2/fact;
				sum += inc;
				if (Abs(inc.hi) < 1E-32)
					break;
				power2 *= x;
				div += 1.0;
				fact *= div;
			}
			DoubleDouble result = x*sum;
			// expm1(2y) = expm1(y)*(2 + expm1(y))
			for (int i = 0; i < power; ++i)
				result *= 2.0 + result;
			return result;
		}

		private static DoubleDouble AtanTaylor(DoubleDouble x) {
			// Each step is the half-angle identity tan(θ/2) = x/(1 + sqrt(1 + x^2)). Five steps
			// divide the angle by 32, which the final factor 32 undoes. For x = 1 (π/4), the
			// series then runs on an angle of π/128.
			for (int i = 0; i < 5; ++i)
				x /= 1.0 + Sqrt(1.0 + x*x);

			DoubleDouble sum = 1.0;
			DoubleDouble xx = x*x, negXX = -xx, elem = negXX;
			double n = 3;

			while (true) {
				DoubleDouble ratio = elem/n;
				sum += ratio;

				if (Abs(ratio) < 1E-32)
					break;

				elem *= negXX;
				n += 2;
			}
			return 32.0*x*sum;
		}


		/// <summary>
		/// Raise DoubleDouble x to the exp.
		/// </summary>
		/// <param name="x">The base to raise.</param>
		/// <param name="exp">The exponent to raise the base to.</param>
		/// <returns>The result of raising x to the exp.</returns>
		public static DoubleDouble Pow(DoubleDouble x, long exp) {
			// This is binary exponentiation. It squares p once per bit of |exp|, so exp = 10 takes
			// four squarings, and exp = 0 gives 1 even for infinite x.
			if (IsNaN(x))
				return NaN;
			// Math.Abs throws OverflowException for long.MinValue.
			long abs = Math.Abs(exp);
			var result = new DoubleDouble(1.0, 0.0);
			var p = x;
			while (true) {
				if ((abs & 1) != 0) {
					--abs;
					result *= p;
				}
				if (abs <= 0)
					break;
				abs >>= 1;
				p *= p;
			}
			// For a negative exponent the positive power is inverted. If that power overflowed to
			// infinity, the power of 1/x is used instead, so a tiny but non-zero result is not
			// lost as 1/∞.
			if (exp < 0) {
				if (IsInfinity(result))
					return Pow((DoubleDouble)1.0/x, -exp);
				else
					return (DoubleDouble)1.0/result;
			} else
				return result;
		}

		/// <summary>
		/// Raise DoubleDouble x to the power of y. 
		/// Full cases handling; additional (to special case handling in Exp, Log and basic arithmetics)
		///	</summary>
		/// <param name="x">The base to raise.</param>
		/// <param name="y">The exponent to raise the base to.</param>
		/// <returns>x raised to the power of y. NaN if x is negative and y is not integral.</returns>
		public static DoubleDouble Pow(DoubleDouble x, DoubleDouble y) {
			if (IsNaN(x) || IsNaN(y))
				return NaN;
			if (IsInfinity(y)) {
				if (IsPositiveInfinity(y)) {
					if (x <= -1.0)
						return NaN;
					if (x < 1.0)
						return 0.0;
					if (x == 1.0)
						return 1.0;
					return PositiveInfinity;
				} else {
					if (IsNegativeInfinity(x))
						// +/- oo ^ -oo == NaN, since +/- oo should map to 0/1, and
						// the other should map to oo/-oo, both of which go to NaN.
						return NaN;
					if (x < -1.0)
						return 0.0;
					if (x < 0.0)
						return NaN;
					if (x < 1.0)
						return PositiveInfinity;
					if (x == 1.0)
						return 1.0;
					return 0.0;
				}
			} else if (IsInfinity(x)) {
				// At this point, y refers to a finite number.
				if (IsPositiveInfinity(x)) {
					if (y > 0.0)
						return PositiveInfinity;
					else if (y < 0.0)
						return 0.0;
					return 1.0;
				}
				// At this point, x is negative infinity.

				if (y == 0.0)
					return 1.0;
				// For -∞, only integer exponents give a defined sign. Even exponents give +∞ and
				// odd ones give -∞, and a negative exponent gives 0.
				if (y != Round(y))
					// Make sure that y is not an odd integer, since for negative
					// infinite values, it could influence the sign of the result.
					return NaN;
				if (y < 0.0)
					return 0.0;
				if (y % 2.0 == 0.0) // y is not too large, so y % 2 is safe to call.
					return PositiveInfinity;
				return NegativeInfinity;
			}
			// For positive finite x the result is exp(y*ln x). All the special cases before this
			// line exist because this formula is undefined for x ≤ 0 or for infinite operands.
			if (x > 0.0)
				return Exp(y*Log(x));
			if (x == 0.0) {
				if (y == 0.0)
					return 1.0;
				if (y > 0.0)
					return 0.0;
				return PositiveInfinity;
			} else {
				// For a negative base, the result is |x|^y with the sign flipped for odd integer
				// y. For example, (-2)^3 gives -exp(3 ln 2) = -8.
				if (y != Round(y))
					// x is negative, so a non-integral exponent has no real result.
					return NaN;
				if (y % 2.0 == 0.0)
					// x is not too small/large, so y % 2 is safe to call.
					return Exp(y*Log(-x));
				else
					return -Exp(y*Log(-x));
			}
		}







		/// <summary>
		/// Computes exp(x) - 1; is accurate even if x is near zero.
		/// </summary>
		public static DoubleDouble ExpM1(DoubleDouble x) {
			if (IsNaN(x))
				return x;
			// The threshold 710 is just above the largest x whose exponential is a finite double
			// (about 709.78), so larger inputs return +Infinity without running the series.
			if (x.hi >= 710.0)
				return PositiveInfinity;
			// Below -200, exp(x) is smaller than the last digit of -1 in a DoubleDouble, so the
			// exact answer rounds to -1.
			if (x.hi <= -200.0) // exp(x) is negligible against 1
				return -1.0;

			return ExpTaylor(x);
		}

		/// <summary>
		/// Computes the exponential function e^x.
		/// </summary>
		public static DoubleDouble Exp(DoubleDouble x) {
			if (IsNaN(x))
				return x;
			if (x.hi >= 710.0)
				return PositiveInfinity;
			// Results for x below -745 are taken as 0.0. Between -745 and -700 the value is split
			// as exp(x + 100)*exp(-100), so neither factor underflows on its own.
			if (x.hi < -700.0) { // result is close to underflow
				if (x.hi < -745)
					return 0.0;
				// Compute exp(x+100)*exp(-100), because exp(x+100) does not underflow.
				return Exp(x + 100)*Exp(-100);
			}

			// For negative x the value is built as 1/(expm1(-x) + 1). This keeps the series on a
			// positive argument, where its terms do not alternate in sign.
			if (x.hi < 0.0)
				return 1.0/(ExpTaylor(-x) + 1.0);
			return ExpTaylor(x) + 1.0;

		}



		/// <summary>
		/// Computes the log of 1+x.  Is accurate even if x is near zero.
		/// </summary>
		public static DoubleDouble Log1p(DoubleDouble x) {
			if (IsNaN(x))
				return x;
			// For |x| > 0.5, Log is used directly. Smaller values go to LnTaylor, which is
			// accurate when the argument is near 0.
			if (Abs(x) > 0.5)
				return Log(x + 1.0);
			return LnTaylor(x);
		}

		/// <summary>
		/// Computes the natural logarithm.
		/// </summary>
		public static DoubleDouble Log(DoubleDouble x) {
			if (IsFinite(x)) {
				if (x.hi > 0) {
					// scale x by a power of two so that it lies near 1.
					var power = (int)Math.Round(UCMath.Log2(Math.Abs(x.hi)));
					double powVal = Math.Pow(2.0, power);
					DoubleDouble x2 = new DoubleDouble(x.hi/powVal, x.lo/powVal);
					return LnTaylor(x2 - 1.0) + Ln2*power;
				} else {
					if (x == 0.0)
						return NegativeInfinity;
					return NaN;
				}
			} else {
				if (IsPositiveInfinity(x))
					return x;

				return NaN;
			}
		}

		/// <summary>
		/// Computes the base 10 logarithm.
		/// </summary>
		public static DoubleDouble Log10(DoubleDouble x) {
			return Log(x)/Ln10;
		}

		/// <summary>
		/// Computes sinus and cosinus in one operation.
		/// If argument is not finite numbers, then both outputs are NaNs.
		/// </summary>
		public static void SinCos(DoubleDouble x, out DoubleDouble sin, out DoubleDouble cos) {
			if (!IsFinite(x)) {
				sin = NaN;
				cos = NaN;
				return;
			}
			// Whole turns are taken out first, leaving a value in [-π, π]. q then counts quarter
			// turns, so after subtracting q*π/2 the argument lies in about [-π/4, π/4], where
			// SinTaylor converges quickly.
			var normalized = x - Round(x/TwoPi)*TwoPi;
			var q = (int)Round(normalized/PiHalf);
			// q can be [-2,2]
			normalized -= PiHalf*q; // reduce


			// cosNorm holds sin of the reduced angle, and sinNorm holds its cosine, taken from the
			// identity sin^2 + cos^2 = 1. The cosine is always non-negative, since the reduced
			// angle lies within ±π/4.
			var cosNorm = SinTaylor(normalized);
			var sinNorm = Sqrt(1 - cosNorm*cosNorm);
			// Adding q quarter turns rotates (sin, cos). q = 1 gives (cos, -sin) and q = -1 gives
			// (-cos, sin). q = ±2 are both a half turn, so the default case handles both by
			// negating.
			switch (q) {
				case 0:
					sin = cosNorm;
					cos = sinNorm;
					break;
				case 1:
					sin = sinNorm;
					cos = -cosNorm;
					break;
				case -1:
					sin = -sinNorm;
					cos = cosNorm;
					break;
				default:
					sin = -cosNorm;
					cos = -sinNorm;
					break;
			}
		}



		/// <summary>
		/// Computes the sine.
		/// </summary>
		public static DoubleDouble Sin(DoubleDouble x) {
			DoubleDouble sin, cos;
			SinCos(x, out sin, out cos);
			return sin;
		}

		/// <summary>
		/// Computes the cosine.
		/// </summary>
		public static DoubleDouble Cos(DoubleDouble x) {
			DoubleDouble sin, cos;
			SinCos(x, out sin, out cos);
			return cos;
		}

		/// <summary>
		/// Computes the tangent.
		/// </summary>
		public static DoubleDouble Tan(DoubleDouble x) {
			DoubleDouble sin, cos;
			SinCos(x, out sin, out cos);
			return sin/cos;
		}


		/// <summary>	
		/// <para>Arc-sinus.</para>
		/// <para>If x&lt;-1 or x&gt; 1 or not finite function return NaN (degenerate complex).</para>
		/// </summary>
		public static DoubleDouble Asin(DoubleDouble x) {
			if (!IsFinite(x))
				return NaN;

			DoubleDouble abs = Abs(x);
			if (abs > 1.0)
				return NaN;

			// exact values at the ends of the domain
			if (abs == 1.0)
				return x > 0.0 ? PiHalf : -PiHalf;

			// The asin is taken as atan2(x, sqrt(1 - x^2)) rather than through a separate series,
			// which keeps precision near ±1.
			return Atan2(x, Sqrt(1 - x*x));
		}

		/// <summary>
		/// <para>Arc-cosinus.</para>
		/// <para>If x&lt;-1 or x&gt; 1 or not finite function return NaN (degenerate complex).</para>
		/// </summary>
		public static DoubleDouble Acos(DoubleDouble x) {
			if (!IsFinite(x))
				return NaN;

			DoubleDouble abs = Abs(x);
			if (abs > 1.0)
				return NaN;

			// exact values at the ends of the domain
			if (abs == 1.0)
				return x > 0.0 ? 0.0 : PI;

			return Atan2(Sqrt(1 - x*x), x);
		}


		/// <summary>
		/// Arc-tangent
		/// <para>Conversion algorithm is based on following relations:</para>
		/// <para>atan(x) = -atan(-x)</para> 
		/// <para>atan(x) = π/2 - atan(1/x) for x &gt; 0</para>
		/// </summary>

		public static DoubleDouble Atan(DoubleDouble x) {
			if (IsNaN(x))
				return NaN;

			// Argument reduction; make sure x > 0, (because atan(x) = -atan(-x))
			if (x.hi < 0.0)
				return -Atan(-x);

			// For x > 1 the value is π/2 - atan(1/x), so AtanTaylor only ever receives arguments
			// in [0, 1].
			if (Math.Abs(x.hi) > 1.0)
				return PiHalf - Atan(1.0/x);

			return AtanTaylor(x);
		}


		/// <summary>
		/// Two-argument arc-tangent (atan2(0,0) returns 0)
		/// <para>Implemented as: 0 &lt;= x &lt; y: π/2 - atan(x/y); 0 &lt;= y &lt;= x: atan(y/x).</para>
		/// </summary>
		/// <param name="y">Ordinate.</param>
		/// <param name="x">Abscissa.</param>
		/// <returns>Angle between (0,0) and (x,y).</returns>
		public static DoubleDouble Atan2(DoubleDouble y, DoubleDouble x) {
			// see http://en.wikipedia.org/wiki/Atan2 for maths
			if (!IsFinite(x) || !IsFinite(y)) {
				if (IsNaN(x) || IsNaN(y))
					return NaN;

				if (!IsFinite(x)) {
					if (!IsFinite(y))
						return NaN;
					return (x > 0.0) ? 0.0 : PI;
				}
				// x is finite and y is not finite
				return y > 0.0 ? PiHalf : -PiHalf;
			}

			// On the y axis the angle is exactly ±π/2, and atan2(0, 0) is defined as 0.
			if (x == 0.0) {
				if (y == 0.0)
					return 0.0;
				return y > 0.0 ? PiHalf : -PiHalf;
			}

			#region Standard reduction to between 0 and 45 degrees, by symmetry. 

			var absX = Abs(x);
			var absY = Abs(y);

			DoubleDouble angle;
			// The smaller magnitude is divided by the larger, so the ratio is at most 1, and the
			// octant is rebuilt from π/2 - angle, π - angle and the sign of y.
			if (absX < absY)
				angle = PiHalf - AtanTaylor(absX/absY);
			else
				angle = AtanTaylor(absY/absX);
			#endregion

			if (x < 0.0)
				angle = PI - angle;
			return y < 0.0 ? -angle : angle;
		}



		/// <summary>
		/// Computes hyperbolic sine.
		/// <code>sinh(x) = exp(x)/2 - exp(-x)/2.</code>
		/// For x &gt; 0.1 this is computed directly from exp; for smaller x it is
		/// computed from em1 = expm1(x) as <code>em1*(2 + em1)/(2*(1 + em1))</code>
		/// to keep precision near zero. Negative arguments use sinh(-x) = -sinh(x).
		/// </summary>
		/// <param name="x">Double double on which to compute.</param>
		/// <returns>Hyperbolic sine of x.</returns>
		public static DoubleDouble Sinh(DoubleDouble x) {
			if (x < 0.0)
				return -Sinh(-x);
			if (x > 0.1) {
				DoubleDouble expPlus = Exp(x);
				return (expPlus - (1.0/expPlus))*0.5;
			} else {
				DoubleDouble em1 = ExpM1(x);
				// For small x, sinh is formed from expm1 as em1*(2 + em1)/(2*(1 + em1)). This
				// avoids subtracting two values that are both close to 1.
				return em1*(2.0 + em1)/(2.0*(1.0 + em1));
			}
		}

		/// <summary>
		/// Compute hyperbolic cosine.
		/// <code>cosh(x) = exp(|x|)/2 + exp(-|x|)/2.</code>
		/// </summary>
		/// <param name="x">Number for which cosh is going to be calculated.</param>
		/// <returns>DoubleDouble hyperbolic cosine of x.</returns>
		public static DoubleDouble Cosh(DoubleDouble x) {
				DoubleDouble expPlus = Exp(Abs(x));
				return (expPlus + (1.0/expPlus))*0.5;
		}

		/// <summary>
		/// Function computes hyperbolic tangent. 
		/// <para>With em1 = expm1(2x):</para>
		/// <code>tanh(x) = em1/(em1 + 2).</code>
		/// <para>Negative arguments use tanh(-x) = -tanh(x); for x &gt; 100 the result is 1.</para>
		/// </summary>
		/// <param name="x">DoubleDouble number to compute tanh with.</param>
		/// <returns>Hyperbolic tangent of x.</returns>
		public static DoubleDouble Tanh(DoubleDouble x) {
			if (x < 0.0)
				return -Tanh(-x);
			// Above 100, tanh equals 1 to all the digits kept, and returning early also keeps
			// expm1(2x) from overflowing.
			if (x > 100) // tanh +-100 is 1 in all digits, so wont even calculate and prevent infs
				return 1.0;
			DoubleDouble em1 = ExpM1(2.0 * x);
			return em1/(em1 + 2.0);
		}

		/// <summary>
		/// Compute area hyperbolic sine.
		/// <code>asinh(x) = log(x + sqrt(1 + x^2))</code>
		/// For x &lt;= 0.1 this is computed as <code>log1p(x + x^2/(1 + sqrt(1 + x^2)))</code>
		/// to keep precision near zero. Negative arguments use asinh(-x) = -asinh(x).
		/// </summary>
		/// <param name="x">DoubleDouble number we wish to find asinh of.</param>
		/// <returns>asinh of x.</returns>
		public static DoubleDouble Asinh(DoubleDouble x) {
			if (x < 0.0)
				return -Asinh(-x);
			DoubleDouble cx = x*x;
			if (x > 0.1)
				return Log(x + Sqrt(1 + cx));
			// For x ≤ 0.1 this uses x + sqrt(1 + x^2) - 1 = x + x^2/(1 + sqrt(1 + x^2)), so log1p
			// receives a small argument without cancellation.
			return Log1p(x + cx/(1.0 + Sqrt(1 + cx)));
		}

		/// <summary>
		/// Compute area hyperbolic cosine.
		/// <br>
		/// <code>acosh(x) = Log(x + sqrt(x^2 - 1))</code>
		///  where x is at least 1.1, else we expr as:
		/// <br><code>acosh(x) = Log1p(a + sqrt(a*(2+a))) </code> where
		/// <br><code> a = x - 1</code>
		/// <br>Returns NaN for x &lt; 1.
		/// </summary>
		/// <param name="x">DoubleDouble number for which to calculate ahcosh.</param>
		/// <returns>ahcosh of x.</returns>
		public static DoubleDouble Acosh(DoubleDouble x) {
			if (x < 1.0)
				return NaN;
			if (x < 1.1) {
				// a = x -1
				DoubleDouble a = x - 1;
				// Near 1, x + sqrt(x^2 - 1) is rewritten through a = x - 1 as 1 + a + sqrt(a(2 +
				// a)), so log1p keeps the precision.
				return Log1p(a + Sqrt(a*(2 + a)));
			}

			return Log(x + Sqrt(x*x - 1));
		}


		/// <summary>
		/// Compute area hyperbolic tan.
		/// Given the expressions
		/// $$\tanh^{-1}z = \frac 1 2ln \frac{1+z}{1-z} = \frac 1 2 ln(1 + \frac {2x}{1 - x}),$$
		/// we can efficiently calculate atanh of x using log1p, which stays precise
		/// when x goes towards 0.
		/// </summary>
		/// <param name="x">DoubleD double for which to calculate hyperbolic area tangent.</param>
		/// <returns>hyperbolic area tangent of x.</returns>
		public static DoubleDouble Atanh(DoubleDouble x) {
			if (x < 0.0)
				return -Atanh(-x);
			// At x = 1 the quotient 2x/(1 - x) is infinite, so the result is +Infinity. Only x
			// above 1 gives NaN.
			if (x > 1.0) // NaN
				return NaN;

			// This uses atanh(x) = ½ ln((1 + x)/(1 - x)) = ½ log1p(2x/(1 - x)), which keeps
			// precision for small x.
			return 0.5*Log1p(2.0*x/(1 - x));
		}


		#endregion

		#region Overriden object.Equals, GetHasCode

		/// <summary>
		/// Returns the hash code of this instance.
		/// </summary>
		public override int GetHashCode() {
			// The hash combines both parts, matching == which compares both parts.
			return hi.GetHashCode()*31 + lo.GetHashCode() + 9478;
		}

		/// <summary>
		///  Converts the object to a DoubleDouble, if it is a number, and checks if both are equal.
		/// </summary>
		/// <param name="obj">Object to compare against.</param>
		/// <returns>Returns true if this instance is equal to obj, or false otherwise (also if obj is not a number).</returns>
		public override bool Equals(object obj) {
			// Other numeric types are widened to DoubleDouble before comparing, so an int 3 equals
			// the DoubleDouble 3. Any other type, including decimal, gives false.
			if (obj is DoubleDouble) 
				return this == (DoubleDouble) obj;
			if (obj is double)
				return this == (DoubleDouble)(double)obj;
			if (obj is float)
				return this == (DoubleDouble)(float)obj;
			if (obj is long)
				return this == (DoubleDouble)(long)obj;
			if (obj is int)
				return this == (DoubleDouble)(int)obj;
			return false;
		}
		#endregion



		#region Implementation of IEquatable

		/// <summary>
		/// Determines equality for two instances of DoubleDouble
		/// </summary>
		/// <param name="lhs">The Left Operand.</param>
		/// <param name="rhs">The Right Operand.</param>
		/// <returns>true if both are equal, false if else</returns>
		public static bool operator ==(DoubleDouble lhs, DoubleDouble rhs) {
			// The test is on both parts exactly, so two pairs that round to the same double are
			// unequal when their low parts differ. NaN never equals itself here.
			return (lhs.hi == rhs.hi) && (lhs.lo == rhs.lo);
		}


		/// <summary>
		/// Determines whether two specified instances of DoubleDouble are not equal.
		/// </summary>
		/// <param name="lhs">The left object to compare.</param>
		/// <param name="rhs">The right object to compare.</param>
		/// <returns>true if <paramref name="lhs"/> and <paramref name="rhs"/> are not equal; otherwise, false.</returns>
		public static bool operator !=(DoubleDouble lhs, DoubleDouble rhs) {
			return !(lhs == rhs);
		}

		/// <summary>
		/// Determines whether the specified DoubleDouble is equal to the current instance.
		/// </summary>
		/// <param name="other">The object to compare.</param>
		/// <returns>
		/// true if other is equal to this instance.
		/// </returns>
		public bool Equals(DoubleDouble other) {
			return this == other;
		}

		#endregion

		#region Comparability operators and Comparability methods

		/// <summary>
		/// Determines wheter lhs instance of DoubleDouble is smaller than rhs DoubleDouble;
		/// </summary>
		/// <param name="lhs">The left operand.</param>
		/// <param name="rhs">The right operand.</param>
		/// <returns>true if lhs.hi smaller than rhs.hi, or if both are equal but lhs.lo smaller; False if they are the same or 
		/// if left operand is greater.</returns>
		public static bool operator <(DoubleDouble lhs, DoubleDouble rhs) {
			return (lhs.hi < rhs.hi) || ((lhs.hi == rhs.hi) && (lhs.lo < rhs.lo));
		}

		/// <summary>
		/// See comparability operator
		/// </summary>
		/// <param name="lhs">The left operand.</param>
		/// <param name="rhs">The right operand.</param>
		/// <returns>Returns true if left one is greater.</returns>
		public static bool operator >(DoubleDouble lhs, DoubleDouble rhs) {
			return (lhs.hi > rhs.hi) || ((lhs.hi == rhs.hi) && (lhs.lo > rhs.lo));
		}

		/// <summary>
		/// See comparability operator
		/// </summary>
		/// <param name="lhs">The left operand.</param>
		/// <param name="rhs">The right operand.</param>
		/// <returns>Returns true if left one is equal or smaller.</returns>
		public static bool operator <=(DoubleDouble lhs, DoubleDouble rhs) {
			return (lhs.hi < rhs.hi) || ((lhs.hi == rhs.hi) && (lhs.lo <= rhs.lo));
		}

		/// <summary>
		/// See comparability operator
		/// </summary>
		/// <param name="lhs">The left operand.</param>
		/// <param name="rhs">The right operand.</param>
		/// <returns>Returns true if left one is equal or bigger.</returns>
		public static bool operator >=(DoubleDouble lhs, DoubleDouble rhs) {
			return (lhs.hi > rhs.hi) || ((lhs.hi == rhs.hi) && (lhs.lo >= rhs.lo));
		}


		/// <summary>
		/// Compares this instance to a specified DoubleDouble and returns an integer that indicates whether the value of this instance is less than, equal to, or greater than the value of the specified DoubleDouble.
		/// </summary>
		/// <param name="other">DoubleDouble object to compare this object to.</param>
		/// <returns>0 if equal. -1 if instance is smaller, 1 if instance is bigger.</returns>
		public int CompareTo(DoubleDouble other) {
			// Like the operators, this relies on normalised pairs. If either value has a NaN part,
			// every test fails and 0 is returned.
			if (hi < other.hi)
				return -1;
			if (hi > other.hi)
				return 1;
			if (lo < other.lo)
				return -1;
			if (lo > other.lo)
				return 1;
			return 0;
		}
		#endregion

		#region Arithmetic operators

		/// <summary>
		/// Returns the identity of DoubleDouble object.
		/// </summary>
		/// <param name="x">DoubleDouble value paramter.</param>
		/// <returns>Returns the same value as parameter.</returns>
		public static DoubleDouble operator +(DoubleDouble x) {
			return x;
		}

		/// <summary>
		/// Returns the negation of DoubleDouble object.
		/// </summary>
		/// <remarks>returns "new DoubleDouble(-x.hi, -x.lo)".</remarks>
		/// <param name="x">DoubleDouble value parameter.</param>
		/// <returns>Returns the negation of DoubleDouble parameter.</returns>
		public static DoubleDouble operator -(DoubleDouble x) {
			return new DoubleDouble(-x.hi, -x.lo);
		}





		/// <summary>
		/// Returns the sum of a <c>DoubleDouble</c> and a <c>double</c> using a basic add algorithm.
		/// </summary>
		/// <remarks>
		/// Implementation follows the QD library.
		/// </remarks>
		/// <param name="x">First Argument</param>
		/// <param name="y">Second Argument</param>
		/// <returns>The sum of the two arguments.</returns>
		public static DoubleDouble operator +(DoubleDouble x, double y) {
			return BasicAdd(x, y, 0.0);
		}

		/// <summary>
		/// See DoubleDouble.operator+(DoubleDouble x, Double y)
		/// </summary>
		/// <param name="x">First argument.</param>
		/// <param name="y">Second argument def.</param>
		/// <returns>Returns the sum of both of the arguments.</returns>
		public static DoubleDouble operator +(double x, DoubleDouble y) {
			return BasicAdd(y, x, 0.0);
		}

		/// <summary>
		/// Returns the sum of two DoubleDouble objects using the basic add.
		/// </summary>
		/// <remarks>
		///Implementation follows the QD library.
		/// </remarks>
		/// <param name="x">First argument.</param>
		/// <param name="y">Second argument.</param>
		/// <returns>Returns sum of two DoubleDouble objects using  the basic add function.</returns>
		public static DoubleDouble operator +(DoubleDouble x, DoubleDouble y) {
			return BasicAdd(x, y.hi, y.lo);
		}






		/// <summary>
		/// Returns the diffenece of a DoubleDouble objects and double using the basic sub algorithm, see basicAdd for more info.
		/// </summary>
		/// <param name="x">First argument.</param>
		/// <param name="y">Second argument.</param>
		/// <returns>Returns the diffrence of the arguments.</returns>
		public static DoubleDouble operator -(DoubleDouble x, double y) {
			return BasicAdd(x, -y, 0.0);
		}

		/// <summary>
		/// Subtract a double double from a double.
		/// </summary>
		/// <param name="x">First argument.</param>
		/// <param name="y">Second argument.</param>
		/// <returns></returns>
		public static DoubleDouble operator -(double x, DoubleDouble y) {
			// This is computed as -y + x, so it reuses BasicAdd with the DoubleDouble operand
			// first.
			return -y + x;
		}


		/// <summary>
		/// See the description for subtracting double from double double.
		/// </summary>
		/// <param name="x">First argument.</param>
		/// <param name="y">Second argument.</param>
		/// <returns></returns>
		public static DoubleDouble operator -(DoubleDouble x, DoubleDouble y) {
			return BasicAdd(x, (-y).hi, (-y).lo);
		}






		/// <summary>
		/// Multiplies two doubles for a DoubleDouble.
		/// </summary>
		/// <param name="x">First argument.</param>
		/// <param name="y">Second argument.</param>
		/// <returns> Returns the multiple of the inputs.</returns>
		public static DoubleDouble Multiply(double x, double y) {
			double zHi, zLo;
			BasicMul(x, y, out zHi, out zLo);
			return new DoubleDouble(zHi, zLo);
		}



		/// <summary>
		/// Multiplies a DoubleDouble with a double.
		/// </summary>
		/// <param name="x">First argument.</param>
		/// <param name="y">Second argument.</param>
		/// <returns>The product of the arguments.</returns>
		public static DoubleDouble operator *(DoubleDouble x, double y) {
			return BasicMul2(x, y, 0.0);
		}

		/// <summary>
		/// See DoubleDouble.operator*(DoubleDouble x, Double y).
		/// </summary>
		/// <param name="x">First argument.</param>
		/// <param name="y">Second argument.</param>
		/// <returns></returns>
		public static DoubleDouble operator *(double x, DoubleDouble y) {
			return BasicMul2(y, x, 0.0);
		}


		/// <summary>
		/// Multiples two DoubleDouble objects using the basic mul algorithm
		/// </summary>
		/// <param name="x">First argument.</param>
		/// <param name="y">Second argument.</param>
		/// <returns>The product of the arguments.</returns>
		public static DoubleDouble operator *(DoubleDouble x, DoubleDouble y) {
			return BasicMul2(x, y.hi, y.lo);
		}

		/// <summary>
		/// Divides a DoubleDouble with a Double.
		/// </summary>
		/// <param name="x">First argument.</param>
		/// <param name="y">Second argument.</param>
		/// <returns>Returns the quotient of the arguments.</returns>
		public static DoubleDouble operator /(DoubleDouble x, double y) {
			// This is the same scheme as the DoubleDouble divisor, but with a double divisor.
			// p1..p3 rebuild x - hc*y exactly, using the error term bcLo from BasicMul and x.lo,
			// and cc is the quotient correction.
			double hc = x.hi/y;
			if (hc == 0.0 || !IsFinite(hc))
				return hc;

			double bcHi, bcLo;
			BasicMul(hc, y, out bcHi, out bcLo);

			double p1 = x.hi - bcHi;
			double p2 = p1 - x.hi;
			double p3 = x.hi - (p1 - p2) - (bcHi + p2) + x.lo - bcLo;

			double cc = (p1 + p3)/y;
			double sum = hc + cc;
			if (!IsFinite(sum))
				return sum;

			return new DoubleDouble(sum, cc - (sum - hc));
		}

		/// <summary>
		/// Divides two DoubleDouble objects by using division algorithim.
		/// <para>Implementation follows [Quad-double arithmetic: algorithms, implementation, and application].
		/// </para>
		/// </summary>
		/// <param name="x">First argument.</param>
		/// <param name="y">Second argument, zero denominator is forbidden.</param>
		/// <returns>Returns the quotient of two DoubleDouble objects.</returns>
		public static DoubleDouble operator /(DoubleDouble x, DoubleDouble y) {
			// This is long division. q1 comes from the high parts, each later quotient comes from
			// the remainder r, and q3 is only added as a correction. A zero or non-finite q1 is
			// returned at once, so division by zero gives ±Infinity or NaN, not an exception.
			double q1 = x.hi/y.hi;

			if (q1 == 0.0 || !IsFinite(q1))
				return q1;

			// The remainder must be formed with the full DoubleDouble product q1*y, not the double
			// product, or q2 would only repeat the rounding error of q1.
			DoubleDouble r = x - q1*y;

			double q2 = r.hi/y.hi;
			r -= q2*y;

			double q3 = r.hi/y.hi;
			double s = q1 + q2;
			if (!IsFinite(s))
				return s;

			// Need to do this to take advantage of precision of doubles
			double corr = q2 - (s - q1);
			double msc = corr + q3;
			double res = s + msc;
			if (!IsFinite(res))
				return res;

			// Rounding error of the final sum
			double lo = s - res + msc;
			return new DoubleDouble(res, lo);
		}



		/// <summary>
		/// Returns the remainder when one DoubleDouble is divided into another.
		/// <para>Implementation follows the QD library [Quad-double arithmetic: algorithms, implementation, and application].
		/// </para>
		/// </summary>
		/// <param name="x">First argument</param>
		/// <param name="y">Second argument</param>
		/// <returns>Remainder when applying operator % to x and y. Returns NaN if y is 0, or if both x and y are infinite.
		/// If only y is infinite, returns x when x and y have the same sign, and y otherwise.</returns>
		public static DoubleDouble operator %(DoubleDouble x, DoubleDouble y) {




			#region Handle divison by 0 or Infinity.
			if (y == 0.0)
				return NaN;

			if (IsInfinity(y)) {
				if (IsInfinity(x))	
					return NaN;
					 
				// Both are either positive or negative and X is smaller thus return x [like in fmod(double, double)]
				return (y < 0.0 == x < 0.0) ? x : y;

			}
			#endregion

			#region Handle x!=y 

			// The divisor takes the sign of x, so the result takes the sign of x. For example, -7
			// % 3 gives -7 - floor(-7/-3)*(-3) = -1.
			if ((x < 0.0)!=(y < 0.0)) 
				y = -y;
			
			return x - Floor(x/y)*y;
			#endregion
		}

		/// <summary>
		/// Performs modulo reduction.
		/// </summary>
		/// <param name="x">Input</param>
		/// <param name="m">Reduction modulo</param>
		/// <returns>Result with field x and m according to Knuth's modulo definition.</returns>
		public static DoubleDouble Modulo(DoubleDouble x, DoubleDouble m) {

			#region Handle divison by 0 or Infinity.

			if (m == 0.0)
				return NaN;

			if (IsInfinity(m)) {
				if (IsInfinity(x))
					return NaN;

				// Both are either positive or negative and X is smaller thus return x [like in fmod(double, double)]
				return (m < 0.0 == x < 0.0) ? x : m;
			}
			#endregion

			// There is no sign adjustment here, so the result follows floor division and takes the
			// sign of m. For example, Modulo(-7, 3) gives -7 - (-3)*3 = 2.
			return x - Floor(x/m)*m;


		}

		/// <summary>
		/// Performs a basic add algorithm: a<sub>hi</sub> + a<sub>lo</sub> + b<sub>hi</sub> + b<sub>lo</sub>.
		/// </summary>
		/// <param name="bhi">b<sub>hi</sub></param>
		/// <param name="blo">b<sub>lo</sub></param>
		/// <param name="a"><c>DoubleDouble</c> argument</param>
		/// <returns><paramref name="a"/> added with b</returns>
		private static DoubleDouble BasicAdd(DoubleDouble a, double bhi, double blo) {
			// This is a two-sum on the high parts. s0 is the rounded sum, and s gathers its
			// rounding error (s1 + bhi + (a.hi - (s1 + s0))) plus both low parts. The final ret /
			// (s0 - ret + s) pair renormalises, so |lo| stays at or below half an ulp of hi.
			double s0 = a.hi + bhi;
			// If the high parts overflow, or one of them is infinite, the parts are added smallest
			// first. A finite total then gets its low part from whichever operand is larger in
			// magnitude, and a non-finite total is returned as a plain double.
			if (!IEEE.IsFinite(s0)) {
				s0 = blo + a.lo + bhi + a.hi;
				if (!IEEE.IsFinite(s0))
					return s0;
				double alo = a.lo + blo;
				if (Math.Abs(a.hi) > Math.Abs(bhi))
					return new DoubleDouble(s0, (a.hi - s0 + bhi + alo));
				return new DoubleDouble(s0, (bhi - s0 + a.hi + alo));
			} else {
				double s1 = a.hi - s0;
				double s = s1 + bhi + (a.hi - (s1 + s0)) + a.lo + blo;

				double ret = s0 + s;
				if (!IEEE.IsFinite(ret))
					return ret;
				return new DoubleDouble(ret, s0 - ret + s);
			}
		}

		/// <summary>
		/// Multiplies two doubles together into a new DoubleDouble.
		/// </summary>
		/// <param name="x">First argument.</param>
		/// <param name="y">Second argument.</param>
		/// <param name="z">z = x *y</param>
		/// <param name="zz">zz is the smallest size rounding error for the product of the arguments</param>
		private static void BasicMul(double x, double y, out double z, out double zz) {
			// Split each factor into a high part with the low 27 bits rounded off, and the rest.
			ulong clearbits = (ulong)BitConverter.DoubleToInt64Bits(x);
			// Adding 2^26 before the mask rounds the high half to the nearest value with the low
			// 27 bits clear, instead of truncating it. This keeps xlo small enough that each
			// partial product xhi*yhi, xhi*ylo, xlo*yhi and xlo*ylo is exact in a double.
			clearbits = clearbits + 67108864;
			clearbits = clearbits & 18446744073575333888;
			double xhi = BitConverter.Int64BitsToDouble((long)clearbits);
			 
			double xlo = x - xhi;

			clearbits = (ulong)BitConverter.DoubleToInt64Bits(y);
			clearbits = clearbits + 67108864;
			clearbits = clearbits & 18446744073575333888;
			double yhi = BitConverter.Int64BitsToDouble((long)clearbits);
		
			double ylo = y - yhi;

			z = x*y;
			// The exact product is xhi*yhi + xhi*ylo + xlo*yhi + xlo*ylo. Subtracting the rounded
			// z from the largest term first leaves the rounding error of x*y, so z + zz equals the
			// true product.
			zz = xhi*yhi - z + xhi*ylo + xlo*yhi + xlo*ylo;
		}

		/// <summary>
		/// Multiplies DoubleDouble with a double and adds the result to a new DoubleDouble.
		/// </summary>
		/// <param name="a">DoubleDouble Argument.</param>
		/// <param name="bhi">b<sub>hi</sub>.</param>
		/// <param name="blo">b<sub>lo</sub>.</param>
		/// <returns>A new DoubleDouble containing the multiplication results.</returns>
		private static DoubleDouble BasicMul2(DoubleDouble a, double bhi, double blo) {
			double p0, p1;
			// p1 first receives the exact error of a.hi*bhi. The cross terms a.hi*blo and a.lo*bhi
			// are added next, and a.lo*blo is left out because it falls below the precision kept.
			BasicMul(a.hi, bhi, out p0, out p1);

			// A zero or non-finite leading product is returned as a double. Going on would turn
			// infinity into NaN in the error terms.
			if (p0 == 0.0 || !IsFinite(p0))
				return p0;

			p1 = a.hi*blo + a.lo*bhi + p1;

			double ss = p0 + p1;
			if (!IsFinite(ss))
				return ss;

			double lowPart = p1 - (ss - p0);
			return new DoubleDouble(ss, lowPart);
		}


		/// <summary>
		/// Returns the identity of DoubleDouble object.
		/// </summary>
		/// <param name="x">DoubleDouble value paramter.</param>
		/// <returns>Returns the same value as parameter.</returns>
		public static DoubleDouble Plus(DoubleDouble x) {
			return +x;
		}

		/// <summary>
		/// Returns the negation of DoubleDouble object.
		/// </summary>
		/// <remarks>returns "new DoubleDouble(-x.hi, -x.lo)".</remarks>
		/// <param name="x">DoubleDouble value parameter.</param>
		/// <returns>Returns the negation of DoubleDouble parameter.</returns>
		public static DoubleDouble Negate(DoubleDouble x) {
			return -x;
		}


		/// <summary>
		/// Calculates the sum of adding a double number to a double double number.
		/// </summary>
		public static DoubleDouble Add(DoubleDouble x, double y) {
			return x + y;
		}

		/// <summary>
		/// Calculates the sum of adding a double double number to a double number.
		/// </summary>
		public static DoubleDouble Add(double x, DoubleDouble y) {
			return x + y;
		}


		/// <summary>
		/// Calculates the sum of adding two doublel double numbers together.
		/// </summary>
		public static DoubleDouble Add(DoubleDouble x, DoubleDouble y) {
			return x + y;
		}



		/// <summary>
		/// Calculates the result of subtracting a double number from a double double number.
		/// </summary>
		public static DoubleDouble Subtract(DoubleDouble x, double y) {
			return x - y;
		}

		/// <summary>
		/// Calculates the result of subtracting a double double number from a hard double number.
		/// </summary>
		public static DoubleDouble Subtract(double x, DoubleDouble y) {
			return x - y;
		}


		/// <summary>
		/// Calculates the result of subtracting a double double number from another double double number.
		/// </summary>
		public static DoubleDouble Subtract(DoubleDouble x, DoubleDouble y) {
			return x - y;
		}



		/// <summary>
		/// Calculates the product of multiplying a double double number by a double.
		/// </summary>
		public static DoubleDouble Multiply(DoubleDouble x, double y) {
			return x*y;
		}

		/// <summary>
		/// Calculates the product of multiplying a double number by a double double.
		/// </summary>
		public static DoubleDouble Multiply(double x, DoubleDouble y) {
			return x*y;
		}


		/// <summary>
		/// Calculates the product of multiplying a double double by another double double.
		/// </summary>
		public static DoubleDouble Multiply(DoubleDouble x, DoubleDouble y) {
			return x*y;
		}



		/// <summary>
		/// Calculates the result of divison a double double number by a double.
		/// </summary>
		public static DoubleDouble Divide(DoubleDouble x, double y) {
			return x/y;
		}



		/// <summary>
		/// Calculates the result of dividion a double double number by another double double number.
		/// </summary>
		public static DoubleDouble Divide(DoubleDouble x, DoubleDouble y) {
			return x/y;
		}



		/// <summary>
		/// Calculates the modulus from divison of two  Double.
		/// </summary>
		public static DoubleDouble Modulus(DoubleDouble x, DoubleDouble y) {
			return x % y;
		}

		#endregion

	

		#region ToString, Parse, TryParse



		/// <summary>
		/// Converts numeric value to string with possible options of choosing output format.
		/// </summary>
		/// <param name="format">Format
		/// <para>Has three formats:</para>
		/// <para>e - E style ex. 1.234560e+003</para>
		/// <para>f - Fixed point ex. 1123.4600</para>
		/// <para>g - general(in-between e and f) ex. 1.234E+03</para>
		/// <para>Precision specifier is optional in all cases</para>
		/// </param>
		/// <param name="formatProvider">Culture info which gives NumberFormatInfo.</param>
		/// <returns>String representation of numeric value in desired format.</returns>
		/// <exception cref="FormatException">If the format specifier or precision is invalid.</exception>
		public string ToString(string format, IFormatProvider formatProvider) {
			if (formatProvider == null)
				formatProvider = CultureInfo.CurrentCulture;
			if ((format == null) || (format.Length == 0))
				return ToString(formatProvider);

			char argc = format[0];
			// A precision that is not an integer throws FormatException, and so does any letter
			// other than e, f or g.
			int? precision = null;
			if (format.Length > 1) {
				int prec;
				bool parsed = Int32.TryParse(format.Substring(1), out prec);
				if (parsed)
					precision = prec;
				else
					throw new FormatException("Format precision specifier was invalid.");
			}
			// The specifier letter is matched without regard to case, and its case only picks 'E'
			// or 'e' in the output. Any text after the letter must be an integer precision.
			switch (Char.ToLower(argc, CultureInfo.InvariantCulture)) {
				case 'e':
					if (null == precision)
						precision = 6;

					return ToStringE(precision.Value, Char.IsUpper(argc), formatProvider);
				case 'f':
					if (null == precision) {
						// Without a precision, F uses the culture's NumberDecimalDigits, E uses 6
						// digits, and G uses 31 digits.
						var x = (NumberFormatInfo)formatProvider.GetFormat(typeof(NumberFormatInfo));
						precision = x.NumberDecimalDigits;
					}
					return ToStringF(precision.Value, Char.IsUpper(argc), formatProvider);
				case 'g':
					if (null == precision)
						precision = 31;
					return ToStringG(precision.Value, Char.IsUpper(argc), formatProvider);
				default:
					throw new FormatException("Format specifier was invalid.");
			}
		}


		/// <summary>
		/// Creates string representation of this instance using culture information from <see cref="CultureInfo.CurrentCulture"/>.
		/// </summary>
		/// <returns>String representing this instance.</returns>
		public override string ToString() {
			return ToString(CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// Creates string representation of this instance in the given format,
		/// using culture information from <see cref="CultureInfo.CurrentCulture"/>.
		/// </summary>
		/// <param name="format">Format string, see <see cref="ToString(string, IFormatProvider)"/>.</param>
		/// <returns>String representing this instance.</returns>
		public string ToString(string format) {
			return ToString(format, CultureInfo.CurrentCulture);
		}


		/// <summary>
		/// Creates string representation of this instance using culture information from parameter
		/// and 'g' parameter for returning formatted string.
		/// </summary>
		/// <param name="provider">Culture information from which NumberFormatInfo will come.</param>
		/// <returns>String representation of this DoubleDouble.</returns>
		public string ToString(IFormatProvider provider) {
			return ToString("g", provider);
		}



		//################ PARSING

		/// <summary>
		/// All of the extreme cases for the parse results.
		/// </summary>
		private enum ParseResult {
			Ok, FormatError, OverflowError
		}


		/// <summary>
		/// Converts string to its DoubleDouble equivilant, using culture information given by the format proivder.
		/// Returns Result of operation either okay, overflow error, or format error.
		/// ex "Format error." if Str is null, if Str is empty, consists entierly of exponent or contains
		/// an invalid character between the leading and trailing white space characters.
		///  "OverflowError" if Str represents a number less than MinValue and greater than MaxValue.
		/// </summary>
		/// <param name="str">A String cantaining  the value you wish to convert.</param>
		/// <param name="formatProvider">Determines <see cref="NumberFormatInfo">NumberFormatInfo</see> which states 
		/// the number style, and the format of a number.</param>
		/// <param name="result">Result of operation is saved into this object if TryParseDoubleDouble succeds.</param>
		/// <returns>Result of operation.</returns>
		private static ParseResult TryParseImpl(string str, IFormatProvider formatProvider, out DoubleDouble result) {
			if (str == null) {
				result = 0.0;
				return ParseResult.FormatError;
			}
			// Leading and trailing white space is ignored, and an empty string parses as 0.
			str = str.Trim();
			// The culture's NaN and infinity symbols must match the whole trimmed string, and they
			// are checked before any digit parsing.
			var numberFormat = (NumberFormatInfo)formatProvider.GetFormat(typeof(NumberFormatInfo));
			if (str == numberFormat.NaNSymbol) {
				result = NaN;
				return ParseResult.Ok;
			}
			if (str == numberFormat.PositiveInfinitySymbol) {
				result = PositiveInfinity;
				return ParseResult.Ok;
			}
			if (str == numberFormat.NegativeInfinitySymbol) {
				result = NegativeInfinity;
				return ParseResult.Ok;
			}

			// Used for locale culture, dependent on format provider
			string decimalSep = numberFormat.NumberDecimalSeparator;

			result = 0.0;
			int expSign = 0,            // sign of the number: 1 for positive, -1 for negative, 0 if not given
				exp = 0,                // The exponent from string representation
				decimalPos = -1,        // Number of digits before the decimal separator, -1 if there is none
				numDigits = 0,          // Number of the digits parsed.
				parserPosition = 0;     // parsing string
			bool exponentParsed = false; // Was exponent already parsed.
			while (!exponentParsed && (parserPosition < str.Length)) {
				char c = str[parserPosition];
				// The decimal separator can be several characters long and depends on the culture.
				// The first-character check avoids building a substring for every digit.
				if ((parserPosition + decimalSep.Length <= str.Length) && c == decimalSep[0] &&
					 str.Substring(parserPosition, decimalSep.Length) == decimalSep) {     
					// A second separator is a format error. decimalPos records how many digits
					// came before the separator.
					if (decimalPos >= 0) return ParseResult.FormatError;
					decimalPos = numDigits;
					parserPosition += decimalSep.Length;
					continue;
				} else 	if (c >= '0' && c <= '9') {
					// Convert ascii character to number value.
					int d = c - '0';
					// Digits build up an integer in DoubleDouble. For example, "12.34" gives 1234
					// with four digits and decimalPos 2, so the exponent becomes -2.
					result = result * 10.0 + d;
					++numDigits;
				} else {
					switch (c) {
						case '+':
						case '-':
							// A sign is allowed only once and only before any digit. An exponent
							// sign is instead handled by int.TryParse on the text after 'e'.
							if ((expSign != 0) || numDigits > 0) return ParseResult.FormatError;
							expSign = (c == '-') ? -1 : 1;
							break;
						case 'E':
						case 'e':
							// All text after the e must parse as an Int32. It ends the loop, so
							// nothing may follow the exponent.
							var expText = str.Substring(parserPosition + 1);
						
							// If there is no text after 'e' show an exponent error
							if (string.IsNullOrEmpty(expText)) return ParseResult.FormatError;
							// Parse exponent.
							var parsed = int.TryParse(expText, out exp);
							if (!parsed)
								return ParseResult.FormatError;

							exponentParsed = true;
							break;

						default:
							return ParseResult.FormatError;
					}
				} // else
				parserPosition++;
			}

			// Normalize exponent
			if (decimalPos >= 0)
				exp -= (numDigits - decimalPos);

			// Apply exponent.
			if (exp != 0) {
				// Very small exponents are applied in two steps to avoid overflow of the power of ten.
				if (exp < -300) {
					// 10^exp is applied in two factors below -300, so that the power of ten stays
					// within double range before it is multiplied in.
					result = result*Pow10(-300);
					result = result*Pow10(exp + 300);
				} else
					result = result*Pow10(exp);
				if (!IsFinite(result))
					return ParseResult.OverflowError;
			}
			
			// The sign is applied last, so -0 parses to negative zero.
			if (expSign == -1)
				result = -result;
			return ParseResult.Ok;

		}

		/// <summary>
		/// Converts  Double-Double number representation of a number to its equivalent using culture info by NumberFormatInfo as follows:
		/// <para>Double double value is given in form [(+|-)][digits][.digits][e|E(+|-)[digits]].</para>
		/// </summary>
		/// <param name="str">String instance cantaining the digits to be converted.</param>
		/// <param name="formatProvider">Obtains the numeric format information.</param>
		/// <param name="result">Result of operation is set here.</param>
		/// <returns>Returns true if parsing succeeds, false otherwise (result is then zero).</returns>
		public static bool TryParse(string str, IFormatProvider formatProvider, out DoubleDouble result) {
			ParseResult ret = TryParseImpl(str, formatProvider, out result);
			if (ret == ParseResult.Ok)
				return true;

			result = 0.0;
			return false;
		}

		/// <summary>
		/// Casts parsed string to double double and passes it as element to output. If unable to parse the string
		/// value of result is Zero and the opertion return its value as false.
		/// </summary>
		/// <param name="str">String representation of double double value.</param>
		/// <param name="result">The output result.</param>
		/// <returns>True if parse attempt is successeful, false otherwise.</returns>
		public static bool TryParse(string str, out DoubleDouble result) {
			return TryParse(str, CultureInfo.CurrentCulture, out result);
		}

		/// <summary>
		/// Converts  Double-Double number representation of a number to its equivalent using culture info by NumberFormatInfo as follows:
		/// <para>Double double is given on form [(+|-)][digits][.digits][e|E(+|-)[digits]].</para>
		/// </summary>
		/// <param name="str">A String containing the number who is converted to double-double.</param>
		/// <param name="formatProvider">An IFormatProvider object that supplies culture-specific parsing information about the number str.</param>
		/// <returns>Returns the conversion from string to DoubleDouble value.</returns>
		/// <exception cref="FormatException">If string has incorrect format.</exception>
		/// <exception cref="OverflowException">If string represents double double equal or less than MinValue or greater than MaxValue.</exception>
		public static DoubleDouble Parse(string str, IFormatProvider formatProvider) {
			DoubleDouble ret;
			ParseResult parseRes = TryParseImpl(str, formatProvider, out ret);
			if (parseRes == ParseResult.FormatError)
				throw new FormatException("Input string was not in a correct format.");
			if (parseRes == ParseResult.OverflowError)
				throw new OverflowException(
					 "Value was either too large or too small for a DoubleDouble.");
			return ret;
		}
		/// <summary>
		/// Converts  Double-Double number representation of a number to its equivalent using culture info by NumberFormatInfo as follows:
		/// <para>Double double is given on form [(+|-)][digits][.digits][e|E(+|-)[digits]].</para>
		/// </summary>
		/// <param name="str">A String containing the number who is converted to double-'double'.</param>
		/// <returns>Returns the conversion from string to DoubleDouble value.</returns>
		/// <exception cref="FormatException">If string has incorrect format.</exception>
		/// <exception cref="OverflowException">If string represents DoubleDouble equal or less than MinValue or greater than MaxValue.</exception> 
		public static DoubleDouble Parse(string str) {
			return Parse(str, CultureInfo.CurrentCulture);
		}
		#endregion
		
		#region ToString Internal Functions/Representation
		/// <summary>
		/// Compute powers of ten for 10 function
		/// </summary>
		/// <param name="exp">Exponents to compute powers of to.</param>
		/// <returns>Returns 10<sup>exp</sup>. IsFinite(result) must be called to ensure validity..</returns>
		private static DoubleDouble Pow10(int exp) {
			return Pow((DoubleDouble)10.0, exp);
		}

		/// <summary>
		/// Number simple structure, holds all information about the number
		/// for further string representation in exponential form.
		/// </summary>
		private struct NumberInfo {
			public bool finite;
			public bool sign;
			public string mantissa;
			public int exp;
		}
		/// <summary>
		/// Get all string representation internal data for number
		/// <para>NaN, +Infinity and -Infinity are handled here. -0.0 is normalized to +0.0</para>
		/// </summary>
		/// <param name="x"></param>
		/// <param name="provider"></param>
		/// <returns></returns>
		private static NumberInfo GetNumberInfo(DoubleDouble x, IFormatProvider provider) {
			NumberInfo ret;
			if (IsFinite(x)) {
				ret.finite = true;

				if (x == 0) {
					// Normalizing 0.0, -0.0 to 0.0
					ret.sign = false;
					// A zero value is given 34 zero digits and exponent 0, so negative zero prints
					// without a sign.
					ret.mantissa = new string('0', 34);
					ret.exp = 0;
				} else {
					ret.sign = x < 0;
					x = Abs(x);
					// Use 300 as border to avoid "Infinity" on DoubleDouble.Pow10.
					var exp = (int)Math.Floor(Math.Log10(x.hi));
					if (exp < -300) {
						x /= Pow10(-300);
						x /= Pow10(exp + 300);
					} else
						x /= Pow10(exp);

					if (x < 1.0) {
						--exp;
						x *= 10.0;
					}
					if (x >= 10.0) {
						++exp;
						x /= 10.0;
					}
					// Multiplying by 10^33 turns the value in [1, 10) into a 34-digit integer. For
					// example, 1.5 becomes 15 followed by 32 zeros.
					x = Floor(x*k33);
					
					ret.exp = exp;	

					// The 34-digit integer is too large for a long, so it is split around 10^17
					// into two halves that each fit.
					var high = Floor(x/k17);
					x -= high*k17;

					var hi = (long)high;
					var lo = (long)x;
					// A floor that is off by one can leave a negative remainder. One is then
					// borrowed from the high half, so both halves stay non-negative.
					if (lo < 0) {
						--hi;
						lo += l17;
					}

					// The low part is written with leading zeroes to 17 digits.
					ret.mantissa = hi.ToString(CultureInfo.InvariantCulture)+(lo + l17).ToString(CultureInfo.InvariantCulture).Substring(1);
				}
			} else {
				ret.finite = false;
				ret.sign = false;
				ret.mantissa = x.hi.ToString(provider);
				// Non-finite values carry their text in mantissa, and callers return it directly
				// when finite is false.
				ret.exp = int.MinValue; // so it will not be able to be derived from the mantissa
			}
			return ret;
		}

		/// <summary>
		/// Rounds string double with specified precision. Maintains correct precision of 34 digits. 
		/// Max number shown is of length 35.
		/// </summary>
		/// <param name="mantissa">Input string, will not be modified.</param>
		/// <param name="digits">Number of digits to keep.</param>
		/// <returns>Returns rounded string with chosen precision and rounding in consideration.</returns>
		private static string RoundMantissa(string mantissa, int digits) {
			if (digits >= mantissa.Length) 
				return mantissa;
			var l = mantissa.ToCharArray();
			// If the first dropped digit is 5 or more, round up.
			if (l[digits] >= '5') {
				int l1 = digits-1;
				while ((l1 >= 0) && (l[l1] == '9')) {
					l[l1] = '0';
					--l1;
				}
				if (l1 < 0)
					return "10000000000000000000000000000000000"; // 35 digits
				l[l1]++;
			}
			// Wipe out all after specified precision
			for (var i = digits; i < l.Length; ++i) l[i] = '0';
			return new string(l);
		}

		/// <summary>
		/// Converts number representation to string.
		/// </summary>
		/// <param name="r">Record which describes the information about the number. </param>
		/// <param name="digits">Number of significant digits.</param>
		/// <param name="forceZeroes">If true, trailing zeroes are kept; otherwise they are removed.</param>
		/// <param name="expRepr">Shows whether to show exponential notation.</param>
		/// <param name="expUpCase">If expRepr is set, determines whether to use an upper case E or lower case e.</param>
		/// <param name="padExp">Pad exponent with zeroes to show at least three digits.</param>
		/// <param name="provider">Culture info pertaining to <see cref="NumberFormatInfo">NumberFormatInfo</see> where we may specify the number style, and the format of a number to string.</param>
		/// <returns>A number converted to a string.</returns>
		private static string NumberToStr(NumberInfo r, int digits, bool forceZeroes, bool expRepr, bool expUpCase, bool padExp, IFormatProvider provider) {
			var formatInfo = (NumberFormatInfo)provider.GetFormat(typeof(NumberFormatInfo));
			string[] nativeDigits = formatInfo.NativeDigits;
			var sb = new StringBuilder(digits + 10);

			// The digit count is clamped to 1..34, the number of digits that GetNumberInfo
			// produces.
			if (digits < 1) {
				digits = 1;
			}
			if (digits > 34) {
				digits = 34;
			}

			int exp = r.exp;

			// The mantissa is rounded before trailing zeros are counted, so "1.999" kept to 2
			// digits prints as 2.
			string mantissa = RoundMantissa(r.mantissa, digits);
			if (mantissa.Length > 34) {
				++exp;
			}

			if (!forceZeroes) {
				if (mantissa[0] == '0')
					digits = 1;
				else {
					// Trailing zeros are dropped when not forced. A zero mantissa keeps a single
					// digit.
					while (mantissa[digits - 1] == '0')
						--digits;
				}
			}

			if (r.sign) {
				sb.Append(formatInfo.NegativeSign);
			}

			int isAt = 0;
			if (!expRepr) {
				// For fixed notation with a negative exponent, the output starts with "0" and the
				// separator, followed by -exp-1 zeros before the first significant digit. For
				// example, exp = -3 gives "0.00".
				if (exp < 0) {
					sb.Append(nativeDigits[0]);
					sb.Append(formatInfo.NumberDecimalSeparator);
					for (int  i = -exp-1; i > 0; --i) 
						sb.Append(nativeDigits[0]);
				} 
				// isAt is the index of the digit that the separator follows. In fixed notation
				// that is exp, and all integer digits are printed even if digits was smaller.
				isAt = exp;
				// keep all digits before the decimal separator
				if (digits < isAt + 1)
					digits = isAt + 1; 
			}
			// When the separator would follow the last digit, it is pushed past the end, so no
			// trailing separator is printed.
			if (isAt == digits - 1)
				isAt++;

			for (int i = 0; i < digits; ++i) {
				// The digits are written with the culture's NativeDigits, so nativeDigits must
				// hold ten entries for '0'..'9'.
				sb.Append(nativeDigits[i < mantissa.Length ? mantissa[i] - '0' : 0]);
				if (i == isAt) {
					sb.Append(formatInfo.NumberDecimalSeparator);
				}
			}

			if (expRepr) {
				sb.Append(expUpCase ? 'E' : 'e');
				if (exp < 0) {
					sb.Append(formatInfo.NegativeSign);
					exp = -exp;
				} else
					sb.Append(formatInfo.PositiveSign);

				if (padExp) {
					sb.Append(exp.ToString("d3", CultureInfo.InvariantCulture));
				} else
					sb.Append(exp);
			}

			return sb.ToString();
		}


		/// <summary>
		/// Converts number to string using general representation: exponential for very small or large
		/// numbers, fixed point otherwise.
		/// </summary>
		/// <param name="numDigits">Number of significant digits.</param>
		/// <param name="expUpCase">If exponential representation is used, determines whether to use an upper case E or lower case e.</param>
		/// <param name="provider">Culture info pertaining to <see cref="NumberFormatInfo">NumberFormatInfo</see> where we may specify the number style, and the format of a number to string.</param>
		/// <returns>A converted string in the general representation 'g'.</returns>
		private string ToStringG(int numDigits, bool expUpCase, IFormatProvider provider) {
			NumberInfo r = GetNumberInfo(this, provider);
			if (!r.finite) 
				return r.mantissa;
			bool expRepr = false;
			// Output in exponential representation if it saves space: 0.0001 -> 1e-4, but 0.001 -> 0.001
			if ((r.exp < -4) || (r.exp > 6))
				expRepr = true;
			return NumberToStr(r, numDigits, false, expRepr, expUpCase, false, provider);
		}

		/// <summary>
		/// Converts number to string using fixed point notation eg. 1123.4600.
		/// </summary>
		/// <param name="numDecimals">Sets the accuracy of the  ToStringF function, or the floating form ex 12.135</param>
		/// <param name="expUpCase">Not used by the fixed point notation.</param>
		/// <param name="provider">Culture info pertaining to <see cref="NumberFormatInfo">NumberFormatInfo</see> where we may specify the number style, and the format of a number to string.</param>
		/// <returns>A converted string in the fixed point representation 'f'.</returns>
		private string ToStringF(int numDecimals, bool expUpCase, IFormatProvider provider) {
			NumberInfo r = GetNumberInfo(this, provider);
			if (!r.finite)
				return r.mantissa;
			// For F format the significant digits needed are the integer digits plus the decimals.
			// For example, 1123.46 with 4 decimals gives exp 3 and 3 + 4 + 1 = 8 digits.
			int digits = r.exp + numDecimals+1;
			// If the value is below the last shown decimal place, it is printed as a zero with the
			// requested decimals.
			if (digits <= 0) {
				r = GetNumberInfo(0.0, provider);
				digits = numDecimals + 1;
			}
			return NumberToStr(r, digits, true, false, expUpCase, false, provider);
		}

		/// <summary>
		/// Converts number to string using exponential representation eg. 1.234567e+015.
		/// </summary>
		/// <param name="numDigits">Digits after the decimal point to be displayed.</param>
		/// <param name="expUpCase">Determines whether to use an upper case E or lower case e.</param>
		/// <param name="provider">Culture info pertaining to <see cref="NumberFormatInfo">NumberFormatInfo</see> where we may specify the number style, and the format of a number to string.</param>
		/// <returns>A converted string telling us the value display using the exponential representation 'e'.</returns>
		private string ToStringE(int numDigits, bool expUpCase, IFormatProvider provider) {
			NumberInfo r = GetNumberInfo(this, provider);
			if (!r.finite)
				return r.mantissa;
			// E format takes the count of digits after the point, so one more digit is added for
			// the leading digit.
			return NumberToStr(r, numDigits + 1, true, true, expUpCase, true, provider);
		}
		#endregion

		#region Constants
		private static readonly DoubleDouble k17 = (DoubleDouble)l17;
		/// <summary>
		/// k33 is 10^33, formed exactly as 10^17 * 10^16.
		/// </summary>
		private static readonly DoubleDouble k33 = k17 * 1e16;
		#endregion
	}
}
