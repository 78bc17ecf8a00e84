/*
 * Carries one piece of imported channel data to ProcessData handlers, together with the file path,
 * the full channel description list, the channel and block indexes, and the time data. There are
 * two shapes: scaled doubles for a single block whose time data comes from the channel
 * description, or raw integers for one of several blocks that carries its own time data.
 */
using Solrilor.MeasurementMetaData;
using Solrilor.Utils;
using System;
using System.Collections.Generic;

namespace Solrilor.FileImport.Ifc
{
   public class ImportPayload : EventArgs
   {
      private string _filePath;
      private double[] _scaledData;
      private int[] _rawData;
      private TimeMetaData _tMetaData;
      private ImportChannelDescriptionPayload _channelDescriptionPayload;
      private bool _lastBlock;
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
         // Builds the description payload from the path and the list, so both constructors expose
         // ChannelDescriptionPayload.
         _channelDescriptionPayload = new ImportChannelDescriptionPayload(filePath, channelDesc);
         // channelIndex must be a valid index into channelDesc, or the list indexer throws.
         _tMetaData = channelDesc[channelIndex].TMetaData;
         // This shape always counts as the last block, and RawData stays null.
         _lastBlock = true;
      }

      /// <summary>
      /// A chunk of raw data of block blockIndex out of nrOfBlocks blocks of the channel, with the
      /// block's own time data.
      /// </summary>
      public ImportPayload(ImportChannelDescriptionPayload channelDescriptionPayload, int channelIndex, int blockIndex, TimeMetaData tMetaData, int[] rawData, int nrOfBlocks, IWorker worker)
      {
         _channelDescriptionPayload = channelDescriptionPayload;
         // Path and list are taken from the passed payload, so they stay consistent with it.
         _filePath = channelDescriptionPayload.Filepath;
         _channelDescriptionList = channelDescriptionPayload.ChannelDescriptions;
         _channelIndex = channelIndex;
         _blockIndex = blockIndex;
         _tMetaData = tMetaData;
         _rawData = rawData;
         // Example: nrOfBlocks 4 marks only blockIndex 3 as last; with nrOfBlocks 0 no
         // non-negative index is last.
         _lastBlock = blockIndex == nrOfBlocks - 1;
         _worker = worker;
      }

      public ImportChannelDescriptionPayload ChannelDescriptionPayload
      {
         get
         {
            return _channelDescriptionPayload;
         }
      }

      /// <summary>
      /// Time data of the block; the first constructor takes it from the channel description.
      /// </summary>
      public TimeMetaData TMetaData
      {
         get
         {
            return _tMetaData;
         }
      }

      public bool LastBlock
      {
         get
         {
            return _lastBlock;
         }
      }

      /// <summary>
      /// Raw values, or null when the payload carries scaled data.
      /// </summary>
      public int[] RawData
      {
         get
         {
            return _rawData;
         }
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

      /// <summary>
      /// Null when the raw-data constructor was used.
      /// </summary>
      public double[] ScaledData
      {
         get
         {
            return _scaledData;
         }
      }


   }
}
