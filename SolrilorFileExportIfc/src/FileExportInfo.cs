namespace Solrilor.FileExport.Ifc
{
   /// <summary>
   /// Key (the file extension, also the settings key) and display name of an export format.
   /// </summary>
   public struct FileExportInfo
   {
      public string Key;
      public string Name;
   }
}
