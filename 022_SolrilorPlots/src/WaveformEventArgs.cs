/*
 * Carries a display and a waveform together to event handlers, both fixed at construction and
 * read-only afterwards.
 */
namespace Solrilor.Plots {
    public class WaveformEventArgs {

        public WaveformEventArgs(WaveformDisplay display, TpcWaveformBase wfm) {
            Display = display;
            Waveform = wfm;
        }

        public WaveformDisplay Display { get; }
        public TpcWaveformBase Waveform { get; }

    }
}
