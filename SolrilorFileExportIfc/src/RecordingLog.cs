using System;

namespace Solrilor.FileExport.Ifc
{
   /// <summary>
   /// A time-stamped line of a group's recording log.
   /// </summary>
   public class RecordingLogEntry
   {
      public RecordingLogEntry(DateTime time, string text)
      {
         Time = time;
         Text = text;
      }

      public DateTime Time { get; private set; }
      public string Text { get; private set; }
   }

   /// <summary>
   /// A named value of a group's recording log.
   /// </summary>
   public class RecordingLogAttribute
   {
      public RecordingLogAttribute(string name, string text)
      {
         Name = name;
         Text = text;
      }

      public string Name { get; private set; }
      public string Text { get; private set; }
   }
}
