using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Utils;

namespace Solrilor.FileImport.Ifc
{
   /// <summary>
   /// AbstractFileImport sets Key to the file extension and Name to the description. Because this
   /// is a struct, Info hands out a copy, and changing it does not change the importer.
   /// </summary>
   public struct FileImportInfo
   {
      public string Key;
      public string Name;
   }

   /// <summary>
   /// IDataStreamImport contition to follow
   /// </summary>
   public interface IDataStreamImport
   {
      /// <summary>
      /// set true to indicate that all files have been imported
      /// </summary>
      bool AllFilesImported { get; }
      /// <summary>
      /// Set when a file fails; cleared when ImportData starts.
      /// </summary>
      bool HasError { get; }
      string ErrorMessage { get; }
      IReadOnlyCollection<string> ConvertedFiles { get; }
      event EventHandler<FileDescription> NextFile;
      /// <summary>
      /// Raised when imported data should be processed
      /// </summary>
      event EventHandler<ImportPayload> ProcessData;
      /// <summary>
      /// Raised after each file has been imported
      /// </summary>
      event EventHandler<ChannelDescriptionPayload> FinishedDataImporting;
      /// <summary>
      /// Raises NextFile before and FinishedDataImporting after each file, including files skipped
      /// after cancellation.
      /// </summary>
      void ImportData(string[] importFilePaths, IWorker worker);
      /// <summary>
      /// The result depends on FilePaths and CurrentImportFilepath, so it is only meaningful during
      /// or after ImportData.
      /// </summary>
      string GetConvertingFilePath();
      void RaiseProcessDataChangeEvent(ImportPayload payload);
      void RaiseFinishDataImportingEvent(ChannelDescriptionPayload payload);
   }

   /// <summary>
   /// IFileImport condition to follow
   /// </summary>
   public interface IFileImport : IDataStreamImport
   {
      FileImportInfo Info { get; }
      string FilePath { get; }
      string[] FilePaths { get; }
      string CurrentImportFilepath { get; }
      string FilenamePrefix { get; set; }
      string Directory { get; set; }
      /// <summary>
      /// Returns the same control until DeleteSpecialControl disposes it. DeleteSpecialControl
      /// keeps the control's directory and prefix.
      /// </summary>
      Control CreateSpecialControl();

      void InitControl();

      /// <summary>
      /// Called before import. Checks if the user input is enough to start the importing process.
      /// </summary>
      bool CheckOK();
      void DeleteSpecialControl();
      /// <summary>
      /// Clears the dictionary before filling it.
      /// </summary>
      void GetSettings(IDictionary<string, string> dict);
      void SetSettings(IDictionary<string, string> dict);
   }

   /// <summary>
   /// IImportControl condition that must be followed by a file import control
   /// </summary>
   public interface IImportControl<TControl> where TControl : Control
   {
      string Directory { get; set; }
      string FilenamePrefix { get; set; }

   }
}
