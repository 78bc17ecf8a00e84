using System;
using System.Collections.Generic;

using Solrilor.Graph.Mappings;


namespace Solrilor.Graph.Scales.NumberInterpretations
{
	/// <summary>
	/// AbstractNumberInterpreter
	/// </summary>
	public abstract class AbstractNumberInterpreter
	{
		public abstract bool TryParse(string interpretationString, out double number);

		public double Parse(string interpretationString)
		{
			double value;
			bool success = TryParse(interpretationString, out value);
			if(!success)
				throw new FormatException(ResZalraNexGraph.InvalidNumberFormat);
			return value;
		}

		public abstract string NumberToString(double number, double resolution, IFormatProvider formatProvider);

		/// <summary>
		/// The base version formats each number separately and leaves commonPart empty.
		/// </summary>
		public virtual void NumbersToString(double[] numbers, double resolution, IFormatProvider formatProvider, 
			out string[] strings, out string commonPart)
		{
			int n = numbers.Length;
			strings = new string[n];
			for(int an = 0; an < n; an++)
				strings[an] = NumberToString(numbers[an], resolution, formatProvider);

			commonPart = ""; 
		}

		public abstract string NumberToString(double number);

		public abstract string NumberToString(double number, IFormatProvider formatProvider);

		public abstract string NumberToString(double number, double resolution);

		/// <summary>
		/// Gets the largest number, which has a nice decimal representation
		/// and spacing * this number is less than MinimumSpacing (if we ceil it to the upper limit).
		/// </summary>
		/// <returns></returns>
		public abstract double GetMajorDivision(IntervalBijection mapping, double minimumSpacing);

		public abstract ScaleGraduation GraduateUniformly(IntervalBijection mapping, double majorGrid, int[] subDivisors);

		public virtual ScaleGraduation GraduateUniformly(IntervalBijection mapping, double majorGrid, int maxLevel)
		{
			int[] subDivisors = GetMinorDivisions(majorGrid, maxLevel);
			return GraduateUniformly(mapping, majorGrid, subDivisors);
		}

		public virtual ScaleGraduation GraduateUniformly(IntervalBijection mapping, double majorGrid)
		{
			return GraduateUniformly(mapping, majorGrid, new int[] { } );
		}

		protected int SubDivide125(double h)
		{
			// Step for a 1-2-5 sequence. A step starting with 1 or 2 is halved, a step starting
			// with 5 is split into fifths, and any other step cannot be subdivided, which returns
			// 0.
			int mantissa = AuxMath.Mantissa10(h);
			if(mantissa == 1 || mantissa == 2)
				return 2;
			else if(mantissa == 5)
				return 5;
			return 0;
		}

		public virtual double GetNextGreaterMajorDivision(double h)
		{
			// The 0.1% nudge makes sure a step that is already a 1-2-5 value moves to the next one
			// instead of staying put.
			return AuxMath.Round125(h * 1.001, AuxMath.RoundingMode.Up);
		}

		public virtual double GetNextSmallerMajorDivision(double h)
		{
			return AuxMath.Round125(h / 1.001, AuxMath.RoundingMode.Down);
		}

		/// <summary>
		/// Gets an array of minor division steps for the given major division step.
		/// </summary>
		/// <param name="majorGrid"></param>
		/// <param name="maxLevel"></param>
		/// <returns></returns>
		public virtual int[] GetMinorDivisions(double majorGrid, int maxLevel)
		{
			if(!AuxMath.IsFinite(majorGrid))
				return new int[] { };

			if(majorGrid == 0)
				return new int[] { };

 
			List<int> minorDivisions = new List<int>();

			// Each level divides the step further. The loop stops early at the first step that
			// SubDivideGrid cannot split, so the array may be shorter than maxLevel.
			if(maxLevel == 0)
				return new int[] { };

			double step = majorGrid;
			for(int n = 0; n < maxLevel; n++)
			{
				int subDivisor = SubDivideGrid(step);
				if(subDivisor == 0)
					break;
				minorDivisions.Add(subDivisor);
				step /= subDivisor;
			}

			return minorDivisions.ToArray();
		}

		/// <summary>
		/// Gets a subdivision factor for graduation grid of a given step.
		/// </summary>
		/// <param name="grid">Distance between adjacent graduation values.</param>
		/// <returns>
		/// Factor of subdivision of the space between grid values. Is denominates
		/// the number of intervals of the new graduation inside one interval of the
		/// grid of the given step.</returns>
		protected virtual int SubDivideGrid(double grid)
		{
			return SubDivide125(grid);
		}
	}
}
