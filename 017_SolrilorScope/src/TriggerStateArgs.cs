/*
 * Event data pairing a waveform with a trigger state, both fixed at construction and exposed
 * read-only.
 */
using Solrilor.Plots;
using System;

namespace Solrilor.Scope
{
    public class TriggerStateArgs : EventArgs
    {
        private TriggerState _TriggerState;
        public TriggerState TriggerState
        {
            get { return _TriggerState; }
        }

        private TpcWaveformBase _waveform;

        public TpcWaveformBase Waveform
        {
            get { return _waveform; }
        }

        public TriggerStateArgs(TpcWaveformBase wfm, TriggerState state)
        {
            _waveform = wfm;
            _TriggerState = state;
        }
    }
}
