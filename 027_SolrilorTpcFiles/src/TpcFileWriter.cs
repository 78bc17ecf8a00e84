using System;
using System.IO;

namespace Solrilor.TpcFiles
{
	/// <summary>
	/// Provides a way to write TPC files.
	/// </summary>
	public class TpcFileWriter : IDisposable
	{
		private TpcChannelHeader[] headers;
		private Stream stream;
		private int[] dataLengths;
		private ushort[] buffer;
		private int totalWritten;

		/// <summary>
		/// Constructs an instance and creates the specified file.
		/// </summary>
		/// <param name="filename">The path of the file to create.</param>
		/// <param name="nrOfTraces">The number of traces that will be in the file (1-8).</param>
		public TpcFileWriter(string filename, int nrOfTraces)
		{
			this.headers = new TpcChannelHeader[nrOfTraces];
			for (int i = 0; i < nrOfTraces; i++) {
				this.headers[i] = new TpcChannelHeader();
			}
			// The file is created immediately, and a placeholder header with zero samples is
			// written. Close rewrites it with the final counts.
			this.stream = new BufferedStream(new FileStream(filename, FileMode.Create));
			this.dataLengths = new int[nrOfTraces];
			this.buffer = new ushort[65536];
			this.totalWritten = 0;
			DateTime eordate = DateTime.Now;
			for (int i = 0; i < nrOfTraces; i++) {
				headers[i].ChannelNumber = (byte)i;
				headers[i].ChannelName = "Ch" + i;
				headers[i].ExperimentName = "";
				headers[i].EorTime = eordate;
				// The default period is 1 s until SetTimeBase is called.
				headers[i].SamplePeriod = 1.0;
				headers[i].TriggerSample = 0;
				headers[i].YFactor = 1f;
				headers[i].YOffset = 0f;
				headers[i].YUnit = "V";
				headers[i].DeviceId = "";
			}
			WriteHeader();
		}

		/// <summary>
		/// Closes the file after you have appended the required data.
		/// IMPORTANT NOTE: If you can't call this on every invocation (because of exceptions),
		/// please consider using a "using" block so the Dispose() method gets called (which
		/// calls Close()).
		/// </summary>
		public void Close()
		{
			// Pending samples are flushed before the header is rewritten, because the header's
			// sample count includes everything written so far. IO errors during close are
			// swallowed, and the stream is still disposed.
			if (stream != null) {
				try {
					Flush();
					WriteHeader();
				} catch (IOException) {
				} finally {
					stream.Dispose();
					stream = null;
				}
			}
		}

		/// <summary>
		/// Sets the channel number for a given trace in the file.
		/// </summary>
		/// <param name="traceIndex">The trace (0-7).</param>
		/// <param name="chnNum">The new channel number.</param>
		/// <param name="chnName">The new channel name.</param>
		public void SetChannelInfo(int traceIndex, int chnNum, string chnName)
		{
			headers[traceIndex].ChannelNumber = (byte)chnNum;
			headers[traceIndex].ChannelName = chnName;
		}

		/// <summary>
		/// Sets the experiment name for the a given trace.  It may occupy all 8
		/// traces, or it may be unique to each trace.
		/// </summary>
		/// <param name="traceIndex">The trace (0-7).</param>
		/// <param name="expName">The new experiment name (or comment).</param>
		public void SetExperimentName(int traceIndex, string expName)
		{
			headers[traceIndex].ExperimentName = expName;
		}

		/// <summary>
		/// Sets the trigger time.
		/// </summary>
		/// <param name="traceIndex">The trace (0-7).</param>
		/// <param name="eor">The local time of day that the trigger was recevied.</param>
		public void SetEorTime(int traceIndex, DateTime eor)
		{
			headers[traceIndex].EorTime = eor;
		}

		/// <summary>
		/// Sets the timebase for a trace.
		/// </summary>
		/// <param name="traceIndex">The trace (0-7).</param>
		/// <param name="sampleRate_hertz">The sample rate in hertz.</param>
		/// <param name="triggerSample">The sample number (starting at 0) when the 
		/// trigger occurred.</param>
		public void SetTimeBase(int traceIndex, double sampleRate_hertz, int triggerSample)
		{
			headers[traceIndex].SamplePeriod = 1.0/sampleRate_hertz;
			headers[traceIndex].TriggerSample = triggerSample;
		}

