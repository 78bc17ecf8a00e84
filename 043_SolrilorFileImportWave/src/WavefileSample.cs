/*
 * Holds the raw bytes of one frame and extracts channel values from them, using the bit depth from
 * the shared description to find each channel's byte offset. Only the first two speaker positions
 * are addressed: Front_Left at offset 0 and Front_Right at one sample width. GetFloatValue scales
 * 16-bit samples to the range -1 to just under 1 and returns NaN for other depths or positions.
 * GetValue returns a 16-bit integer or null. The private helpers build big-endian integers, plain
 * or two's complement, from byte arrays.
 */
using System;
using System.Text;

namespace Solrilor.FileImport.Wave
{
    public class WavefileSample
    {
        private byte[] _samples;
        private WavefileDescription _description;

        public WavefileSample(WavefileDescription description, byte[] data)
        {
            _description = description;
            _samples = data;
        }

        public int? GetValue(SpeakerPosition position)
        {
            int bytesPerSample = _description.BitsPerSample / 8;
            int numberOfChannels = _description.NumberOfChannels;
            // At least two bytes, so ToInt16 always has two bytes to read; for 8-bit data the
            // second byte stays zero.
            byte[] temp = new byte[Math.Max(bytesPerSample, 2)];

            if (position == SpeakerPosition.Front_Left)
            {
                for (int i = 0; i < bytesPerSample; i++)
                {
                    temp[i] = _samples[i];
                }
                // ToInt16 reads the two bytes in the platform's byte order.
                return BitConverter.ToInt16(temp, 0);
            }
            else if (position == SpeakerPosition.Front_Right)
            {
                for (int i = bytesPerSample; i < (bytesPerSample * 2); i++)
                {
                    temp[i - bytesPerSample] = _samples[i];
                }
                return BitConverter.ToInt16(temp, 0);
            }

            return null;
        }

        public float GetFloatValue(SpeakerPosition position)
        {
            int bytesPerSample = _description.BitsPerSample / 8;
            int numberOfChannels = _description.NumberOfChannels;
            byte[] temp = new byte[bytesPerSample];

            if (position == SpeakerPosition.Front_Left)
            {
                for (int i = 0; i < bytesPerSample; i++)
                {
                    temp[i] = _samples[i];
                }
                return ConvertAudioData(temp);
            }
            else if (position == SpeakerPosition.Front_Right)
            {
                for (int i = bytesPerSample; i < (bytesPerSample * 2); i++)
                {
                    temp[i - bytesPerSample] = _samples[i];
                }
                return ConvertAudioData(temp);
            }

            return float.NaN;
        }

        private float ConvertAudioData(byte[] data)
        {
            if (_description.BitsPerSample == 16)
            {
                int x = BitConverter.ToInt16(data, 0);
                // Divides by 32768 so that 16384 maps to 0.5, -32768 to -1.0 and 32767 to about
                // 0.99997.
                return (float)(1.0 / 32768.0 * x);
            }
            else
            {
                return float.NaN;
            }            
        }
        
        public bool IsTwosComplement
        {
            get
            {
                // The WAV format stores 8-bit samples unsigned and wider samples signed.
                return _description.BitsPerSample != 8;
            }
        }

        private int GetValue(byte[] data)
        {
            int value = 0;
            
            for (int i = 0; i < data.Length; i++)
            {
                // The first byte is the most significant, so {0x01, 0x02} becomes 0x0102, or 258.
                value += data[i] << ((data.Length - 1 - i) * 8);
            }

            return value;
        }

        private int? GetTwosComplementValue(byte[] data)
        {
            if (data.Length == 0)
            {
                return null;
            }

            int value = 0;            

            // A set top bit in the first byte marks a negative value, which is decoded by
            // inverting, adding one and negating; {0xFF, 0xFE} inverts to 1 and returns -2.
            if ((data[0] & 128) == 128)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    value += (byte)(~data[i]) << ((data.Length - 1 - i) * 8);
                }
                return (value + 1) * -1;
            }
            else
            {
                for (int i = 0; i < data.Length; i++)
                {
                    value += data[i] << ((data.Length - 1 - i) * 8);
                }
                return value;
            }
        }

        public static byte[] GetTwosComplement(int value)
        {
            // GetBytes returns the four bytes of the int in platform byte order; a negative value
            // is already held in two's complement form.
            return BitConverter.GetBytes(value);
        }
    }
}
