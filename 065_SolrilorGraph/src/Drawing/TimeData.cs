/*
 * Holds y values over x values and offers a copied sub-range, a min/max envelope thinned by screen
 * distance, the y range and a deep copy.
 */
#region Using directives

using System;
using System.Collections.Generic;

#endregion
namespace Solrilor.Graph.Drawing
{
	
	/// <summary>
	/// TimeData
	/// a series of y values as functions of x values.
	/// Used to store data to be displayed with XtCurve.
	/// </summary>
	public class TimeData : AbstractTimeData
	{
		public TimeData( double[] xData, double[] yData )
			: base( xData )
		{
			// The arrays are stored by reference, and only their equal length is checked.
			if ( xData.Length != yData.Length )
			{
				throw new ArgumentException( ResZalraNexGraph.DataArraysHaveDifferentLengths );
			}
			this.yData = yData;
		}
		
		public TimeData( double x0, double dx, double[] yData )
			: base( x0, dx, yData.Length )
		{
			this.yData = yData;
		}
		
		public double[] YData
		{
			get { return yData; }
		}

		public TimeData GetRange( int start, int end )
		{
			// end is inclusive, so start 2 and end 4 copy the three points at indices 2, 3 and 4.
			int n = end - start + 1;
			double[] x = new double[n];
			double[] y = new double[n];
			for ( int i = 0; i < n; i++ )
			{
				x[i] = xData[start + i];
				y[i] = yData[start + i];
			}
			return new TimeData( x, y );
		}

		public override EnvelopeData GetEnvelope( int start, int end, double[] xScrn, double dxMax )
		{
			List<double> xRes    = new List<double>();
			List<double> yResMin = new List<double>();
			List<double> yResMax = new List<double>();
			int s = start;
			while ( s <= end )
			{
				double xe = xData[s];
				double xs = xScrn[s];
				double ys = Double.PositiveInfinity;
				double ye = Double.NegativeInfinity;
				// Collects the samples whose screen x lies within dxMax of the group's first into
				// one envelope point, placed at that first sample's x. NaN values are skipped, and
				// a group that holds only NaN gives NaN bounds.
				for ( ; s <= end && xScrn[s] - xs <= dxMax; s++ )
				{
					double value = yData[s];
					if ( value == value )  // test for NaN
					{
						if ( value < ys )
						{
							ys = value;
						}
						if ( value > ye )
						{
							ye = value;
						}
					}
				}
				xRes.Add( xe );
				if ( ys > ye )
				{
					yResMin.Add( Double.NaN );
					yResMax.Add( Double.NaN );
				}
				else
				{
					yResMin.Add( ys );
					yResMax.Add( ye );
				}
			}
			return new EnvelopeData( xRes.ToArray(), yResMin.ToArray(), yResMax.ToArray() );
		}
		
		public override void GetYRange( out double min, out double max )
		{
			AuxMath.GetMinMax( yData, out min, out max );
		}
		
		public override AbstractTimeData Clone()
		{
			// New arrays are filled element by element, so the copy shares no data array with this
			// instance, and ShiftOffset and Tag are carried over.
			double[] xData = new double[Length];
			double[] yData = new double[Length];
			for ( int i = 0; i < xData.Length; i++ )
			{
				xData[i] = XData[i];
				yData[i]   = YData[i];
			}
			TimeData d = new TimeData( xData, yData );
			d.ShiftOffset = ShiftOffset;
			d.Tag = Tag;
			
			return d;
		}
		
		#region private data

        protected double[] yData;

		#endregion
	}
}
