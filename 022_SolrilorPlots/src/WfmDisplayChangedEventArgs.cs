/*
 * Event data that hands the changed display to handlers; the display is fixed at construction and
 * exposed read-only.
 */
using System;

namespace Solrilor.Plots {
    public class WfmDisplayChangedEventArgs : EventArgs {

        private WaveformDisplay wfmDisplay;


        public WfmDisplayChangedEventArgs(WaveformDisplay wfmDisplay) {
            this.wfmDisplay = wfmDisplay;
        }

        public WaveformDisplay WfmDisplay {
            get { return wfmDisplay; }
        }
    }
}
