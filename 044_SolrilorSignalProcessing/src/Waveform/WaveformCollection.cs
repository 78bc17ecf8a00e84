/*
 * Wraps a private list of Waveform objects and has no public members.
 */
namespace Solrilor.SignalProcessing.Waveform
{
    using System.Collections.Generic;

    public class WaveformCollection
    {
        private readonly List<Waveform> _waveforms = new List<Waveform>();
    }
}
