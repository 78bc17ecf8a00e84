using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;

namespace Solrilor.ScalarTables.Common
{
	/// <summary>
	/// Class that implements a scalar function that outputs the frequency difference of two cursors.
	/// </summary>
	public class FFTCursorDeltaPosition : ScalarFunction
	{
		public FFTCursorDeltaPosition()
			: base(SFuncID.Cursor_Difference_Position_FFT, "Cursor Delta Position", "Frq{1}-Frq{2}({0})", "Hz",
				new ScalarFunctionParameter_Cursor("Cursor 1", 'B'),
				new ScalarFunctionParameter_Cursor("Cursor 2", 'A'))
		{
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new FFTCursorDeltaPosition();
		}

		/// <summary>
		/// Frequency difference as cursor 1 minus cursor 2; the cursor's TValue holds the frequency
		/// on this axis.
		/// </summary>
		public override ScalarFunctionResult Calculate()
		{
			int cInd1 = (int)Parameters[0].Value;
			int cInd2 = (int)Parameters[1].Value;
			
      // No primary trace or an unset cursor gives NoData, as Cursor Position does; validity is
      // not checked, since a cursor's frequency is known even where there are no samples.
      if (PrimaryTrace == null || PrimaryTrace.CrsInfo[cInd1] == null || PrimaryTrace.CrsInfo[cInd2] == null)
        Result = new ScalarFunctionResult(new ScalarFunctionError(ResScalarFunctions.NoData));
      else
        Result = PrimaryTrace.CrsInfo[cInd1].TValue - PrimaryTrace.CrsInfo[cInd2].TValue;

			return Result;
		}
	}
}
