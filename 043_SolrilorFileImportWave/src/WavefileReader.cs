/*
 * Reads a WAV stream one frame at a time, where a frame is BlockAlign bytes holding one sample per
 * channel, and wraps each frame in a WavefileSample. It keeps its own byte and frame counters
 * alongside the stream, and ResetStreamPosition clears both together with the position.
 */
using NAudio;
using NAudio.Wave;

namespace Solrilor.FileImport.Wave
{
    public class WavefileReader
    {
        private long _BytesRead;
        private long _SamplesRead;   
        private WavefileDescription _description;
        private WaveStream _stream;

        public WavefileReader(WavefileDescription description, WaveStream stream)
        {
            _description = description;
            _stream = stream;
            _SamplesRead = 0;
            _BytesRead =0;
        }
        
        public long StreamPosition
        {
            get
            {
                return _stream.Position;
            }
            set
            {
                _stream.Position = value;
            }
        }

        public long SamplesRead
        {
            get
            {
                return _SamplesRead;
            }
        }

        public long BytesRead
        {
            get
            {
                return _BytesRead;
            }
        }
        
        public long Length
        {
            get
            {
                return _stream.Length;
            }
        }

        public bool EndOfStream
        {
            get
            {
                // Compares counted bytes with the full stream length; moving the stream through
                // StreamPosition leaves the counter untouched.
                return BytesRead == Length;
                
            }
        }
        public WavefileSample NextSample()
        {
            byte[] data = new byte[_description.BlockAlign];
            // Near the end Read may return fewer than BlockAlign bytes; that partial frame is
            // still wrapped, with its unfilled bytes left at zero, and null comes back only once
            // nothing is read.
            int bytesRead = _stream.Read(data, 0, _description.BlockAlign);
            _BytesRead += bytesRead;

            if(bytesRead > 0)
            {
                _SamplesRead++;
                return new WavefileSample(_description, data);
            }

            return null;
        }

        public void ResetStreamPosition()
        {
            _stream.Position = 0;
            _SamplesRead = 0;
            _BytesRead = 0;
        }
    }
}
