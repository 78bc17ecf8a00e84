/*
 * Carries one HorizontalBand as the payload of an event, so that handlers can read the band from
 * the HorizontalBand property.
 */
using System;

namespace Solrilor.Plots
{
    /// <summary>
    /// Event arguments carrying a horizontal band.
    /// </summary>
    public class HorizontalBandArgs : EventArgs
    {
        /// <summary>
        /// Set once in the constructor and never changed afterwards.
        /// </summary>
        private HorizontalBand _HorizontalBand;

        public HorizontalBand HorizontalBand
        {
            get { return _HorizontalBand; }
        }

        public HorizontalBandArgs(HorizontalBand band)
        {
            _HorizontalBand = band;
        }
    }
}
