using System.Collections.Generic;
using System.IO;

namespace Solrilor.FileExport.Ifc
{
   /// <summary>
   /// Helpers shared by the export plug-ins.
   /// </summary>
   public static class ExportUtils
   {
      /// <summary>
      /// The name part of the files written for channels (the first of them named by the
      /// channel): its name with '.' and characters a file name can't hold replaced by '_', so
      /// "0.A1" gives "0_A1".
      /// </summary>
      public static string GetFilename(IChannel channel, List<IChannel> channels)
      {
         var chars = channel.Name.ToCharArray();
         var invalid = new List<char>(Path.GetInvalidFileNameChars()) { '.', '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
         for (int i = 0; i < chars.Length; i++)
         {
            if (invalid.Contains(chars[i]))
            {
               chars[i] = '_';
            }
         }
         return new string(chars);
      }
   }
}
