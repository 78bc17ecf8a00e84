using System;
using System.Collections.Generic;
using System.Windows;

namespace Solrilor.DataSources
{
    /// <summary>
    /// A request for a range of samples of one block. A source fills either Data or RawData (or,
    /// for an envelope request, the min/max arrays; for a point source, PointData) and then
    /// reports it through its RequestedDataAvailable event or the request's own OnDataAvailable.
    /// UserData carries what the requester needs to place the data (RequestInfo, RequestFFTInfo).
    /// </summary>
    public class DataRequest
    {
        private readonly int _blockNr;
        private readonly long _startSample;
        private readonly long _numberOfSamples;
        private readonly int _numberOfMinMaxPairs;

        public DataRequest(int blockNr, long startSample, long numberOfSamples)
        {
            _blockNr = blockNr;
            _startSample = startSample;
            _numberOfSamples = numberOfSamples;
        }

        /// <summary>
        /// An envelope request: the range is reduced to numberOfMinMaxPairs min/max pairs.
        /// </summary>
        public DataRequest(int blockNr, long startSample, long numberOfSamples, int numberOfMinMaxPairs)
            : this(blockNr, startSample, numberOfSamples)
        {
            _numberOfMinMaxPairs = numberOfMinMaxPairs;
        }

        public event EventHandler OnDataAvailable;

        public int BlockNr
        {
            get { return _blockNr; }
        }

        public long StartSample
        {
            get { return _startSample; }
        }

        public long NumberOfSamples
        {
            get { return _numberOfSamples; }
        }

        public int NumberOfMinMaxPairs
        {
            get { return _numberOfMinMaxPairs; }
        }

        public bool IsEnvelope
        {
            get { return _numberOfMinMaxPairs > 0; }
        }

        public double[] Data { get; set; }

        public double[] MinData { get; set; }

        public double[] MaxData { get; set; }

        public int[] RawData { get; set; }

        public int[] RawMinData { get; set; }

        public int[] RawMaxData { get; set; }

        public List<Point> PointData { get; set; }

        public object UserData { get; set; }

        /// <summary>
        /// Text of the error that kept the source from filling the request; null when it was filled.
        /// </summary>
        public string Error { get; set; }

        public void FireOnDataAvailable()
        {
            EventHandler handler = OnDataAvailable;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
