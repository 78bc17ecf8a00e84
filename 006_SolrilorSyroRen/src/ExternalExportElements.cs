/*
 * Gives the export dialogs the last chosen export type and the per-key settings stored in
 * ApplicationSettings.AppzSettings, plus the export formats registered in FileExportFormats.List.
 */
using System.Collections.Generic;

using Solrilor.FileExport.Ifc;
using Solrilor.FileExport.UserInterface;

namespace Solrilor.SyroRen
{
    public class ExternalExportElements : IExternalExportElements
    {
        public string LastFileExportType
        {
            get { return ApplicationSettings.AppzSettings.LastFileExportType; }
            set { ApplicationSettings.AppzSettings.LastFileExportType = value; }
        }

        public IList<IFileExport> FileExportFormats
        {
            // Read from FileExportFormats.List on each access; nothing is cached here.
            get { return Solrilor.FileExport.UserInterface.FileExportFormats.List; }
        }

        public Dictionary<string, string> GetFileExportSettings(string key)
        {
            return ApplicationSettings.AppzSettings.GetFileExportSettings(key);
        }
    }
}
