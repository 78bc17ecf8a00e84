#region

using Solrilor.FileImport.Ifc;
using Solrilor.Utils;
using System.Collections.Generic;

#endregion

namespace Solrilor.FileImport.Mp3
{
    /// <summary>
    /// MP3 import that decodes the file with NAudio and hands the audio to the wave importer, which
    /// writes the tpc5 recording format.
    /// </summary>
    public class FileImportMp3 : AbstractFileImport
    {
        public const string FileDescription = "Audio (*.mp3)";
        public const string FileConvertExtension = "tpc5";

        private ParseMp3 _parser;

        public FileImportMp3() : base(FileDescription, "mp3", FileConvertExtension)
        {
            _parser = new ParseMp3(this);
        }

        /// <summary>
        /// Importiert Daten im MP3-Format
        /// </summary>
        public override void ImportData(string importFile, List<ImportChannelDescription> channels, IWorker worker)
        {
            // The parser fills the channel list from the decoded stream.
            _parser.Parse(importFile, channels, worker);
        }
    }
}
