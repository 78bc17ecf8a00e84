// Stand-in for NLayer.NAudioSupport's Mp3FrameDecompressor (the package is not served): decodes
// the MP3 frames that NAudio's Mp3FileReader reads with the managed NLayer decoder, in place of
// Windows' ACM codec, which is absent under Mono. Like the ACM codec it gives 16-bit PCM.
using System;
using NAudio.Wave;

namespace NLayer.NAudioSupport
{
    /// <summary>Decodes NAudio MP3 frames to 16-bit PCM with NLayer.</summary>
    public class Mp3FrameDecompressor : IMp3FrameDecompressor
    {
        private readonly MpegFrameDecoder _decoder = new MpegFrameDecoder();
        private readonly Mp3FrameWrapper _frame = new Mp3FrameWrapper();
        private float[] _samples = new float[1152 * 2];

        /// <summary>Creates a decoder for the stream of the given MP3 format.</summary>
        public Mp3FrameDecompressor(WaveFormat sourceFormat)
        {
            OutputFormat = new WaveFormat(sourceFormat.SampleRate, 16, sourceFormat.Channels);
        }

        public WaveFormat OutputFormat { get; }

        /// <summary>Decodes one frame into dest; returns the number of bytes written.</summary>
        public int DecompressFrame(Mp3Frame frame, byte[] dest, int destOffset)
        {
            _frame.Frame = frame;
            int needed = frame.SampleCount * 2;
            if (_samples.Length < needed)
                _samples = new float[needed];
            int count = _decoder.DecodeFrame(_frame, _samples, 0);
            for (int i = 0; i < count; i++)
            {
                float sample = Math.Max(-1f, Math.Min(1f, _samples[i]));
                short pcm = (short)Math.Round(sample * short.MaxValue);
                dest[destOffset + 2 * i] = (byte)pcm;
                dest[destOffset + 2 * i + 1] = (byte)(pcm >> 8);
            }
            return count * 2;
        }

        public void Reset()
        {
            _decoder.Reset();
        }

        public void Dispose()
        {
        }
    }
}
