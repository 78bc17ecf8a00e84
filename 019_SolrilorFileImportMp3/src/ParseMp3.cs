/*
 * Decodes an MP3 file into a wave stream through NAudio's Mp3FileReader, with NLayer's managed
 * frame decompressor, then hands that stream to the wave parser, which fills the channel list.
 */
#region

using Solrilor.FileImport.Ifc;
using Solrilor.FileImport.Wave;
using Solrilor.Utils;
using System.Collections.Generic;
using NAudio.Wave;
#endregion

namespace Solrilor.FileImport.Mp3
{
    public class ParseMp3
    {
        /// <summary>
        /// Held only to be passed to each ParseWave created in Parse.
        /// </summary>
        private IFileImport _import;

        public ParseMp3(IFileImport import)
        {
            _import = import;
        }

        /// <summary>
        /// Parsen der Datei mittelsw Naudio
        /// </summary>
        public void Parse(string FilePath, List<ImportChannelDescription> channels, IWorker worker)
        {
            // read mp3 as wave stream
            WaveStream mp3WFR = new Mp3FileReader(FilePath, wf => new NLayer.NAudioSupport.Mp3FrameDecompressor(wf));

            // parse wave stream
            ParseWave parser = new ParseWave(_import);
            // The file path travels along with the already opened decoded stream.
            parser.Parse(FilePath, mp3WFR, channels, worker);
        }
    }
}
