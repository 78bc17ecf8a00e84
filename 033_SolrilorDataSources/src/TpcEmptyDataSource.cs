/*
 * Stands in for a waveform source that carries only a display text. It is never valid, reports no
 * blocks and no samples, and returns null or nothing for data, raw data, time metadata and
 * requests. The text serves as name, board-input name, device name and amplitude metadata. Its
 * unique ID is a GUID that is created once and then kept.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DataSources = Solrilor.DataSources;
using Solrilor.MeasurementMetaData;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.DataSources
{
    public class TpcEmptyDataSource : WaveformDataSource
    {
        #region Members
        private string _text;

        /// <summary>
        /// The text is kept as given and reused for every display name and for the amplitude
        /// metadata.
        /// </summary>
        public TpcEmptyDataSource(string text)
            : base(CalculationType.None, true)
        {
            _text = text;
        }

        #endregion

        public override bool IsValid
        {
            get { return false; }
        }

        /// <summary>
        /// Clone method to copy an TpcEmptyDataSource
        /// </summary>
        /// <returns></returns>
        public override WaveformDataSource Clone()
        {
            return new TpcEmptyDataSource(_text);
        }

        #region DislayData
        public override string Name
        {
            get { return _text; }
        }

        public override string Name_BI
        {
            get { return _text; }
        }

        public override String DeviceName
        {
            get { return _text; }
        }
        #endregion

        #region TpcDataSource overrides
      
        public override AmplitudeMetaData TryGetAmplitudeMetaData()
        {
            // Delegates to GetAmplitudeMetaData, so both calls build a new AmplitudeMetaData from
            // the text each time.
            return GetAmplitudeMetaData();
        }

        public override AmplitudeMetaData GetAmplitudeMetaData()
        {
            return new AmplitudeMetaData(_text);
        }
        public override int NrOfBlocks
        {
            get { return 0; }
        }

        public override TimeMetaData TryGetTimeMetaData(int blockNr)
        {
            return null;
        }

        public override TimeMetaData GetTimeMetaData(int blockNr)
        {
            return null;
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
            return null;
        }

        public override long BlockLength(int BlockNr)
        {
            return 0;
        }

        public override TpcRawDataVirtualArray GetRawDataArray(int blockNumber)
        {
            return null;
        }

        public override TpcDataVirtualArray GetDataArray(int blockNumber, DataType dataType)
        {
            return null;
        }

        public override RecordingLog GetRecordingLog()
        {
            return null;
        }
        public override DateTime GetRecordingLogStartTime()
        {
            // No recording exists, so the current clock time is returned and two calls give
            // different values.
            return DateTime.Now;

        }
        public override void SaveToHdf(IMeasurement measurement, object description, Solrilor.HdfFiles.BackgroundWorkerContext context)
        {

        }

        public override void SetRequests(IEnumerable<DataRequest> requests)
        {
       
        }

        public override ReadOnlyCollection<DataRequest> Requests
        {
            get { return null; }
        }
        public override bool ShouldShowBlock(int blockNr)
        {
            return false;
        }

        public override string UniqueDataSourceID
        {
            get
            {
                // Generated on the first read and kept after that; setting it to null makes the
                // next read generate a fresh GUID.
                if (uniqueDataSourceID == null)
                {
                    uniqueDataSourceID = Guid.NewGuid().ToString();
                }
                return uniqueDataSourceID;
            }
            set
            {
                uniqueDataSourceID = value;
            }
        }

        public override bool SingletonDataSource
        {
            get { return false; }
        }

        public override void GetBlockIndexes(TimeAxisType type, double tStart, double tEnd, out int blockStart, out int blockEnd)
        {
            // NrOfBlocks is always 0 here, so both overloads return -1 and -1 and ignore the time
            // arguments. With three blocks the range would be 0 to 2.
            if (NrOfBlocks <= 0)
            {
                blockStart = -1;
                blockEnd = -1;
                return;
            }
            blockStart = 0;
            blockEnd = NrOfBlocks - 1;
        }

        public override void GetBlockIndexes(DateTime start, DateTime end, out int blockStart, out int blockEnd) 
        {
            if (NrOfBlocks <= 0)
            {
                blockStart = -1;
                blockEnd = -1;
                return;
            }
            blockStart = 0;
            blockEnd = NrOfBlocks - 1;
        }

        public override long TotalBlockLength
        {
            get
            {
                return 0;
            }
        }
        #endregion
    }

}
