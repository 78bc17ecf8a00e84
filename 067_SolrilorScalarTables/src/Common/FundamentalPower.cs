/*
 * Computes the fundamental power from the primary trace and a reference trace, chosen by the trace
 * parameter, through ScalarFormulas.FundamentalPower. It then marks one position on each waveform
 * with a cross, and the two crosses share a single description.
 */
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.Graph.Drawing;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
  public class FundamentalPower : ScalarFunction
  {
    public FundamentalPower()
      : base(
				SFuncID.FundamentalPower, 
				"FundamentalPower",
        "FunP({0},{1})",
				"",
				new ScalarFunctionParameter_Trace(ResScalarFunctions.ReferenceTrace))
    {
    }

    public override AbstractScalarFunction<ExtScalarTraceData> Clone()
    {
      return new FundamentalPower();
    }

		public override string Unit
		{
			get
			{
				// A missing trace contributes an empty unit, and the combined unit comes from
				// GetMixedYUnit keyed by this function's ID.
				string unit1 = PrimaryTrace == null ? "" : PrimaryTrace.YUnit;
				string unit2 = RefTrace == null ? "" : RefTrace.YUnit;
				return ScalarUtils.GetMixedYUnit(this.ID, unit1, unit2);
			}
		}

    public override ScalarFunctionResult Calculate()
    {
			long offset1;
			long offset2;

			Result = ScalarFormulas.FundamentalPower(
			  PrimaryTrace, 
				RefTrace, 
				out offset1, 
				out offset2);

			// The markers need only both traces to be present, not an error-free result. offset1
			// and offset2 are used exactly as returned, with no OffsetToOriginal added here.
			if (PrimaryTrace != null && RefTrace != null)
			{
				ScalarPointDescription described = new ScalarPointDescription(
						ClassName(),
						new int[] { _cursor1, _cursor2 });

				PrimaryTrace.Waveform.AddPointDescription(
					new PointDescription(
						PrimaryTrace.Waveform,
						PrimaryTrace.BlockNr,
            offset1,
						2,
						Solrilor.Graph.Drawing.PointMarker.Cross, described));

				RefTrace.Waveform.AddPointDescription(
					new PointDescription(
						RefTrace.Waveform,
						RefTrace.BlockNr,
            offset2,
						2,
						PointMarker.Cross,
						described));
			}

			return Result;
		}
  }
}
