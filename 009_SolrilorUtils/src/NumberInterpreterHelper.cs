using System;
using System.Globalization;

namespace Solrilor.Utils
{
	/// <summary>
	/// A number read from its text, optionally rounded to a number of significant digits, and
	/// split into its whole and fractional part.
	/// </summary>
	public class NumberInterpreterHelper
	{
		private NumberInterpreterHelper(double value)
		{
			Value = value;
		}

		/// <summary>The number read (and rounded).</summary>
		public double Value { get; private set; }

		/// <summary>The part after the decimal point as a number, e.g. 0.25 for 12.25; 0 for whole numbers.</summary>
		public double Fractional
		{
			get { return Value - Math.Truncate(Value); }
		}

		/// <summary>The digits after the decimal point, e.g. "25" for 12.25 and "000001" for 1e-6; "0" for whole numbers.</summary>
		public string FractionalString
		{
			get
			{
				string text = Math.Abs(Value) < 7.9e27 ? ((decimal)Value).ToString(CultureInfo.InvariantCulture) : Value.ToString("R", CultureInfo.InvariantCulture);
				int point = text.IndexOf('.');
				return point < 0 ? "0" : text.Substring(point + 1);
			}
		}

		/// <summary>
		/// Reads the text in the current culture (then invariant, e.g. "1E-06" or "0.25"); returns
		/// null when it is no number.
		/// </summary>
		public static NumberInterpreterHelper ParseNumber(string text)
		{
			double value;
			if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) &&
				!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				return null;
			return new NumberInterpreterHelper(value);
		}

		/// <summary>
		/// As ParseNumber(text), rounded to the given number of significant digits, e.g.
		/// "0.000123456" with 4 gives 0.0001235.
		/// </summary>
		public static NumberInterpreterHelper ParseNumber(string text, int significantDigits)
		{
			NumberInterpreterHelper number = ParseNumber(text);
			if (number != null && significantDigits > 0)
				number.Value = double.Parse(number.Value.ToString("G" + significantDigits, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
			return number;
		}
	}
}
