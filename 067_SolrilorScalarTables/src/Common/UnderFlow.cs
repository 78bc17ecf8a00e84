/*
 * Scalar function that hands the primary trace to ScalarFormulas.UnderflowString and stores and
 * returns its result; it has an empty unit, takes no parameters and places no markers, unlike the
 * marker-placing functions beside it.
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
	/// Calculates the underflow as string
	/// </summary>
	public class UnderFlow : ScalarFunction
	{
		public UnderFlow()
			: base(SFuncID.UnderFlow, "UnderFlow", "UnderFlow({0})", "")
		{
		}

		public override AbstractScalarFunction<ExtScalarTraceData> Clone()
		{
			return new UnderFlow();
		}

		public override ScalarFunctionResult Calculate()
		{
			Result = ScalarFormulas.UnderflowString(PrimaryTrace);
			return Result;
		}
	}
}
