/*
 * Registers a WAV importer with the shared import base, passing the file description, the source
 * extension and the conversion extension, and forwards every import request to a single ParseWave
 * created with this importer as its event target.
 */
using System.Collections.Generic;

using Solrilor.FileImport.Ifc;
using Solrilor.FileExport.Ifc;
using Solrilor.Utils;

namespace Solrilor.FileImport.Wave
{
    public class FileImportWave: AbstractFileImport
    {
        public const string FileDescription = "Audio (*.wav)";

        public const string FileConvertExtension = "tpc5";

        private ParseWave _parser;

        public FileImportWave()
            : base("Audio (*.wav)", "wav", "tpc5")
        {
            _parser = new ParseWave(this);
        }

        /// <summary>
        /// Channel descriptions are built from the file's own format into the channels list.
        /// </summary>
        public override void ImportData(string importFile, List<ImportChannelDescription> channels, IWorker worker)
        {
            _parser.Parse(importFile, channels, worker);
        }
    }
}
