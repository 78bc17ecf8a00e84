using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Solrilor.Krenz
{
    /// <summary>
    /// Returns true when the export should stop.
    /// </summary>
    public delegate bool CheckCancellation();

    /// <summary>
    /// This class offers utility methods for working with krenz files.
    /// </summary>
    public class KrenzFileWriter
    {
        private SamplesWritten _samplesWritten;

        private CheckCancellation _checkCancellation;

        /// <summary>
        /// The constructor of a krenz file writer object.
        /// </summary>
        public KrenzFileWriter()
        {
        }

        /// <summary>
        /// The delegate that is called when samples are written.
        /// </summary>
        public SamplesWritten SamplesWrittenEvent { get => _samplesWritten; set => _samplesWritten = value; }

        /// <summary>
        /// The delegate that is called to check whether writing should be canceled.
        /// </summary>
        public CheckCancellation CheckCancellationEvent { get => _checkCancellation; set => _checkCancellation = value; }

        private void CheckCancellation()
        {
            if (this.CheckCancellationEvent == null) { return; }
            // Cancellation is signalled by an ArgumentException. Write catches it, deletes the
            // partial files and rethrows.
            if (this.CheckCancellationEvent()) { throw new System.ArgumentException("Canceled"); }
        }

        /// <summary>
        /// Writes a specified block of KrenzChannel objects to a krenz file with a specified length.
        /// </summary>
        /// <param name="filename">The destination path of the krenz file.</param>
        /// <param name="channels">The channels to write to the file.</param>
        /// <param name="headerName">The header name identifier for the file.</param>
        /// <param name="blockIndex">The block of data to write.</param>
        /// <param name="sampleOffset">The offset of the data in the source to write to the krenz file.</param>
        /// <param name="length">The number of samples per channel to write to the krenz file.</param>
        public void Write(string filename, String headerName, List<KrenzChannel> channels, int blockIndex, long sampleOffset, long length)
        {
            // Reports a start with 0 samples before any file is created.
            if (SamplesWrittenEvent != null) SamplesWrittenEvent(filename, 0);

            try
            {
                // Writes the .PRO, .IXC and .DAT files in order. A failure at any step deletes all
                // three and rethrows, so the caller never sees partial output.
                using (FileStream fileStream = new FileStream(filename + ".PRO", FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    prot_rec protRec = new prot_rec();
                    protRec.Init(channels.Count);

                    // Marshals the struct into a byte array in the Pack = 1 layout, then frees the
                    // unmanaged copy.
                    byte[] buffer = new byte[Marshal.SizeOf(protRec)];
                    IntPtr ptr = Marshal.AllocHGlobal(buffer.Length);

                    Marshal.StructureToPtr(protRec, ptr, true);
                    Marshal.Copy(ptr, buffer, 0, buffer.Length);
                    Marshal.FreeHGlobal(ptr);

                    fileStream.Write(buffer, 0, buffer.Length);
                    fileStream.Close();
                }

                using (StreamWriter writer = new StreamWriter(filename + ".IXC"))
                {
                    for (int i = 0; i < channels.Count; i++)
                    {
                        KrenzChannel channel = channels[i];
                        KrenzBlock block = channel.Blocks[blockIndex];

                        double outputCHGain = channel.VoltToPhysicalFactor * channel.BinToVoltFactor;
                        // The offset is the physical value at bin 32768 (2^15), because samples are
                        // shifted by 2^15 on write. Gain stays the combined bin-to-physical
                        // factor.
                        double outputCHOffset = (Math.Pow(2, 15) * channel.BinToVoltFactor + channel.BinToVoltConstant) * channel.VoltToPhysicalFactor + channel.VoltToPhysicalConstant;

                        string name = channel.Name;
                        // Name and unit are cut to the 16- and 3-character column widths of the
                        // index line.
                        if (name.Length > 16) { name = name.Substring(0, 16); }
                        string unit = channel.PhysicalUnit;
                        if (unit.Length > 3) { unit = unit.Substring(0, 3); }

                        // Numbers use de-CH formatting and exponent notation, padded to 17
                        // characters. The format and fixed widths must match what the reader
                        // splits on.
                        string channelHeader2 = String.Format("0:{0}#1\\{1,-16}\\{2,17}\\{3,17}\\{4,-3}\\Time {5,-11}\\Date {6,-11}\\<undefined> \\",
                            i + 1,
                            name,
                            outputCHGain.ToString("0.0000000000E+00", CultureInfo.GetCultureInfo("de-CH").NumberFormat),
                            outputCHOffset.ToString("0.0000000000E+00", CultureInfo.GetCultureInfo("de-CH").NumberFormat),
                            unit,
                            block.StartTime.ToString("HH.mm.ss"),
                            block.StartTime.ToString("dd:MM:yy")
                        );
                        
                        // The index stores the sample interval, not the rate. A
                        // ReducedSampleRateHertz of 0 gives infinity.
                        double reducedSampleRate = 1 / block.ReducedSampleRateHertz;
                        double reducedTriggerTime = block.ReducedTriggerSample * reducedSampleRate * -1;
                        string channelHeader3 = String.Format("\\{0}\\{1,17}\\{2,17}\\{3,-3}",
                            block.ReducedBlockLength, 
                            reducedSampleRate.ToString("0.0000000000E+00", CultureInfo.GetCultureInfo("de-CH").NumberFormat), 
                            reducedTriggerTime.ToString("0.0000000000E+00", CultureInfo.GetCultureInfo("de-CH").NumberFormat), 
                            "s"
                        );

                        writer.WriteLine(channelHeader2);
                        writer.WriteLine(channelHeader3);
                    }

                    writer.Close();
                }

                using (FileStream fileStream = new FileStream(filename + ".DAT", FileMode.Create))
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
                    {
                        // Channels are written one after another in full, which matches the
                        // reader's offset calculation.
                        for (int channelIndex = 0; channelIndex < channels.Count; channelIndex++)
                        {
                            KrenzChannel channel = channels[channelIndex];
                            KrenzBlock block = channel.Blocks[blockIndex];

                            int chunkSize = 1 << 20;

                            long remaining = length;
                            while (remaining > 0)
                            {
                                int numSamples = (int) Math.Min(remaining, chunkSize);

                                // Consumes the block's sample source in chunks. The source must
                                // return exactly numSamples values, or the channel length in the
                                // file differs from ReducedBlockLength.
                                var data = block.GetNextDataRaw(numSamples);
                                foreach(int i in data)
                                {
                                    // Shifts unsigned samples to signed. For example, 0 becomes
                                    // -32768 and 65535 becomes 32767.
                                    int diff = (i - ((int) Math.Pow(2, 15)));

                                    var t2 = TwosComplement((short)diff);
                                    binaryWriter.Write(t2);
                                }

                                // Progress is reported and cancellation is checked once per chunk,
                                // not once per sample.
                                remaining -= numSamples;

                                if (SamplesWrittenEvent != null) SamplesWrittenEvent(filename, numSamples);

                                this.CheckCancellation();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                try
                {
                    System.IO.File.Delete(filename + ".PRO");
                    System.IO.File.Delete(filename + ".IXC");
                    System.IO.File.Delete(filename + ".DAT");
                }
                catch (System.Exception) { }

                throw;
            }
        }

        /// <summary>
        /// Converts the decimal data to be written into binary blocks in Two’s complement format.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>Byte array containing the converted value.</returns>
        public static Byte[] TwosComplement(Int16 value)
        {
            // An Int16 is already stored in two's complement, negative values and -32768 (raw 0
            // after the shift) included.
            return (BitConverter.GetBytes(value));
        }

    }

}
