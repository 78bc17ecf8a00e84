using System;
using System.IO;
using System.Text;

namespace Solrilor.TpcFiles
{
	/// <summary>
	/// Contains the header information of a single TPC channel/curve.
	/// Is always 256 bytes long.
	/// </summary>
	public class TpcChannelHeader
	{
		private byte channelNumber = 1;		// byte (compatibility with TP550)
		private string channelName = "Ch";
		private ushort blockNumber = 1;
		private string experimentName = "";
		private int _EndAddress;
		private DateTime eorTime = DateTime.Now;
		private int triggerSample;
		private int nrOfSamples;
		private double samplePeriod = 1e-6;
		private float yFactor = 1;
		private float yOffset;
		private string yUnit = "V";
		private string deviceId = "";
		private int resolution = 16;

		private string markerName1 = "M1";
		private string markerName2 = "M2";
		private string markerName3 = "M3";
		private string markerName4 = "M4";
		private string dataFilename = "";

        public TpcChannelHeader()
		{
		}

		/// <summary>
		/// Creates a header from a byte array.
		/// </summary>
		/// <param name="array">The array of byte data.</param>
		/// <returns>The new header.</returns>
		public static TpcChannelHeader FromByteArray(byte[] array)
		{
			// FromStream reads exactly 256 bytes, so a longer or shorter array cannot map onto one
			// channel header.
			if (array.Length != 256) {
				throw new ArgumentException("byte array size must be 256.", "array");
			}
			using (MemoryStream s = new MemoryStream(array)) {
				return FromStream(s);
			}
		}

