/*
 * Sets up an importer for tpc files, with tpc5 as the conversion extension, and hands each file to
 * one shared TpcImport. StartImportingFiles resets the static TpcImport.FirstRun flag so that the
 * first channel of a new batch sets the time reference. ImportData then fills the caller's channel
 * list.
 */
using System.Collections.Generic;
using Solrilor.FileImport.Ifc;
using Solrilor.MeasurementMetaData;
using Solrilor.TpcFiles;
using Solrilor.Utils;

namespace Solrilor.FileImport.Tpc
{
	public class FileImportTpc : AbstractFileImport
	{
		public const string FileDescription = "TransAS2 (*.tpc)";
		public const string FileConvertExtension = "tpc5";
		private TpcImport _import;

		public FileImportTpc() : base(FileDescription, "tpc", FileConvertExtension)
		{
			_import = new TpcImport(this);
		}

		public override void StartImportingFiles(string[] importFilePaths, IWorker worker)
		{
			TpcImport.FirstRun = true;
		}

		public override void ImportData(string importFile, List<ImportChannelDescription> channels, IWorker worker)
		{
			// Channel descriptions are built from the file headers into the list passed in.
			_import.ReadTpcFile(importFile, channels, worker);
		}
	}
}
