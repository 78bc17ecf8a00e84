/*
 * Finds the time of the nearest sample at or left of a signal's peak whose value has dropped to a
 * level, given either in percent of the peak or as a physical value. Calculate reads the three
 * parameters and passes the trace's samples, T0 and Dt to the static TxLeftCalc.
 */
using System;
using Solrilor.DataSources;
using Solrilor.Graph.Drawing;
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.ScalarTables.Common;
using Solrilor.SignalProcessing.Solrilor;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.Utils.GDI;
using Solrilor.Help;

namespace Solrilor.ScalarTables.Common
{
	/// <summary>
	/// Finds the time of the first sample left of the peak with an amplitude less or equal to a given level
	/// </summary>
	public class TxLeft : ScalarFunction
	{
		public TxLeft()
			: base(SFuncID.TxLeft, "TxLeft", "TxLeft({0},{1})", "#", 
				new SFuncParam[] { new ScalarFunctionParameter_Double("Level", "", 10),
				new ScalarFunctionParameter_Bool("Physical Value", "", false),
				new ScalarFunctionParameter_Bool("Abs.Max", "", true) })
		{
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new TxLeft();
		}

		public override ScalarFunctionResult Calculate()
		{
			VirtualArray<double> data = PrimaryTrace.Samples;

			double level = (double)Parameters[0].Value;
			bool usePhysicalValue = (bool)Parameters[1].Value;
			bool useAbsMax = (bool)Parameters[2].Value;

			Result = TxLeftCalc(data, level, PrimaryTrace.T0, PrimaryTrace.Dt, usePhysicalValue, useAbsMax);

			return Result;
		}

		#region static methods

		/// <summary>
		/// Calculate TXLeft with the given parameters and data
		/// </summary>
		/// <param name="data">array of values (one single block)</param>
		/// <param name="level">the level</param>
		/// <returns>the calculation result</returns>
		public static ScalarFunctionResult TxLeftCalc(VirtualArray<double> data, double level, double t0, double dt, bool usePhysicalValue, bool useAbsMax)
		{
			long? min, max;

			SignalKernelFunctions.ScanMinMax(data, out min, out max);
			if (min == null || max == null)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.MinMaxNotFound));
			}

			long minMaxIndex = -1;
			long curdata = max.Value;

			// In Abs.Max mode the minimum becomes the peak when its magnitude is larger; otherwise
			// the maximum is the peak.
			if (useAbsMax)
			{
				if (Math.Abs(data[min.Value]) > Math.Abs(data[max.Value]))
				{
					curdata = min.Value;
				}
			}

			// A percentage level is scaled by the peak value. Example: peak -8 and level 10 give
			// -0.8, which Abs.Max turns into 0.8 and compares with sample magnitudes.
			if (!usePhysicalValue)
			{
				level = data[curdata] * (level / 100.0);
			}

			if (useAbsMax)
			{
				level = Math.Abs(level);
			}

			long n = curdata;
			// The walk tests the peak itself first, so a level at or above the peak returns the
			// peak's time, and it stops before testing index LowerBound; with no match the result
			// is a PointNotFound error.
			while (n>data.LowerBound)
			{
				double loopVal = data[n];
				if (useAbsMax)
				{
					loopVal = Math.Abs(loopVal);
				}

				if (loopVal <= level)
				{
					minMaxIndex = n;
					break;
				}

				n -= 1;
			}
			
			if (minMaxIndex == -1)
			{
				return new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.PointNotFound));
			}

			return t0 + dt*minMaxIndex;
		}

		#endregion
	}
}
