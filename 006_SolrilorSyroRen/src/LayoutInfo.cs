/*
 * Serializable layout record pairing a window position and size with a waveform view description.
 */
using System;
using Solrilor.Plots;
using System.Windows.Forms;
using Solrilor.Utils;
using System.Drawing.Printing;

namespace Solrilor.SyroRen
{
    [Serializable]
    public class LayoutInfo
    {
        /// <summary>
        /// Created up front, so a new LayoutInfo returns null here only if null is assigned.
        /// </summary>
        WaveformViewDescription _WaveformViewDescription = new WaveformViewDescription();
        
        public LayoutInfo()
        {
        }

        public WindowPlacement PositionAndSize
        {
            get;
            set;
        }

        public WaveformViewDescription WaveformViewDescription
        {
            get { return _WaveformViewDescription; }
            set { _WaveformViewDescription = value; }
        }
    }
}
