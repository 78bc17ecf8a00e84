using System;
using System.IO;
using System.Diagnostics;

namespace Solrilor.TpcFiles
{
	/// <summary>
	/// Reader for TPC data files.
	/// </summary>
	public class TpcFileReader : IDisposable
	{
		/// <summary>
		/// The TPC delegate
		/// </summary>
		/// <param name="percent">Percentage Completed</param>
		/// <param name="filePath">Full File Path</param>
		public delegate void SetProgress(int percent, string filePath);
		public SetProgress FireProgress;
		
		private int _NumberOfSamples;
		private Stream _stream;
		private TpcChannelHeader[] _headers;

		private string _FilePath = "";

		/// <summary>
		/// Constructs an instance.
		/// </summary>
		/// <param name="filename">The path to a valid TPC data file.</param>
		public TpcFileReader(string filename)
		{
			_FilePath = filename;
			_stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
			try
			{
				// The file header must come first. Each channel header must then report the same
				// sample count, or the file is rejected.
				TpcFileHeader h1 = TpcFileHeader.FromStream(_stream);
				_NumberOfSamples = h1.NrOfSamples;
				_headers = new TpcChannelHeader[h1.NrOfTraces];
				for (int i = 0; i < h1.NrOfTraces; i++)
				{
					_headers[i] = TpcChannelHeader.FromStream(_stream);
					if (_headers[i].NrOfSamples != _NumberOfSamples)
						throw new InvalidTpcFileException();
				}
			}
			catch (InvalidTpcFileException e)
			{
				_stream.Dispose();
				_stream = null;
				throw e;
			}
		}

		/// <summary>
		/// Gets the number of traces in the file.
		/// </summary>
		public int NumberOfTraces
		{
			get { return _headers.Length; }
		}

		/// <summary>
		/// Gets the header information for a trace in the file.
		/// </summary>
		/// <param name="traceIndex">The trace/channel (0-7).</param>
		/// <returns>The header.</returns>
		public TpcChannelHeader GetHeader(int traceIndex)
		{
			return _headers[traceIndex];
		}

		/// <summary>
		/// Reads data from a trace into an array.
		/// </summary>
		/// <param name="traceIndex">The trace/channel (0-7).</param>
		/// <param name="start">The offset from the beginning of the curve data.</param>
		/// <param name="buffer">The output buffer to receive the volt data.</param>
		public void ReadData(int traceIndex, int start, double[] buffer, Solrilor.Utils.IWorker worker)
		{
			int resolution = _headers[traceIndex].Resolution;
			// Keeps the upper `resolution` bits of each raw sample. For example, with 16 bits the
			// mask is 0xFFFF.
			ulong datamask = (ulong)((1 << resolution)-1 << (16-resolution));
			double yFactor = _headers[traceIndex].YFactor;
			double yOffset = _headers[traceIndex].YOffset;

			ushort[] rawdata = ReadRawData(traceIndex, start, buffer.Length);
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			for (int k = 0; k < buffer.Length; k++)
			{
				// Cancellation leaves the rest of the buffer unchanged, and the final 100 % report
				// is skipped.
				if (worker.IsCancellationRequested)
				{
					break;
				}
				if (FireProgress != null)
				{
					//Only Frequently
					if (stopwatch.ElapsedTicks > 10)
					{
						int percentProgress = (int)(100d / buffer.Length * k);
						FireProgress(percentProgress, _FilePath);
					}
					stopwatch.Reset();
					stopwatch.Start();
				}
				// Volts = masked raw value × YFactor + YOffset.
				buffer[k] = ((rawdata[k] & datamask) * yFactor + yOffset);
			}
			if (!(worker.IsCancellationRequested) && FireProgress != null)
			{
				FireProgress(100, _FilePath);
				FireProgress(99, _FilePath);//Double Up For No Bad Reason
				FireProgress(100, _FilePath);
			}
		}

