using System;
using System.Collections.Generic;
using WaveformDataSourceClass = Solrilor.DataSources.WaveformDataSource;

using Solrilor.TpcAccess;
using Solrilor.MeasurementMetaData;

using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.TransPC.Devices;
using System.Collections;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Interfaces;

namespace Solrilor.DataSources
{
    /// <summary>
    /// Digital Datasource
    /// A TpcDigitalDataSource linked with a DataSource (that contains raw data ) 
    /// returns the raw data values obtained with a certain mask as doubles (i.e. 0.0 or 1.0 value).
    /// Also the BlockLength, NrOfBlocks, etc. of the internal source are accessible
    /// Uses the MarkerName as name of the datasource
    /// </summary>
    public class TpcDigitalDataSource : WaveformDataSourceClass
    {

        #region Members
        /// <summary>
        /// A single-bit mask. Its bit position is log2 of the mask, e.g. mask 8 gives index 3.
        /// </summary>
        private int _markerMask;
        private string _cachedName;
        #endregion

        #region CTD

        public TpcDigitalDataSource(WaveformDataSourceClass source, int markerMask)
            : this(source, markerMask, true)
        {
        }

        /// <summary>
        /// Links this source as the drain of the given source. All block, time and metadata queries
        /// then go to it.
        /// </summary>
        public TpcDigitalDataSource(WaveformDataSourceClass source, int markerMask, bool addToManager)
            : base(CalculationType.None, addToManager)
        {
            source.SetLinkedDataDrain(this);
            _markerMask = markerMask;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Computed once and cached until a configuration change clears it. The format depends on
        /// the type of the linked source.
        /// </summary>
        public string MarkerName
        {
            get
            {
                if (string.IsNullOrEmpty(_cachedName))
                {
                    // The cast truncates log2, e.g. mask 16 gives 4, so the attribute read is
                    // "MrkName4".
                    int markerIdx = (int)Math.Log(MarkerMask, 2);

                    if (LinkedDataSource is TpcInputDataSource)
                    {
                        TpcInputDataSource ids = (TpcInputDataSource)LinkedDataSource;
                        if (ids.IsValid)
                        {
                            _cachedName = ids.Input.GetAttribute("MrkName" + markerIdx);
                        }
                    }
                    else if (LinkedDataSource is Tpc5FileDataSource)
                    {
                        Tpc5FileDataSource file = (Tpc5FileDataSource)LinkedDataSource;
                        // A negative mask is shown as marker 1. Otherwise the bit index is shown,
                        // e.g. "Ch - M3".
                        _cachedName = String.Format("{0} - M{1}", file.ChannelName,
                            MarkerMask < 0 ? 1 : MarkerIndex);

                    }
                    else
                    {
                        // Fallback name from the bit index, e.g. mask 4 gives "M2".
                        _cachedName = "M" + markerIdx;
                    }
                }
                return _cachedName;
            }
        }

        /// <summary>
        /// Gets the marker mask corresponding to this TpcDigitalDatasource
        /// </summary>
        public int MarkerMask
        {
            get
            {
                return _markerMask;
            }
            private set
            {
                _markerMask = value;
            }
        }

        public override bool IsValid
        {
            get { return LinkedDataSource.IsValid; }
        }

        /// <summary>
        /// Name of the DataSource
        /// </summary>
        public override String Name
        {
            get { return MarkerName; }
        }

        /// <summary>
        /// Input Name + Board Name 
        /// </summary>
        public override string Name_BI
        {
            get { return LinkedDataSource.Name_BI; }
        }

        /// <summary>
        /// DeviceName where the DataSource is connected to
        /// </summary>
        public override String DeviceName
        {
            get { return LinkedDataSource.DeviceName; }
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<DataRequest> Requests
        {
            get { return LinkedDataSource.Requests; }
        }

        public override string UniqueDataSourceID
        {
            get
            {
                return LinkedDataSource.UniqueDataSourceID;
            }
            set
            {
                LinkedDataSource.UniqueDataSourceID = value;
            }
        }

        public override bool SingletonDataSource
        {
            get { return false; }
        }

        /// <summary>
        /// Number of Blocks in the Source (interpreted as block in a m4k memory)
        /// </summary>
        public override int NrOfBlocks
        {
            get
            {
                return LinkedDataSource.NrOfBlocks;
            }
        }
        /// <summary>
        /// Overall length of samples in all blocks
        /// </summary>
        public override long TotalBlockLength
        {
            get
            {
                return LinkedDataSource.TotalBlockLength;
            }
        }

        public int MarkerIndex
        {
            get
            {
                return (int)Math.Log(MarkerMask, 2);
            }
        }
        #endregion


        #region Eventhandler
        /// <summary>
        /// The device configuration may rename markers, so the cached name is dropped and rebuilt
        /// on the next read.
        /// </summary>
        private void TpcSystemHolder_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            ClearCache();
        }
        #endregion

        #region Overriden methods
        /// <summary>
        /// Unsubscribes from the static event. Otherwise the static event keeps this instance
        /// reachable.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                TpcSystemHolder.ConfigurationChanged -= TpcSystemHolder_ConfigurationChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Subscribes through the base constructor hook rather than this class's constructor.
        /// </summary>
        protected override void InitializeConstructor()
        {
            TpcSystemHolder.ConfigurationChanged += TpcSystemHolder_ConfigurationChanged;
        }

        private void ClearCache()
        {
            _cachedName = null;//Force a cache clear
        }

        public override bool ShouldShowBlock(int blockNr)
        {
            return LinkedDataSource.ShouldShowBlock(blockNr);
        }
        #endregion

        #region TpcDataSource overrides

        /// <summary>
        /// Clone method copying this TpcDigitalDataSource to a new source
        /// </summary>
        /// <returns></returns>
        public override WaveformDataSource Clone()
        {
            // Uses the two-argument constructor, so the clone is always added to the manager.
            return new TpcDigitalDataSource(LinkedDataSource, MarkerMask);
        }

        /// <summary>
        /// Gets the metadata information concerning the amplitude
        /// </summary>
        /// <returns></returns>
        public override AmplitudeMetaData TryGetAmplitudeMetaData()
        {
            //Binary information, no amplitude required really
            return LinkedDataSource.TryGetAmplitudeMetaData();
        }

        public override AmplitudeMetaData GetAmplitudeMetaData()
        {
            return LinkedDataSource.GetAmplitudeMetaData();
        }

        /// <summary>
        /// Returns the time metadata of the linked source
        /// </summary>
        /// <param name="blockNr"></param>
        /// <returns></returns>
        public override TimeMetaData TryGetTimeMetaData(int blockNr)
        {
            return LinkedDataSource.TryGetTimeMetaData(blockNr);
        }

        public override TimeMetaData GetTimeMetaData(int blockNr)
        {
            return LinkedDataSource.GetTimeMetaData(blockNr);
        }

        public override void GetBlockIndexes(TimeAxisType type, double tRelStart, double tRelEnd, out int blockStart, out int blockEnd)
        {
            LinkedDataSource.GetBlockIndexes(type, tRelStart, tRelEnd, out blockStart, out blockEnd);
        }

        public override void GetBlockIndexes(DateTime start, DateTime end, out int blockStart, out int blockEnd)
        {
            LinkedDataSource.GetBlockIndexes(start, end, out blockStart, out blockEnd);
        }

        /// <summary>
        /// Values are derived bits, so no raw data is exposed.
        /// </summary>
        public override bool HasRawData()
        {
            return false;
        }

        public override int[] GetRawData(int blockNumber, long start, long length)
        {
            return null; //Mo raw data
        }

        /// <summary>
        /// Always returns length values. They stay 0 when the linked source has no raw data or
        /// returns fewer samples.
        /// </summary>
        public override double[] GetData(int blockNumber, long start, long length)
        {
            double[] values = new double[length];
            if (LinkedDataSource.HasRawData())
            {
                int[] rawValues = LinkedDataSource.GetRawData(blockNumber, start, length);
                int markerIndex = MarkerIndex;
                for (int i = 0; i < rawValues.Length; i++)
                {
                    // Isolates the marker bit, e.g. raw 10 (binary 1010) with mask 8 gives (8) >>
                    // 3 = 1.
                    values[i] = (rawValues[i] & MarkerMask) >> markerIndex;
                }
            }
            return values;
        }

        public override long BlockLength(int BlockNr)
        {
            return LinkedDataSource.BlockLength(BlockNr);
        }

        public override TpcRawDataVirtualArray GetRawDataArray(int blockNumber)
        {
            return null; //No raw data
        }

        /// <summary>
        ///Works only when the source is linked to an TPC Input. The block number and the bit mask
        ///are used to create and return a TpcDataVirtualArray object. 
        /// </summary>
        /// <param name="blockNumber"></param>
        /// <param name="dataType"></param>
        /// <returns></returns>
        public override TpcDataVirtualArray GetDataArray(int blockNumber, DataType dataType)
        {
            if (disposed) return null;

            if (LinkedDataSource is TpcInputDataSource)
            {
                var inputDataSource = (TpcInputDataSource)LinkedDataSource;
                // Passes the bit index instead of the mask, and dataType is not used.
                return new TpcDataVirtualArray(inputDataSource.Input, blockNumber, MarkerIndex);
            }
            return null;
        }

        public override RecordingLog GetRecordingLog()
        {
            return LinkedDataSource.GetRecordingLog();
        }
        public override DateTime GetRecordingLogStartTime()
        {
            return LinkedDataSource.GetRecordingLogStartTime();
        }

        public override void SaveToHdf(IMeasurement measurement, Object description, Solrilor.HdfFiles.BackgroundWorkerContext context)
        {
            LinkedDataSource.SaveToHdf(measurement, description, context);
        }

        public override void SetRequests(IEnumerable<DataRequest> requests)
        {
            LinkedDataSource.SetRequests(requests);
        }

        /// <summary>
        /// Relays data availability from the linked source to this source's listeners.
        /// </summary>
        protected override void Linked_RequestedDataAvailable()
        {
            RaiseRequestedDataAvailableEvent();
        }


        #endregion
    }
}
