/*
 * Imports an AWT file channel by channel and streams its samples to the base importer, targeting
 * the conversion extension passed to the base constructor. The reader's curve headers drive
 * everything: one pass totals their block lengths for progress reporting, and a second pass builds
 * each channel's metadata. It then reads that curve in chunks, widens the channel's range, reports
 * progress and raises a payload event per chunk.
 */
using System;
using System.Collections.Generic;

using Solrilor.FileImport.Ifc;
using Solrilor.Utils;
using Solrilor.NorlabexAwt;


namespace FileImportBrimeRia
{
    public class FileImportAwt : AbstractFileImport
    {
        public const string FileDescription = "AWT (*.awt)";

        public const string FileConvertExtension = "tpc5";
        /// <summary>
        /// Upper bound, in samples, of one ReadData request and of each raised payload.
        /// </summary>
        public const int BufferSize = 1024 * 1024;
        public FileImportAwt()
        : base(FileDescription, "awt", FileConvertExtension)
        {
        }

        public override void ImportData(string importFile, List<ImportChannelDescription> channels, IWorker worker)
        {
            ReadAwt readFile = null;
            readFile = new ReadAwt(importFile);
            // An unreadable file fails here, before the stopwatch starts or any channel is added
            // to the list.
            if (!readFile.IsValid)
            {
                throw new ArgumentException(String.Format("Could not read {0}", importFile));
            }

            StartWatch();
            // Sum of every curve's BlockLength, so progress reflects the whole file rather than
            // the current channel.
            UInt64 overallSamples = 0;
            for (int i = 0; i < readFile.CurveHeaders.Length; i++)
            {
                var chHeader = readFile.CurveHeaders[i];
                overallSamples += (UInt64)chHeader.BlockLength;
            }

            double minData = 0.0;
            double maxData = 0.0;
            UInt64 doneSamples = 0;
            for (int i = 0; i < readFile.CurveHeaders.Length; i++)
            {
                var chHeader = readFile.CurveHeaders[i];
                var channel = new ImportChannelDescription();

                channel.ChannelName = "Ch" + chHeader.ChnNum.ToString();
                channel.YMetaData =
                    new Solrilor.MeasurementMetaData.AmplitudeMetaData(channel.ChannelName);

                channel.YMetaData.PhysicalUnit = Helper.ReadPascalString(chHeader.xUserUnit);
                

                DateTime startTime = Helper.ConvertTriggerPoint(chHeader.StartTime); // https://docs.microsoft.com/de-de/dotnet/api/system.datetime.newint?view=netframework-4.7.2
                DateTime triggerTime = Helper.ConvertTriggerPoint(chHeader.TriggerPoint);
                
                // https://docs.microsoft.com/de-de/dotnet/api/system.timespan?view=netframework-4.7.2#Subtract
                
                TimeSpan deltaT = triggerTime.Subtract(startTime);

                // Whole-second offset from start to trigger; only the trigger's nanosecond part is
                // added, not the start time's.
                double deltaSeconds = deltaT.TotalSeconds;
                // TPTime.lo      4     U4             nanosecond time offset to <TPTime.hi>
                deltaSeconds += chHeader.TriggerPoint.NanoSec * 1.0E-9;

                // The sample rate is the reciprocal of TbRate read as nanoseconds, e.g. TbRate
                // 1000 gives 1 / 1e-6 = 1,000,000 samples per second.
                channel.TMetaData = new Solrilor.MeasurementMetaData.TimeMetaData(
                    chHeader.BlockLength, 1.0 / (chHeader.TbRate*1.0e-9), chHeader.PreTrigger, deltaSeconds,
                    startTime);

                // The channel is added before its data is read, so every payload for index i
                // already finds it in the list.
                channels.Add(channel);

                // A BlockLength of 2,500,000 is read as chunks of 1,048,576, 1,048,576 and 402,848
                // samples.
                for (long start = 0, length = chHeader.BlockLength;
                    start < chHeader.BlockLength; )
                {
                    long size = Math.Min(length, BufferSize);
                    var data = readFile.ReadData(i, start, (int)size, ref minData,
                        ref maxData);
                    start += size;
                    length -= size;
                    if (channel.MinRange > minData)
                    {
                        channel.MinRange = minData;
                    }
                    if (channel.MaxRange < maxData)
                    {
                        channel.MaxRange = maxData;
                    }
                    doneSamples += (UInt64)size;
                    ReportProgress(worker, overallSamples, doneSamples);
                    var payload = new ImportPayload(GetConvertingFilePath(), channels,
                                i, 0, data, worker);
                    RaiseProcessDataChangeEvent(payload);
                    // Cancellation is checked only after a chunk has been raised and ends the
                    // import by throwing.
                    if (worker.IsCancellationRequested)
                    {
                        throw new System.ArgumentException("Canceled");
                    }        
                }
            }
        }
        
    }
}
