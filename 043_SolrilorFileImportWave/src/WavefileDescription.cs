/*
 * Captures the format fields of a WAV source as read-only values: bit depth, average byte rate,
 * channel count, sample rate and a frame size in bytes. Three constructors read the same fields
 * from a file path, an open WaveStream or a WaveFormat. The path form opens its own reader and
 * closes it before returning, while the stream form leaves the stream open for its caller.
 */
using NAudio.Wave;

using NAudio;

namespace Solrilor.FileImport.Wave
{
    public class WavefileDescription
    {
        private int _BitsPerSample;
        private int _ByteRate;
        private int _NumberOfChannels;
        private int _SampleRate;
        private int _BlockAlign;
        private string _Format;
      
        public WavefileDescription(string FilePath)
        {
            WaveStream reader = new WaveFileReader(FilePath);
            _BitsPerSample = reader.WaveFormat.BitsPerSample;
            _ByteRate = reader.WaveFormat.AverageBytesPerSecond;
            _NumberOfChannels = reader.WaveFormat.Channels;
            _SampleRate = reader.WaveFormat.SampleRate;
            // Frame size is computed from bit depth and channel count rather than read from the
            // header, for example 16-bit stereo gives 2 * 2 = 4 bytes and 24-bit mono gives 3.
            _BlockAlign = (_BitsPerSample / 8) * _NumberOfChannels;
            // Set to the same constant by every constructor, whatever the source.
            _Format = "WAVE";
            reader.Close();
        }

        public WavefileDescription(WaveStream readerStream)
        {
            _BitsPerSample = readerStream.WaveFormat.BitsPerSample;
            _ByteRate = readerStream.WaveFormat.AverageBytesPerSecond;
            _NumberOfChannels = readerStream.WaveFormat.Channels;
            _SampleRate = readerStream.WaveFormat.SampleRate;
            _BlockAlign = (_BitsPerSample / 8) * _NumberOfChannels;
            _Format = "WAVE";
        }

        public WavefileDescription(WaveFormat format)
        {
            _BitsPerSample = format.BitsPerSample;
            _ByteRate = format.AverageBytesPerSecond;
            _NumberOfChannels = format.Channels;
            _SampleRate = format.SampleRate;
            _BlockAlign = (_BitsPerSample / 8) * _NumberOfChannels;
            _Format = "WAVE";
        }

        public int BitsPerSample
        {
            get
            {
                return _BitsPerSample;
            }
        }

        public int ByteRate
        {
            get
            {
                return _ByteRate;
            }
        }

        public int NumberOfChannels
        {
            get
            {
                return _NumberOfChannels;
            }
        }

        public int SampleRate
        {
            get
            {
                return _SampleRate;
            }
        }

        /// <summary>
        /// WavefileReader uses this as the byte count of each frame it reads.
        /// </summary>
        public int BlockAlign
        {
            get
            {
                return _BlockAlign;
            }
        }

        public string Format
        {
            get
            {
                return _Format;
            }
        }
    }
}
