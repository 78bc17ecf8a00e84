using System.Collections.Generic;

namespace Solrilor.FileExport.Ifc
{
   /// <summary>
   /// What the export dialog needs from the program: the formats, the last one chosen and the
   /// stored settings of each.
   /// </summary>
   public interface IExternalExportElements
   {
      string LastFileExportType { get; set; }
      IList<IFileExport> FileExportFormats { get; }
      Dictionary<string, string> GetFileExportSettings(string key);
   }
}
