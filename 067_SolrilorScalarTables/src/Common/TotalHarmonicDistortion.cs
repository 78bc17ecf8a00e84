/*
 * Computes the total harmonic distortion of the primary trace in percent through ScalarFormulas
 * and, when period information comes back, marks the analysed span on the waveform with two square
 * markers.
 */
using Solrilor;
using Solrilor.Mathematic;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.ScalarTables.Common;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.Utils;
using Solrilor.Utils.GDI;
using Solrilor.MeasurementMetaData;
using Solrilor.Graph.Drawing;
using Solrilor.Plots;
using Solrilor.DataSources;
using Solrilor.SignalProcessing.Solrilor;
using Solrilor.Help;

namespace Solrilor.ScalarTables.Common
{
	/// <summary>
	/// Calculates the total harmonic distortion
	/// </summary>
	public class TotalHarmonicDistortion : ScalarFunction
	{
		#region definitions

		private const int MAXIMUM_HARMONICS = 50;

		#endregion

		public TotalHarmonicDistortion()
			: base(SFuncID.Total_Harmonic_Distortion, "Total Harmonic Distortion", "THD({0})", "%")
		{
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new TotalHarmonicDistortion();
		}

		public override ScalarFunctionResult Calculate()
		{
			PeriodicData data;
			Result = ScalarFormulas.TotalHarmonicDistortion(PrimaryTrace, out data);
			// Without period info the result is returned with no markers.
			if (data.Info != null)
			{
				ScalarPointDescription pd = new ScalarPointDescription(
					ClassName(1),
					new int[] { _cursor1, _cursor2 });
				PrimaryTrace.Waveform.AddPointDescription(
					new PointDescription(PrimaryTrace.Waveform,
					PrimaryTrace.BlockNr, PrimaryTrace.OffsetToOriginal + data.Info.StartOfFirstPeriod,
					2f,
					PointMarker.Square, pd));

				pd = new ScalarPointDescription(
					ClassName(2),
					new int[] { _cursor1, _cursor2 });
				PrimaryTrace.Waveform.AddPointDescription(
					new PointDescription(PrimaryTrace.Waveform,
					PrimaryTrace.BlockNr, PrimaryTrace.OffsetToOriginal + data.Info.EndOfLastPeriod,
					2f,
					PointMarker.Square, pd));
			}

			return Result;
		}
	}
}
