using System;
using System.IO;
using System.Text;

namespace Solrilor.TpcFiles
{
	/// <summary>
	/// The top-level header in a TPC file. Is always 64 bytes long.
	/// </summary>
	public class TpcFileHeader
	{
		private int nrOfTraces;
		private int nrOfSamples;

        /// <summary>
        /// Generates a TpcFileHeader object.
        /// </summary>
        /// <param name="nrOfTraces">Number of traces.</param>
        /// <param name="nrOfSamples">Number of samples.</param>
		public TpcFileHeader(int nrOfTraces, int nrOfSamples)
		{
			this.nrOfTraces = nrOfTraces;
			this.nrOfSamples = nrOfSamples;
		}

		/// <summary>
		/// Creates a header instance from a byte array.
		/// </summary>
		/// <param name="array">Array of 64 bytes.</param>
		/// <returns>A new header instance.</returns>
		public static TpcFileHeader FromByteArray(byte[] array)
		{
			if (array.Length != 64) {
				throw new ArgumentException("byte array size must be 64.", "array");
			}
			using (MemoryStream s = new MemoryStream(array)) {
				return FromStream(s);
			}
		}

		/// <summary>
		/// Creates a header instance from a stream.
		/// </summary>
		/// <param name="s">The stream.</param>
		/// <returns>A new header instance.</returns>
		public static TpcFileHeader FromStream(Stream s)
		{
			BinaryReader r = new BinaryReader(s, Encoding.Default);
			char[] riff = r.ReadChars(4);
			uint filesize = r.ReadUInt32();
			char[] elsy = r.ReadChars(4);
			char[] wave = r.ReadChars(4);
			uint globalSize = r.ReadUInt32();
			char[] tpc = r.ReadChars(4);
			char[] curv = r.ReadChars(4);
			uint curvSize = r.ReadUInt32();
			ushort curvVersion = r.ReadUInt16();
			r.ReadUInt16();
			uint nrOfTraces = r.ReadUInt32();
			uint traceOffset = r.ReadUInt32();
			uint traceSize = r.ReadUInt32();
			uint dataOffset = r.ReadUInt32();
			uint nrOfSamples = r.ReadUInt32();
			r.ReadUInt32();
			r.ReadUInt32();
			// The five tags must match. The filesize and chunk-size fields are checked further
			// down.
			if (!Check4Char(riff, "RIFF") ||
				!Check4Char(elsy, "ELSY") ||
				!Check4Char(wave, "LIST") ||
				!Check4Char(tpc, "TPC ") ||
				!Check4Char(curv, "CURV")) {
				throw new InvalidTpcFileException();
			} else if (curvVersion != 1 ||
				traceOffset != 64 || traceSize != 256) { // invalid Solrilor LabView standard header
				throw new InvalidTpcFileException();
			} else if (nrOfTraces <0 || nrOfTraces > 1000 || // Better safe than sorry 
						nrOfSamples < 0) {
				throw new InvalidTpcFileException();
			}
			// The data must follow the channel headers directly; this is the same layout the
			// reader's seek formula assumes.
			if (dataOffset != traceOffset + traceSize*nrOfTraces) // valid Solrilor LV std header
				throw new InvalidTpcFileException();
			// Unsigned arithmetic is done in uint before widening to ulong, so a very large
			// product wraps instead of being caught by the size check.
			ulong size =  dataOffset + nrOfSamples*2*nrOfTraces; // File size in bytes
			if (size > int.MaxValue) //Larger file size not permissable by Win32 standard I/O
				throw new InvalidTpcFileException();
			else if (filesize != size - 8 || globalSize != size - 20 || curvSize != size - 32)
				throw new InvalidTpcFileException();
			return new TpcFileHeader((int)nrOfTraces, (int)nrOfSamples);
		}

		/// <summary>
		/// The number of traces.
		/// </summary>
		public int NrOfTraces
		{
			get { return nrOfTraces; }
			set { nrOfTraces = value; }
		}

		/// <summary>
		/// The number of samples per trace.
		/// </summary>
		public int NrOfSamples
		{
			get { return nrOfSamples; }
			set { nrOfSamples = value; }
		}

		/// <summary>
		/// Converts this object into a 64 byte array.
		/// </summary>
		/// <returns>The array.</returns>
		public byte[] ToByteArray()
		{
			byte[] result = new byte[64];
			using (MemoryStream s = new MemoryStream(result)) {
				WriteToStream(s);
			}
			return result;
		}

		/// <summary>
		/// Writes this object into a stream.
		/// </summary>
		/// <param name="s">The stream.</param>
		public void WriteToStream(Stream s)
		{
			// For example, 2 traces with 1000 samples give a data start of 576 and a file size of
			// 4576.
			uint dataStart = (uint)(64+256*nrOfTraces);
			uint fileSize = (uint)(dataStart+nrOfSamples*2*nrOfTraces);
			BinaryWriter w = new BinaryWriter(s, Encoding.Default);
			w.Write('R');
			w.Write('I');
			w.Write('F');
			w.Write('F');
			w.Write(fileSize-8);

			w.Write('E');
			w.Write('L');
			w.Write('S');
			w.Write('Y');

			w.Write('L');
			w.Write('I');
			w.Write('S');
			w.Write('T');
			w.Write(fileSize-20);

			w.Write('T');
			w.Write('P');
			w.Write('C');
			w.Write(' ');

			w.Write('C');
			w.Write('U');
			w.Write('R');
			w.Write('V');
			w.Write(fileSize-32);

			// These four bytes are read back as the version word 1 plus a second word that is not
			// checked.
			w.Write((byte)1);
			w.Write((byte)0);
			w.Write((byte)32);
			w.Write((byte)0);

			w.Write((uint)nrOfTraces);
			w.Write((uint)64); //64 as Unsigned Int32 ;)
			w.Write((uint)256);//256 as Unsigned Int32 ;)
			w.Write(dataStart);
			w.Write((uint)nrOfSamples);

			w.Write((uint)0);
			w.Write((uint)0);
		}

		private static bool Check4Char(char[] field, string expected)
		{
			// Compares only field.Length characters, so a stream that ends early and returns fewer
			// than 4 chars can still pass this check.
			for (int i = 0; i < field.Length; i++) {
				if (field[i] != expected[i]) {
					return false;
				}
			}
			return true;
		}
	}

}
