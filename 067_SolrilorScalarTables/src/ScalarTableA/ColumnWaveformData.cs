/*
 * Carries one block of waveform samples for a table column, with its time base, cursor
 * information, optional phase and period information. All values are given to the constructor and
 * exposed only through getters, so the fields are never reassigned after construction.
 */
using Solrilor.DataSources;
using Solrilor.Plots;
using Solrilor.SignalProcessing.SignalMath;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.HdfFiles;
using Solrilor.ScalarTables.Common;
using Solrilor.SignalProcessing;
using System.Linq.Expressions;

namespace Solrilor.ScalarTables.ScalarTableA
{
    public class ColumnWaveformData
    {
        private double _t0;
        private double _dt;
        private double? _phase;
        private PeriodInfo _PeriodInfo;
        private TpcWaveformBase _waveform;
        private CursorInfo[] _CursorInfo;

        private readonly VirtualArray<double> _data;

        /// <summary>
        /// The order number of the waveform data block that this column data represents.
        /// </summary>
        private int _blockNr;

        /// <summary>
        /// t0 and dt give the time base of the samples in data; phase is nullable and passed
        /// through as given, so Phase can return null.
        /// </summary>
        public ColumnWaveformData(int blockNr, VirtualArray<double> data, double t0, double dt, TpcWaveformBase waveform, CursorInfo[] cursorInfo, double? phase, PeriodInfo periodInfo)
        {
            this._blockNr = blockNr; 
            this._data = data;
            this._t0 = t0;
            this._dt = dt;
            this._waveform = waveform;
            this._CursorInfo = cursorInfo;
            this._phase = phase;
            this._PeriodInfo = periodInfo;
        }

        /// <summary>
        /// Returns the block order number exactly as given; it is not checked against the data.
        /// </summary>
        public int BlockNr
        {
            get { return this._blockNr; }
        }

        public VirtualArray<double> Data
        {
            get { return this._data; }
        }

        public double T0
        {
            get { return this._t0; }
        }

        public double Dt
        {
            get { return this._dt; }
        }
        
        public TpcWaveformBase Waveform
        {
            get { return this._waveform; }
        }

        public CursorInfo[] CrsInfo
        {
            get { return this._CursorInfo; }
        }

        public double? Phase
        {
            get { return this._phase; }
        }

        public PeriodInfo PeriodInfo
        {
            get { return this._PeriodInfo; }
        }
    }
}
