/*
 * Presents one VirtualArray<double> as a single-block waveform data source with fixed time
 * metadata and a unit string. Block numbers are ignored: length, data slices and the data array
 * all come from the whole array, and time metadata is the one object built in the constructor. Raw
 * data is not offered, so raw queries return null or false. Clones share the same array but get
 * new time metadata and their own request list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.MeasurementMetaData;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.DataSources
{
	/// <summary>
	/// Datasource containing stored data, and meta data for representing the data in Amplitude and Time.
	/// </summary>
	public partial class TpcVirtualArrayDataSource : WaveformDataSource
	{
		#region Private Members

		#region Constructor

		/// <summary>
		/// Chains to another overload with the same name and waveform and with addToManager set to
		/// true.
		/// </summary>
		public TpcVirtualArrayDataSource(string name, Waveform waveform)
			: this(name, waveform, true)
		{
		}

		/// <summary>
		/// Same as the full constructor below, but always passes addToManager true to the base
		/// class.
		/// </summary>
		internal TpcVirtualArrayDataSource(string name, string yUnit, double sampleRate,
																			 long triggerSample, double triggerTimeSeconds, DateTime startTime,
																			 VirtualArray<double> va)
			: this(name, yUnit, sampleRate, triggerSample, triggerTimeSeconds, startTime, va, true)
		{
		}


		#endregion

		private List<DataRequest> _requests = new List<DataRequest>();

		internal TpcVirtualArrayDataSource(string name, string yUnit, double sampleRate,
																			 long triggerSample, double triggerTimeSeconds, DateTime startTime,
																			 VirtualArray<double> va, bool addToManager)
			: base(CalculationType.None, addToManager)
		{
			_name = name;
			YUnit = yUnit;
			// The sample count comes from va.Length at construction, and va must not be null,
			// since Length is read before _va is assigned.
			_timeMeta = new TimeMetaData(va.Length, sampleRate, triggerSample, triggerTimeSeconds, startTime);
			_va = va;
		}


		#endregion Constructor

		#region fields

		/// <summary>
		/// Name of this datasource
		/// </summary>
		private string _name;
		private string _yUnit;
		/// <summary>
		/// Raw data in Volt
		/// </summary>
		private VirtualArray<double> _va;
		/// <summary>
		/// Time Meta Data
		/// </summary>
		private TimeMetaData _timeMeta;

		#endregion fields

		#region public members

		public string YUnit { get { return _yUnit; } private set { _yUnit = value; } }

		public override bool IsValid
		{
			// Validity only checks that an array is held; its length is not examined.
			get { return _va != null; }
		}

		public override String Name
		{
			get { return _name; }
		}

		public override String Name_BI
		{
			get { return _name; }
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
			get { return _va.Length; }
		}

		public override ReadOnlyCollection<DataRequest> Requests
		{
			// The returned wrapper is a read-only view over the live list, not a copy.
			get { return new ReadOnlyCollection<DataRequest>(_requests); }
		}

		public override String UniqueDataSourceID
		{
			get
			{
				// The ID is created on first read as a new GUID string and stays the same
				// afterwards unless the setter replaces it.
				if (uniqueDataSourceID == null)
				{
					uniqueDataSourceID = Guid.NewGuid().ToString();
				}
				return uniqueDataSourceID;
			}
			set { uniqueDataSourceID = value; }
		}

		public override bool SingletonDataSource
		{
			get { return false; }
		}

		public override AmplitudeMetaData TryGetAmplitudeMetaData()
		{
			// A new metadata object is built on every call. RangeMax at negative infinity and
			// RangeMin at positive infinity form an empty range, so no amplitude bounds are
			// claimed.
			AmplitudeMetaData yMetaData = new AmplitudeMetaData(this.Name);

			yMetaData.HasData = true;
			yMetaData.RangeMax = double.NegativeInfinity;
			yMetaData.RangeMin = double.PositiveInfinity;
			yMetaData.PhysicalUnit = YUnit;
			return yMetaData;
		}

		public override WaveformDataSource Clone()
		{
			// The clone reuses the same array instance and rebuilds time metadata from the
			// original sample rate, trigger sample, trigger time and start time; the chained
			// constructor passes addToManager true.
			return new TpcVirtualArrayDataSource(Name, YUnit,
																					 _timeMeta.SampleRateHertz, _timeMeta.TriggerSample, _timeMeta.TriggerTimeSeconds, _timeMeta.StartTime,
																					 _va);
		}

		public override AmplitudeMetaData GetAmplitudeMetaData()
		{
			return TryGetAmplitudeMetaData();
		}

		public override TimeMetaData TryGetTimeMetaData(int blockNr)
		{
			return _timeMeta;
		}

		public override TimeMetaData GetTimeMetaData(int blockNr)
		{
			return TryGetTimeMetaData(blockNr);
		}

		public override void GetBlockIndexes(TimeAxisType type, double tRelStart, double tRelEnd, out int blockStart, out int blockEnd)
		{
			// There are no blocks in this data source
			blockStart = 0;
			blockEnd = 0;
		}

		public override void GetBlockIndexes(DateTime start, DateTime end, out int blockStart, out int blockEnd)
		{
			// There are no blocks in this data source
			blockStart = 0;
			blockEnd = 0;
		}

		public override bool HasRawData()
		{
			return false;
		}

		public override int[] GetRawData(int blockNumber, long start, long length)
		{
			return null;
		}

		public override double[] GetData(int blockNumber, long start, long length)
		{
			// Start and length are passed to Slice unchanged, and the block number is ignored
			// because there is only one block.
			var small = _va.Slice(start, length);
			return small.ToArray();
		}

		public override long BlockLength(int BlockNr)
		{
			return _va.Length;
		}

		public override TpcRawDataVirtualArray GetRawDataArray(int blockNumber)
		{
			return null;
		}

		// This assumes that the _va is a double va
		public override TpcDataVirtualArray GetDataArray(int blockNumber, DataType dataType)
		{
			// Block number and data type are ignored, and the array is wrapped as it is.
			return new TpcDataVirtualArray(_va);
		}

		public override RecordingLog GetRecordingLog()
		{
			return null;
		}

		public override DateTime GetRecordingLogStartTime()
		{
			// Returns the current time on every call rather than a stored start time.
			return DateTime.Now;
		}

		// Handmade appends
		public override void SaveToHdf(IMeasurement measurement, object description, BackgroundWorkerContext context)
		{
			var dsJob = (DataSourceJob)description;
			// Uses the data-channel append rather than a raw-data one, which matches HasRawData
			// returning false.
			var chan = Hdf_AppendDataChannel(measurement, dsJob.ARGBColor);
			Hdf_AppendBlocks(chan, dsJob, context);
		}

		public override void SetRequests(IEnumerable<DataRequest> requests)
		{
			// The requests argument is not used; unless the source is disposed, listeners are only
			// told that data is available.
			if (!disposed)
			{
				RaiseRequestedDataAvailableEvent();
			}
		}

		public override bool ShouldShowBlock(int blockNr)
		{
			return true;
		}

		#endregion Public members
	}
}
