using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.MeasurementMetaData;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.DataSources
{
	/// <summary>
	/// Wraps an IPointDataSource as a single-block waveform source; data is taken as already in
	/// volts and seconds, so there is no raw data.
	/// </summary>
	public class TpcPointDataSource : WaveformDataSource
	{
		private IPointDataSource _dataSource;
		private bool _ownsDataSource = true;
		private string _uniqueDataSourceID;

		private AmplitudeMetaData _yMetaData;
		private TimeMetaData _timeMetaData;

		private List<DataRequest> _requests = new List<DataRequest>();
		private readonly object _lockData = new object();

		public TpcPointDataSource(IPointDataSource dataSource)
			: base(CalculationType.None, true)
		{
			_dataSource = dataSource;
			if (_dataSource != null)
			{
				_dataSource.DataChanged += _dataSource_DataChanged;
				// We need to have dummy metadata even if we donot get any (either timemdata or amplitudemetadata or both.
				_timeMetaData = new TimeMetaData(0, 0, 0, _dataSource.StartTime);
				_yMetaData = new AmplitudeMetaData(_dataSource.Name);
				_yMetaData.SetPhysicalConversion(_dataSource.Unit, 1, 0);
				_yMetaData.SetRawDataInfo(0, 0, 1, 0);
			}
		}

		public override bool IsValid
		{
			get { return _dataSource != null && _dataSource.IsValid; }
		}

		public override String Name
		{
			get
			{
				if (_dataSource != null)
				{
					return _dataSource.Name;
				}
				return "";
			}
		}

		public override String Name_BI
		{
			get
			{
				if (_dataSource != null)
				{
					return _dataSource.Name;
				}
				return "";
			}
		}

		public override String DeviceName
		{
			get { return ""; }
		}

		public override int NrOfBlocks
		{
			get { return 1; }
		}

		public override long TotalBlockLength
		{
			get
			{
				if (_dataSource == null)
				{
					return 0;
				}
				return _dataSource.Length;
			}
		}

		public override ReadOnlyCollection<DataRequest> Requests
		{
			// Returns a snapshot copied under the lock, so callers can enumerate it while
			// SetRequests replaces the list.
			get { lock (_lockData) { return new ReadOnlyCollection<DataRequest>(_requests.ToArray()); } }
		}

		public override String UniqueDataSourceID
		{
			get
			{
				// The ID is created lazily once and kept; a value set explicitly is never
				// overwritten.
				if (_uniqueDataSourceID == null)
				{
					_uniqueDataSourceID = Guid.NewGuid().ToString();
				}
				return _uniqueDataSourceID;
			}
			set { _uniqueDataSourceID = value; }
		}

		public override String DataSourceIdentifier
		{
			get
			{
				if (PointDataSource == null)
				{
					return "";
				}
				return PointDataSource.DataSourceIdentifier;
			}
		}

		public override bool SingletonDataSource
		{
			get { return false; }
		}

		public IPointDataSource PointDataSource
		{
			get { return _dataSource; }
		}

		private void _dataSource_DataChanged(object sender, EventArgs e)
		{
			RaiseDataChangedEvent();
		}

		protected override void Dispose(bool disposing)
		{
			// This source subscribed to DataChanged, so it unsubscribes; the wrapped source is
			// disposed only by the source it was handed to, not by a clone.
			if (disposing && _dataSource != null)
			{
				_dataSource.DataChanged -= _dataSource_DataChanged;
				if (_ownsDataSource)
				{
					_dataSource.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		public void SetAmplitudeMetaData(AmplitudeMetaData yMetaData)
		{
			_yMetaData = yMetaData;
		}

		public void SetTimeMetaData(TimeMetaData tMetaData)
		{
			_timeMetaData = tMetaData;
		}

		public override long BlockLength(int BlockNr)
		{
			if (_dataSource == null)
			{
				return 0;
			}
			return _dataSource.Length;
		}

		public override WaveformDataSource Clone()
		{
			// The clone shares the same IPointDataSource and gets fresh placeholder metadata, so
			// metadata set through the setters is not carried over. Disposing the clone leaves the
			// shared source to the original.
			return new TpcPointDataSource(_dataSource) { _ownsDataSource = false };
		}

		public override AmplitudeMetaData GetAmplitudeMetaData()
		{
			return _yMetaData;
		}

		public override void GetBlockIndexes(TimeAxisType type, double tRelStart, double tRelEnd, out int blockStart, out int blockEnd)
		{
			// There are no blocks in a point data source
			blockStart = 0;
			blockEnd = 0;
		}

		public override void GetBlockIndexes(DateTime start, DateTime end, out int blockStart, out int blockEnd)
		{
			// There are no blocks in a point data source
			blockStart = 0;
			blockEnd = 0;
		}

		// this assumes the IPointDataSource is in volts / seconds
		public override double[] GetData(int blockNumber, long start, long length)
		{
			return _dataSource.GetData(start, length);
		}

		public override TpcDataVirtualArray GetDataArray(int blockNumber, DataType dataType)
		{
			double[] arr = GetData(blockNumber, 0, BlockLength(blockNumber));
			return new TpcDataVirtualArray(new TpcMemoryArrayBackingStore(-1, 'A', -1, new Solrilor.SignalProcessing.VirtualArray.VirtualArray<double>(arr)));
		}

		public override int[] GetRawData(int blockNumber, long start, long length)
		{
			throw new NotImplementedException();
		}

		public override TpcRawDataVirtualArray GetRawDataArray(int blockNumber)
		{
			throw new NotImplementedException();
		}

		public override RecordingLog GetRecordingLog()
		{
			return null;
		}

		public override DateTime GetRecordingLogStartTime()
		{
			return DateTime.MinValue;
		}

		public override TimeMetaData GetTimeMetaData(int blockNr)
		{
			if (_timeMetaData == null)
			{
				return null;
			}
			// Only block 0 exists; any higher block number gives null.
			if (blockNr > 0)
			{
				return null;
			}

			if (_dataSource == null)
			{
				return null;
			}
			double tStart;
			double tEnd;
			_dataSource.GetXRange(out tStart, out tEnd);
			// Time metadata is rebuilt on every call from the source's current length and X range,
			// so it follows data that is still growing.
			var xmetaData = new TimeMetaData(_dataSource.Length, tStart, tEnd, _dataSource.StartTime);

			return xmetaData;
		}

		public override bool HasRawData()
		{
			return false;
		}

		// Handmade appends
		public override void SaveToHdf(IMeasurement measurement, object description, BackgroundWorkerContext context)
		{
			DataSourceJob dsJob = (DataSourceJob)description;
			IChannel chan = Hdf_AppendRawDataChannel(measurement, dsJob.ARGBColor);
			Hdf_AppendBlocks(chan, dsJob, context);
		}

		public override void SetRequests(IEnumerable<DataRequest> requests)
		{
			lock (_lockData)
			{
				_requests.Clear();
				_requests.AddRange(requests);
			}
			FulfillRequests();
		}

		public override bool ShouldShowBlock(int blockNr)
		{
			return true;
		}

		public override AmplitudeMetaData TryGetAmplitudeMetaData()
		{
			 // The unit is refreshed from the point source each call and written into the shared
			 // metadata object, so any metadata set from outside is changed as well.
			 _yMetaData.PhysicalUnit = PointDataSource.Unit;
			return _yMetaData;
		}

		public override TimeMetaData TryGetTimeMetaData(int blockNr)
		{
			return GetTimeMetaData(blockNr);
		}

		/// <summary>
		/// Runs outside _lockData, and any exception skips the data-available event for all
		/// requests.
		/// </summary>
		private void FulfillRequests()
		{
			try
			{
				foreach (DataRequest req in _requests)
				{
					req.PointData = _dataSource.GetXYData(req.StartSample, req.NumberOfSamples);
				}
				RaiseRequestedDataAvailableEvent();
			}
			catch (Exception)
			{
				/* Ignore errors*/
			}
		}

		public void GetStartAndEndSamples(double tStart, double tEnd, out long start, out long end)
		{
			_dataSource.GetStartAndEndSamples(tStart, tEnd, out start, out end);
		}

		/// <summary>
		/// Gets the first and last X-value (time or sample number) 
		/// </summary>
		/// <param name="tStart">Time of first sample</param>
		/// <param name="tEnd">Time of last sample</param>
		public void GetXRange(out double tStart, out double tEnd)
		{
			_dataSource.GetXRange(out tStart, out tEnd);
		}

		/// <summary>
		/// Gets the minimum and maximum Y-value
		/// </summary>
		/// <param name="yMin">Minimum value</param>
		/// <param name="yMax">Maximum value</param>
		public void GetYRange(out double yMin, out double yMax)
		{
			// We must read the data
			_dataSource.GetYRange(out yMin, out yMax);
		}

		protected override void Hdf_AppendBlocks(IChannel channel, DataSourceJob sourceJob, BackgroundWorkerContext context)
		{

			// Saves the point series as evenly sampled data by linear interpolation between
			// consecutive points, in chunks, with progress and cancellation after each point.
			var yMetaData = TryGetAmplitudeMetaData();
			Stopwatch watch = new Stopwatch();
			watch.Start();

			foreach (BlockSaveJob bsj in sourceJob.Blocks)
			{
				int blockNr = bsj.BlockNr;
				long start = bsj.StartSample;
				long end = bsj.EndSample;
				long len = end - start + 1;

				Utils.DataReductionEngine meanStatCalculator;
				var blockInfo = PrepareBlock(blockNr, bsj, yMetaData, out meanStatCalculator);

				// Then derive sample time in a number of ways ....

				// First we must try to get it from the global vars

				double sampleRate = double.NaN;

				// The sample rate comes from the first input of the first board of the first
				// device when a recording exists there. If a second recording has a different
				// rate, the second one wins. Only when no such recording exists is the point
				// source's own rate used.
				if (Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem.Devices.Count > 0 &&
					Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem.Devices[0].Boards.Count > 0 &&
					Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem.Devices[0].Boards[0].Inputs.Count > 0 &&
					Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem.Devices[0].Boards[0].Inputs[0].RecordedBlocks.Count > 0)
				{
					var aDevice = Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem.Devices[0];
					var aRecording = aDevice.Boards[0].Inputs[0].RecordedBlocks[0];

					// we should have a valid dt here
					sampleRate = aRecording.TMetaData.SampleRateHertz;

					// Check this to make sure that we have different dt for the case where there is more than one recording
					if (aDevice.Boards[0].Inputs[0].RecordedBlocks.Count > 1)
					{
						var aRecording1 = aDevice.Boards[0].Inputs[0].RecordedBlocks[1];
						if (sampleRate != aRecording1.TMetaData.SampleRateHertz)
						{
							sampleRate = aRecording1.TMetaData.SampleRateHertz;
						}
					}
				}
				else
				{
					sampleRate = PointDataSource.SampleRate;
				}

				// A rate of 0 gives an infinite dt, and NaN gives NaN. With either, the
				// interpolation loop below adds at most one sample per point.
				double dt = 1.0 / sampleRate;
				var chanBlock = channel.AppendBlock();
				chanBlock.SampleRateHertz = sampleRate;
				chanBlock.StartTime = blockInfo.StartTime;
				chanBlock.TriggerSample = blockInfo.TriggerSample;
				chanBlock.TriggerTimeSeconds = blockInfo.TriggerTimeSeconds;
				long offset = start;
				long toReadCount = len;
				int BUFFERSIZE = 1024 * 1024;
				long samplesWritten = 0;
				bool firstTime = true;
				// Interpolation starts from the origin (0, 0), so the first segment runs from
				// x = 0 up to the first point.
				double xNew = 0;
				double yNew = 0;
				while (toReadCount > 0)
				{
					// Reads at most 1M points per pass; 1,048,576 is within int range, so the cast
					// is lossless.
					var toRead = (int)Math.Min(toReadCount, BUFFERSIZE);

					// Read the XY data from the data source
					List<Point> xyData = _dataSource.GetXYData(offset, toRead);

					// Now  recalculate XY data to be corresponding to data sampled at a fixed sample rate
					List<double> converted = new List<double>();
					for (int i = 0; i < xyData.Count; ++i)
					{
						Point pt = xyData[i];
						double delta = pt.X - xNew;
						double xPrev = xNew;

						// Slope of the newly added line segment
						double k = (pt.Y - yNew) / (delta / dt);

						int count = 0;
						// Emits one sample per dt in [xNew, xNew + delta). The start sample, count
						// 0, was already written as the end of the previous segment, so it is
						// skipped except for the very first output sample.
						for (double x = xNew; x < xNew + delta; x += dt)
						{
							xPrev = x;
							double newY = yNew + k * count;
							// Always add first sample since no other data will be available later.
							if (firstTime || count != 0)
							{
								converted.Add(newY);
							}
							++count;
						}
						// firstTime stays true until something has been written, so the start
						// sample of the first non-empty segment is kept.
						firstTime &= (converted.Count == 0);
						// The next segment starts from the last interpolated value rather than the
						// exact point, so rounding errors carry forward instead of jumping.
						yNew = converted.Count > 0 ? (double)converted[converted.Count - 1] : pt.Y;
						xNew = xPrev;

						samplesWritten = 1;
						// Flushes every 32768 samples, which is 256 KB of doubles, to keep the
						// list small.
						if (converted.Count >= BUFFERSIZE / 32)
						{
							var fourMB = converted.ToArray();
							chanBlock.AppendData(fourMB, 0, fourMB.Length);
							converted.Clear();
						}
						// Advances one point per input point. The chunk offset and the remaining
						// count track points read, not samples written.
						Progress(context, samplesWritten, watch, ref offset, ref toReadCount);
					}
					if (converted.Count > 0)
					{
						var fourMB = converted.ToArray();
						chanBlock.AppendData(fourMB, 0, fourMB.Length);
					}
					// The extra call after each chunk only reports progress and checks for
					// cancellation; it does not advance the offset or remaining count.
					Progress(context, 0, watch, ref offset, ref toReadCount);
				}
			}
		}

		private void Progress(BackgroundWorkerContext context, long samplesWritten, Stopwatch watch, ref long offset, ref long toGo)
		{
			offset += samplesWritten;
			toGo -= samplesWritten;
			context.SamplesSaved += samplesWritten;
			// SamplesTotal must be non-zero, or the percentage is an infinity or NaN cast to int.
			var percentage = (int)(100.0 / context.SamplesTotal * context.SamplesSaved);
			// Reporting and the cancel check are throttled to at most once every 100 ms.
			// Cancellation surfaces as an exception out of the save.
			if (context.Worker != null && watch.ElapsedMilliseconds >= 100)
			{
				context.Worker.ReportProgress(percentage);
				if (context.Worker != null)
				{
					context.Worker.ThrowIfCancellationRequested();
				}
				watch.Restart();
			}
		}
	}
}
