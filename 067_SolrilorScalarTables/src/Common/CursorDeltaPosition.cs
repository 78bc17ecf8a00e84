using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;

using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
	/// <summary>
	/// Class that implements a scalar function that outputs the time difference of two cursors.
	/// </summary>
	public class CursorDeltaPosition : ScalarFunction
	{
		public CursorDeltaPosition()
			: base(SFuncID.Cursor_Difference_Position, "Cursor Delta Position", "T{1}-T{2}({0})", "#",
				new ScalarFunctionParameter_Cursor("Cursor 1", 'B'),
				new ScalarFunctionParameter_Cursor("Cursor 2", 'A'))
		{
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new CursorDeltaPosition();
		}

		/// <summary>
		/// Time difference as cursor 1 minus cursor 2; for example cursors at 0.8 and 0.3 give 0.5.
		/// </summary>
		public override ScalarFunctionResult Calculate()
		{
			int cInd1 = (int)Parameters[0].Value;
			int cInd2 = (int)Parameters[1].Value;
			
      // No primary trace or an unset cursor gives NoData, as Cursor Position does; validity is
      // not checked, since a cursor's time is known even where there are no samples.
      if (PrimaryTrace == null || PrimaryTrace.CrsInfo[cInd1] == null || PrimaryTrace.CrsInfo[cInd2] == null)
        Result = new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.NoData));
      else
        Result = PrimaryTrace.CrsInfo[cInd1].TValue - PrimaryTrace.CrsInfo[cInd2].TValue;

			return Result;
		}
	}
}
