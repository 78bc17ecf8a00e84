/*
 * Event data carrying two integer vertical positions, YBand and YRuler, fixed at construction and
 * exposed read-only to handlers.
 */
using System;

namespace Solrilor.Plots
{
    public class AxisPositionEventArgs : EventArgs
    {
        private int _yBand;
        public int YBand
        {
        	get { return _yBand; }
        }
    
    	private int _yRuler;
        public int YRuler
        {
        	get { return _yRuler; }
        }
        
        public AxisPositionEventArgs(int yBand, int yRuler)
        {
            _yBand = yBand;
            _yRuler = yRuler;
        }
    }
}
