using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Solrilor.Krenz
{
    /// <summary>
    /// This class offers utility methods for reading krenz files.
    /// </summary>
    public class KrenzFileReader
    {
        /// <summary>
        /// The krenz .pro file filepath
        /// </summary>
        public string Filepath { get; }

        /// <summary>
        /// The channels of this krenz file.
        /// </summary>
        public ReadOnlyCollection<KrenzChannel> Channels {
            // Returns a new read-only wrapper on each call. The wrapper reflects the live list,
            // not a snapshot.
            get
            {
                return new ReadOnlyCollection<KrenzChannel>(_channels);
            }
        }

        /// <summary>
        /// The number of bytes used to store a single data sample.
        /// </summary>
        public const int DataTypeSize = 2;

        private BinaryReader _reader;

        private List<KrenzChannel> _channels = new List<KrenzChannel>();

        /// <summary>
        /// The constructor of a krenz file reader object.
        /// </summary>
        /// <param name="filepath">The path to the krenz .pro file that this object should read.</param>
        public KrenzFileReader(string filepath)
        {
            this.Filepath = filepath;
            Read(filepath);
        }
        
        /// <summary>
        /// Parses the .pro header and the text index at filepath into _channels. Returns false on a
        /// missing path or on any parse failure; the constructor ignores the result, so a failed
        /// read leaves Channels empty or partly filled.
        /// </summary>
        private bool Read(string filepath)
        {
            if (String.IsNullOrEmpty(filepath))
            {
                return false;
            }

            if (!File.Exists(filepath))
            {
                return false;
            }

            try
            {
                prot_rec protRec = new prot_rec();
                int protRecLength = Marshal.SizeOf(typeof(prot_rec));
                byte[] data = new byte[protRecLength];

                string directory = Path.GetDirectoryName(filepath);
                string filename = Path.GetFileNameWithoutExtension(filepath);
                // The binary header is always read from the .pro file beside filepath, whatever
                // extension filepath has.
                string headerFilename = SiblingFile(directory, filename, ".pro");

                _reader = new BinaryReader(File.Open(headerFilename, FileMode.Open));
                data = _reader.ReadBytes(protRecLength);
                _reader.Dispose();

                GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                // Pinning keeps the buffer from moving during the copy. A file shorter than the
                // struct leaves data short, and the copy reads past it.
                protRec = (prot_rec)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(prot_rec));
                handle.Free();

                ASCIIEncoding asciiConverter = new ASCIIEncoding();

                string channelLine = asciiConverter.GetString(protRec.channel_line);
                string[] splitted = channelLine.Split(new char[] { ',' });
                // numChannels is computed but the channel list is built from the index lines
                // instead.
                int numChannels = splitted.Length;

                _channels = new List<KrenzChannel>();

                // Each channel takes two lines: a description line, then a timing line. Fields are
                // separated by backslashes.
                using (StreamReader sr = new StreamReader(filepath))
                {
                    string line = null;

                    while ((line = sr.ReadLine()) != null)
                    {
                        KrenzChannel channel = new KrenzChannel();

                        string[] channelData = line.Split(new string[] { "\\" }, StringSplitOptions.None);
                        string name = channelData[1].Trim();
                        channel.Name = name;

                        string binToPhysicalFactorData = channelData[2].Trim();
                        double binToPhysicalFactor;
                        // A failed TryParse leaves the value 0. Parsing uses de-CH, the culture
                        // the writer formats with.
                        double.TryParse(binToPhysicalFactorData, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.GetCultureInfo("de-CH"), out binToPhysicalFactor);
                        channel.BinToPhysicalFactor = binToPhysicalFactor;

                        string binToPhysicalConstantData = channelData[3].Trim();
                        double binToPhysicalConstant;
                        double.TryParse(binToPhysicalConstantData, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.GetCultureInfo("de-CH"), out binToPhysicalConstant);
                        channel.BinToPhysicalConstant = binToPhysicalConstant;

                        string unit = channelData[4].Trim();
                        channel.PhysicalUnit = unit;

                        string timeData = channelData[5].Trim();
                        timeData = timeData.Replace("Time", "").Trim();
                        string[] timeDataSplit = timeData.Split('.');

                        string dateData = channelData[6].Trim();
                        dateData = dateData.Replace("Date", "").Trim();
                        string[] dateDataSplit = dateData.Split(':');

                        KrenzBlock block = new KrenzBlock();

                        // The date is read as dd:MM:yy and placed in the 2000s. Time is HH.mm.ss,
                        // matching the writer's format.
                        block.StartTime = new System.DateTime(
                            2000 + int.Parse(dateDataSplit[2]),
                            int.Parse(dateDataSplit[1]),
                            int.Parse(dateDataSplit[0]),
                            int.Parse(timeDataSplit[0]),
                            int.Parse(timeDataSplit[1]),
                            int.Parse(timeDataSplit[2])
                        );

                        // Reads the timing line. If the file ends here, line is null and Split
                        // throws, so the read returns false.
                        line = sr.ReadLine();
                        channelData = line.Split(new string[] { "\\" }, StringSplitOptions.None);

                        string blockLengthData = channelData[1];
                        block.BlockLength = long.Parse(blockLengthData);

                        string sampleRateData = channelData[2];
                        // The file stores the sample interval in seconds, so the rate is its
                        // reciprocal. For example, 1.0E-04 gives 10000 Hz.
                        block.SampleRateHertz = 1 / double.Parse(sampleRateData);

                        string triggerTimeData = channelData[3];
                        // A negative trigger time means pretrigger samples. For example, -0.01 s
                        // at 10000 Hz gives sample 100.
                        block.ReducedTriggerSample = (long) (-double.Parse(triggerTimeData) * block.SampleRateHertz);

                        // Add the header information to the channel
                        channel.Blocks.Add(block);

                        string timeUnit = channelData[4];
                        channel.TimeUnit = timeUnit;

                        // Add the channel to the list of channels contained in this krenz file
                        this._channels.Add(channel);
                    }
                }
                return true;
            }
            catch (System.Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// The file beside the index with the given extension; the writer names it in upper case
        /// (.PRO, .DAT), which matters on case-sensitive file systems.
        /// </summary>
        private static string SiblingFile(string directory, string filename, string extension)
        {
            string upper = Path.Combine(directory, filename + extension.ToUpperInvariant());
            return File.Exists(upper) ? upper : Path.Combine(directory, filename + extension);
        }

        /// <summary>
        /// Reads a specified length of data from a specified channel and block.
        /// </summary>
        /// <param name="channelNr">The channel to read the data from.</param>
        /// <param name="blockNr">The block within the channel to read the data from.</param>
        /// <param name="offset">The offset from the start of the block to start reading the data from, in samples.</param>
        /// <param name="length">The number of samples to read.</param>
        /// <param name="min">The minimum value read.</param>
        /// <param name="max">The maximum value read.</param>
        /// <returns>An double array containing the requested data.</returns>
        public double[] ReadData(int channelNr, int blockNr, long offset, int length, out double min, out double max)
        {
            min = double.PositiveInfinity;
            max = double.NegativeInfinity;

            string directory = Path.GetDirectoryName(this.Filepath);
            string filename = Path.GetFileNameWithoutExtension(this.Filepath);
            string dataFilename = SiblingFile(directory, filename, ".dat");

            // channelNr and blockNr must be valid for every channel before channelNr, or an
            // exception is thrown.
            KrenzChannel channel = this.Channels[channelNr];
            KrenzBlock block = channel.Blocks[blockNr];

            // The .dat file stores the channels one after another. This channel's data starts
            // after the byte lengths of all earlier channels in the same block.
            long fileStartOffset = 0;

            // Calculate the starting point of the requested data within the data file.
            if (channelNr > 0)
            {
                for (int i=0; i < channelNr; i++)
                {
                    fileStartOffset += Channels[i].Blocks[blockNr].BlockLength * DataTypeSize;
                }
            }

            using (FileStream fileStream = new FileStream(dataFilename, FileMode.Open))
            {
                using (BinaryReader binaryReader = new BinaryReader(fileStream))
                {
                    // Seek the data file to the start position.
                    binaryReader.BaseStream.Position = fileStartOffset + (offset * DataTypeSize);

                    // Read the data in 1M sample chunks.
                    int chunkSize = 1 << 20;

                    long remaining = block.BlockLength - offset;
                    // Returns at most one chunk of 1<<20 samples per call. Larger requests must be
                    // split by the caller. No more than length samples are returned.
                    int numSamples = (int) Math.Min(Math.Min(remaining, length), chunkSize);
                    byte[] bytes = binaryReader.ReadBytes(numSamples * DataTypeSize);

                    remaining -= numSamples;

                    double[] data = new double[numSamples];

                    // Iterates over the bytes actually read, so a short file leaves the trailing
                    // entries of data at 0.
                    for (int i=0; i < bytes.Length; i += DataTypeSize)
                    {
                        byte[] temp = new byte[2];

                        // A byte shifted right by 8 is always 0, so isNegative is always false.
                        // Samples are decoded as little-endian Int16 through BitConverter.
                        bool isNegative = (bytes[i + 1] >> 8) == 0x01;
                        if (isNegative)
                        {
                            temp[0] = (byte)(~bytes[i]);
                            temp[1] = (byte)(~bytes[i + 1]);
                        } else
                        {
                            temp[0] = bytes[i];
                            temp[1] = bytes[i + 1];
                        }

                        short rawValue = BitConverter.ToInt16(temp, 0);

                        if (isNegative)
                        {
                            rawValue += 1;
                        }

                        // Linear scaling from the bin value to the physical value, using the
                        // factor and constant from the index.
                        double physical = (rawValue * channel.BinToPhysicalFactor) + channel.BinToPhysicalConstant;
                        if (min > physical)
                        {
                            min = physical;
                        }

                        if (max < physical)
                        {
                            max = physical;
                        }

                        data[i / DataTypeSize] = physical;
                    }

                    return data;
                }
            }
        }

    }

}
