/*
 * Imports a Krenz recording into the shared import pipeline. A first pass sums the sample counts
 * of every block in every channel to get the progress total. A second pass walks each channel and
 * block, reads samples in chunks and sends each chunk on through RaiseProcessDataChangeEvent. Each
 * channel gets one ImportChannelDescription, which is added to the caller's list before its data
 * is sent. Cancellation is checked after each chunk.
 */
using Solrilor.FileImport.Ifc;
using Solrilor.Krenz;
using Solrilor.MeasurementMetaData;
using Solrilor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrilor.FileImport.Krenz
{
    public class FileImportKrenz : AbstractFileImport
    {
        /// <summary>
        /// Registers the display name and the two accepted extensions with the base class.
        /// </summary>
        public FileImportKrenz()
            : base("Krenz (*.IXC)", "ixc", "tpc5")
        {
        }

        public override void ImportData(string importFile, List<ImportChannelDescription> channels, IWorker worker)
        {
            KrenzFileReader krenzFile = null;
            krenzFile = new KrenzFileReader(importFile);

            StartWatch();

            // Summed before any data is read, so progress is reported as a share of all samples
            // across all channels.
            ulong totalCount = 0;
            for (int channelNr = 0; channelNr < krenzFile.Channels.Count; channelNr++)
            {
                KrenzChannel channel = krenzFile.Channels[channelNr];
                foreach (KrenzBlock block in channel.Blocks)
                    totalCount += (ulong)block.BlockLength;
            }

            ulong currentCount = 0;
            // min and max are set by every ReadData call for the chunk it reads.
            double min = 0;
            double max = 0;
            for (int channelNr = 0; channelNr < krenzFile.Channels.Count; channelNr++)
            {
                KrenzChannel channel = krenzFile.Channels[channelNr];
                ImportChannelDescription importChannel = new ImportChannelDescription();
                importChannel.ChannelName = channel.Name;
                importChannel.YMetaData = new AmplitudeMetaData(importChannel.ChannelName);
                importChannel.YMetaData.PhysicalUnit = channel.PhysicalUnit;
                // The description is added before its chunks are sent, so every payload's channel
                // list already holds this channel.
                channels.Add(importChannel);

                for (int blockNr = 0; blockNr < channel.Blocks.Count; blockNr++)
                {
                    KrenzBlock block = channel.Blocks[blockNr];
                    DateTime date = block.StartTime;
                    double sampleRateHz = block.SampleRateHertz;
                    // One ImportChannelDescription is shared by all blocks of a channel, so each
                    // block overwrites TMetaData.
                    importChannel.TMetaData = new TimeMetaData(block.BlockLength, sampleRateHz, block.ReducedTriggerSample, 0, date);

                    long nextSampleToRead = 0;
                    long remainingSamples = block.BlockLength;
                    // A block of length zero sends no chunk.
                    while (nextSampleToRead < block.BlockLength)
                    {
                        const int maxReadLength = 1024 * 1024;
                        // For example, a 2,500,000-sample block is read as 1,048,576, 1,048,576
                        // and then 402,848 samples, so the int cast below always fits.
                        long readLength = Math.Min(remainingSamples, maxReadLength);

                        double[] data = krenzFile.ReadData(channelNr, blockNr, nextSampleToRead, (int)readLength, out min, out max);
                        nextSampleToRead += readLength;
                        remainingSamples -= readLength;

                        // The range only ever widens, starting from the values the new description
                        // holds.
                        if (importChannel.MinRange > min)
                            importChannel.MinRange = min;
                        if (importChannel.MaxRange < max)
                            importChannel.MaxRange = max;

                        currentCount += (ulong)readLength;
                        ReportProgress(worker, totalCount, currentCount);
                        RaiseProcessDataChangeEvent(new ImportPayload(GetConvertingFilePath(), channels,
                            channelNr, blockNr, data, worker));
                        // Cancellation is signalled by throwing, after the current chunk has
                        // already been reported and sent.
                        if (worker.IsCancellationRequested == true)
                            throw new ArgumentException("Canceled");
                    }
                }
            }
        }

    }
}
