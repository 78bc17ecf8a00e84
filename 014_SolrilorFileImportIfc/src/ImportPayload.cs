using Solrilor.Utils;
using System;
using System.Collections.Generic;

namespace Solrilor.FileImport.Ifc
{
   /// <summary>
   /// Data for one block of one channel, sent through ProcessData. The list and the array are
   /// stored as passed, not copied.
   /// </summary>
   public class ImportPayload : EventArgs
   {
      private string _filePath;
      private double[] _scaledData;
      private int _channelIndex;
      private int _blockIndex;
      public IWorker _worker;
      private List<ImportChannelDescription> _channelDescriptionList;

      public ImportPayload( string filePath, List<ImportChannelDescription> channelDesc , int channelIndex, int blockIndex,double[] scaledData, IWorker worker)
      {
         _filePath = filePath;
         _channelDescriptionList = channelDesc;
         _channelIndex = channelIndex;
         _blockIndex = blockIndex;
         _scaledData = scaledData;
         _worker = worker;
      }

      public string FilePath
      {
         get
         {
            return _filePath;
         }
      }
      public List<ImportChannelDescription> ChannelDescriptions
      {
         get
         {
            return _channelDescriptionList;
         }
      }
      public int ChannelIndex
      {
         get
         {
            return _channelIndex;
         }
      }

      public int BlockIndex
      {
         get
         {
            return _blockIndex;
         }
      }

      public double[] ScaledData
      {
         get
         {
            return _scaledData;
         }
      }


   }
}
