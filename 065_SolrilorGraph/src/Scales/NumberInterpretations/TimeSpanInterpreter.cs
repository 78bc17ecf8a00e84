/*
 * Formats time values given in seconds and picks clock-like grid steps for them. RelativeTime
 * splits a number into days, hours, minutes, seconds and a fraction, finds the fields a set of
 * values shares, and prints entries with those fields applied. The interpreter passes numbers
 * through unchanged and scales strings by a prefix of PhysUnit. For minute, hour and day ranges it
 * snaps grid steps to 6, 15 or 30 s, 6, 15 or 30 min, or 2.4, 6 or 12 h. GetMajorDivision stores
 * the chosen prefix in _lastPrefix, and GetNextGreaterMajorDivision and SubDivideGrid read it
 * afterwards, so their choices depend on that call coming first.
 */
namespace Solrilor.Graph.Scales.NumberInterpretations
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using Solrilor.Utils;
	using Solrilor.Graph.Mappings;

	/// <summary>
	/// Interpreter of numbers using a simple formatting that allows adaptions through mapping and string scaling.
	/// </summary>
	public class TimeSpanInterpreter : NumberInterpreter
	{
		/// <summary>
		/// Holds a time split into whole units plus a Fraction below 1.0, with the Resolution used
		/// when that fraction is printed.
		/// </summary>
		public class RelativeTime
		{
			private int _days;
			public int Days
			{
				get { return _days; }
				set { _days = value; }
			}

			private int _hours;
			public int Hours
			{
				get { return _hours; }
				set { _hours = value; }
			}

			private int _minutes;
			public int Minutes
			{
				get { return _minutes; }
				set { _minutes = value; }
			}

			private int _seconds;
			public int Seconds
			{
				get { return _seconds; }
				set { _seconds = value; }
			}

			private double _fraction;
			public double Fraction
			{
				get { return _fraction; }
				set { _fraction = value; }
			}

			private double _resolution = 1.0;
			public double Resolution
			{
				get { return _resolution; }
				set { _resolution = value; }
			}

			public RelativeTime() { }

			public RelativeTime(int days, int hours, int minutes, int seconds)
			{
				Days = days;
				Hours = hours;
				Minutes = minutes;
				Seconds = seconds;
			}

			public bool IsEmpty
			{
				get { return (Days == 0 && Hours == 0 && Minutes == 0 && Seconds == 0 && Fraction == 0.0); }
			}

			public override string ToString()
			{
				return ToString(null);
			}

			/// <summary>
			/// When commonPart is given and the hours or minutes are nonzero, the commonPart's
			/// nonzero hours, minutes and seconds replace this entry's own before printing. Days
			/// print as "3d " followed by hh:mm:ss when any smaller field is nonzero; a negative
			/// Days value matches neither branch and yields an empty string.
			/// </summary>
			public string ToString(RelativeTime commonPart)
			{
				int d = Days;
				int h = Hours;
				int m = Minutes;
				int s = Seconds;

				if (commonPart != null)
				{
					if (h > 0 || m > 0)
					{
						if (commonPart.Hours > 0)
						{
							h = commonPart.Hours;
						}
						if (commonPart.Minutes > 0)
						{
							m = commonPart.Minutes;
						}
						if (commonPart.Seconds > 0)
						{
							s = commonPart.Seconds;
						}
					}
				}
					
				StringBuilder sb = new StringBuilder();

				if (d > 0)
				{
					sb.Append(string.Format("{0}d ", d));
					if (h > 0 || m > 0 || s > 0)
					{
						sb.Append(string.Format("{0:00}:{1:00}:{2:00}", h, m, s));
					}
				}
				if (d == 0)
				{
					if (h == 0 && m == 0)
					{
						// With no hours or minutes, the fraction is printed with a time prefix
						// chosen for its size; when seconds are nonzero, the other branch is taken
						// instead.
						PhysicalUnitPrefix prefix = PhysicalUnit.Time.FindPrefix(this.Fraction);

						if (s == 0)
						{
							string fStr = NumStr.FloatToStr(this.Fraction / prefix.Scale, this.Resolution * 1.0 / prefix.Scale);
							string[] strs = fStr.Split('.');
							double res = Math.Abs(this.Resolution);
							// Decimals are cut to c digits when the prefix scale exceeds the
							// resolution and dropped otherwise. For example, Resolution 1e-5 with
							// a prefix scale of 1e-3 gives c = floor(5 - 3) + 1 = 3.
							if (prefix.Scale > res)
							{
								int c = (int)(Math.Floor(Math.Log10(1.0 / res) - Math.Floor(Math.Log10(1.0 / prefix.Scale))) + 1.0);
								if (strs.Length == 1)
								{
									fStr = strs[0];
								}
								else
								{
									string decimals = strs[1];
									c = Math.Min(c, decimals.Length);
									fStr = strs[0] + "." + decimals.Substring(0, c);
								}
							}
							else
							{
								fStr = strs[0];
							}

							double v = Math.Floor(Fraction * 1e9);

							sb.Append(string.Format("{0}{1}", fStr, prefix.Symbol));
						}
						else
						{
							// Only the decimals of the formatted fraction are kept and appended to
							// the seconds, so 5 s with Fraction 0.25 and Resolution 0.01 prints
							// 5.25s.
							string fStr = NumStr.FloatToStr(this.Fraction, this.Resolution);
							string[] strs = fStr.Split('.');
							if (strs.Length == 2)
							{
								fStr = fStr.Split('.')[1];
							}

							double v = Math.Floor(Fraction * 1e9);

							sb.Append(string.Format("{0}.{1}s", s, fStr));
						}
					}
					// The fields are two digits wide, so 1 h 2 min 3 s prints as 01:02:03.
					if (h > 0 || m > 0)
					{
						sb.Append(string.Format("{0:00}:{1:00}:{2:00}", h, m, s));
					}
				}

				return sb.ToString();
			}
			/// <summary>
			/// Subtracts field by field with no borrowing, so fields can turn negative; Resolution
			/// is taken from time1.
			/// </summary>
			public static RelativeTime operator -(RelativeTime time1, RelativeTime time2)
			{
				RelativeTime result = new RelativeTime();

				result.Days = time1.Days - time2.Days;
				result.Hours = time1.Hours - time2.Hours;
				result.Minutes = time1.Minutes - time2.Minutes;
				result.Seconds = time1.Seconds - time2.Seconds;
				result.Fraction = time1.Fraction - time2.Fraction;
				result.Resolution = time1.Resolution;

				return result;
			}


			/// <summary>
			/// Builds common from the first number. Each later entry is compared from Days
			/// downward, and the first field that differs is zeroed together with every finer
			/// field. An empty array leaves common null.
			/// </summary>
			public static List<RelativeTime> ConvertNumberToTime(double[] numbers, double resolution, out RelativeTime common)
			{
				common = null;

				List<RelativeTime> result = new List<RelativeTime>();

				foreach (double x in numbers)
				{
					RelativeTime t = ConvertNumberToTime(x);
					t.Resolution = resolution;

					if (common == null)
					{
						common = new RelativeTime();
						common.Resolution = resolution;
						common.Days = t.Days;
						common.Hours = t.Hours;
						common.Minutes = t.Minutes;
						common.Seconds = t.Seconds;
						common.Fraction = t.Fraction;
					}
					else
					{
						if (common.Days != t.Days)
						{
							common.Days = 0;
							common.Hours = 0;
							common.Minutes = 0;
							common.Seconds = 0;
							common.Fraction = 0.0;
						}
						else if (common.Hours != t.Hours)
						{
							common.Hours = 0;
							common.Minutes = 0;
							common.Seconds = 0;
							common.Fraction = 0.0;
						}
						else if (common.Minutes != t.Minutes)
						{
							common.Minutes = 0;
							common.Seconds = 0;
							common.Fraction = 0.0;
						}
						else if (common.Seconds != t.Seconds)
						{
							common.Seconds = 0;
							common.Fraction = 0.0;
						}
						else if (common.Fraction != t.Fraction)
						{
							common.Fraction = 0.0;
						}
					}

					result.Add(t);
				}

				return result;
			}

			/// <summary>
			/// Takes whole units from the best prefix of PhysicalUnit.TimeBoundaries and hands the
			/// remainder to the next prefix; once the remainder falls below 1.0 it becomes
			/// Fraction. With an h scale of 3600, 3725.5 gives Hours 1 and leaves 125.5. A number
			/// below 1.0 never enters the loop, so every field stays zero. A prefix whose symbol is
			/// none of day, h, min or s sets no field.
			/// </summary>
			public static RelativeTime ConvertNumberToTime(double number)
			{
				RelativeTime t = new RelativeTime();

				PhysicalUnitPrefix p = PhysicalUnit.TimeBoundaries.FindBestPrefix(number);

				double n = number;
				while (n >= 1.0)
				{
					double nRem = n % p.Scale;
					n /= p.Scale;
					int nInt = (int)Math.Floor(n);

					n = nRem;

					// assign that part to corresponding time
					if (p.Symbol.Equals("day"))
					{
						t.Days = nInt;
					}
					else if (p.Symbol.Equals("h"))
					{
						t.Hours = nInt;
					}
					else if (p.Symbol.Equals("min"))
					{
						t.Minutes = nInt;
					}
					else if (p.Symbol.Equals("s"))
					{
						t.Seconds = nInt;
					}

					if (n < 1.0)
					{
						t.Fraction = n;
					}

					p = PhysicalUnit.TimeBoundaries.FindBestPrefix(n);
				}

				return t;
			}

		}

		/// <summary>
		/// The prefix chosen by the last GetMajorDivision call for a minute, hour or day range;
		/// null otherwise.
		/// </summary>
		private PhysicalUnitPrefix? _lastPrefix = null;

		private PhysicalUnit physUnit;

		public override double InterpretationToNumber(double interpretation)
		{
			return interpretation;
		}

		public override double NumberToInterpretation(double number)
		{
			return number;
		}

		/// <summary>
		/// Try to convert a string into a number, including the interpretation.
		/// </summary>
		/// <param name="interpretationString"> The string to interpret, but without unit. </param>
		/// <param name="number"> The converted number. </param>
		/// <returns> true if successful. </returns>
		public override bool TryParse(string interpretationString, out double number)
		{
			return double.TryParse(interpretationString, out number);
		}

		/// <summary>
		/// Number to string conversion including nice rounding.
		/// </summary>
		/// <param name="number"></param>
		/// <param name="resolution"> The visual resolution or zero. </param>
		/// <param name="formatProvider"> Formatting options (not used). </param>
		/// <returns> A string representation of the number.  </returns>
		public override string NumberToString(double number, double resolution, IFormatProvider formatProvider)
		{
			return NumStr.FloatToStr(number, resolution);
		}

		/// <summary>
		/// Without a PhysUnit, the base strings are used and the common part is forced to "s". With
		/// a PhysUnit, one prefix chosen from all the numbers scales every number and the
		/// resolution, and its symbol becomes the common part.
		/// </summary>
		public override void NumbersToString(double[] numbers, double resolution, IFormatProvider formatProvider, out string[] strings, out string commonPart)
		{
			if (this.physUnit == null)
			{
				base.NumbersToString(numbers, resolution, formatProvider, out strings, out commonPart);
				commonPart = "s";
				return;
			}

			PhysicalUnitPrefix p = this.physUnit.FindPrefix(numbers);
			strings = new string[numbers.Length];
			for (int i = 0; i < numbers.Length; i++)
			{
				strings[i] = NumberToString(numbers[i] / p.Scale, resolution / p.Scale, formatProvider);
			}

			commonPart = p.Symbol;
		}

		/// <summary>
		/// delta is the value step that matches minimumSpacing across DomainA. Ranges whose prefix
		/// is min, h or day snap delta up to a fixed table: delta 500 under h returns 900, which is
		/// 15 min. Other prefixes round delta up with AuxMath.Round125.
		/// </summary>
		public override double GetMajorDivision(IntervalBijection mapping, double minimumSpacing)
		{
			_lastPrefix = null;

			if (this.PhysUnit == PhysicalUnit.Hertz || this.PhysUnit == null)
			{
				return base.GetMajorDivision(mapping, minimumSpacing);
			}

			double r = mapping.DomainB.Last - mapping.DomainB.First;
			PhysicalUnitPrefix p = this.PhysUnit.FindPrefix(r);

			double numGridsMax = Math.Abs(mapping.DomainA.Last - mapping.DomainA.First) / minimumSpacing;
			double delta = Math.Abs(this.NumberToInterpretation(mapping.DomainB.Last) - this.NumberToInterpretation(mapping.DomainB.First))
					/ numGridsMax;

			if (!AuxMath.IsFinite(delta))
				return Double.NaN;

			if (p.Symbol.Equals("min") || p.Symbol.Equals("h") || p.Symbol.Equals("day"))
			{
				_lastPrefix = p;

				if (p.Symbol.Equals("min"))
				{
					if (delta <= 6) return 6; // 6 s
					if (delta <= 15) return 15; // 15 s
					if (delta <= 30) return 30; // 30 s
				}
				if (p.Symbol.Equals("h"))
				{
					if (delta <= 6 * 60) return 60 * 6; // 6 min
					if (delta <= 15 * 60) return 15 * 60; // 15 min
					if (delta <= 30 * 60) return 30 * 60; // 30 min
				}
				if (p.Symbol.Equals("day"))
				{
					if (delta <= 24 * 6 * 60) return 24 * 6 * 60; // 2.4 h
					if (delta <= 6 * 60 * 60) return 6 * 60 * 60; // 6 h
					if (delta <= 12 * 60 * 60) return 12 * 60 * 60; // 12 h
				}

				// From one unit of the prefix on, the step doubles until it holds delta.
				double step = p.Scale;
				while (step < delta) step *= 2;
				return step;
			}

			var h = AuxMath.Round125(delta, AuxMath.RoundingMode.Up);

			return h;
		}

		/// <summary>
		/// Returns the next step above h. It follows the same table as GetMajorDivision for
		/// _lastPrefix, then one full unit (60, 3600 or 86400). Beyond that it doubles from the
		/// prefix scale until the step exceeds h. Without a stored prefix, the base rule applies.
		/// </summary>
		public override double GetNextGreaterMajorDivision(double h)
		{
			if (this.PhysUnit == PhysicalUnit.Hertz)
			{
				return base.GetNextGreaterMajorDivision(h);
			}

			if (_lastPrefix != null)
			{
				PhysicalUnitPrefix p = _lastPrefix.Value;

				double x = p.Scale;

				if (p.Symbol.Equals("min"))
				{
					if (h < 6) return 6;
					if (h < 15) return 15;
					if (h < 30) return 30;
					if (h < 60) return 60;

					while (x <= h)
					{
						x *= 2;
					}
				}

				if (p.Symbol.Equals("h"))
				{
					if (h < 6 * 60) return 60 * 6;
					if (h < 15 * 60) return 15 * 60;
					if (h < 30 * 60) return 30 * 60;
					if (h < 60 * 60) return 60 * 60;

					while (x <= h)
					{
						x *= 2;
					}
				}

				if (p.Symbol.Equals("day"))
				{
					if (h < 24 * 6 * 60) return 24 * 6 * 60;
					if (h < 6 * 60 * 60) return 6 * 60 * 60;
					if (h < 12 * 60 * 60) return 12 * 60 * 60;
					if (h < 24 * 60 * 60) return 24 * 60 * 60;

					while (x <= h)
					{
						x *= 2;
					}
				}

				return x;
			}
			else
			{
				return base.GetNextGreaterMajorDivision(h);
			}
		}

		/// <summary>
		/// For a stored prefix, gives 4 subdivisions for steps up to 30 s, 30 min or 12 h and 2 for
		/// larger steps; otherwise the base rule applies.
		/// </summary>
		protected override int SubDivideGrid(double grid)
		{
			if (this.PhysUnit == PhysicalUnit.Hertz)
			{
				return base.SubDivideGrid(grid);
			}

			if (this._lastPrefix != null)
			{
				PhysicalUnitPrefix p = this._lastPrefix.Value;

				if (p.Symbol.Equals("min"))
				{
					if (grid <= 30) return 4;

					return 2;
				}

				if (p.Symbol.Equals("h"))
				{
					if (grid <= 60 * 30) return 4;

					return 2;
				}

				if (p.Symbol.Equals("day"))
				{
					if (grid <= 12 * 60 * 60) return 4;

					return 2;
				}

				return base.SubDivideGrid(grid);
			}
			else
			{
				return base.SubDivideGrid(grid);
			}
		}

		/// <summary>
		/// A null unit makes NumbersToString and GetMajorDivision fall back to the base behaviour;
		/// Hertz makes all three grid methods use the base.
		/// </summary>
		public PhysicalUnit PhysUnit
		{
			get
			{
				return physUnit;
			}
			set
			{
				physUnit = value;
			}
		}
	}
}
