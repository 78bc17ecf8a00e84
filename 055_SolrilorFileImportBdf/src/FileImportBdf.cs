/*
 * Reads a BDF file through the Tpc5 file manager and streams its samples to listeners of the
 * process-data event, channel by channel and block by block. For each channel it builds an import
 * description with amplitude metadata and appends it to the caller's list before emitting that
 * channel's blocks, so each payload carries the list as built so far. Raw data is read in chunks
 * of at most BufferSize, and progress is reported against the summed block lengths of all
 * channels. Cancellation is checked after each chunk and ends the import without an error.
 */
using System;
using System.Collections.Generic;
using Solrilor.FileImport.Ifc;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.MeasurementMetaData;
using Solrilor.Utils;

namespace Solrilor.FileImport.Bdf
{
    public class FileImportBdf : AbstractFileImport
    {
        public const string FileDescription = "Binary Data File (*.bdf)";
        public const string FileConvertExtension = "tpc5";
        /// <summary>
        /// Upper limit on the length passed to one GetRawData call.
        /// </summary>
        public const int BufferSize = 262144;

        public FileImportBdf()
            : base(FileDescription, "bdf", FileConvertExtension) { }



        public override void ImportData(string importFile, List<ImportChannelDescription> channels, IWorker worker)
        {
            try
            {
                using (var tpc5Handle = Tpc5FileManager.OpenFileForRead(importFile, false))
                {
                    StartWatch();
                    // Only the first measurement in the file is imported.
                    IMeasurement m = tpc5Handle.Tpc5File.Measurements[0];
                    int channelidx = 0;
                    long totalLength = 0;
                    long actualLength = 0;
                    int totalblocks = 0;
                    // This first pass sums lengths and block counts so that progress and the
                    // payload's total block count are known before any data is emitted.
                    foreach (IChannel channel in m.Channels)
                    {
                        totalLength += channel.TotalBlockLength;
                        totalblocks += channel.Blocks.Count;
                    }

                    foreach (var channel in m.Channels)
                    {
                        var c = new ImportChannelDescription
                        {
                            ChannelName = channel.Name,
                            YMetaData = new AmplitudeMetaData(channel.Name)
                        };

                        // Set the amplitude values for the first time
                        c.YMetaData.SetRawDataInfo(channel.AnalogMask, channel.MarkerMask,
                            channel.BinToVoltFactor, channel.BinToVoltConstant);

                        c.YMetaData.SetPhysicalConversion(channel.PhysicalUnit,
                            channel.VoltToPhysicalFactor, channel.VoltToPhysicalConstant);

                        // Range is zoomRange for BDF files
                        c.MinRange = c.YMetaData.RangeMin;
                        c.MaxRange = c.YMetaData.RangeMax;

                        c.HasOneBlock = false; // BDF file can have more blocks
                        channels.Add(c);

                        long maxBlockLength = channel.TotalBlockLength;
                        int bidx = 0;

                        foreach (var block in channel.Blocks)
                        {
                            long rawdataOffset = 0;
                            long rawdataLengthAvail = block.BlockLength;
                            while (rawdataOffset < block.BlockLength)
                            {
                                // A block of 600000 gives reads of 262144, 262144 and 75856, after
                                // which rawdataOffset equals BlockLength and the loop ends;
                                // readsize never exceeds BufferSize, so the int cast cannot
                                // overflow.
                                long readsize = Math.Min(rawdataLengthAvail, BufferSize);
                                int[] rawdata = block.GetRawData(rawdataOffset, (int)readsize);
                                rawdataOffset += readsize;
                                rawdataLengthAvail -= readsize;

                                actualLength += readsize;
                                ReportProgress(worker, (ulong) totalLength, (ulong) actualLength);

                                // Timing describes the whole block, so every chunk of one block
                                // carries the same time metadata.
                                var time = new TimeMetaData(block.BlockLength, block.SampleRateHertz,
                                    block.TriggerSample, block.TriggerTimeSeconds, block.StartTime);

                                RaiseProcessDataChangeEvent(new ImportPayload(
                                    new ImportChannelDescriptionPayload(GetConvertingFilePath(), channels,
                                        totalblocks), channelidx, bidx, time, rawdata,
                                    channel.Blocks.Count, worker));

                                // Throwing unwinds both loops; the exception filter below swallows
                                // it only when cancellation was requested, so other failures still
                                // propagate.
                                if (worker.IsCancellationRequested)
                                {
                                    throw new ArgumentException("Canceled");
                                }
                            }

                            // A zero-length block emits no payload but still advances the block
                            // index.
                            bidx++;
                        }

                        channelidx++;
                    }
                }
            }
            catch (Exception) when (worker.IsCancellationRequested)
            {
            }
        }
    }
}
