using System.Collections.Generic;

namespace Solrilor.FileExport.Ifc
{
   /// <summary>
   /// What an export plug-in writes: groups of channels, plus progress and cancel.
   /// </summary>
   public interface ISaveJob
   {
      IList<IGroup> Groups { get; }
      /// <summary>
      /// count samples more were written to file; 0 starts the file.
      /// </summary>
      void ShowProgress(string file, int count);
      bool CheckPendingAbort();
   }
}