		/// <summary>
		/// Sets the Y-axis scaling and position.
		/// </summary>
		/// <param name="traceIndex">The trace (0-7).</param>
		/// <param name="range">The total range of the data in volts.</param>
		/// <param name="offset_percent">100 = bottom of the range fills an entire screen,
		/// 0 = toppt of the range fills an entire screen, etc.</param>
		public void SetYAxis(int traceIndex, double range, double offset_percent)
		{
			headers[traceIndex].SetYAxis(range, offset_percent);
			headers[traceIndex].YUnit = "V";
		}

		/// <summary>
		/// Sets the Y-axis scaling.
		/// </summary>
		/// <param name="traceIndex">The trace (0-7).</param>
		/// <param name="min">The unscaled minimum value (0-65535).</param>
		/// <param name="max">The unscaled maximum value (0-65535).</param>
		/// <param name="yUserUnit">The user unit name.</param>
		public void SetYAxis(int traceIndex, double min, double max, string yUserUnit) 
		{
			// Maps the raw range 0..65535 onto min..max. For example, 0..10 gives a factor of
			// about 0.0001526 and an offset of 0.
			double yFactor = (max-min)/65535.0;
			SetYScaling(traceIndex, yFactor, min, yUserUnit);
		}

		/// <summary>
		/// Sets the y-axis scaling factor, offset and user unit.
		/// </summary>
		/// <param name="traceIndex">The trace (0-7).</param>
		/// <param name="factor">The scaling factor.</param>
		/// <param name="offset">The scaling offset.</param>
		/// <param name="yUserUnit">The user unit name.</param>
		public void SetYScaling(int traceIndex, double factor, double offset, string yUserUnit)
		{
			headers[traceIndex].YFactor = (float)factor;
			headers[traceIndex].YOffset = (float)offset;
			headers[traceIndex].YUnit = yUserUnit;
		}

		/// <summary>
		/// Gets the Y-axis scaling.
		/// </summary>
		/// <param name="traceIndex">The trace (0-7).</param>
		/// <param name="factor">The y factor.</param>
		/// <param name="offset">The y offset.</param>
		public void GetYScaling(int traceIndex, out double factor, out double offset)
		{
			factor = headers[traceIndex].YFactor;
			offset = headers[traceIndex].YOffset;
		}

		/// <summary>
		/// Sets the bit resolution for a trace's data.  If bit resolution is
		/// less than maximum (16), lower bits from the output samples will be
		/// masked out.
		/// </summary>
		/// <param name="traceIndex">The trace (0-7).</param>
		/// <param name="resolution">The resolution in bits.</param>
		public void SetResolution(int traceIndex, int resolution)
		{
			headers[traceIndex].Resolution = resolution;
		}

		/// <summary>
		/// Sets the device ID for a trace.
		/// </summary>
		/// <param name="traceIndex">The trace (0-7).</param>
		/// <param name="deviceId">The device ID.</param>
		public void SetDeviceID(int traceIndex, string deviceId)
		{
			headers[traceIndex].DeviceId = deviceId;
		}

		/// <summary>
		/// Gets the header information for the given trace.
		/// </summary>
		/// <param name="traceIndex">The trace (0-7).</param>
		/// <returns>The header information.</returns>
		public TpcChannelHeader GetHeader(int traceIndex)
		{
			return headers[traceIndex];
		}

		/// <summary>
		/// Appends samples to the given trace.
		/// </summary>
		/// <param name="traceIndex">The trace index (0-7).</param>
		/// <param name="samples">The voltage data to be appended.</param>
		public void AppendSamples(int traceIndex, double[] samples)
		{
			int bridgePointsCount = samples.Length;
			ushort[] samples2 = new ushort [bridgePointsCount];
			double yOffset = headers[traceIndex].YOffset;
			double invYFactor = 1.0F / headers[traceIndex].YFactor;
			for (int i = 0; i < bridgePointsCount; i++) {
				// This is the inverse of the reader's scaling, clamped to 0..65535 and truncated,
				// not rounded. A zero YFactor makes the factor infinite.
				double x = invYFactor*(samples[i]-yOffset);
				if (x < 0) x = 0;
				if (x > 65535) x = 65535;
				samples2[i] = (ushort)x;
			}
			AppendRawSamples(traceIndex, samples2);
		}
		