		/// <summary>
		/// Creates a header from a stream.
		/// </summary>
		/// <param name="s">The stream of byte data.</param>
		/// <returns>The new header.</returns>
		public static TpcChannelHeader FromStream(Stream s)
		{
			BinaryReader r = new BinaryReader(s, Encoding.Default);
			// The stream is positioned at a channel header; the first three words are the prefix
			// that WriteToStream emits as 257, 256, 0, and only the middle one is checked.
			r.ReadUInt16();
			ushort id = r.ReadUInt16();
			r.ReadUInt16();
			byte channelNumber = r.ReadByte();
			string channelName = ReadPascalString(r, 8);
			ushort blockNumber = r.ReadUInt16();
			r.ReadByte();
			string experimentName = ReadPascalString(r, 8);
			string startMarkerName = ReadPascalString(r, 9); // markerName1

			string molecWeightLabel = ReadPascalString(r, 9); // markerName2

			string trigVoltLabel = ReadPascalString(r, 9); // markerName3

			string auxiliaryLabel = ReadPascalString(r, 9); // markerName4


			r.ReadByte();

			int eorYear = r.ReadByte();
			int eorMonth = r.ReadByte();
			int eorDay = r.ReadByte();
			int eorHour = r.ReadByte();
			int eorMinute = r.ReadByte();
			int eorSecond = r.ReadByte();
			// The stored value is negated; WriteToStream writes -triggerSample here, so the sign
			// flip keeps a round trip symmetric.
			int triggerSample = -r.ReadInt32();
			// The second field is stored in EndAddress, while the third becomes NrOfSamples and
			// must equal the file header's sample count in TpcFileReader.
			int expEndAddress = r.ReadInt32();
			int chnEndAddress = r.ReadInt32();
			r.ReadByte();

			// A nonzero status byte means the timing fields are ignored and a 1 µs period is
			// assumed. WriteToStream always writes 1 here, so a period written by this class is
			// not read back from the timing fields.
			byte statusByte2 = r.ReadByte();
			int eorNanosec = r.ReadInt32();
			r.ReadSingle();
			r.ReadSingle();
			ReadPascalString(r, 6);
			float xFactor = r.ReadSingle();
			float xOffset = r.ReadSingle();
			string yUnit = ReadPascalString(r, 6);
			r.ReadBytes(6);

			r.ReadByte();
			r.ReadUInt16();

			r.ReadUInt16();
			// Bits per sample; the reader builds its data mask from this value.
			int numberOfPackedValue = r.ReadByte(); // bits/sample
			r.ReadBytes(15);

			r.ReadBytes(17);

			string dataFilename = ReadPascalString(r, 12);

			r.ReadSingle();

			float eorTrigSubsec = r.ReadSingle();
			int periodMultiplier = r.ReadInt32();
			int periodFraction = r.ReadInt16();
			string channelNameExtension = ReadPascalString(r, 12);
			string deviceId = ReadPascalString(r, 8);
			r.ReadBytes(40);

			// The signature is checked only after all 256 bytes are consumed, so the stream sits
			// at the next header even though this one is rejected.
			if (id != 256)
				throw new InvalidTpcFileException();

			double samplePeriod;
			if (statusByte2 != 0) {
				samplePeriod = 1.0e-6;
			} else {
				// Period = nanoseconds plus a 1e-13 s fraction, scaled by the multiplier when it
				// is positive. For example, 500 ns, fraction 0 and multiplier 10 give 5 µs.
				samplePeriod = eorNanosec * 1e-9 + periodFraction * 1e-13;
				if (periodMultiplier > 0)
					samplePeriod *= periodMultiplier;
			}
			DateTime eorTime;
			// Out-of-range date bytes yield DateTime.MinValue instead of an exception from the
			// DateTime constructor. Day 31 is still accepted for short months and would throw, and
			// hour 24 is accepted but always makes the constructor throw.
			if (eorYear > 99 || eorMonth == 0 || eorMonth > 12 || eorDay == 0 || eorDay > 31 || eorHour > 24 || eorMinute > 59 || eorSecond > 59)
				eorTime = DateTime.MinValue;
			else {
				// A two-digit year above 80 maps to 19xx and anything else to 20xx, so 95 becomes
				// 1995 and 5 becomes 2005.
				eorTime = new DateTime(eorYear > 80 ? eorYear + 1900 : eorYear + 2000, eorMonth, eorDay, eorHour, eorMinute, eorSecond);
				// The sub-second fraction is turned into 100 ns ticks and dropped when it falls
				// outside [0,1). For example, 0.25 s gives 2,500,000 ticks.
				eorTime = eorTime.AddTicks(  eorTrigSubsec >= 1.0 || eorTrigSubsec < 0.0 ? 0 : (int)(eorTrigSubsec / 1e-7));
			}

			TpcChannelHeader h = new TpcChannelHeader();
			h.ChannelNumber = channelNumber;
			// A name longer than 8 characters is split between the 8-byte field and the 12-byte
			// extension, and the parts are joined here.
			h.ChannelName = (channelName+channelNameExtension).TrimEnd();
			h.BlockNumber = blockNumber;
			h.ExperimentName = experimentName;
			h.MarkerName1 = startMarkerName;
			h.MarkerName2 = molecWeightLabel;
			h.MarkerName3 = trigVoltLabel;
			h.MarkerName4 = auxiliaryLabel;
			h.EorTime = eorTime;
			h.EndAddress = expEndAddress;
			// NrOfSamples comes from the channel end address field, which WriteToStream fills with
			// nrOfSamples.
			h.NrOfSamples = chnEndAddress;
			h.TriggerSample = triggerSample;
			h.SamplePeriod = samplePeriod;
			h.YFactor = xFactor;
			h.YOffset = xOffset;
			h.YUnit = yUnit;
			h.Resolution = numberOfPackedValue;
			
			h.DeviceId = deviceId;
			h.DataFilename = dataFilename;

			return h;
		}

		/// <summary>
		/// End address.
		/// </summary>
		public int EndAddress
		{
			get { return _EndAddress; }
			set { _EndAddress = value; }
		}

		/// <summary>
		/// The channel number.
		/// </summary>
		public byte ChannelNumber
		{
			get { return channelNumber; }
			set { channelNumber = value; }
		}

		/// <summary>
		/// The channel name.
		/// </summary>
		public string ChannelName
		{
			get { return channelName; }
			set { channelName = value; }
		}

		/// <summary>
		/// The block number (within an experiment set of blocks).
		/// </summary>
		public ushort BlockNumber
		{
			get { return blockNumber; }
			set { blockNumber = value; }
		}

		/// <summary>
		/// The experiment name or comment.
		/// </summary>
		public string ExperimentName
		{
			get { return experimentName; }
			set { experimentName = value; }
		}

		/// <summary>
		/// The end-of-record timestamp of the channel.
		/// </summary>
		public DateTime EorTime
		{
			get { return eorTime; }
			set { eorTime = value; }
		}

		/// <summary>
		/// Trigger sample position.
		/// </summary>
		public int TriggerSample
		{
			get { return triggerSample; }
			set { triggerSample = value; }
		}

