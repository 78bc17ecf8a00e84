namespace Solrilor.FileExport.Ifc
{
   /// <summary>
   /// What is known of a channel that comes from a file.
   /// </summary>
   public interface IFileChannelInfo
   {
   }
}
