using Solrilor.HdfFiles.FileStructure;
using Solrilor.Utils.Extensions;
using NAudio.Wave;
using System;

namespace Solrilor.HdfFiles.FileTypes
{
    /// <summary>
    /// Helper class for reading a data file as wave samples, implements IWaveProvider for NAudio
    /// </summary>
    public class Tpc5SoundFileReader : IWaveProvider, IDisposable
    {
        /// <summary>
        /// Streams the channels of the first measurement as interleaved PCM frames, always reading
        /// from the first block of each channel.
        /// </summary>
        private WaveFormat _format;
        private Tpc5FileReadHandle _handle;
        private long _position;

        /// <summary>
        /// Creates a wav file reader
        /// </summary>
        /// <param name="filepath">The filepath</param>
        /// <param name="format">The wave format to read</param>
        public Tpc5SoundFileReader(string filepath, WaveFormat format)
        {
            _format = format;
            _handle = Tpc5FileManager.OpenFileForRead(filepath, false);
        }

        /// <summary>
        /// Creates a wav file reader
        /// </summary>
        /// <param name="filepath">The filepath</param>
        /// <param name="sampleRate">The sample rate that should be used</param>
        /// <param name="BitDepth">The amount of bits that should be used</param>
        public Tpc5SoundFileReader(string filepath, int sampleRate, int BitDepth)
        {
            _handle = Tpc5FileManager.OpenFileForRead(filepath, false);
            // One wave channel per file channel in the combined measurement.
            _format = new WaveFormat(sampleRate, BitDepth, _handle.Tpc5File.Measurements[0].Channels.Count);
        }

        /// <summary>
        /// Gets the WaveFormat of this file reader
        /// </summary>
        public WaveFormat WaveFormat
        {
            get { return _format; }
        }

        /// <summary>
        /// Reads the values of the file into the buffer for the given length
        /// Can be used as a wav file reader required by NAudio
        /// </summary>
        /// <param name="buffer">The buffer the read bytes are written to</param>
        /// <param name="offset">The offset to start reading from</param>
        /// <param name="count">The amount of bytes that are read,
        /// has to be a multiple of WaveFormat.BlockAlign
        /// and the buffer length should be at least offset + count!</param>
        /// <returns>The amount of bytes written into the buffer</returns>
        public int Read(byte[] buffer, int offset, int count)
        {
            IMeasurement measurement = _handle.Tpc5File.Measurements[0];
            
            int channelCount = measurement.Channels.Count;
            if (channelCount == 0)
            {
                return 0;
            }
            int bytesWritten = 0;
            if (count%WaveFormat.BlockAlign != 0)
            {
                throw new ArgumentException(String.Format("Must read complete blocks: requested {0}, block align is {1}", count, WaveFormat.BlockAlign));
            }
            try
            {
                int maxByteRead = 0;
                // Despite its name this is bytes per sample: 2 for 16-bit and 3 for 24-bit output.
                int readPosition = WaveFormat.BitsPerSample / 8;
                int items = 0;
                
                for (int channelInt = 0; channelInt < channelCount; channelInt++)
                {
                    IChannel channel = measurement.Channels[channelInt];
                    IBlock block = channel.Blocks[0];
                    // Position is in bytes across all channels. Example: 16-bit, 2 channels,
                    // Position 400 gives sample offset 400 / 2 / 2 = 100.
                    long blockOffset = Position / readPosition / channelCount;
                    // The frame count is capped at one less than the samples left in the block; it
                    // is recomputed per channel, so the last channel's count sets how many bytes
                    // are reported.
                    items = (int)Math.Min((count / readPosition) / channelCount, block.BlockLength - blockOffset - 1);
                    if (block.HasRawData)
                    {
                        var dataRaw = block.GetRawData(blockOffset, items);
                        for (int i = 0; i < dataRaw.Length; i++)
                        {
                            // Raw values are masked to the analog bits and scaled to volts before
                            // being converted to PCM.
                            var dataVoltage = (dataRaw[i] & channel.AnalogMask) * channel.BinToVoltFactor + channel.BinToVoltConstant;
                            // Interleaving: sample i of channel c goes to frame slot i *
                            // channelCount + c. Example: 3 channels, i = 2, c = 1 gives slot 7.
                            int index = i > 0 ? i * channelCount +  channelInt : channelInt;
                            FillData(buffer, (float)dataVoltage, offset + index * readPosition);
                        }
                    }
                    else
                    {
                        var data = block.GetData(blockOffset, items, DataType_File.PhysicalUnit);
                        for (int i = 0; i < data.Length; i++)
                        {
                            int index = i > 0 ? i * channelCount + channelInt : channelInt;
                            FillData(buffer, (float)data[i], offset + index * readPosition);
                        }
                    }
                }
                bytesWritten = items * readPosition * channelCount;
                Position += bytesWritten;
            }
            catch (Exception)
            {
                // Any read error, such as reading past the block end, ends the stream by returning
                // 0 bytes.
                return 0; //when block length too long -> tolerate
            }
            return bytesWritten;
        }

        /// <summary>
        /// Scales a sample expected in -1..1 to full scale; only 16 and 24 bits are written, other
        /// depths leave the buffer unchanged.
        /// </summary>
        private void FillData(byte[] buffer, float sample, int WriteByteOffset)
        {
            if (WaveFormat.BitsPerSample == 16)
            {
                var value = (Int16)(Int16.MaxValue * sample);
                var bytes = BitConverter.GetBytes(value);
                buffer[WriteByteOffset] = bytes[0];
                buffer[WriteByteOffset+1] = bytes[1];
                return;
            }
            if (WaveFormat.BitsPerSample == 24)
            {
                var value = (Int32)(Int32.MaxValue * sample);
                var bytes = BitConverter.GetBytes(value);
                // 24-bit output keeps the three high bytes of a little-endian 32-bit value and
                // drops the lowest byte.
                buffer[WriteByteOffset] = bytes[1];
                buffer[WriteByteOffset + 1] = bytes[2];
                buffer[WriteByteOffset + 2] = bytes[3];
                return;
            }
        }


        /// <summary>
        /// Disposes this reader
        /// </summary>
        public void Dispose()
        {
            _handle.Dispose();
        }

        /// <summary>
        /// Gets the block byte length
        /// </summary>
        public long Length
        {
            get
            {
                if (WaveFormat != null)
                {
                    // Uses only the first channel's first block and does not multiply by the
                    // channel count; unsupported bit depths give -1.
                    long blocklength = _handle.Tpc5File.Measurements[0].Channels[0].Blocks[0].BlockLength;
                    switch (WaveFormat.BitsPerSample)
                    {
                        case 8:
                            return blocklength;
                        case 16:
                            return blocklength * 2;
                        case 24:
                            return blocklength * 3;
                        default:
                            return -1;
                    }                       
                }
                else
                {
                    return -1;
                }            
            }
        }

        /// <summary>
        /// Gets the position of the reading position
        /// </summary>
        public long Position
        {
            get { return _position; }
            set { _position = value; }
        }        
    }
}
