using Solrilor.SignalProcessing;
using Solrilor.SignalProcessing.Waveform;

namespace Solrilor.FormulaEditor {
    /// <summary>
    /// This class contains additional information about the scaling of a waveform created by a builtin function
    /// </summary>
    public class WaveformFFTInfo {
        /// <summary>
        /// Creates a default object.
        /// </summary>
        public WaveformFFTInfo() { }
        /// <summary>
        /// Creates an object with the specified values.
        /// </summary>
        public WaveformFFTInfo(AmplitudeScaling scaling, bool isDBScaled) {
            AmplitudeScaling = scaling;
            IsDBScaled = isDBScaled;
        }

        /// <summary>
        /// Gets/sets the amplitude scaling
        /// </summary>
        public AmplitudeScaling AmplitudeScaling { get; set; }
        /// <summary>
        /// Gets/sets whether the amplitude is currently in dB
        /// </summary>
        public bool IsDBScaled { get; set; }
    }
}
