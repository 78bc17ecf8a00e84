/*
 * Reads a WAV stream through NAudio and hands its samples to the importer as per-channel double
 * arrays. Parse stores the caller's channel list and builds a format description, then a sample
 * provider is picked by bit depth. The block reader adds one description per channel, reads
 * interleaved floats in chunks and splits them by channel while tracking min and max. It raises
 * one data-change event per channel per chunk. Cancellation is checked before each chunk, progress
 * is reported at most every 100 ms, and the stream is closed after reading returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;
using Solrilor.FileExport.Ifc;
using Solrilor.FileImport.Ifc;
using Solrilor.FileImport.Classes;
using Solrilor.Utils;
using Solrilor.MeasurementMetaData;

using NAudio;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;


namespace Solrilor.FileImport.Wave
{
    public class ParseWave
    {
        private IFileImport _import;
        /// <summary>
        /// Replaced by Parse on each call and shared with the block reader, which appends one
        /// description per channel and looks them up by channel index; every raised event carries
        /// this same list.
        /// </summary>
        private List<ImportChannelDescription> _ChannelDescriptionList;

        public ParseWave(IFileImport import)
        {
            _import = import;
        }

        public void Parse(string FilePath, List<ImportChannelDescription> channels, IWorker worker)
        {
            // Opened here and closed by the overload below once the data has been read.
            WaveStream reader = new WaveFileReader(FilePath);
            Parse(FilePath, reader, channels, worker);
        }

        /// <summary>
        /// Fills channels, the list the importer hands on with FinishedDataImporting, reads the data
        /// and closes the stream.
        /// </summary>
        public void Parse(string FilePath, WaveStream wavestream, List<ImportChannelDescription> channels, IWorker worker)
        {
            _ChannelDescriptionList = channels;
            WavefileDescription description = new WavefileDescription(wavestream);
            WavefileReader reader = new WavefileReader(description, wavestream);           
            ReadData(wavestream, description, worker);            
            wavestream.Close();
        }

        //check for cancellation
        private bool CheckCancellation(IWorker worker)
        {
            // A null worker means there is nothing to cancel, so reading runs to the end.
            if (worker == null)
            {
                return false;
            }

            return worker.IsCancellationRequested;
        }

        /// <summary>
        /// Reads one speaker position frame by frame from the start of the stream into a single
        /// block at time zero. It stops at the first NaN, which GetFloatValue returns for positions
        /// other than the first two and for depths other than 16 bits. The channel passed in must
        /// be a Channel for the cast to succeed.
        /// </summary>
        private void ReadData(Solrilor.FileExport.Ifc.IChannel channel, WavefileReader reader, WavefileDescription description, SpeakerPosition position)
        {
                reader.ResetStreamPosition();
                WavefileSample sample = null;

                Channel iChannel = (Channel)channel;
                TimeMetaData TMetaData;
                Block referenceBlock;

                TMetaData = new TimeMetaData(0, description.SampleRate);
                referenceBlock = new Block(iChannel, 0, 0, 0, TMetaData);
                iChannel.AddBlock(referenceBlock);

                while (!reader.EndOfStream)
                {
                    sample = reader.NextSample();
                    float value = sample.GetFloatValue(position);

                    if (float.IsNaN(value))
                    {
                        return;
                    }

                    referenceBlock.AddData(value);

                    if (value > iChannel.MaxRange)
                    {
                        iChannel.MaxRange = value;
                    }
                    else if (value < iChannel.MinRange)
                    {
                        iChannel.MinRange = value;
                    }
                }

                iChannel.YMetaData = new AmplitudeMetaData("wave");
        }

        private void ReadData(WaveStream stream, WavefileDescription description, IWorker worker)
        {
            // Picks the NAudio provider matching the bit depth; each provider turns the raw PCM
            // bytes into interleaved floats.
            if (description.BitsPerSample == 8)
            {
                ISampleProvider samples = new Pcm8BitToSampleProvider(stream);
                ReadData(description, stream, samples, worker);
            }
            else if (description.BitsPerSample == 16)
            {
                ISampleProvider samples = new Pcm16BitToSampleProvider(stream);
                ReadData(description, stream, samples, worker);
            }
            else if (description.BitsPerSample == 24)
            {
                ISampleProvider samples = new Pcm24BitToSampleProvider(stream);
                ReadData(description, stream, samples, worker);
            }
            else if (description.BitsPerSample == 32)
            {
                ISampleProvider samples = new Pcm32BitToSampleProvider(stream);
                ReadData(description, stream, samples, worker);
            }
            else
                throw new System.ArgumentException("Only 8, 16, 24 or 32 bit waves are supported!");
        }

        private void ReadData(WavefileDescription description, WaveStream stream, ISampleProvider provider, IWorker worker)
        {
            // byteCount counts down as chunks are consumed, while totalBytes stays fixed as the
            // denominator for progress.
            long byteCount = stream.Length;
            ulong totalBytes = (ulong)stream.Length;
            int numberOfChannels = description.NumberOfChannels;
            int bytesPerSample = description.BitsPerSample / 8;
            Stopwatch watch = new Stopwatch();
            watch.Start();

            for (int i = 0; i < numberOfChannels; i++)
            {
                ImportChannelDescription temp = new ImportChannelDescription();
                temp.YMetaData = new AmplitudeMetaData("wave");                
                // Channel names come from SpeakerPosition by index, so stereo yields Front_Left
                // and Front_Right; with more channels than the enum's 18 values the indexing
                // throws.
                temp.ChannelName = ((SpeakerPosition[])Enum.GetValues(typeof(SpeakerPosition)))[i].ToString();
                temp.TMetaData = new TimeMetaData(0, description.SampleRate);
                _ChannelDescriptionList.Add(temp);
            }

            // Chunk size in frames; each read asks for this many samples per channel.
            int toReadSamplesPerChannel = 10240;
            ulong bytesWithOffset = 0;

            while (byteCount > 0 && !CheckCancellation(worker))
            {
                // Example: 16-bit stereo with 100,000 bytes left gives min(20480, 50000) = 20480
                // floats, or 40,960 bytes; with 18,080 bytes left the chunk shrinks to 9040
                // floats.
                long toRead = Math.Min(toReadSamplesPerChannel * numberOfChannels, byteCount / bytesPerSample);
                // Zero means less than one sample width of bytes remains, for example 1 byte at 16
                // bits; byteCount would never drop, so the loop must end here.
                if (toRead == 0)
                {
                    break;
                }
                float[] data = new float[toRead];
                provider.Read(data, 0, data.Length);
                // Both counters advance by the requested length, not by the count Read returns.
                byteCount -= data.Length * bytesPerSample;
                bytesWithOffset += (ulong)(data.Length * bytesPerSample);

                for (int i = 0; i < numberOfChannels; i++)
                {
                    ImportChannelDescription temp = _ChannelDescriptionList[i];
                    double[] dataOfOneChannel = new double[data.Length / numberOfChannels]; //needs alloc

                    int j = 0;
                    // Steps through the interleaved chunk with a stride of the channel count, so
                    // in stereo channel 1 takes indices 1, 3, 5 and so on.
                    for (int x = i; x < data.Length; x += numberOfChannels)
                    {
                        dataOfOneChannel[j] = data[x];
                        j++;

                        if (data[x] > temp.MaxRange)
                        {
                            temp.MaxRange = data[x];
                        }
                        else if (data[x] < temp.MinRange)
                        {
                            temp.MinRange = data[x];
                        }
                    }

                    if (worker != null && watch.ElapsedMilliseconds >= 100)
                    {
                        // bytesWithOffset already includes the current chunk, so with 1,000,000
                        // total bytes and 250,000 consumed the report is 25.
                        int progress = (int)((100.0 / totalBytes) * bytesWithOffset);
                        worker.ReportProgress(progress);
                        watch.Restart();
                    }

                    // Sends the converted file path, the full description list, the channel index
                    // and this chunk's samples; each channel of a chunk gets its own event.
                    _import.RaiseProcessDataChangeEvent(new ImportPayload(_import.GetConvertingFilePath(), _ChannelDescriptionList, i, 0, dataOfOneChannel, worker));
                }
            }
        }
    }
}
