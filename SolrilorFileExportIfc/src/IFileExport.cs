using System.Collections.Generic;
using System.Windows.Forms;

namespace Solrilor.FileExport.Ifc
{
   /// <summary>
   /// An export plug-in: the host shows its options control, keeps its settings per Info.Key and
   /// hands it the channels to write as a save job.
   /// </summary>
   public interface IFileExport
   {
      FileExportInfo Info { get; }
      string Directory { get; set; }
      string FilenamePrefix { get; set; }
      /// <summary>
      /// The file written for a single-file export: Directory, FilenamePrefix and Info.Key.
      /// </summary>
      string FilePath { get; }
      /// <summary>
      /// True when the format can only take raw (binary) channels.
      /// </summary>
      bool NeedsBinaryData { get; }
      Control CreateSpecialControl();
      void InitControl();
      bool CheckOK();
      void DeleteSpecialControl();
      void GetSettings(IDictionary<string, string> dict);
      void SetSettings(IDictionary<string, string> dict);
      bool CheckDataToSave(ISaveJob job, out string errorMessage);
      void SaveData(ISaveJob saveJob);
   }
}
