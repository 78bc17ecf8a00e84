/*
 * Formats doubles as decimal text, either to a count of significant digits or to the precision of
 * a resolution step. splitFloat breaks a value into a sign, an 18-digit integer mantissa and a
 * base-10 exponent. roundMantissa rounds that mantissa half up and reports a carry to the next
 * power of ten. splitFloatToStr then turns the parts into fixed or exponent notation. Both
 * FloatToStr overloads choose the digit count and the notation, then use this path.
 */
namespace Solrilor.Graph.Scales.NumberInterpretations
{
	using System;
	using System.Text;

	static class NumStr
	{
		private struct SplitFloat
		{
			public bool sign;         //   x < 0
			public ulong mantissa;    //   -> 1.0 <= |x| < 10.0
			public int exp;           //   aabbccc    = "a.bb" * 10^ccc
			public string nan;        //   "NaN" or "Inf"
		}

		private static void splitFloat(double x, out SplitFloat r)
		{
			if (!(Double.IsInfinity(x) || Double.IsNaN(x)))
			{
				r.nan = null;
				if (x == 0)
				{
					r.sign = false;
					r.mantissa = 0;
					r.exp = 0;
				}
				else
				{
					double y = Math.Abs(x);
					r.sign = x < 0;
					// Log10 can land one off near powers of ten, so the two loops below adjust the
					// exponent until 1.0 <= y < 10.0.
					int e = (int)Math.Floor(Math.Log10(y));
					y /= Math.Pow(10, e);
					while (y < 1.0) { y *= 10; e--; }
					while (y >= 10.0) { y /= 10; e++; }
					r.exp = e;
					// 17 shifts by one because of the normalization above:
					r.mantissa = (ulong)(y * 1e17 + 0.5);
				}
			}
			else
			{
				if (Double.IsPositiveInfinity(x))
				{
					r.sign = false;
					r.mantissa = 0;
					r.exp = 0;
					r.nan = "Inf";
				}
				else if (Double.IsNegativeInfinity(x))
				{
					r.sign = true;
					r.mantissa = 0;
					r.exp = 0;
					r.nan = "Inf";
				}
				else
				{
					r.sign = false;
					r.mantissa = 0;
					r.exp = 0;
					r.nan = "NaN";
				}
			}
		}
		/// <summary>
		/// Clears the lowest 18 - digits digits and rounds half up. A remainder of half the step or
		/// more wraps negative as a ulong, so subtracting it adds the rest of the step. At two
		/// digits, 125000000000000000 has remainder 5e15 of step 1e16 and becomes
		/// 130000000000000000. Returns true when the result reaches 1e18.
		/// </summary>
		private static bool roundMantissa(ref ulong mant, int digits)
		{
			//extend the shift acconring to the above 17 shifts convetion
			ulong shift = 1;
			for (int i = 0; i < 18 - digits; i++)
				shift *= 10;

			if (shift >= 1)
			{
				ulong rem = mant % shift;
				if (rem >= shift / 2)
					rem -= shift;
				mant -= rem;
			}

			for (int i = 18 - digits; i < 18; i++)
				shift *= 10;

			bool carry = mant >= shift;

			return carry;
		}

		private static string UInt64ToStr(ulong x)
		{
			return x.ToString();
		}

		private static string splitFloatToStr(SplitFloat r, int digits,
			bool forceZeroes, bool expRepr)
		{
			if (r.nan == null)
			{
				int idpos;
				int len;
				char[] digs = new char[20];
				if (digits < 1) digits = 1;
				if (digits > 15) digits = 15;
				int e = r.exp;
				ulong mant = r.mantissa;
				// After a carry the mantissa's text is a 1 followed by zeros, so raising the
				// exponent keeps the value: 9.96 at two digits prints as 10.
				bool carry = roundMantissa(ref mant, digits);
				if (carry) e++;
				if (mant == 0)
				{
					for (int i = 0; i < digits; i++)
						digs[i] = '0';
					digs[digits] = '\0';
					len = 1;
				}
				else
				{
					string s = UInt64ToStr(mant);
					s.CopyTo(0, digs, 0, s.Length);
					len = digits;
					while (digs[len - 1] == '0') len--;
				}
				if (forceZeroes == false)
					digits = len;
				StringBuilder b = new StringBuilder();
				if (r.sign)
					b.Append('-');
				idpos = 0;
				// Fixed notation pads with leading zeros for negative exponents and widens digits
				// to cover the whole integer part, so 0.0123 at three digits prints as 0.0123.
				if (!expRepr)
				{
					if (e < 0)
					{
						b.Append('0');
						b.Append('.');
						for (int i = -e - 1; 0 < i; i--)
							b.Append('0');
					}
					idpos = e;
					if (digits < idpos + 1)
						digits = idpos + 1;
				}
				if (idpos == (digits - 1))
					idpos += 1;
				for (int i = 0; i < digits; i++)
				{
					b.Append(digs[i]);
					if (i == idpos)
						b.Append('.');
				}
				if (expRepr)
				{
					b.Append('e');
					if (e < 0)
					{
						b.Append('-');
						e = -e;
					}
					b.Append(e.ToString());
				}
				return b.ToString();
			}
			else
			{
				if (r.sign)
				{
					return "-" + r.nan;
				}
				else
				{
					return r.nan;
				}
			}
		}

		public static string FloatToStr(double x, int numDigits)
		{
			SplitFloat r;
			splitFloat(x, out r);
			bool expRepr = false;
			if (r.exp < -4 || r.exp > 6)
				expRepr = true;
			int digits = numDigits;
			if (digits < 0)
				digits = -digits;
			return splitFloatToStr(r, digits, numDigits < 0, expRepr);
		}

		public static string FloatToStr(double x, double resolution)
		{
			if (resolution == 0)
			{
				return FloatToStr(x, 15);
			}

			double res = Math.Abs(resolution);

			SplitFloat r;
			splitFloat(x, out r);

			SplitFloat r_res;
			splitFloat(res * 1.01, out r_res);

			if (resolution > 7.922816251426433E+15)
			{
				resolution = 7.922816251426433E+15;
			}

			// number of decimal places of the resolution (scale of the decimal representation)
			int idigits = BitConverter.GetBytes(decimal.GetBits((decimal)resolution)[3])[2];

			// Example: 123.456 with resolution 0.01 has 2 decimals and exponent 2, which gives 5
			// digits and prints 123.46.
			int digits = idigits + r.exp + 1;

			bool carry = roundMantissa(ref r.mantissa, digits);
			if (carry) digits += 1;
			bool expRepr = false;
			if (r.exp < -4 || r.exp > 6)
				expRepr = true;
			// When x lies below the resolution's last decimal place, zero is printed with digits
			// taken from the resolution's exponent, so 0.001 at resolution -0.1 prints 0.0.
			if (digits <= 0)
			{
				splitFloat(0, out r);
				expRepr = false;
				digits = 1 - r_res.exp;
			}
			return splitFloatToStr(r, digits, resolution < 0, expRepr);
		}

	}
}
