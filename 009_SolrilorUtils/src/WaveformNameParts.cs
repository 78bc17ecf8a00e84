namespace Solrilor.Utils
{
    /// <summary>
    /// Parts of a waveform's legend text, see StringUtils.ParseWaveformName. BNC and File keep
    /// their parentheses, e.g. "(A1)" and "(run.tpc5[0,1])"; parts not in the text are null.
    /// </summary>
    public class WaveformNameParts
    {
        public WaveformNameParts(string name, string bnc, string file)
        {
            Name = name;
            BNC = bnc;
            File = file;
        }

        /// <summary>The channel name; empty when the text names only a file channel.</summary>
        public string Name { get; private set; }

        /// <summary>The input the channel is recorded at, in parentheses.</summary>
        public string BNC { get; private set; }

        /// <summary>The file with [measurement,channel] index, in parentheses.</summary>
        public string File { get; private set; }

        /// <summary>The formula the text is wrapped in, as in "Formula(text)".</summary>
        public string FormulaName { get; internal set; }
    }
}
