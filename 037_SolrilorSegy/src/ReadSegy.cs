/*
 * Reads a SEG-Y file sequentially through one BinaryReader that the constructor opens and Dispose
 * closes. Calls must follow the file layout. Read first consumes the 3200-byte textual header, the
 * binary header and any extended textual headers. Each ReadNextTraceHeader then consumes one
 * 240-byte trace header and loads _countSamples with that trace's sample count. ReadNextTraceData
 * is called until it returns null to drain those samples. Only data sample format 5, 4-byte
 * floats, is decoded.
 */
using System;
using System.Linq;
using Solrilor.Utils;
using System.IO;
using System.Runtime.InteropServices;

namespace Solrilor.Segy
{
    public class ReadSegy : IDisposable
    {
        #region Delegate

        public delegate void TraceHeaderFunc(TraceHeader header);

        public delegate void TraceData(float[] data);

        #endregion

        #region Fields

        /// <summary>
        /// Samples of the current trace not yet returned; zero means the trace is finished or no
        /// header has been read.
        /// </summary>
        private int _countSamples;
        /// <summary>
        /// Counts trace headers read so far; nothing resets it, so the limit applies across the
        /// whole file for one instance.
        /// </summary>
        private int _nextTraceHeader;   // zero based

        private string _filepath;
        private FileStream _fileStream;
        private BinaryReader _binaryReader;

        #endregion Fields

        #region Constructor

        public ReadSegy(string filepath)
        {
            _filepath = filepath;
            _fileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read);
            _binaryReader = new BinaryReader(_fileStream);
        }

        #endregion Constructor

        public void Dispose()
        {
            if (_binaryReader != null)
                _binaryReader.Dispose();
            if (_fileStream != null)
                _fileStream.Dispose();
        }

        public TraceHeader ReadNextTraceHeader(BinaryHeaderEndianness binaryHeader)
        {
            // The limit comes through the wrapper's NrOfTracesPerEnsemble getter, so it is
            // converted only if that wrapper was built with convertFromSrc set.
            if (_nextTraceHeader < binaryHeader.NrOfTracesPerEnsemble)
            {
                TraceHeader traceHeader = ByteArrayToStruct<TraceHeader>(_binaryReader);

                // A temporary wrapper with convertFromSrc set reads the sample count converted,
                // while the caller receives the raw struct.
                TraceHeaderEndianness traceHeaderEndian = new TraceHeaderEndianness(traceHeader, binaryHeader.Endianness, true);
                _nextTraceHeader++;
                _countSamples = traceHeaderEndian.NrOfSamplesInTrace;
                return traceHeader;
            }
            else
            {
                // Zeroing the count makes the next ReadNextTraceData return null; the returned
                // default header has all fields zero and its byte arrays null.
                _countSamples = 0;
                return new TraceHeader();
            }
        }

        public double[] ReadNextTraceData(BinaryHeaderEndianness binaryHeader, TraceHeaderEndianness traceHeader, out double min, out double max)
        {
            // Caps one call at 1,048,576 samples, so a longer trace comes back over several calls:
            // 1,500,000 samples arrive as 1,048,576 then 451,424, and a third call returns null.
            // If nothing is read, min stays positive infinity and max negative infinity.
            int BufferSize = 1024 * 1024;
            min = double.PositiveInfinity;
            max = double.NegativeInfinity;

            if (_countSamples > 0)
            {
                int nToRead = Math.Min(BufferSize, _countSamples);
                double[] data = new double[nToRead];

                // Codes 1-4 and 6-8 throw; any other code skips decoding, leaving the array
                // zero-filled and no bytes read, while the count below still drops.
                switch (binaryHeader.DataSampleFormat)
                {
                    case 1: throw new NotImplementedException("Data Sample Format 1 is not currently used");
                    case 2: throw new NotImplementedException("Data Sample Format 2 is not currently used");
                    case 3: throw new NotImplementedException("Data Sample Format 3 is not currently used");
                    case 4: throw new NotImplementedException("Data Sample Format 4 is not currently used");
                    case 5:
                        {
                            byte[] nextData = new byte[nToRead * 4];
                            _binaryReader.Read(nextData, 0, nextData.Length);
                            for(int i = 0; i < nextData.Length; i += 4)
                            {
                                byte[] floatData = new byte[4];
                                floatData[0] = nextData[i];
                                floatData[1] = nextData[i + 1];
                                floatData[2] = nextData[i + 2];
                                floatData[3] = nextData[i + 3];
                                // Each 4-byte group goes through the trace wrapper's byte order
                                // before BitConverter.ToSingle reads it in the machine's order;
                                // byte offset i fills data[i / 4], so bytes 8-11 fill data[2].
                                floatData = DataTypeHelper.ConvertFromSource(floatData, traceHeader.Endianness);

                                float r = BitConverter.ToSingle(floatData, 0);
                                if (r < min)
                                    min = r;
                                if (r > max)
                                    max = r;
                                data[i / 4] = r;
                            }
                            break;
                        }
                    case 6: throw new NotImplementedException("Data Sample Format 6 is not currently used");
                    case 7: throw new NotImplementedException("Data Sample Format 7 is not currently used");
                    case 8: throw new NotImplementedException("Data Sample Format 8 is not currently used");
                }

                _countSamples = _countSamples - nToRead;
                return data;
            }

            return null;
        }

        /// <summary>
        /// Assumes the stream is at the start of the file. Extended textual headers are read as
        /// 3200-byte blocks and discarded, so the reader ends at the first trace header.
        /// </summary>
        public bool Read(string filepath, Endianness endianness, out BinaryHeader binaryHeader, out TextualHeader textualHeader)
        {
            byte[] data = new byte[3200];
            _binaryReader.Read(data, 0, data.Length);
            textualHeader = TextualHeader.FromBytes(data);
            binaryHeader = ByteArrayToStruct<BinaryHeader>(_binaryReader);
            BinaryHeaderEndianness binaryHeaderEndian = new BinaryHeaderEndianness(binaryHeader, endianness, true);

            for (int i = 0; i < binaryHeaderEndian.NrOfExtendedTextualHeaders; i++)
            {
                byte[] extendedHeader = _binaryReader.ReadBytes(data.Length);
            }

            return true;
        }

        /// <summary>
        /// Reads Marshal.SizeOf(T) bytes, which is 400 for BinaryHeader and 240 for TraceHeader.
        /// Throws EndOfStreamException if fewer remain. Otherwise it pins the buffer and marshals
        /// it into T with no byte-order change.
        /// </summary>
        public static T ByteArrayToStruct<T>(BinaryReader reader)
        {
            int size = Marshal.SizeOf(typeof(T));
            byte[] buffer = new byte[size];
            buffer = reader.ReadBytes(size);
            if (buffer.Length < size)
                throw new EndOfStreamException();

            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            T temp = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();

            return temp;
        }
    }
}
