/*
 * Stores a device's measured samples in a TPC5 file, one channel per board input, and serves them
 * back as samples, min/max envelopes, block counts and time metadata. Initialize opens the file
 * and lays out the channels. WriteData and WriteRawData then fill blocks, while the Get methods
 * and ManipulateDeviceStatus read them. Finalize reopens a file that has no memory stream for
 * reading only, and Dispose releases it. Each method that touches the file locks _lockHandle, so
 * writers and readers on different threads take turns on _fileHandle. Channels are looked up by
 * the "A1"-style name built from board and input index, which is how writes and reads meet on the
 * same channel.
 */
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.HdfFiles.FileTypes;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using System;
using System.IO;

namespace Solrilor.Devices
{
    public class DeviceDataWriterReader : IDataWriterReader, IDisposable, IDeviceStatusManipulator
    {
        /// <summary>
        /// Counts Continuous-mode chunks stored on any channel since construction. Initialize does
        /// not reset it, and in that mode ManipulateDeviceStatus reports it as every input's block
        /// counter.
        /// </summary>
        private int _scopeBlockCounter = 0;
        /// <summary>
        /// Null before Initialize and after Dispose. FindChannel then returns null, so reads return
        /// an empty array, 0 or null instead of data.
        /// </summary>
        private Tpc5FileHandle _fileHandle;
        private MeasurementSettings _settings;
        /// <summary>
        /// Guards _fileHandle and the counters. Monitor locks are re-entrant, so Initialize can
        /// call Dispose while already holding this lock.
        /// </summary>
        private readonly object _lockHandle = new object();
        /// <summary>
        /// Set when Initialize succeeds. It is reported as the status StartTime and as
        /// TimeMetaData.StartTime for every block.
        /// </summary>
        private DateTime _startTime = DateTime.MinValue;
        /// <summary>
        /// Incremented on each successful Initialize, so the first measurement is numbered 0 and -1
        /// means none has started.
        /// </summary>
        private int _measurementNumber = -1;

        public DeviceDataWriterReader(Device device)
        {
            Device = device;
        }

        public Device Device { get; }

        /// <summary>
        /// Can be called more than once: the handle is nulled after disposal, so a second call
        /// finds nothing to release.
        /// </summary>
        public void Dispose()
        {
            lock(_lockHandle)
            {
                if(_fileHandle != null)
                {
                    _fileHandle.Dispose();
                    _fileHandle = null;
                }
            }
        }
        /// <summary>
        /// Builds the channel key from a letter for the board and a 1-based input number. Board 0,
        /// input 0 gives "A1", and board 1, input 2 gives "B3". InitializeTpc5File names channels
        /// the same way, which is what later lookups rely on.
        /// </summary>
        private string GetChannelName(int boardIndex, int inputIndex)
        {
            char boardChar = (char)('A' + boardIndex);
            string channelName;
            channelName = String.Format("{0}{1}", boardChar, inputIndex + 1);
            return channelName;
        }

        /// <summary>
        /// Linear search of the first measurement's channels for an exact, case-sensitive name
        /// match. Returns null for a null handle or when no channel matches.
        /// </summary>
        private IChannel FindChannel(Tpc5FileHandle handle, string channelName)
        {
            if (handle == null)
                return null;
            var channels = handle.Tpc5File.Measurements[0].Channels;
            for (int i = 0; i < channels.Count; i++)
            {
                if (channels[i].Name.Equals(channelName))
                    return channels[i];
            }
            return null;
        }

        /// <summary>
        /// Replaces any open file with a fresh one at a per-device path, builds the channel layout,
        /// and then stamps the start time and measurement number. If any step throws, the exception
        /// is caught and the remaining steps are skipped, so the start time and number keep their
        /// previous values.
        /// </summary>
        public void Initialize(Device device, MeasurementSettings settings)
        {
            _settings = settings;
            lock (_lockHandle)
            {
                try
                {
                    // Closes the previous measurement's handle before a new one is opened on the
                    // same path.
                    Dispose();
                    string path = Path.Combine(ApplicationInfo.DataPath, "Measurement_" + device.Connection.DeviceId + ".tpc5");
                    bool memoryCopy = settings.Mode == MeasurementMode.Continuous || settings.Mode == MeasurementMode.MultiBlock;
                    _fileHandle = Tpc5FileManager.OpenFileForReadWrite(path, true, memoryCopy);
                    InitializeTpc5File(device, _fileHandle.Tpc5File);
                    _startTime = DateTime.Now;
                    _measurementNumber++;
                }
                catch (Exception)
                {
                }
            }
        }


