/*
 * Computes a velocity in m/s from the primary trace and a Sensor Distance parameter in metres,
 * default 1, through ScalarFormulas, then marks both cursor positions on the waveform with square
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
    /// Calculates the velocity
    /// </summary>
    public class Velocity : ScalarFunction
	{
		public Velocity()
			: base(SFuncID.Velocity, "Velocity","Vel({0})", "m/s",
				   new SFuncParam[] { new ScalarFunctionParameter_Double("Sensor Distance", "m",1) })
		{
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new Velocity();
		}

		public override ScalarFunctionResult Calculate()
		{
			this.Result = ScalarFormulas.Velocity(this.PrimaryTrace, (double)base.Parameters[0].Value);
			ScalarPointDescription pdMin = new ScalarPointDescription(
				ClassName(1),
				new int[] { _cursor1, _cursor2 });
			// Markers sit at Cursor1 and Cursor2 rather than at points found in the data;
			// ClassName(1) and ClassName(2) keep the two apart, and both carry the cursor pair.
			this.PrimaryTrace.Waveform.AddPointDescription(
				new PointDescription(this.PrimaryTrace.Waveform,
				this.PrimaryTrace.BlockNr, Cursor1,
				2f,
				PointMarker.Square,pdMin));

			ScalarPointDescription pdMax = new ScalarPointDescription(
				ClassName(2),
				new int[] { _cursor1, _cursor2 });
			this.PrimaryTrace.Waveform.AddPointDescription(
				new PointDescription(this.PrimaryTrace.Waveform,
				this.PrimaryTrace.BlockNr, Cursor2,
				2f,
				PointMarker.Square, pdMax));
			
			return this.Result;
		}
	}
    
}
