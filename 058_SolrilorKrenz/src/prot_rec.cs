/*
 * Fixed 180-byte binary header at the start of a krenz .PRO file, with each member marshaled at
 * the byte offset noted beside it. Each text byte array is preceded by a one-byte size field. Init
 * fills a fresh value for writing: text fields are padded with ASCII spaces, and channel_line
 * holds the comma-separated channel numbers 1..n. The reader marshals the same struct from the
 * first bytes of an existing file and splits channel_line on commas.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Solrilor.Krenz
{
    /// <summary>
    /// Pack = 1 removes alignment padding, which the noted offsets depend on, e.g. strSize2 at 0x0D
    /// directly after the 12-byte measure_no.
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct prot_rec
    {
        [MarshalAs(UnmanagedType.U1)]      // strSize1               // @offset 0x00000000
        public byte strSize1;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]      // measure_no             // @offset 0x00000001
        public byte[] measure_no; //[12];
        [MarshalAs(UnmanagedType.U1)]      // strSize2               // @offset 0x0000000D
        public byte strSize2;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]      // comment_1              // @offset 0x0000000E
        public byte[] comment_1; //[36];
        [MarshalAs(UnmanagedType.U1)]      // strSize3               // @offset 0x00000032
        public byte strSize3;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]      // comment_2              // @offset 0x00000033
        public byte[] comment_2; //[36];
        [MarshalAs(UnmanagedType.U1)]      // strSize4               // @offset 0x00000057
        public byte strSize4;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]      // channel_line           // @offset 0x00000058
        public byte[] channel_line; //[60];
        [MarshalAs(UnmanagedType.U1)]      // strSize5               // @offset 0x00000094
        public byte strSize5;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]       // lo_block_no            // @offset 0x00000095
        public byte[] lo_block_no; //[4];
        [MarshalAs(UnmanagedType.U1)]      // strSize6               // @offset 0x00000099
        public byte strSize6;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]       // hi_block_no            // @offset 0x0000009A
        public byte[] hi_block_no; //[4];
        /// <summary>
        /// No CharSet is given, so this char marshals as a single ANSI byte, which is why mass_art
        /// follows one byte later at 0x9F.
        /// </summary>
        public char file_code;        // @offset 0x0000009E
        public byte mass_art;         // @offset 0x0000009F
        public byte mass_wert;        // @offset 0x000000A0
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 19)]      // mass_spare             // @offset 0x000000A1
        public byte[] mass_spare; //[19];

        /// <summary>
        /// Assigns every field of the struct, so a new prot_rec is fully set after one call.
        /// </summary>
        public void Init(int numChannels)
        {
            ASCIIEncoding asciiConverter = new ASCIIEncoding();

            // These size bytes match the declared array lengths for measure_no, the two comments
            // and the two block numbers: 12, 36, 36, 4 and 4.
            strSize1 = 12;
            strSize2 = 36;
            strSize3 = 36;
            strSize4 = 183;
            strSize5 = 4;
            strSize6 = 4;

            measure_no = new byte[strSize1];
            for (int i = 0; i < strSize1; i++)
            {
                measure_no[i] = 0x20;
            }
            // The last of the twelve bytes becomes ASCII '0', after eleven spaces.
            measure_no[11] = 0x30;

            comment_1 = new byte[strSize2];
            for (int i = 0; i < strSize2; i++)
            {
                comment_1[i] = 0x20;
            }

            // The label overwrites only the start of the 36 space-padded bytes, and the rest stay
            // spaces.
            Array.Copy(asciiConverter.GetBytes("TransAS3 Krenz Export"), comment_1, "TransAS3 Krenz Export".Length);

            comment_2 = new byte[strSize3];
            for (int i = 0; i < strSize3; i++)
            {
                comment_2[i] = 0x20;
            }

            channel_line = new byte[strSize4];
            for (int i = 0; i < strSize4; i++)
            {
                channel_line[i] = 0x20;
            }

            string channelNumbers = "";

            // For numChannels 3 the loop builds "1,2,3,".
            for (int i = 1; i < numChannels + 1; i++)
            {
                channelNumbers += i.ToString() + ",";
            }

            byte[] text = asciiConverter.GetBytes(channelNumbers);
            // Length - 1 drops the trailing comma. With zero channels the count is -1 and
            // Array.Copy throws. A list longer than channel_line is cut to its size.
            Array.Copy(asciiConverter.GetBytes(channelNumbers), channel_line, Math.Min(channelNumbers.Length - 1, strSize4));

            // Both block numbers are the ASCII text "   1", right-aligned in four bytes.
            lo_block_no = new byte[] { 0x20, 0x20, 0x20, 0x31 };
            hi_block_no = new byte[] { 0x20, 0x20, 0x20, 0x31 };
            file_code = 'D';

            mass_art = 1;
            mass_wert = 0;
            // A new byte array is zero-filled, so the spare bytes are written as zeros.
            mass_spare = new byte[19];
        }
    }
}
