// Stand-in for NLayer.NAudioSupport's frame adapter (the package is not served): shows an NAudio
// Mp3Frame to NLayer as an IMpegFrame; the header fields come from the frame's first four bytes.
namespace NLayer.NAudioSupport
{
    internal class Mp3FrameWrapper : IMpegFrame
    {
        private NAudio.Wave.Mp3Frame _frame;
        private int _bitPosition;

        public NAudio.Wave.Mp3Frame Frame
        {
            get { return _frame; }
            set
            {
                _frame = value;
                Reset();
            }
        }

        private byte[] Data => _frame.RawData;

        public int SampleRate => _frame.SampleRate;

        public int SampleRateIndex => (Data[2] >> 2) & 3;

        public int FrameLength => _frame.FrameLength;

        public int BitRate => _frame.BitRate;

        public MpegVersion Version
        {
            get
            {
                switch ((Data[1] >> 3) & 3)
                {
                    case 0: return MpegVersion.Version25;
                    case 2: return MpegVersion.Version2;
                    case 3: return MpegVersion.Version1;
                    default: return MpegVersion.Unknown;
                }
            }
        }

        public MpegLayer Layer
        {
            get
            {
                int bits = (Data[1] >> 1) & 3;
                return bits == 0 ? MpegLayer.Unknown : (MpegLayer)(4 - bits);
            }
        }

        public MpegChannelMode ChannelMode => (MpegChannelMode)((Data[3] >> 6) & 3);

        public int ChannelModeExtension => (Data[3] >> 4) & 3;

        public int SampleCount => _frame.SampleCount;

        public int BitRateIndex => (Data[2] >> 4) & 15;

        public bool IsCopyrighted => _frame.Copyright;

        public bool HasCrc => _frame.CrcPresent;

        public bool IsCorrupted => false;

        /// <summary>Goes back to the first bit after the header (and its CRC).</summary>
        public void Reset()
        {
            _bitPosition = (HasCrc ? 6 : 4) * 8;
        }

        /// <summary>Reads the next bitCount bits, most significant first; zeros past the end.</summary>
        public int ReadBits(int bitCount)
        {
            int value = 0;
            for (int i = 0; i < bitCount; i++, _bitPosition++)
            {
                int index = _bitPosition >> 3;
                int bit = index < Data.Length ? (Data[index] >> (7 - (_bitPosition & 7))) & 1 : 0;
                value = (value << 1) | bit;
            }
            return value;
        }
    }
}
