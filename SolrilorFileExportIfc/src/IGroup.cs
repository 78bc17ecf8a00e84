using System.Collections.Generic;

namespace Solrilor.FileExport.Ifc
{
   /// <summary>
   /// Channels of one origin (the recorder, or one measurement of a file), each with the blocks
   /// asked for; an empty list means every block.
   /// </summary>
   public interface IGroup
   {
      IDictionary<IChannel, List<BlockDescriptionJob>> Channels { get; }
   }
}