        /// <summary>
        /// After recording, a handle whose file has no MemoryStream is disposed and reopened by
        /// path for reading only. A handle with a memory stream, or a null handle, is left as it
        /// is. The path here has to match the one Initialize builds, or a different file would be
        /// opened.
        /// </summary>
        public void Finalize(Device device)
        {
            lock (_lockHandle)
            {
                if (_fileHandle != null && _fileHandle.Tpc5File.MemoryStream == null)
                {    
                    _fileHandle.Dispose();
                    string path = Path.Combine(ApplicationInfo.DataPath, "Measurement_" + device.Connection.DeviceId + ".tpc5");
                    _fileHandle = Tpc5FileManager.OpenFileForRead(path);
                }
            }
        }

        /// <summary>
        /// Appends one measurement and adds channels board by board, each input in order, named by
        /// GetChannelName. An input whose amplitude metadata reports raw data gets a raw channel;
        /// any other input gets a plain channel.
        /// </summary>
        private void InitializeTpc5File(Device device, ITpc5File file)
        {
            IMeasurement measurement = file.AppendMeasurement();
            for (int boardNr = 0; boardNr < device.Boards.Count; boardNr++)
            {
                Board board = device.Boards[boardNr];
                for (int inputNr = 0; inputNr < board.Inputs.Count; inputNr++)
                {
                    if(board.Inputs[inputNr].GetAmplitudeMetaData().HasRawData)
                        measurement.AppendRawChannel().Name = GetChannelName(boardNr, inputNr);
                    else
                        measurement.AppendChannel().Name = GetChannelName(boardNr, inputNr);
                }
            }
        }

        /// <summary>
        /// Writes the recording state and per-input counters into a status snapshot. Boards are
        /// only touched once Initialize has supplied settings, but StartTime and MeasurementNumber
        /// are set in every case.
        /// </summary>
        public void ManipulateDeviceStatus(DeviceStatus status)
        {
            lock(_lockHandle)
            {
                if(_settings != null)
                {
                    for (int boardNr = 0; boardNr < status.Boards.Count; boardNr++)
                    {
                        BoardStatus board = status.Boards[boardNr];
                        // The first matching flag wins: aborted beats stopped, and stopped beats
                        // recording. A device that is neither recording nor flagged also reads
                        // "Stopped".
                        if (this.Device.MeasurementAborted)
                            board["RecordingState"] = "Aborted";
                        else if (this.Device.MeasurementStopped)
                            board["RecordingState"] = "Stopped";
                        else if (this.Device.IsRecording)
                            board["RecordingState"] = "Recording";
                        else
                            board["RecordingState"] = "Stopped";

                        for (int inputNr = 0; inputNr < board.Inputs.Count; inputNr++)
                        {
                            InputStatus input = board.Inputs[inputNr];
                            string channelName = GetChannelName(boardNr, inputNr);
                            IChannel channel = FindChannel(_fileHandle, channelName);
                            // A channel that is missing from the file reports 0 blocks and leaves
                            // DataCounter as it was.
                            if (channel != null)
                            {
                                // In Continuous mode each channel holds one block that is
                                // overwritten, so the shared chunk counter is reported instead.
                                // With two channels each written once, every input shows 2.
                                if (_settings.Mode == MeasurementMode.Continuous)
                                    input.BlockCounter = _scopeBlockCounter;
                                else
                                {
                                    // Other modes report how many blocks exist, and the length of
                                    // block 0 as the data counter, or 0 when there are no blocks.
                                    input.BlockCounter = channel.Blocks.Count;
                                    input.DataCounter = channel.Blocks.Count == 0 ? 0 : channel.Blocks[0].BlockLength;
                                }
                            }
                            else
                                input.BlockCounter = 0;
                        }
                    }
                }
                status.StartTime = _startTime;
                status.MeasurementNumber = _measurementNumber;
            }
        }

