using System;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.Mathematic;
using Solrilor.MeasurementMetaData;
using Solrilor.Plots;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
    public class ExtScalarTraceData: ScalarTraceData
    {
        private IExternDisplayElements _externElements;
        private TpcWaveformBase _waveform;
        private AmplitudeMetaData _cachedAmplitudeMetaData;
        private CursorInfo[] _crsInfo;
        
        /// <summary>
        /// Constructor for ExtScalarTraceData
        /// </summary>
        /// <param name="blockNr">Block nr</param>
        /// <param name="trace">Block trace</param>
        /// <param name="startSliceSample">Start slice sample</param>
        /// <param name="endSliceSample">End slice sample</param>
        public ExtScalarTraceData(int blockNr, Waveform trace, TpcWaveformBase waveform, IExternDisplayElements externElements, CursorInfo[] crsInfo, double startSliceSample, double endSliceSample, 
            double baseline, double hysteresis)
            : base(blockNr, trace, startSliceSample, endSliceSample, baseline, hysteresis)
        {
            // Stored before the other fields; the metadata and sample accessors use this waveform.
            Waveform = waveform;
            _crsInfo = crsInfo;
            _externElements = externElements;
        }

        /// <summary>
        /// Returns the extern display elements defined for the waveform, or null if none defined. Also known as "EDD or
        /// extern display elements (aka labels/attributes/digital scaling)"
        /// </summary>
        public IExternDisplayElements ExternElements
        {
            get { return _externElements; }
        }

        /// <summary>
        /// Returns the waveform associated with this waveform data
        /// </summary>
        public TpcWaveformBase Waveform
        {
            get { return _waveform; }
            private set { _waveform = value; }
        }

        private void GetCachedYMetaData()
        {
            if (_cachedAmplitudeMetaData == null && Waveform != null)
            {
                // The lookup is made only until it succeeds; a null result is retried on the next
                // access.
                _cachedAmplitudeMetaData = Waveform.DataSource.TryGetAmplitudeMetaData();
            }
        }

        /// <summary>
        /// Returns the minimum possible signal value
        /// </summary>
        public override double MinRange
        {
            get
            {
                GetCachedYMetaData();
                // Throws a NullReferenceException if no metadata was available; callers should
                // test ValidMinMaxRange first.
                return _cachedAmplitudeMetaData.RangeMin;
            }
        }

        /// <summary>
        /// Returns the maximum possible signal value
        /// </summary>
        public override double MaxRange
        {
            get
            {
                GetCachedYMetaData();
                return _cachedAmplitudeMetaData.RangeMax;
            }
        }

        /// <summary>
        /// Returns a flag indicating if the MinRange and MaxRange properties are valid.
        /// </summary>
        public override bool ValidMinMaxRange
        {
            get
            {
                GetCachedYMetaData();
                return _cachedAmplitudeMetaData != null;
            }
        }

        /// <summary>
        /// Returns the number of blocks in the trace
        /// </summary>
        public int NumberOfBlocks
        {
            get
            {
                // Throws with a resource message instead of returning 0, so callers can tell a
                // missing trace or data source from an empty one.
                if (Waveform == null || Waveform.Disposed)
                    throw new Exception(ResScalarFunctions.NoTrace);
                if (Waveform.DataSource == null || Waveform.DataSource.IsValid == false)
                    throw new Exception(ResScalarFunctions.NoData);

                return Waveform.DataSource.NrOfBlocks;
            }
        }

        /// <summary>
        /// Returns the cursor info array associated with this block
        /// Cursor info index = cursor number-1 
        /// </summary>
        public CursorInfo[] CrsInfo
        {
            get { return _crsInfo; }
        }

        /// <summary>
        /// Returns the signal array between the start and end slice samples.
        /// Extra processing is done to scale and offset the values if SHF, Cloc, or EDD are used.
        /// </summary>
        public override VirtualArray<double> Samples
        {
            get
            {
                VirtualArray<double> samples = base.Samples;
                // Apply EDD&SHF. 
                return ScalarUtils.ScaleData(Waveform, samples, ExternElements);
            }
        }

        public override void Dispose()
        {
            // Each cursor's data array is disposed along with the base data; null entries in the
            // array are allowed and skipped.
            base.Dispose();
            if (CrsInfo != null)
            {
                // Cursor info objects have creted a copy of trace in its constructor and need to be desposed too. 
                foreach (CursorInfo crs in CrsInfo)
                {
                    if(crs != null)
                        crs.Dispose();
                }
            }
        }

    }
}