		/// <summary>
		/// Appends samples to the given trace.  This method is not as safe
		/// as AppendSamples(int, double[]), because no range checking is done on the values.
		/// It is up to you to give values in the 0-65535 range.  For best results,
		/// use the Y-axis scale and offset to control the vertical position and range.
		/// </summary>
		/// <param name="traceIndex">The trace (0-7).</param>
		/// <param name="samples">The sample values to append.</param>
		public void AppendRawSamples(int traceIndex, ushort[] samples)
		{
			// The buffer holds interleaved frames, with this trace's next slot at its own column
			// in the row after its current length.
			int offset = traceIndex + dataLengths[traceIndex]*NrOfTraces;
			int maxOffset = offset+samples.Length*NrOfTraces;
			// The buffer grows so that the highest slot touched fits.
			if (maxOffset >= buffer.Length) {
				ushort[] newBuffer = new ushort [maxOffset+NrOfTraces];
				buffer.CopyTo(newBuffer, 0);
				buffer = newBuffer;
			}
			for (int i = 0; i < samples.Length; i++) {
				buffer[offset] = samples[i];
				offset += NrOfTraces;
			}
			dataLengths[traceIndex] += samples.Length;
			int writeNow = CommonLength();
			// Frames are streamed out only once every trace has more than 65535 samples pending.
			// Traces that lag behind keep the rest in the buffer.
			if (writeNow > 65535)
				StreamOut(writeNow);
		}

		/// <summary>
		/// Appends samples to the given trace.  This method is not as safe
		/// as AppendSamples(int, double[]), because no range checking is done on the values.
		/// It is up to you to give values in the 0-65535 range.  For best results,
		/// use the Y-axis scale and offset to control the vertical position and range.
		/// </summary>
		/// <param name="traceIndex">The trace index (0-7).</param>
		/// <param name="samples">The samples to be appended.</param>
		public void AppendRawSamples(int traceIndex, int[] samples) 
		{
			int bridgePointsCount = samples.Length;
			ushort[] samples2 = new ushort [bridgePointsCount];
			for (int i = 0; i < bridgePointsCount; i++) {
				int x = samples[i];
				if (x < 0) x = 0;
				if (x > 65535) x = 65535;
				samples2[i] = (ushort)x;
			}
			AppendRawSamples(traceIndex, samples2);
		}
		
		/// <summary>
		/// The number of traces in this file.
		/// </summary>
		public int NrOfTraces
		{
			get { return headers.Length; }
		}

		private void WriteHeader()
		{
			// The count covers samples already streamed plus the longest pending trace, so every
			// channel header records the same length, as the reader requires.
			int totalMaxLength = TotalMaxLength();
			TpcFileHeader h = new TpcFileHeader(NrOfTraces, totalMaxLength);
			stream.Seek(0, SeekOrigin.Begin);
			h.WriteToStream(stream);
			for (int i = 0; i < NrOfTraces; i++) {
				headers[i].NrOfSamples = totalMaxLength;
				headers[i].WriteToStream(stream);
			}
		}

		private int CommonLength()
		{
			int result = dataLengths[0];
			for (int i = 1; i < NrOfTraces; i++) {
				if (dataLengths[i] < result) result = dataLengths[i];
			}
			return result;
		}

		private int MaxLength()
		{
			int result = dataLengths[0];
			for (int i = 1; i < NrOfTraces; i++) {
				if (dataLengths[i] > result) result = dataLengths[i];
			}
			return result;
		}

		private int TotalMaxLength()
		{
			return MaxLength() + totalWritten;
		}

		/// <summary>
		/// Shorter traces are padded with zeros up to the longest one before the final write, so
		/// the frames stay complete.
		/// </summary>
		private void Flush() 
		{
			int max = MaxLength();
			for (int i = 0; i < NrOfTraces; i++) {
				for (int j = dataLengths[i]; j < max; j++) {
					buffer[j*NrOfTraces + i] = 0;
				}
			}
			StreamOut(max);
		}

		/// <summary>
		/// Writes the first `count` whole frames, then moves the remaining pending samples to the
		/// front and reduces every trace's length by count.
		/// </summary>
		private void StreamOut(int count)
		{
			BinaryWriter w = new BinaryWriter(stream);
			for (int i = 0; i < NrOfTraces*count; i++) {
				w.Write(buffer[i]);
			}
			int shift = MaxLength()*NrOfTraces - NrOfTraces*count;
			int from = NrOfTraces*count;
			for (int i = 0; i < shift; i++) buffer[i] = buffer[i+from];
			for (int i = 0; i < NrOfTraces; i++) dataLengths[i] -= count;
			totalWritten += count;
		}

		/// <summary>
		/// Disposes this instance (if not already disposed) by calling close.
		/// </summary>
		public void Dispose()
		{
			Close();
		}
	}
}