		/// <summary>
		/// Number of samples in the data file for this channel.
		/// </summary>
		public int NrOfSamples
		{
			get { return nrOfSamples; }
			set { nrOfSamples = value; }
		}

		/// <summary>
		/// Sample period or time step for the data.
		/// </summary>
		public double SamplePeriod
		{
			get { return samplePeriod; }
			set { samplePeriod = value; }
		}

		/// <summary>
		/// Scale factor for the data (scaled value = DYFactor*int16 data + DYOffset).
		/// </summary>
		public float YFactor
		{
			get { return yFactor; }
			set { yFactor = value; }
		}

		/// <summary>
		/// Scale Offset for the data (scaled value = DYFactor*int16 data + DYOffset).
		/// </summary>
		public float YOffset
		{
			get { return yOffset; }
			set { yOffset = value; }
		}

		/// <summary>
		/// Unit for the scaled data (should be "V" for voltage).
		/// </summary>
		public string YUnit
		{
			get { return yUnit; }
			set { yUnit = value; }
		}

		/// <summary>
		/// Automatically calculate the yFactor and yOffset so that the range is that specified, and
		/// that the offset is also the given percentage of the range.
		/// </summary>
		/// <param name="range">Range in volts.</param>
		/// <param name="offset_percent">100 = bottom of the range fills an entire screen,
		/// 0 = toppt of the range fills an entire screen, etc.</param>
		public void SetYAxis(double range, double offset_percent)
		{
			// Sets YFactor and YOffset so that the range spans 64000 raw steps, with an additional
			// 768-step shift of the offset. For a 10 V range at 50 %, the factor is 0.00015625 and
			// the offset is -5 - 0.12 = -5.12.
			double offset = -offset_percent / 100.0 * range;
			double yFact = (range / 64000.0);
			double yOff = offset-768.0*yFact;
			YFactor = (float)yFact;
			YOffset = (float)yOff;
		}

		/// <summary>
		/// The device ID.
		/// </summary>
		public string DeviceId
		{
			get { return deviceId; }
			set { deviceId = value; }
		}

		/// <summary>
		/// The ADC resolution in bits/sample.
		/// </summary>
		public int Resolution
		{
			get { return resolution; }
			set { resolution = value; }
		}

		/// <summary>
		/// Trigger marker name.
		/// </summary>
		public string MarkerName1
		{
			get { return markerName1; }
			set { markerName1 = value; }
		}

		/// <summary>
		/// Molecular weight marker name.
		/// </summary>
		public string MarkerName2
		{
			get { return markerName2; }
			set { markerName2 = value; }
		}

		/// <summary>
		/// End of record marker name.
		/// </summary>
		public string MarkerName3
		{
			get { return markerName3; }
			set { markerName3 = value; }
		}

		/// <summary>
		/// Auxiliary marker name.
		/// </summary>
		public string MarkerName4
		{
			get { return markerName4; }
			set { markerName4 = value; }
		}

		/// <summary>
		/// The original filename of the data.
		/// </summary>
		public string DataFilename
		{
			get { return dataFilename; }
			set { dataFilename = value; }
		}

		/// <summary>
		/// Converts the header into a 256 byte array.
		/// </summary>
		/// <returns>The byte array.</returns>
		public byte[] ToByteArray()
		{
			byte[] b = new byte[256];
			using (MemoryStream s = new MemoryStream(b)) {
				WriteToStream(s);
			}
			return b;
		}

