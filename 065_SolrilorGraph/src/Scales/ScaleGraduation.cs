/*
 * Builds lists of graduation lines, each with a value and a level, where level 0 marks major lines
 * and higher levels mark finer subdivisions. Two factories fill a list from fixed value tables,
 * choosing each level by table position and by flags. AddGraduationLines appends major lines at
 * every multiple of a step within a range, and through the recursive AddSubdivisions also the
 * finer lines between them. It can be called again on the same list, because it never starts below
 * the last value already present.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.Graph.Scales
{
	/// <summary>
	/// Represents a graduation - a set of graduation lines with their values, attributes and text values interpretation.
	/// </summary>
	public class ScaleGraduation : List<GraduationLine>
	{
		/// <summary>
		/// Delegate for the conversion function of scale values to their text representation.
		/// </summary>
		/// <param name="number">The number</param>
		/// <returns>The string representing the number</returns>
		public delegate string NumberToTextDelegate(double number);

		static double[] TerzLimitsNormed = new double[] { 
			22.5, 28.2, 35.5, 
			45,   56,   71,
			90,   112,  140, 
			180,  224,  280,
			355,  450,  560, 
			710,  890,  1120, 
			1400, 1800, 2240,
			2800, 3550, 4500,
			5600, 7100, 9000,
			11200,14130,17780,
			22400 };

		static double[] TerzMiddleFrequencies = new double[] { 
			25,   31.5, 40, 
			50,   63,   80,
			100,  125,  160, 
			200,  250,  315,
			400,  500,  630, 
			800,  1000, 1250, 
			1600, 2000, 2500,
			3150, 4000, 5000,
			6300, 8000, 10000,
			12500,16000,20000 };

		static double[] TerzLimitsNormedMixed = new double[] {
			22.5, 25,   28.2, 
			31.5, 35.5, 40,
			45,   50,   56,  
			63,   71,   80,
			90,   100,  112,  
			125,  140,  160, 
			180,  200,  224, 
			250,  280,  315,
			355,  400,  450,  
			500,  560,  630, 
			710,  800,  890,
			1000, 1120, 1250,
			1400, 1600, 1800,
			2000, 2240, 2500,
			2800, 3150, 3550,
			4000, 4500, 5000,
			5600, 6300, 7100,
			8000, 9000, 10000,
			11200,12500,14130,
			16000,17780,20000,
			22400 };

		static double[] OctaveLimitsNormed = new double[] { 
			22.5,	45,		90, 
			180, 	355, 	710,
			1400,	2800,	5600,
			11200,	22400 };

		static double[] OctaveMiddleFrequencies = new double[] { 
			31.5,	63, 	125,
			250, 	500, 	1000,
			2000, 	4000, 	8000,
			16000 };

		/// <summary>
		/// Creates a graduation of terz scale.
		/// </summary>
		/// <param name="showTerzMiddleFrequencies">If this parameter is true, frequencies at the middle of terzes will be present.</param>
		/// <param name="showOctaveMiddleFrequencies">If this parameter is true, octave middle frequencies will be present, else only octave boundaries will be included.</param>
		/// <returns></returns>
		public static ScaleGraduation CreateTerzLines(bool skipBandFrequencies, bool showTerzMiddleFrequencies, bool showOctaveMiddleFrequencies)
		{
			ScaleGraduation graduation = new ScaleGraduation();

			// Levels follow the index. Every sixth entry is level 0, other even entries are level
			// 1, and odd entries are added at level 2 only when their flag is set. For example,
			// k=0 (22.5) is level 0 and k=2 (28.2) is level 1; k=3 (31.5) needs
			// showOctaveMiddleFrequencies and k=1 (25) needs showTerzMiddleFrequencies.
			for(int k = 0; k < TerzLimitsNormedMixed.Length; k++)
			{
				if(k % 6 == 0)
					graduation.Add(new GraduationLine(TerzLimitsNormedMixed[k], 0, 0));
				else if(k % 2 == 0)
					graduation.Add(new GraduationLine(TerzLimitsNormedMixed[k], 0, 1));
				else if(showOctaveMiddleFrequencies && k % 3 == 0)
					graduation.Add(new GraduationLine(TerzLimitsNormedMixed[k], 0, 2));
				else if(showTerzMiddleFrequencies)
					graduation.Add(new GraduationLine(TerzLimitsNormedMixed[k], 0, 2));
			}

			return graduation;
		}

		public static ScaleGraduation CreateOctaveLines(bool skipBandFrequencies, bool showTerzMiddleFrequencies, bool showOctaveMiddleFrequencies)
		{
			ScaleGraduation graduation = new ScaleGraduation();

			// Each limit is level 0 and is followed by its middle value at level 2, so the values
			// stay ascending (22.5, 31.5, 45, ...); the last limit has no middle value, which the
			// length check covers.
			for(int k = 0; k < OctaveLimitsNormed.Length; k++)
			{
				graduation.Add(new GraduationLine(OctaveLimitsNormed[k], 0, 0));
				if(showOctaveMiddleFrequencies && k < OctaveMiddleFrequencies.Length)
					graduation.Add(new GraduationLine(OctaveMiddleFrequencies[k], 0, 2));
			}

			return graduation;
		}

		public void AddGraduationLines(double xMin, double xMax, double h0, int[] subDivisors)
		{
			if(!AuxMath.AreFinite(xMin, xMax, h0))
				return;

			if(xMin >= xMax)
				return;

			if(h0 <= 0)
				return;

			foreach(int d in subDivisors)
			{
				if(d <= 0)
					throw new ArgumentException(ResZalraNexGraph.SubDivisorsMustBe0);
			}

			double resolution = 1e-6;

			// Raising xMin to the last existing value lets a later call continue the list without
			// adding lines below it.
			double k = Count == 0 ? double.NegativeInfinity : this[Count - 1].Value;
			if(xMin < k)
				xMin = k;

			// The 1e-6 tolerance absorbs division rounding: xMin 0.3 with h0 0.1 gives
			// 2.9999999999999996, which floors to 3 only because of the tolerance, so t1 is 0.3
			// and not 0.2. t2 likewise ends just above the last multiple (xMax 1 gives 1.0000001),
			// so the loop's x <= t2 test still reaches it.
			double t1 = Math.Floor(xMin / h0 + resolution) * h0;
			double t2 = (Math.Ceiling(xMax / h0 - resolution) + resolution) * h0;

			double xRange = Math.Abs(xMax - xMin);
			const double machepsFactor = 100;
			// Lines up to 100 double epsilons times the range outside [xMin, xMax] are still
			// accepted, so slightly rounded end values are kept.
			double mm = machepsFactor * 2.220446049250313e-16 * xRange;

			double x = t1;

			int n = 0;
			// The first major line is skipped when it lies within 1e-6 steps of the last existing
			// line, which avoids a duplicate. With an empty list k is negative infinity, so the
			// test passes.
			if(!(((x - k) / h0) < resolution) && x >= xMin - mm && x <= xMax + mm)
			{
				Add(new GraduationLine(x, h0, 0));
			}
			AddSubdivisions(x, x + h0, h0, subDivisors, 1, xMin - mm, xMax + mm);

			n++;
			// Each value is computed from t1 by multiplication, so rounding does not accumulate.
			// Minor lines of [x, x+h0] are appended before the major line at x, so the list is not
			// strictly ascending.
			x = t1 + (n * h0);
			while(x <= t2)
			{
				AddSubdivisions(x, x + h0, h0, subDivisors, 1, xMin - mm, xMax + mm);

				if(x >= xMin - mm && x <= xMax + mm)
					Add(new GraduationLine(x, h0, 0));

				n++;
				x = t1 + (n * h0);
			}
		}

		/// <summary>
		/// Splits [xStart, xEnd] by divisors[level-1] and recurses with the next divisor until the
		/// array ends. Piece starts with i = 0 are skipped because a coarser level already holds
		/// them, and the last piece ends exactly at xEnd. For h 1 and divisors {2, 5}, 0.5 becomes
		/// level 1, and 0.1-0.4 and 0.6-0.9 become level 2.
		/// </summary>
		public void AddSubdivisions(double xStart, double xEnd, double h, int[] divisors, int level, double xMinAccept, double xMaxAccept)
		{
			int n = level - 1;
			if(n >= divisors.Length)
				return;
			h = h / divisors[n];
			int cnt = (int)Math.Round((xEnd - xStart) / h);
			for(int i = 0; i < cnt; i++)
			{
				double x1 = xStart + h * i;
				double x2 = (i == (cnt - 1)) ? xEnd : xStart + h * (i + 1);
				if((i > 0) && x1 >= xMinAccept && x1 <= xMaxAccept)
					Add(new GraduationLine(x1, h, level));
				AddSubdivisions(x1, x2, h, divisors, level + 1, xMinAccept, xMaxAccept);
			}
		}
	}
}
