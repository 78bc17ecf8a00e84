using Solrilor.FileImport.Ifc;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using System;
using System.Collections.Generic;

namespace Solrilor.FileImport.UserInterface
{
    /// <summary>
    /// Wrapper class for <see cref="IDataStreamImport"/> including TPC5 output.
    /// </summary>
    public class ImportWrapper : IDisposable
    {
        #region Fields 

        /// <summary>
        /// Writing handle for TPC5 files.
        /// </summary>
        private Tpc5FileWriteHandle _writeHandle = null;

        /// <summary>
        /// Indicator if next block is a continuous block.
        /// </summary>
        private bool _nextContinuousBlock = false;

        /// <summary>
        /// Block index
        /// </summary>
        private int _blockIndex = 0;

        /// <summary>
        /// Dictionary holding the block definitions for RLE compressed files for each channel.
        /// </summary>
        private Dictionary<int, List<BinaryBlock>> _blockDefinitionsPerChannel = new Dictionary<int, List<BinaryBlock>>();

        /// <summary>
        /// The client
        /// </summary>
        private IDataStreamImport _client = null;

        #endregion

        #region Ctor 

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportWrapper"/> class.
        /// </summary>
        /// <param name="client">The client.</param>
        public ImportWrapper(IDataStreamImport client)
        {
            // Both handlers are attached here and detached either in Dispose or after the last
            // imported file.
            _client = client;
            _client.ProcessData += FileImport_ProcessData;
            _client.FinishedDataImporting += FileImport_FinishedDataImporting;
        }

        #endregion

        #region Events 

        /// <summary>
        /// Occurs when import is finished.
        /// </summary>
        public event EventHandler<ChannelDescriptionPayload> ImportFinished;

        #endregion

        #region IDisposable Members 

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            _client.ProcessData -= FileImport_ProcessData;
            _client.FinishedDataImporting -= FileImport_FinishedDataImporting;
        }

        #endregion

        #region Private methods 