        /// <summary>
        /// Updates the timing of a block that already exists. An unknown channel, or a blockNr
        /// outside the channel's blocks, is ignored.
        /// </summary>
        public void ConfigureBlock(int boardIndex, int inputIndex, int blockNr,
                                   double sampleRate, double triggerTime, long triggerSample, long stopTriggerSample)
        {
            lock (_lockHandle)
            {
                string channelName = GetChannelName(boardIndex, inputIndex);
                IChannel channel = FindChannel(_fileHandle, channelName);
                if (channel != null && channel.Blocks.WithinRange(blockNr))
                {
                    IBlock block = channel.Blocks[blockNr];
                    ConfigureBlock(boardIndex, inputIndex, blockNr, sampleRate, triggerTime,
                                   triggerSample, stopTriggerSample, block);
                }
            }
        }

        /// <summary>
        /// Copies the timing values onto the given block. StartTime is read from
        /// System.Instance.Status, not from _startTime.
        /// </summary>
        private void ConfigureBlock(int boardIndex, int inputIndex, int blockNr,
                                    double sampleRate, double triggerTime, long triggerSample, long stopTriggerSample,
                                    IBlock block)
        {
            block.StartTime = System.Instance.Status.StartTime;
            block.SampleRateHertz = sampleRate;
            block.TriggerSample = triggerSample;
            block.TriggerTimeSeconds = triggerTime;
            block.StopTriggerSample = stopTriggerSample;
        }

