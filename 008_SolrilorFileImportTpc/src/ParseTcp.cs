/*
 * Reads the header of a binary curve file with a BinaryReader, taking each field in a fixed order
 * and in little-endian form into a CurveHeader. Parse opens the file and skips a fixed prefix
 * through GetByteValue and DiscardBytes. It then calls ReadCurveHeader, which uses
 * ReadPascalString for every text field. The stream and reader live in fields that are valid only
 * while Parse runs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Solrilor.FileImport.Tpc
{
    public class ParseTcp
    {
        /// <summary>
        /// Assigned by the using statements in Parse and disposed when it returns; the private read
        /// helpers rely on Parse having set them.
        /// </summary>
        FileStream _fs;
        BinaryReader _reader;

        public ParseTcp() { 

        }

        /// <summary>
        /// Parses only the curve header; the stream and reader are closed before return.
        /// </summary>
        public void Parse(string FilePath)
        {
            using (_fs = new FileStream(FilePath, FileMode.Open))
            using (_reader = new BinaryReader(_fs))
            {
         
            // Reads and drops bytes 0 to 35, then returns the byte at offset 36; after the 27
            // bytes discarded next, ReadCurveHeader starts at offset 64.
            byte val = GetByteValue(0, 36);
            int num = val;
            DiscardBytes(27);

            CurveHeader header = ReadCurveHeader();
            }
        }

        private void DiscardBytes(int count)
        {
            _reader.ReadBytes(count); 
        }

        /// <summary>
        /// Skips position minus offset bytes counted from the current stream position, not from
        /// offset, and returns the byte after them; reading past the end of the file makes ReadByte
        /// throw EndOfStreamException.
        /// </summary>
        private byte GetByteValue(long offset, long position)
        {
            for (long i = offset; i < position; i++)           
            _reader.ReadByte(); 

            return _reader.ReadByte(); 
        }

        private CurveHeader ReadCurveHeader()
        {
            var header = new CurveHeader();

            // Every read advances the stream, so the fields must keep this order and these widths,
            // since inserting or reordering one shifts every later field; version bytes 2 and 1
            // give "2.1".
            int b = _reader.ReadByte();
            int b2 = _reader.ReadByte();
            header.version = b.ToString() + "." + b2.ToString();
            header.HeaderLength = _reader.ReadUInt16();
            header.NumberOfBlocks = _reader.ReadUInt16();
            header.ChannelNumber = _reader.ReadByte();
            // Each text field is a fixed buffer whose first byte is the length, so a 9-byte buffer
            // holds at most 8 characters.
            header.ChannelName = ReadPascalString(_reader.ReadBytes(9));
            header.BlockNumber = _reader.ReadInt16();
            int num = _reader.ReadByte();
            // Only the value 255 means no block info; any other byte, including 0, sets BlockInfo
            // true.
            if (num == 255)
                header.BlockInfo = false; 
            else
                header.BlockInfo = true; 
         
            
            header.ExperimentName = ReadPascalString(_reader.ReadBytes(9));
            header.MarkerNames[0] = ReadPascalString(_reader.ReadBytes(10));
            header.MarkerNames[1] = ReadPascalString(_reader.ReadBytes(10));
            header.MarkerNames[2] = ReadPascalString(_reader.ReadBytes(10));
            header.MarkerNames[3] = ReadPascalString(_reader.ReadBytes(10));
            header.dummy = _reader.ReadByte();
            int day = _reader.ReadByte();
            int month = _reader.ReadByte();
            int year = _reader.ReadByte();
            // Year is a single byte; a value below 100 is expanded to four digits by the
            // invariant calendar.
            int hour = _reader.ReadByte();
            int min = _reader.ReadByte();
            int sec = _reader.ReadByte();
            // The constructor ignores the current culture and throws on an invalid combination
            // such as month 0.
            header.EndOfRecordDateTime = new DateTime(CultureInfo.InvariantCulture.Calendar.ToFourDigitYear(year), month, day, hour, min, sec);
            
            header.StartAddress = _reader.ReadInt32();
            header.EndAddress = _reader.ReadInt32();
            header.BlockLength = _reader.ReadInt32();
            header.MuxedMode = _reader.ReadByte();

            num = _reader.ReadByte();
            // Unlike BlockInfo, only the value 0 sets tbMode true and every other byte sets it
            // false.
            if (num == 0)
                header.tbMode = true; 
            else
                header.tbMode = false;

            header.tbRate = _reader.ReadInt32();
            // ReadSingle takes four bytes as a little-endian IEEE float, just as ReadInt32 takes
            // four bytes as a little-endian integer.
            header.xFactor = _reader.ReadSingle();
            header.xOffset = _reader.ReadSingle();
            header.xUserUnit = ReadPascalString(_reader.ReadBytes(7));
            header.yFactor = _reader.ReadSingle();
            header.yOffset = _reader.ReadSingle();
            header.yUserUnit = ReadPascalString(_reader.ReadBytes(7));
            header.famHd = _reader.ReadByte();
            // These raw arrays replace the preallocated ones in CurveHeader; they have 5, 6 and 15
            // bytes unless the file ends early, in which case ReadBytes returns fewer.
            header.ramHD = _reader.ReadBytes(5);
            header.adcHD = _reader.ReadBytes(6);
            header.ampHD = _reader.ReadBytes(15);
            header.baseline = _reader.ReadSingle();
            header.SetFilename = ReadPascalString(_reader.ReadBytes(13));
            header.DataFilename = ReadPascalString(_reader.ReadBytes(13));
            header.hysterese = _reader.ReadSingle();
            header.SecondsFraction = _reader.ReadSingle();
            header.PreScaler = _reader.ReadInt32();
            header.PicoSeconds10 = _reader.ReadInt32();
            header.ChannelNameExtended = ReadPascalString(_reader.ReadBytes(13));
            header.DeviceID = ReadPascalString(_reader.ReadBytes(9));
            return header;
        }

        private string BytesToString(byte[] data)
        {
            // Encoding.ASCII turns each byte above 127 into '?'.
            return Encoding.ASCII.GetString(data);
        }

        /// <summary>
        /// The first byte holds the length; characters are taken from index 1 up to and including
        /// that length, and reading stops at the end of the buffer.
        /// </summary>
        private string ReadPascalString(byte[] data)
        {
            string text = "";
            if (data.Length != 0)
            {
                int num = data[0];
                // Each byte maps to the char with the same code. A buffer of 3, 'a', 'b', 'c', 'x'
                // gives "abc", and a length byte of 20 in a 9-byte buffer yields only 8
                // characters.
                for (int i = 1; i <= num && i < data.Length; i++)
                {
                    text += ((char)data[i]).ToString();
                }
            }
            return text;
        }
    }

    /// <summary>
    /// Plain holder of the header fields, declared in the same order in which ReadCurveHeader fills
    /// them.
    /// </summary>
    public class CurveHeader
    {
        public string version;
        public ushort HeaderLength;
        public ushort NumberOfBlocks;
        public byte ChannelNumber;
        public string ChannelName;
        public short BlockNumber = 0;
        public bool BlockInfo = false;
        public string ExperimentName;
        /// <summary>
        /// Must be created with four slots, because ReadCurveHeader writes indices 0 to 3 into this
        /// array rather than replacing it.
        /// </summary>
        public string[] MarkerNames = new string[4];
        public byte dummy;
        public DateTime EndOfRecordDateTime ;
        public int StartAddress = 0;
        public int EndAddress = 0;
        public int BlockLength = 0;
        public byte MuxedMode = 0;
        public bool tbMode = false;
        public int tbRate = 0;
        public float xFactor = 0;
        public float xOffset = 0;
        public string xUserUnit;
        public float yFactor = 0;
        public float yOffset = 0;
        public string yUserUnit;
        public byte famHd = 0;
        public byte[] ramHD = new byte[5];
        public byte[] adcHD = new byte[6];
        public byte[] ampHD = new byte[15];
        public float baseline = 0;
        public string SetFilename;
        public string DataFilename;
        public float hysterese = 0;
        public float SecondsFraction = 0;
        public int PreScaler = 0;
        public int PicoSeconds10 = 0;
        public string ChannelNameExtended;
        public string DeviceID;
    }
}