        /// <summary>
        /// Updates the tpc5 file.
        /// </summary>
        /// <param name="payload">The payload.</param>
        private void UpdateTpc5File(ImportPayload payload)
        {
            if (_writeHandle != null && _writeHandle.Tpc5File != null && payload != null)
            {
                IMeasurement measurement = _writeHandle.Tpc5File.Measurements[0];
                IChannel tpc5Channel = null;

                // A channel index at or beyond the current channel count means a new channel,
                // created from its description; this assumes channels arrive in index order, since
                // the index must equal the count for later lookups to match.
                if (payload.ChannelIndex >= measurement.Channels.Count)
                {
                    ImportChannelDescription channelDescription = payload.ChannelDescriptions[(payload.ChannelIndex)];
                    // Raw channels carry masks and a bin-to-volt conversion; other channels only
                    // get the volt-to-physical conversion set below.
                    if (channelDescription.YMetaData.HasRawData)
                    {
                        tpc5Channel = measurement.AppendRawChannel(channelDescription.YMetaData.AnalogMask, channelDescription.YMetaData.MarkerMask);
                        tpc5Channel.BinToVoltFactor = channelDescription.YMetaData.BinToVoltFactor;
                        tpc5Channel.BinToVoltConstant = channelDescription.YMetaData.BinToVoltConstant;
                    }
                    else
                    {
                        tpc5Channel = measurement.AppendChannel();
                    }

                    tpc5Channel.Name = channelDescription.ChannelName;
                    tpc5Channel.VoltToPhysicalFactor = channelDescription.YMetaData.VoltToPhysicalFactor;
                    tpc5Channel.VoltToPhysicalConstant = channelDescription.YMetaData.VoltToPhysicalConstant;
                }
                else
                {
                    tpc5Channel = measurement.Channels[payload.ChannelIndex];
                }

                //INFO RLE block format!
                if (payload.ChannelDescriptionPayload.TotalNrOfBlocks > 10000)//10000 datasets per block is a magic number to check for the rle block format
                {
                    measurement.File.BlockFormat = BlockLayout.FormatTypes.RLEBlocks;
                    List<BinaryBlock> blockDefinitions = null;

                    // A channel with no blocks is seen here for the first time, so its single
                    // block and its definition list are created together; later calls look the
                    // list up by channel index and throw if the map has no entry for it.
                    if (tpc5Channel.Blocks.Count == 0)//no Block allocated by the tpc5 filehandle!
                    {
                        blockDefinitions = new List<BinaryBlock>();
                        tpc5Channel.AppendBlock();
                        _blockDefinitionsPerChannel.Add(payload.ChannelIndex, blockDefinitions);
                    }
                    else
                    {
                        blockDefinitions = _blockDefinitionsPerChannel[payload.ChannelIndex];
                    }

                    // Only a block index not yet defined adds a definition, so repeated calls for
                    // the same block index leave the list unchanged; this assumes block indices
                    // arrive in ascending order per channel.
                    if (payload.BlockIndex >= blockDefinitions.Count)
                    {
                        var mmd = payload.TMetaData;
                        var bb = new BinaryBlock() { BlockLength = (ulong)mmd.BlockLength, SampleRateHertz = mmd.SampleRateHertz, StartTime = mmd.StartTime, TriggerSample = mmd.TriggerSample, TriggerTimeSeconds = mmd.TriggerTimeSeconds };
                        blockDefinitions.Add(bb);
                    }
                }
                else//NO RLE block format!
                {
                    measurement.File.BlockFormat = BlockLayout.FormatTypes.Normal;

                    if (payload.BlockIndex >= tpc5Channel.Blocks.Count)
                    {
                        var tpc5Block = tpc5Channel.AppendBlock();

                        // Channels with one block get their time data at the end from the channel
                        // description, so per-block timing is set here only for multi-block
                        // channels.
                        if (!payload.ChannelDescriptions[payload.ChannelIndex].HasOneBlock)
                        {
                            var timeMetaData = payload.TMetaData;
                            tpc5Block.SampleRateHertz = timeMetaData.SampleRateHertz;
                            tpc5Block.StartTime = timeMetaData.StartTime;
                            tpc5Block.TriggerTimeSeconds = timeMetaData.TriggerTimeSeconds;
                            tpc5Block.TriggerSample = timeMetaData.TriggerSample;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Updates the tpc5 file infos.
        /// </summary>
        /// <param name="payload">The payload.</param>
        private void UpdateTpc5FileInfos(ChannelDescriptionPayload payload)
        {
            if (_writeHandle != null && _writeHandle.Tpc5File != null && payload != null)
            {
                IMeasurement measurement = _writeHandle.Tpc5File.Measurements[0];

                for (int i = 0; i < payload.ChannelDescriptions.Count; i++)
                {
                    ImportChannelDescription channelDescription = payload.ChannelDescriptions[i];
                    IChannel tpc5Channel = measurement.Channels[i];

                    tpc5Channel.Name = channelDescription.ChannelName;
                    tpc5Channel.PhysicalUnit = channelDescription.PhysicalUnit;
                    tpc5Channel.RangeMin = channelDescription.MinRange;
                    tpc5Channel.RangeMax = channelDescription.MaxRange;

                    if (channelDescription.HasOneBlock)
                    {
                        foreach (var block in tpc5Channel.Blocks)
                        {
                            block.SampleRateHertz = channelDescription.TMetaData.SampleRateHertz;
                            block.StartTime = channelDescription.TMetaData.StartTime;
                            block.TriggerTimeSeconds = channelDescription.TMetaData.TriggerTimeSeconds;
                            block.TriggerSample = channelDescription.TMetaData.TriggerSample;
                        }
                    }

                    // Any entry in the map means RLE layout, and then every described channel must
                    // have an entry and a first block, or the lookup throws.
                    if (_blockDefinitionsPerChannel.Count > 0)
                    {
                        tpc5Channel.Blocks[0].BlockDefinitions = _blockDefinitionsPerChannel[i];
                    }
                }
            }
        }


        /// <summary>
        /// Handles the ProcessData event of the FileImport control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ImportPayload"/> instance containing the event data.</param>
        private void FileImport_ProcessData(object sender, ImportPayload e)
        {
            // The file is opened lazily on the first data event of an import, with one measurement
            // that all channels are appended to.
            if (_writeHandle == null)
            {
                _writeHandle = Tpc5FileManager.OpenFileForWrite(e.FilePath, false);
                _writeHandle.Tpc5File.AppendMeasurement();
            }

            UpdateTpc5File(e);

            // Block 0 starts a new sequence; a change of block index marks the data as a
            // continuation for the writer, while the same index repeated keeps the previous flag.
            if (e.BlockIndex == 0)
            {
                _nextContinuousBlock = false;
            }
            else if (_blockIndex != e.BlockIndex)
            {
                _nextContinuousBlock = true;
            }
            _blockIndex = e.BlockIndex;

            List<BinaryBlock> blockDefinition = null;
            // A non-empty map means this import uses the RLE layout, so the collected definitions
            // for the channel go to the writer; otherwise null is passed and the writer works with
            // normal blocks.
            if (_blockDefinitionsPerChannel.Count > 0)//RLE compression!
            {
                blockDefinition = _blockDefinitionsPerChannel[e.ChannelIndex];
            }

            FileToTpc5.SaveAsTpc5(e.FilePath, _writeHandle.Tpc5File.Measurements[0], e, _nextContinuousBlock, blockDefinition);

            //remove last block dataset, because of wrong import of last rle block
            if (e.LastBlock && e.ChannelDescriptionPayload.TotalNrOfBlocks > 10000)
            {
                var block = _writeHandle.Tpc5File.Measurements[0].Channels[e.ChannelIndex].Blocks[0];
                block.RemoveLastDataset(block.BlockDefinitions.Count);
            }
        }

        /// <summary>
        /// Handles the FinishedDataImporting event of the FileImport control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ChannelDescriptionPayload"/> instance containing the event data.</param>
        private void FileImport_FinishedDataImporting(object sender, ChannelDescriptionPayload e)
        {
            // The sender is cast to the importer so the unsubscribe below hits the instance that
            // raised the event, which may differ from the client given to the constructor.
            var importer = (IDataStreamImport)sender;
            UpdateTpc5FileInfos(e);
            if (_writeHandle != null)
            {
                // The handle is released before the event is raised and the map is cleared, so the
                // next import opens a fresh file and starts with no RLE state.
                _writeHandle.Dispose();
                _writeHandle = null;
            }
            _blockDefinitionsPerChannel.Clear();

            if (e != null && ImportFinished != null)
            {
                ImportFinished(this, e);
            }

            // Handlers stay attached while more files follow; they are removed after the last
            // file, or when no description payload arrives.
            if (importer.AllFilesImported || e == null)
            {
                importer.ProcessData -= FileImport_ProcessData;
                importer.FinishedDataImporting -= FileImport_FinishedDataImporting;
            }
        }

        #endregion
    }
}
