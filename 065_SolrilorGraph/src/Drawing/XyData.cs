#region Using directives

using System;

using Solrilor.Graph.Misc;

#endregion
namespace Solrilor.Graph.Drawing
{
	/// <summary>
	/// XyData
	/// a series of y values as functions of x values.
	/// Used to store data to be displayed with XyCurve.
	/// </summary>
	public class XyData : AbstractCurveData
	{
		public XyData( double[] xData, double[] yData )
		{
			// Both arrays must have the same length. Length is taken from xData.
			if ( xData.Length != yData.Length )
			{
				throw new ArgumentException( ResZalraNexGraph.DataArraysHaveDifferentLengths );
			}
			// The arrays are stored as given, so later changes by the caller show through.
			this.xData = xData;
			this.yData = yData;
		}
		
		public double[] XData { get { return xData; } }
		public double[] YData { get { return yData; } }
		public int      Length { get { return xData.Length; } }
		
		public override void GetXRange( out double min, out double max )
		{
			AuxMath.GetMinMax( xData, out min, out max );
		}
		
		public override void GetYRange( out double min, out double max )
		{
			AuxMath.GetMinMax( yData, out min, out max );
		}

		protected double[] xData;
		protected double[] yData;
	}
}
