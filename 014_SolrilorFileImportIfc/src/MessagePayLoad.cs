/*
 * Event arguments for the import loop: FileDescription names a file for NextFile, and
 * ChannelDescriptionPayload pairs the output file with the channel descriptions that the importer
 * filled in, for FinishedDataImporting.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.FileImport.Ifc
{
   public class FileDescription : EventArgs
   {
      private string _filepath;

      public FileDescription(string filepath)
      {
         _filepath = filepath;
      }

      public string FilePath
      {
         get
         {
            return _filepath;
         }
      }
   }

   public class ChannelDescriptionPayload : EventArgs
   {
      private FileDescription _description;
      private List<ImportChannelDescription> _ImportDesc;

      public ChannelDescriptionPayload(FileDescription description,  List<ImportChannelDescription> ChannelDesc)
      {
         _description = description;
         _ImportDesc = ChannelDesc;
      }

      public FileDescription Description
      {
         get
         {
            return _description;
         }
      }

      /// <summary>
      /// The same list instance the importer filled in, not a copy.
      /// </summary>
      public List<ImportChannelDescription> ChannelDescriptions
      {
         get
         {
            return _ImportDesc;
         }
      }
   }
}
