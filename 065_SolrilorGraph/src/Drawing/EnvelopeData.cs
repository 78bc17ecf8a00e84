/*
 * Holds a series of x values with a minimum and a maximum y for each x, and can reduce itself to a
 * coarser envelope for drawing. GetEnvelope groups neighbouring samples by their screen distance
 * and keeps each group's extreme values. Clone returns a copy that has its own arrays.
 */
#region Using directives

using System;
using System.Collections.Generic;

#endregion
namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// EnvelopeData
    /// a series of minimum and maximum y values as functions of x values.
    /// Used to store data to be displayed with XtCurve.
    /// </summary>
    public class EnvelopeData : AbstractTimeData
    {
		public EnvelopeData( double[] xData, double[] yMin, double[] yMax )
			: base( xData )
		{
			// All three arrays must have the same length, and they are kept by reference, not
			// copied.
			if ( xData.Length != yMin.Length || yMin.Length != yMax.Length )
			{
				throw new ArgumentException( ResZalraNexGraph.DataArraysHaveDifferentLengths );
			}
			this.yMin = yMin;
			this.yMax = yMax;
			leftBorder  = true;
			rightBorder = true;
		}
		
		public EnvelopeData( double x0, double dx, double[] yMin, double[] yMax )
			: base( x0, dx, yMin.Length )
		{
			if ( yMin.Length != yMax.Length )
			{
				throw new ArgumentException( ResZalraNexGraph.DataArraysHaveDifferentLengths );
			}
			this.yMin = yMin;
			this.yMax = yMax;
			leftBorder  = true;
			rightBorder = true;
		}
		
		public double[] YMin { get { return yMin; } }
		public double[] YMax { get { return yMax; } }
		
		public bool LeftBorder 
		{ 
			get { return leftBorder; }
			set { leftBorder = value; }
		}
		
		public bool RightBorder
		{ 
			get { return rightBorder; }
			set { rightBorder = value; }
		}

		public override EnvelopeData GetEnvelope( int start, int end, double[] xScrn, double dxMax )
		{
			List<double> xRes    = new List<double>();
			List<double> yResMin = new List<double>();
			List<double> yResMax = new List<double>();
			int s = start;
			// Each pass starts a group at s and takes indices while their screen x stays within
			// dxMax of the group's first. With xScrn 0, 0.3, 0.6, 1.2 and a dxMax of 0.5, the
			// groups are {0,1}, {2} and {3}. dxMax must not be negative, or the first index is
			// never taken and s does not advance.
			while ( s <= end )
			{
				double xe = xData[s];
				double xs = xScrn[s];
				double ys = Double.PositiveInfinity;
				double ye = Double.NegativeInfinity;
				for ( ; s <= end && xScrn[s] - xs <= dxMax; s++ )
				{
					double myMin = yMin[s];
					double myMax = yMax[s];
					if ( myMin == myMin && myMax == myMax )// test for NaN
					{
						if ( myMin < ys )
						{
							ys = myMin;
						}
						if ( myMax > ye )
						{
							ye = myMax;
						}
					}
				}
				xRes.Add( xe );
				// A group whose values are all NaN leaves ys at +infinity, above ye, so it gets
				// NaN for both bounds.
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
			double min1;
			double max1;
			// The lower bound comes only from yMin and the upper bound only from yMax.
			AuxMath.GetMinMax( yMin, out min, out max1 );
			AuxMath.GetMinMax( yMax, out min1, out max );
		}
		
		/// <see cref="AbstractTimeData.Clone()"/>
		public override AbstractTimeData Clone()
		{
			double[] xData = new double[Length];
			double[] min = new double[Length];
			double[] max = new double[Length];
			for ( int i = 0; i < xData.Length; i++ )
			{
				xData[i] = XData[i];
				min[i]   = YMin[i];
				max[i]   = YMax[i];
			}
			EnvelopeData d = new EnvelopeData( xData, min, max );
			d.ShiftOffset = ShiftOffset;
			d.Tag = Tag;
			d.LeftBorder   = LeftBorder;
			d.RightBorder  = RightBorder;
			
			return d;
		}
		

        protected bool leftBorder;
        protected bool rightBorder;
		protected double[] yMin;
		protected double[] yMax;
    }
}
