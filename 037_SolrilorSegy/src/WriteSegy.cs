/*
 * Writes a SEG-Y file in order. First come the textual header and the binary header's raw bytes.
 * Then each trace gets its raw header followed by sample bytes pulled in chunks from its NextData
 * callback. The CheckCancellation delegate is polled before each chunk and SamplesWritten is
 * raised after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Solrilor.Utils;

namespace Solrilor.Segy
{
    /// <summary>
    /// Must return the bytes for count samples in the given byte order; Write writes the returned
    /// array as is, whatever its length.
    /// </summary>
    public delegate byte[] NextData(int count, Endianness endianness);

    public delegate bool CheckCancellation();

    public delegate void SamplesWritten(string filepath, int count);

    public class WriteSegy
    {
        #region Fields

        private SamplesWritten _samplesWritten;
        private CheckCancellation _checkCancellation;

        #endregion

        #region Constructor

        public WriteSegy()
        {
        }

        #endregion Constructor

        #region Properties

        public SamplesWritten SamplesWrittenEvent
        {
            get { return _samplesWritten; }
            set { _samplesWritten = value; }
        }

        public CheckCancellation CheckCancellationEvent
        {
            get { return _checkCancellation; }
            set { _checkCancellation = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Cancellation surfaces as an ArgumentException; the using blocks in Write close the
        /// stream and leave the partly written file on disk.
        /// </summary>
        private void CheckCancellation()
        {
            if (CheckCancellationEvent == null)
                return;
            if (CheckCancellationEvent.Invoke())
                throw new ArgumentException("Canceled");
        }

        public bool Write(string filepath, 
            TextualHeader textualHeader, List<string> extendedTextualHeader,
            int nrOfChannels, BinaryHeaderEndianness binaryHeaderEndian,
            List<TraceHeaderEndianness> traceHeadersEndian)
        {
            // Removing an existing file first lets CreateNew, which throws if the file exists,
            // succeed.
            if (File.Exists(filepath))
                File.Delete(filepath);

            using (FileStream fs = new FileStream(filepath, FileMode.CreateNew))
            using (BinaryWriter bw = new BinaryWriter(fs))
            {
                int offset = 0;
                // A null textual header is replaced by the default 40-line header, so a 3200-byte
                // textual block is written either way.
                if(textualHeader == null)
                    textualHeader = new TextualHeader();
                
                byte[] writeTextualHeader = textualHeader.GetBytes();
                bw.Write(writeTextualHeader, offset, writeTextualHeader.Length);
                offset += writeTextualHeader.Length;

                byte[] writeBinaryHeader = ArrayHelper.StructToByteArray(binaryHeaderEndian.BinaryHeader);
                bw.Write(writeBinaryHeader, 0, writeBinaryHeader.Length);
                offset += writeBinaryHeader.Length;

                foreach (TraceHeaderEndianness trace in traceHeadersEndian)
                {
                    // write trace header
                    byte[] writeTraceHeader = ArrayHelper.StructToByteArray(trace.TraceHeader);
                    bw.Write(writeTraceHeader, 0, writeTraceHeader.Length);

                    // write trace data
                    long samples = binaryHeaderEndian.NrOfSamplesPerTraceLocal;
                    int maxPerWrite = 256 * 1024;
                    if (trace.GetNextData != null)
                    {
                        while (samples > 0)
                        {
                            CheckCancellation();

                            // Chunks hold at most 262,144 samples: 600,000 samples go out as
                            // 262,144, 262,144 and 75,712, with one cancellation check before
                            // each.
                            int count = (int)Math.Min(maxPerWrite, samples);
                            byte[] buf = trace.GetNextData(count, trace.Endianness);
                            bw.Write(buf);
                            // The event below receives the chunk's sample count, not its byte
                            // count.
                            samples -= count;

                            // event
                            if(SamplesWrittenEvent != null)
                                SamplesWrittenEvent(filepath, count);
                        }
                    }
                }
            }

            return true;
        }

        #endregion Methods
    }
}
