namespace Solrilor.Graph.Scales.NumberInterpretations
{
	using System;
	using System.Globalization;
	using Solrilor.Utils;
	using Solrilor.Interfaces;
	using Solrilor.Graph.Mappings;
	using Solrilor.Graph.Drawing;

	/// <summary>
	/// Interpreter of numbers using a simple formatting that allows adaptions through mapping and string scaling.
	/// </summary>
	public class NumberInterpreter : NumberInterpreter<double>
	{
		/// <summary>
		/// Identity mapping; derived classes override both directions as a pair.
		/// </summary>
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
			double interpretation;
			bool success = double.TryParse(interpretationString, out interpretation);
			if (success)
				number = InterpretationToNumber(interpretation);
			else
				number = Double.NaN;
			return success;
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
			// The negated resolution makes FloatToStr keep trailing zeros, so all labels show the
			// same decimals.
			return NumStr.FloatToStr(number, -resolution);
		}

		public override double GetNextGreaterMajorDivision(double h)
		{
			// The 0.1% nudge makes a value already on a 1-2-5 step move to the next one instead of
			// returning itself.
			return AuxMath.Round125(h * 1.001, AuxMath.RoundingMode.Up);
		}

		public override double GetNextSmallerMajorDivision(double h)
		{
			return AuxMath.Round125(h / 1.001, AuxMath.RoundingMode.Down);
		}

		/// <summary>
		/// Picks the smallest 1-2-5 step that keeps labels at least minimumSpacing apart in
		/// DomainA, e.g. 300 px / 50 px gives 6 gaps, a range of 10 gives delta 1.67 and step 2.
		/// </summary>
		public override double GetMajorDivision(IntervalBijection mapping, double minimumSpacing)
		{
			double numGridsMax = Math.Abs(mapping.DomainA.Last - mapping.DomainA.First) / minimumSpacing;
			double delta = Math.Abs(this.NumberToInterpretation(mapping.DomainB.Last) - this.NumberToInterpretation(mapping.DomainB.First))
					/ numGridsMax;

			// A zero-length axis or a zero spacing yields an infinite or NaN delta, reported as
			// NaN.
			if (!AuxMath.IsFinite(delta))
				return Double.NaN;

			var h = AuxMath.Round125(delta, AuxMath.RoundingMode.Up);

			return h;
		}

		public override ScaleGraduation GraduateUniformly(IntervalBijection mapping, double majorGrid, int[] subDivisors)
		{
			ScaleGraduation result = new ScaleGraduation();

			// Lines are placed in interpretation space so they fall on round displayed values,
			// then mapped back.
			result.AddGraduationLines(NumberToInterpretation(mapping.DomainB.First), NumberToInterpretation(mapping.DomainB.Last), majorGrid, subDivisors);

			foreach (GraduationLine g in result)
			{
				// The text is made from the displayed value, in the units of majorGrid, before the
				// value is mapped back.
				if (g.Level == 0)
					g.Text = NumberToString(g.Value, majorGrid);
				g.Value = InterpretationToNumber(g.Value);
			}

			return result;
		}

		public override string NumberToString(double number)
		{
			return NumStr.FloatToStr(number, 14);
		}

		public override string NumberToString(double number, IFormatProvider formatProvider)
		{
			return NumStr.FloatToStr(number, 14);
		}

		public override string NumberToString(double number, double resolution)
		{
			return NumberToString(number, resolution, CultureInfo.CurrentCulture);
		}
	}
}
