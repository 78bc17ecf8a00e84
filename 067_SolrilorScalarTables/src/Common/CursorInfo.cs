using System;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.ScalarTables.Common
{
    /// <summary>
    /// class holding cursor composite object.
    /// </summary>
    public class CursorInfo: IDisposable
	{
        /// <summary>
        /// specifies mask of interest of stored marker data.
        /// note: the value can be only specified via the CursorInfo constructor
        ///       which also requires to supply digital data bit array.
        /// </summary>
        private int _markerMask = -1;

        /// <summary>
        /// construtor for analog data
        /// </summary>
        /// <param name="crs"></param>
        /// <param name="data"></param>
        public CursorInfo(double crs, double t0, double dt, VirtualArray<double> data)
		{
            // save info required for IsValid, LeftSample, RightSample
            _CursorSample = (crs - t0) / dt;
            // The sample position is fractional: with t0 = 0.5 and dt = 0.25, a cursor at 1.0 lies
            // at sample 2.0, and one at 1.1 at sample 2.4. A dt of zero gives an infinite or NaN
            // position, which IsValid then rejects.
            _t0 = t0;
            _dt = dt;

			_data = data;
			_CursorTValue = crs;
		}

        /// <summary>
        /// construtor for digital data
        /// </summary>
        /// <param name="crs"></param>
        /// <param name="data"></param>
        public CursorInfo(double crs, double t0, double dt, VirtualArray<Int32> data, int markerMask)
            : this(crs, t0, dt, /* call analog data CursorInfo constructor with analog data null*/null)
        {
            // The delegated constructor leaves Data null here, so IsValid returns false for
            // digital cursors and the sample and Y accessors may not be used on them.
            _digitalData = data;
            // Keeps the mask given by the caller; it stays -1 for cursors built from analog data.
            _markerMask = markerMask;
		}

        /// <summary>
        /// construtor
        /// </summary>
        /// <param name="crs"></param>
        /// <param name="data"></param>
        public CursorInfo(double crs, double CursorSample, VirtualArray<double> data)
        {
            // This constructor takes the sample position directly and leaves T0 and Dt at zero.
            _CursorSample = CursorSample;
            _CursorTValue = crs;
            _data = data;
        }
        
        private double _CursorTValue, _CursorSample;
        private double _t0, _dt;

        public double CrsSamp { get { return _CursorSample; } }
		public double T0 { get { return _t0; } }
		public double Dt { get { return _dt; } }
        private VirtualArray<double> _data;
        private VirtualArray<Int32> _digitalData;
        public VirtualArray<double> Data { get { return _data; } }

        /// <summary>
        /// Returns true if cursor position is valid
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (Data == null)
                    return false;

                // A tolerance of 0.001 samples keeps a cursor sitting on the first or last sample
                // valid despite rounding error in (crs - t0) / dt.
                return (Data.LowerBound - 0.001 <= CrsSamp) && (CrsSamp <= Data.UpperBound + 0.001);
            }
        }

        /// <summary>
        /// (Largest sample with x(sam) <= Cursor), rounded up
        /// aka. "Left related sample"
        /// </summary>
        public long LeftSample
        {
            get
            {
                // Adding 0.001 before rounding up moves a position just past a whole sample to the
                // next one: 2.0005 gives 3, while 2.4 also gives 3. The result is then clamped
                // into the data bounds.
                long sam = (long)Math.Ceiling(CrsSamp + 0.001);

                // Data is not checked for null here, so callers must test IsValid first.
                if (sam < Data.LowerBound)
                    sam = Data.LowerBound;

                if (sam > Data.UpperBound)
                    sam = Data.UpperBound;

                return sam;
            }
        }

        /// <summary>
        /// (smallest sample with x(sam) >= Cursor), rounded down
        /// aka. "Right related sample"
        /// </summary>
        public long RightSample
        {
            get
            {
                // Adding 0.001 before rounding down keeps a position such as 1.9995, which should
                // be 2, from falling to 1. For 2.4 the result is 2.
                long sam = (long)Math.Floor(CrsSamp + 0.001);

                if (sam < Data.LowerBound)
                    sam = Data.LowerBound;

                if (sam > Data.UpperBound)
                    sam = Data.UpperBound;

                return sam;
            }
        }

        /// <summary>
        /// Returns the time value of the paricular cursor
        /// </summary>
        public double TValue
        {
            get
            {
                return _CursorTValue;
            }
        }
        
        /// <summary>
        /// Returns the y-value of the particular cursor
        /// </summary>
        public double YValue
        {
            get
            {
                double sam = CrsSamp;

                // The position is clamped first, so a cursor outside the data returns the first or
                // last sample value instead of extrapolating.
                if (sam < Data.LowerBound)
                    sam = Data.LowerBound;

                if (sam > Data.UpperBound)
                    sam = Data.UpperBound;

                // The 0.001 nudge can make j one more than sam; edgefrac then becomes slightly
                // negative and the interpolation stays close to y1.
                long j = (long)Math.Floor(sam + 0.001);

                // Get the section of trace that the cursor is on.
                double y1 = Data[j];
                // At the upper bound there is no following sample, so the last value is reused and
                // the reading goes flat.
                double y2 = (j == Data.UpperBound) ? y1 : Data[j + 1];
                double edgefrac = sam - j;

                // Linear interpolation, for example sam 2.4 with y1 = 10 and y2 = 20 gives 0.6*10
                // + 0.4*20 = 14.
                return (1.0 - edgefrac) * y1 + edgefrac * y2;
            }
        }
        
        public void Dispose()
        {
            // The digital data is not disposed here; only the analog array is released.
            if (_data != null)
            {
                _data.Dispose();
            }
        }
    }
}
