/*
 * Wraps one pair of x and y arrays as the single data block of an XY curve.
 */
#region Using directives

using System.Drawing;
using System.Collections.Generic;

using Solrilor.Graph;
using Solrilor.Graph.Misc;

#endregion

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// XyCurve
    /// eine Kurve aus y-Werten als Funktion von x-Werten.
    /// </summary>
    public class XyCurve : AbstractXyCurve
    {
		public XyCurve( double[] xData, double[] yData )
			 : base()
		{
			// XyData throws an ArgumentException when the two arrays differ in length.
			xydata = new XyData( xData, yData );
		}
		
		public XyCurve( Color color, string name, double[] xData, double[] yData )
			 : base()
		{
			xydata = new XyData( xData, yData );
			Color  = color;
			Name   = name;
		}

       	protected override List<XyData> OnGetData()
        {
        	// A new one-element list is built on each call, and it always holds the same XyData
        	// instance.
        	List<XyData> dataSet = new List<XyData>();
        	dataSet.Add( xydata );
			return dataSet;
        }            
        
        #region private data
        
        private XyData xydata;
        #endregion
    }
}