		public void ReadData(int traceIndex, int start, double[] buffer)
		{
			int resolution = _headers[traceIndex].Resolution;
			ulong datamask = (ulong)((1 << resolution)-1 << (16-resolution));
			double yFactor = _headers[traceIndex].YFactor;
			double yOffset = _headers[traceIndex].YOffset;

			ushort[] rawdata = ReadRawData(traceIndex, start, buffer.Length);
			Stopwatch stopwatch = new Stopwatch();
			stopwatch.Start();
			for (int k = 0; k < buffer.Length; k++)
			{
				if (FireProgress != null)
				{
					//Only Frequently
					if (stopwatch.ElapsedTicks > 10)
					{
						int percentProgress = (int)(100d / buffer.Length * k);
						FireProgress(percentProgress, _FilePath);
					}
					stopwatch.Reset();
					stopwatch.Start();
				}
				buffer[k] = ((rawdata[k] & datamask) * yFactor + yOffset);
			}
			if (FireProgress != null)
			{
				FireProgress(100, _FilePath);
				FireProgress(99, _FilePath);//Double Up For No Bad Reason
				FireProgress(100, _FilePath);
			}
		}

		/// <summary>
		/// Reads samples from the given trace (curve) in the file.
		/// </summary>
		/// <param name="traceIndex">The trace/channel (0-7).</param>
		/// <param name="start">The offset from the beginning of the curve data.</param>
		/// <param name="buffer">The output buffer to receive the data.</param>
		public void ReadRawData(int traceIndex, int start, ushort[] buffer)
		{
			int count = buffer.Length;
			// Both start and start+count must fall inside the trace, which is given as a sample
			// count, not a byte count.
			if (start<0 || start+count > _NumberOfSamples)
				throw new IndexOutOfRangeException("Trying to read beyond end of data.");

			// Data begins after the 64-byte file header and the 256-byte channel headers. Samples
			// are interleaved, so each sample index spans NumberOfTraces×2 bytes.
			int offset = 0x40 + NumberOfTraces*256 + start*NumberOfTraces*2;
			_stream.Seek(offset, SeekOrigin.Begin);

			BinaryReader r = new BinaryReader(_stream);
			int transferCount = count;
			// Reads are done in chunks of at most 64 KiB of interleaved data. For example, with 8
			// traces a chunk holds 4096 samples per trace.
			if (transferCount*NumberOfTraces*2 > 65536)
				transferCount = 65536/NumberOfTraces/2;
			int bufferOut = 0;
			for (int countRemaining = count; countRemaining>0; ) {
				int toRead = Math.Min(transferCount, countRemaining);
				byte[] data = r.ReadBytes(toRead*NumberOfTraces*2);
				int i = traceIndex*2;
				for (int j = 0; j < toRead; j++) {
					// Little-endian 16-bit sample taken from this trace's slot within each
					// interleaved frame.
					buffer[bufferOut+j] = (ushort)(data[i]+data[i+1]*256);
					i += NumberOfTraces*2;
				}
				bufferOut += toRead;
				countRemaining -= toRead;
			}
		}

		/// <summary>
		/// Reads data from a trace into a new array.
		/// </summary>
		/// <param name="traceIndex">The trace index to read.</param>
		/// <param name="start">The offset from the beginning of the curve data.</param>
		/// <param name="count">The number of bytes to read.</param>
		/// <returns>An array of volt data.</returns>
		public double[] ReadData(int traceIndex, int start, int count)
		{
			double[] result = new double[count];
			ReadData(traceIndex, start, result);
			return result;
		}

		/// <summary>
		/// Reads samples from a trace.
		/// </summary>
		/// <param name="traceIndex">The trace index to read.</param>
		/// <param name="start">The offset from the beginning of the curve data.</param>
		/// <param name="count">The number of samples to read.</param>
		/// <returns>The array of samples.</returns>
		public ushort[] ReadRawData(int traceIndex, int start, int count)
		{
			ushort[] result = new ushort[count];
			ReadRawData(traceIndex, start, result);
			return result;
		}

		/// <summary>
		/// Closes the input stream.
		/// </summary>
		public void Dispose()
		{
			if (_stream != null)
				_stream.Dispose();
		}
	}
}