		/// <summary>
		/// Writes the header to the specified stream.
		/// </summary>
		/// <param name="s">The output stream.</param>
		public void WriteToStream(Stream s)
		{
			double p = samplePeriod;
			int u;
			int t;
			// Periods above 1 s are divided by 10 until they are at most 1, with u counting the
			// matching power of ten. For example, 25 s becomes p = 0.25 and u = 100. A period of 1
			// s or less stores a multiplier of 0.
			if (p > 1.0) {
				u = 1;
				while (p > 1.0) { p /= 10; if (u < 1000000000) u *= 10; }
			} else {
				u = 0;
			}
			// The period is split into whole nanoseconds, rounded, plus a remainder in 1e-13 s
			// units. This mirrors the formula in FromStream.
			t = (int)(p / 1e-9 + 0.5);
			int ft = (int)((p-t*1e-9)/1e-13 + 0.5);
			BinaryWriter w = new BinaryWriter(s, Encoding.Default);
			// The reader checks only this second word, which must be 256.
			w.Write((ushort)257);				// 257 = signature/file flags word
			w.Write((ushort)256);				// 256 = block size words
			w.Write((ushort)0);					// Padding

			// Header starts here
			w.Write(channelNumber);

			WritePascalString(w, channelName, 8);

			w.Write(blockNumber);
			w.Write((byte)0);
			WritePascalString(w, experimentName, 8);
			WritePascalString(w, markerName1, 9);
			WritePascalString(w, markerName2, 9);
			WritePascalString(w, markerName3, 9);
			WritePascalString(w, markerName4, 9);
			w.Write((byte)0);
			w.Write((byte)(eorTime.Year%100));
			w.Write((byte)eorTime.Month);
			w.Write((byte)eorTime.Day);
			w.Write((byte)eorTime.Hour);
			w.Write((byte)eorTime.Minute);
			w.Write((byte)eorTime.Second);
			// Written negated to match the negation in FromStream.
			w.Write(-triggerSample);
			w.Write(nrOfSamples - 1 - triggerSample);
			w.Write(nrOfSamples);
			w.Write((byte)1); //status byte
			w.Write((byte)0);
			w.Write(t);
			w.Write((float)1.0);
			w.Write((float)0.0);
			WritePascalString(w, "s", 6);
			w.Write(yFactor);
			w.Write(yOffset);
			WritePascalString(w, yUnit, 6);
			
			w.Write((byte)0);
			w.Write((byte)0);
			w.Write((ushort)0);
			w.Write((ushort)0);

			w.Write((byte)0);
			w.Write((ushort)0);
			// The top `resolution` bits are set. For example, 12 bits gives 0xFFF0. Only values in
			// 1..16 give a mask that fits the ushort.
			int mask = ((1 << resolution)-1) << (16-resolution); // Data mask with proper bit resolution;
			w.Write((ushort)mask);

			w.Write((byte)resolution);
			w.Write((byte)0);
			w.Write((byte)0);
			w.Write((byte)0);
			w.Write((short)0);
			w.Write((byte)0);
			w.Write((byte)0);
			w.Write((float)0.0);
			w.Write((float)0.0);
			w.Write((float)0.0);
			WritePascalString(w, "", 12);

			WritePascalString(w, dataFilename, 12);

			w.Write((float) 0.0);
			// The seconds fraction is computed from whole-second truncation, so only the
			// sub-second part is stored and is restored as ticks on read.
			DateTime start = new DateTime(eorTime.Year, eorTime.Month, eorTime.Day, eorTime.Hour, eorTime.Minute, eorTime.Second);
			float trigTimeFrac = (float)(eorTime-start).TotalSeconds;
			w.Write(trigTimeFrac);
			w.Write(u);
			w.Write((short)ft);
			// Characters from index 8 onward go into the 12-byte extension field, which FromStream
			// appends back onto the name.
			if (channelName.Length >= 9)
				WritePascalString(w, channelName.Substring(8), 12);
			else
				WritePascalString(w, "", 12); // Gain-cor channelName

			WritePascalString(w, deviceId, 8);
			for (int track = 0; track < 40; track++) {
				w.Write((byte)0);
			}
		}

		/// <summary>
		/// Writes a length byte followed by exactly len bytes, truncating longer text and
		/// space-padding shorter text, so the field width is always 1+len. Each char is cast
		/// straight to a byte, so non-ASCII characters lose their upper bits.
		/// </summary>
		private void WritePascalString(BinaryWriter w, string s, int len)
		{
			int dataLen = s.Length;
			if (dataLen > len) dataLen = len;
			w.Write((byte)dataLen);
			for (int i = 0; i < dataLen; i++) 
			{
				w.Write((byte)s[i]);
			}
			for (int i = dataLen; i < len; i++) 
			{
				w.Write((byte)32);
			}
		}

		/// <summary>
		/// Always consumes 1+length bytes whatever the stored length is, so the following fields
		/// stay aligned.
		/// </summary>
		private static string ReadPascalString(BinaryReader r, int length)
		{
			StringBuilder sb = new StringBuilder(length);
			byte stringLen = r.ReadByte();
			for (int i = 0; i < length; i++) {
				char c = (char)r.ReadByte();
				if (i < stringLen)
					sb.Append(c);
			}
			return sb.ToString();
		}
	}
}