        /// <summary>
        /// Stores one chunk of scaled samples. If this is called before Initialize, _settings is
        /// null; that exception, like any other here, is caught and the chunk is dropped.
        /// </summary>
        public void WriteData(int boardIndex, int inputIndex, int blockNr,
                              double sampleRate, double triggerTime, long triggerSample,
                              double[] data)
        {
            lock (_lockHandle)
            {
                try
                {
                    // Continuous mode keeps only the latest chunk. The first call creates block 0
                    // and configures it with stop trigger 0; later calls clear and refill it
                    // without changing its timing.
                    if (_settings.Mode == MeasurementMode.Continuous)
                    {
                        string channelName = GetChannelName(boardIndex, inputIndex);
                        IChannel channel = FindChannel(_fileHandle, channelName);
                        if (channel != null)
                        {
                            if (channel.Blocks.Count == 0)
                            {
                                IBlock block = channel.AppendBlock();
                                ConfigureBlock(boardIndex, inputIndex, blockNr, sampleRate, triggerTime, triggerSample, 0, block);
                                block.AppendData(data, 0, data.Length);
                            }
                            else
                            {
                                IBlock block = channel.Blocks[0];
                                block.ClearData();
                                block.AppendData(data, 0, data.Length);
                            }
                            _scopeBlockCounter++;
                        }
                    }
                    else
                    {
                        string channelName = GetChannelName(boardIndex, inputIndex);
                        IChannel channel = FindChannel(_fileHandle, channelName);
                        if(channel != null)
                        {
                            // A block number that already exists gets the data appended. Any other
                            // number appends a new block at the end, so its index is the old block
                            // count rather than blockNr: with blocks 0 and 1 present, blockNr 5
                            // creates block 2.
                            if(channel.Blocks.WithinRange(blockNr))
                            {
                                channel.Blocks[blockNr].AppendData(data, 0, data.Length);
                            }
                            else
                            {
                                IBlock block = channel.AppendBlock();
                                ConfigureBlock(boardIndex, inputIndex, blockNr, sampleRate, triggerTime, triggerSample, 0, block);
                                block.AppendData(data, 0, data.Length);                             
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Same flow as WriteData, but for integer raw samples stored with AppendRawData into the
        /// same channels.
        /// </summary>
        public void WriteRawData(int boardIndex, int inputIndex, int blockNr,
                              double sampleRate, double triggerTime, long triggerSample,
                              int[] data)
        {
            lock (_lockHandle)
            {
                try
                {
                    if (_settings.Mode == MeasurementMode.Continuous)
                    {
                        string channelName = GetChannelName(boardIndex, inputIndex);
                        IChannel channel = FindChannel(_fileHandle, channelName);
                        if (channel != null)
                        {
                            if (channel.Blocks.Count == 0)
                            {
                                IBlock block = channel.AppendBlock();
                                ConfigureBlock(boardIndex, inputIndex, blockNr, sampleRate, triggerTime, triggerSample, 0, block);
                                block.AppendRawData(data, 0, data.Length);
                            }
                            else
                            {
                                IBlock block = channel.Blocks[0];
                                block.ClearData();
                                block.AppendRawData(data, 0, data.Length);
                            }
                            _scopeBlockCounter++;
                        }
                    }
                    else
                    {
                        string channelName = GetChannelName(boardIndex, inputIndex);
                        IChannel channel = FindChannel(_fileHandle, channelName);
                        if (channel != null)
                        {
                            if (channel.Blocks.WithinRange(blockNr))
                            {
                                channel.Blocks[blockNr].AppendRawData(data, 0, data.Length);
                            }
                            else
                            {
                                IBlock block = channel.AppendBlock();
                                ConfigureBlock(boardIndex, inputIndex, blockNr, sampleRate, triggerTime, triggerSample, 0, block);
                                block.AppendRawData(data, 0, data.Length);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Reads count scaled samples from offset in one block. A missing handle, channel or block,
        /// or a failing read, yields an empty array instead of an exception.
        /// </summary>
        public double[] GetData(int boardIndex, int inputIndex, int blockNr, long offset, int count)
        {
            lock (_lockHandle)
            {
                try
                {
                    string channelName = GetChannelName(boardIndex, inputIndex);
                    IChannel channel = FindChannel(_fileHandle, channelName);
                    IBlock block = channel.Blocks[blockNr];
                    return block.GetData(offset, count, DataType_File.MetrologicalData);
                }
                catch (Exception)
                {
                }
            }
            return Array.Empty<double>();
        }

        /// <summary>
        /// Turns the sample span into samples per min/max pair, rounded up to the form d × 128^k
        /// with d below 128. For 1,000,000 samples and 1000 pairs, the quotient 1000 gives d = 7
        /// with k = 1; 7 × 128 = 896 is below 1000, so d becomes 8 and 1024 is returned. A quotient
        /// under 128, such as 100, is returned unchanged. Zero pairs throws DivideByZeroException.
        /// </summary>
        private static long GetDivisor(long numberOfSamples, int numberOfMinMaxPairs)
        {
            long divisor = (numberOfSamples / (numberOfMinMaxPairs));
            long divisorStart = divisor;
            long additionalFactor = 1;
            while (divisorStart >= 128)
            {
                additionalFactor *= 128;
                divisorStart = divisor / additionalFactor;
            }

            // Rounds up only when the truncation lost something, so an exact value such as 1024 =
            // 8 × 128 stays unchanged.
            if (divisorStart * additionalFactor < divisor)
                divisorStart++;
            divisor = divisorStart * additionalFactor;
            return divisor;
        }

        /// <summary>
        /// Builds the min/max envelope of one block, with each pair covering divisor samples
        /// counted from offset. The returned table's rows are split into Min and Max arrays. Any
        /// failure, including zero pairs or a missing channel, returns two empty arrays.
        /// </summary>
        public EnvelopeData GetEnvelopeData(int boardIndex, int inputIndex, int blockNr, long offset, long numberOfSamples, int numberOfMinMaxPairs)
        {
            lock (_lockHandle)
            {
                try
                {
                    string channelName = GetChannelName(boardIndex, inputIndex);
                    IChannel channel = FindChannel(_fileHandle, channelName);
                    IBlock block = channel.Blocks[blockNr];

                    long divisor = GetDivisor(numberOfSamples, numberOfMinMaxPairs);

                    double[,] data;
                    data = block.GetMinMaxData(offset, divisor, numberOfMinMaxPairs);
                    // The length comes from the table the block returns, not from
                    // numberOfMinMaxPairs.
                    int length = data.GetLength(0);
                    double[] min = new double[length];
                    double[] max = new double[length];

                    for (int i = 0; i < length; i++)
                    {
                        min[i] = data[i, 0];
                        max[i] = data[i, 1];
                    }
                    return new EnvelopeData(min, max);
                }
                catch (Exception)
                {

                }
            }
            return new EnvelopeData(Array.Empty<double>(), Array.Empty<double>());
        }

        /// <summary>
        /// Integer raw-data counterpart of GetEnvelopeData, using the same divisor and the same
        /// empty result on failure.
        /// </summary>
        public EnvelopeRawData GetEnvelopeRawData(int boardIndex, int inputIndex, int blockNr, long offset, long numberOfSamples, int numberOfMinMaxPairs)
        {
            lock (_lockHandle)
            {
                try
                {
                    string channelName = GetChannelName(boardIndex, inputIndex);
                    IChannel channel = FindChannel(_fileHandle, channelName);
                    IBlock block = channel.Blocks[blockNr];

                    long divisor = GetDivisor(numberOfSamples, numberOfMinMaxPairs);

                    int[,] data;
                    data = block.GetMinMaxRawData(offset, divisor, numberOfMinMaxPairs);
                    int length = data.GetLength(0);
                    int[] min = new int[length];
                    int[] max = new int[length];

                    for (int i = 0; i < length; i++)
                    {
                        min[i] = data[i, 0];
                        max[i] = data[i, 1];
                    }
                    return new EnvelopeRawData(min, max);
                }
                catch (Exception)
                {

                }
            }
            return new EnvelopeRawData(Array.Empty<int>(), Array.Empty<int>());
        }

        /// <summary>
        /// Raw-data counterpart of GetData, returning an empty array on any failure.
        /// </summary>
        public int[] GetRawData(int boardIndex, int inputIndex, int blockNr, long offset, int count)
        {
            lock (_lockHandle)
            {
                try
                {
                    string channelName = GetChannelName(boardIndex, inputIndex);
                    IChannel channel = FindChannel(_fileHandle, channelName);
                    IBlock block = channel.Blocks[blockNr];
                    return block.GetRawData(offset, count);
                }
                catch (Exception)
                {
                }
            }
            return Array.Empty<int>();
        }


        /// <summary>
        /// Returns 0 when no file is open or the channel or block does not exist.
        /// </summary>
        public long GetBlockLength(int boardIndex, int inputIndex, int blockNr)
        {
            lock (_lockHandle)
            {
                string channelName = GetChannelName(boardIndex, inputIndex);
                IChannel channel = FindChannel(_fileHandle, channelName);
                if (channel != null && channel.Blocks.WithinRange(blockNr))
                {
                    return channel.Blocks[blockNr].BlockLength;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns 0 when no file is open or the channel does not exist.
        /// </summary>
        public int GetNrOfBlocks(int boardIndex, int inputIndex)
        {
            lock (_lockHandle)
            {
                string channelName = GetChannelName(boardIndex, inputIndex);
                IChannel channel = FindChannel(_fileHandle, channelName);
                if (channel != null)
                {
                    return channel.Blocks.Count;
                }
            }
            return 0;
        }

        /// <summary>
        /// Assembles the timing for one block, or returns null when the channel or block does not
        /// exist. StartTime is this object's measurement start, not the block's own StartTime.
        /// </summary>
        public TimeMetaData GetTimeMetaData(int boardIndex, int inputIndex, int blockIndex)
        {
            lock (_lockHandle)
            {
                string channelName = GetChannelName(boardIndex, inputIndex);
                IChannel channel = FindChannel(_fileHandle, channelName);
                if (channel != null && channel.Blocks.WithinRange(blockIndex))
                {
                    IBlock block = channel.Blocks[blockIndex];
                    TimeMetaData metaData = new TimeMetaData();
                    metaData.SampleRate = block.SampleRateHertz;
                    metaData.BlockLength = block.BlockLength;
                    metaData.StartTime = _startTime;
                    metaData.TriggerSample = block.TriggerSample;
                    metaData.TriggerTime = block.TriggerTimeSeconds;
                    metaData.BlockNr = blockIndex;
                    // Only Continuous and the Ecr modes mark a block as growing, and only while
                    // the device records and has been neither aborted nor stopped. Other modes
                    // leave IsGrowing at its default.
                    if (_settings.Mode == MeasurementMode.Continuous ||
                        _settings.Mode == MeasurementMode.EcrMulti ||
                        _settings.Mode == MeasurementMode.EcrMultiDual ||
                        _settings.Mode == MeasurementMode.EcrSingle ||
                        _settings.Mode == MeasurementMode.EcrSingleDual
                        )
                        metaData.IsGrowing = this.Device.IsRecording && !this.Device.MeasurementAborted && !this.Device.MeasurementStopped;

                    return metaData;
                }
            }
            return null;
        }
    }
}
