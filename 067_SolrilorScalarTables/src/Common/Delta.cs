/*
 * Subtracts the reference trace's Y value at the second cursor from the primary trace's Y value at
 * the first cursor. It shows no unit when the two traces' Y units disagree.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
	/// <summary>
	/// Class that implements a scalar function that outputs the amplitude difference between a trace and a reference trace at the cursors.
	/// </summary>
	public class Delta : ScalarFunction
	{
		public Delta()
			: base(
				SFuncID.Delta,
				"Delta", "Delta({0},{1})", "*", new ScalarFunctionParameter_Trace(ResScalarFunctions.ReferenceTrace))
		{
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new Delta();
		}

		public override string Unit
		{
			get
			{
				// A missing trace counts as an empty unit, so one trace in V and a missing one
				// give "", while V and V give base.Unit.
				string unit1 = PrimaryTrace == null ? "" : PrimaryTrace.YUnit;
				string unit2 = RefTrace == null ? "" : RefTrace.YUnit;
				if (unit1 != unit2)
				{
					return "";
				}

				return base.Unit;
			}
		}

		public override ScalarFunctionResult Calculate()
		{
      if (PrimaryTrace != null && RefTrace != null)
			{
				CursorInfo cInfo1 = PrimaryTrace.CrsInfo[_cursor1];
				CursorInfo cInfo2 = RefTrace.CrsInfo[_cursor2];

				// Unset or invalid cursors give WrongData, while a missing trace gives
				// GenericNoValue in the branch below.
				if (cInfo1 == null || cInfo2 == null ||
					!cInfo1.IsValid || !cInfo2.IsValid)
				{
					return new ScalarFunctionResult(new ScalarFunctionError(
						ResScalarFunctions.WrongData));
				}

				Result = cInfo1.YValue - cInfo2.YValue;
			}
			else
			{
				Result = new ScalarFunctionResult(ScalarFunctionError.GenericNoValue);
			}

			return Result;
		}

	}
}
