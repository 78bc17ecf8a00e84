/*
 * Holds points in memory, ordered by X, and serves them as a point data source that maps between
 * time and sample index. Every change to the list passes through two handlers. The one run before
 * a change rejects points that would break the order by X, and the one run after it updates the
 * cached Y extremes and the smallest X step. Readers take the same lock as the cache updates. The
 * binary searches in ToSample and GetStartAndEndSamples rely on the order the first handler keeps.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Solrilor.HdfFiles;
using Solrilor.Utils.Collections;
using Solrilor.Utils;

namespace Solrilor.DataSources
{
    public class MemoryPointDataSource : IPointDataSource, IDisposable
    {
        /// <summary>
        /// Compares a point's X with a time, which lets the list be binary-searched by time.
        /// </summary>
        private BinarCANMessageHeader_BinarySearch _search = new BinarCANMessageHeader_BinarySearch();
        private ListWithEvents<Point> _memorySource = new ListWithEvents<Point>();
        /// <summary>
        /// Smallest X step between neighbouring points, left at positive infinity until two points
        /// exist.
        /// </summary>
        private double _dt = double.PositiveInfinity;
        private readonly object _lockObject = new object();
        /// <summary>
        /// Starting at opposite infinities lets the first point set both, and an empty list reports
        /// positive and negative infinity from GetYRange.
        /// </summary>
        private double _yMin = double.PositiveInfinity;
        private double _yMax = double.NegativeInfinity;

        /// <summary>
        /// Both handlers must be attached before any point is added, or the order check and the
        /// cached values would miss that point.
        /// </summary>
        public MemoryPointDataSource()
        {
            MemorySource.BeforeListChanged += MemorySource_BeforeListChanged;
            MemorySource.ListChanged += _memorySource_ListChanged;
        }

        public MemoryPointDataSource(string name)
            : this()
        {
            Name = name;
        }

        public string Name
        {
            get;
            set;
        }

        public long Length
        {
            get
            {
                lock (_lockObject)
                {
                    return (MemorySource.Count);
                }
            }
        }

        public bool IsValid
        {
            get { return (true); }
        }

        public DateTime StartTime
        {
            get;
            set;
        }
        public string Unit
        {
            get;
            set;
        }
        public string DataSourceIdentifier
        {
            get;
            set;
        }
        /// <summary>
        /// Derived as 1 / _dt, so points at X 0, 0.5 and 1.0 give 2. With fewer than two points it
        /// reports 1, and a _dt of 0 gives positive infinity.
        /// </summary>
        public double SampleRate
        {
            get
            {
                if (_dt != double.PositiveInfinity)
                {
                    return (1d / _dt);
                }

                return (1);
            }
        }
        public ListWithEvents<Point> MemorySource
        {
            get { return _memorySource; }
        }

        public event EventHandler DataChanged;


        private void RaiseDataChangedEvent()
        {
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// A new point whose X is below the X of the point before it, or above the X of the point
        /// that follows the change, cancels the whole change. Equal X is accepted and makes _dt 0.
        /// </summary>
        void MemorySource_BeforeListChanged(object sender, ListChangedEventArgs<Point> e)
        {
            // Other change types pass unchecked.
            switch (e.ChangeType)
            {
                case ChangeType.Append:
                case ChangeType.AddItemRange:
                case ChangeType.Insert:
                case ChangeType.InsertItemRange:
                case ChangeType.Set:
                    {
                        var itemArgs = (ItemEventArgs<Point>)e;
                        // The indexer passes its point as Item only.
                        Point[] items = itemArgs.Items ?? new[] { itemArgs.Item };
                        int insertindex = itemArgs.Index;
                        // Each new point is compared with the point just before it: the previous
                        // new point, or for the first one the existing point at Index - 1.
                        // Appending X 1.5 to a list that ends at X 2 gives a step of -0.5 and
                        // cancels the change.
                        for (int i = 0; i < items.Length; i++)
                        {
                            Point addedpnt = items[i];
                            int currentIndex = insertindex + i;
                            if (currentIndex - 1 >= 0)
                            {
                                Point prev = i > 0 ? items[i - 1] : MemorySource[currentIndex - 1];
                                double deltawt = addedpnt.X - prev.X;
                                if (deltawt < 0)
                                {
                                    e.Cancel = true;
                                    return;
                                }
                            }
                        }

                        // A set point replaces the one at its index; inserted points go before it.
                        int nextIndex = e.ChangeType == ChangeType.Set ? insertindex + 1 : insertindex;
                        // Only the last new point needs checking against the following existing
                        // point, since the loop above has already ordered the new points among
                        // themselves.
                        if (items.Length > 0 && nextIndex < MemorySource.Count && MemorySource[nextIndex].X < items[items.Length - 1].X)
                        {
                            e.Cancel = true;
                            return;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Appends only widen the Y extremes and shrink _dt incrementally. Inserts, sets, removals
        /// and resets rescan the whole list, because a replaced or removed point may have held an
        /// extreme or the smallest step, and an inserted point makes a new step to the next point.
        /// </summary>
        void _memorySource_ListChanged(object sender, ListChangedEventArgs<Point> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.Append:
                case ChangeType.AddItemRange:
                    {
                        var itemArgs = (ItemEventArgs<Point>)e;
                        int insertindex = itemArgs.Index;
                        // For appends the new points are already in the list when this runs, so
                        // the point before each one is read from the list itself.
                        lock (_lockObject)
                        {
                            for (int i = 0; i < itemArgs.Items.Length; i++)
                            {
                                Point addedpnt = itemArgs.Items[i];

                                //Update yMin and yMax:
                                if (addedpnt.Y < _yMin)
                                    _yMin = addedpnt.Y;
                                if (addedpnt.Y > _yMax)
                                    _yMax = addedpnt.Y;

                                int currentIndex = insertindex + i;
                                if (currentIndex - 1 >= 0)
                                {
                                    Point prev = MemorySource[currentIndex - 1];
                                    double deltawt = addedpnt.X - prev.X;
                                    if (deltawt < _dt)
                                        _dt = deltawt;
                                }
                            }
                        }
                        break;
                    }
                case ChangeType.Insert:
                case ChangeType.InsertItemRange:
                case ChangeType.Set:
                case ChangeType.Reset:
                case ChangeType.Remove:
                case ChangeType.RemoveRange:
                case ChangeType.RemoveAll:
                case ChangeType.Clear:
                    {
                        lock (_lockObject)
                        {
                            // All three caches are reset first, so an empty list leaves them at
                            // the same values as a new source.
                            _yMin = double.PositiveInfinity;
                            _yMax = double.NegativeInfinity;
                            _dt = double.PositiveInfinity;
                            for (int i = 0; i < MemorySource.Count; i++)
                            {
                                Point addedpnt = MemorySource[i];

                                //Update yMin and yMax:
                                if (addedpnt.Y < _yMin)
                                    _yMin = addedpnt.Y;
                                if (addedpnt.Y > _yMax)
                                    _yMax = addedpnt.Y;


                                if (i - 1 >= 0)
                                {
                                    Point prev = MemorySource[i - 1];
                                    double deltawt = addedpnt.X - prev.X;
                                    if (deltawt < _dt)
                                        _dt = deltawt;
                                }
                            }
                        }

                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// The handlers come off before Clear, so the clear is neither checked nor rescanned, and
        /// the cached ranges keep their last values.
        /// </summary>
        public void Dispose()
        {
            lock (_lockObject)
            {
                MemorySource.BeforeListChanged -= MemorySource_BeforeListChanged;
                MemorySource.ListChanged -= _memorySource_ListChanged;
                MemorySource.Clear();
            }
        }

        /// <summary>
        /// Copies the slice under the lock and extracts the Y values outside it. X is dropped, so
        /// callers get values by sample index only.
        /// </summary>
        public double[] GetData(long start, long length)
        {
            Point[] pnts = new Point[0];
            lock (_lockObject)
            {
                pnts = MemorySource.Slice(start, length);
            }

            double[] res = new double[pnts.Length];
            for (int i = 0; i < pnts.Length; i++)
            {
                res[i] = pnts[i].Y;
            }
            return res;
        }

        /// <summary>
        /// start is the searched index as returned, whatever the result kind. For a Between result
        /// the index points at the sample before tEnd (ToSample interpolates from it to the next
        /// one), so end moves on to the next sample. With X 0, 1, 2, 3 and tEnd 1.5, end becomes 2.
        /// A time past every point steps the returned index back by one.
        /// </summary>
        public void GetStartAndEndSamples(double tStart, double tEnd, out long start, out long end)
        {
            lock (_lockObject)
            {
                BinarySearchResult res;
                start = MemorySource.BinarySearch(tStart, _search, out res);

                end = MemorySource.BinarySearch(tEnd, _search, out res);
                if (res == BinarySearchResult.BiggerThanAllElements)
                {
                    end--;
                }
                else
                {
                    if (res == BinarySearchResult.Between)
                    {
                        end++;
                    }
                }
            }
        }

        /// <summary>
        /// Given the order by X, the first and last points hold the smallest and largest X.
        /// </summary>
        public void GetXRange(out double tStart, out double tEnd)
        {
            lock (_lockObject)
            {
                if (MemorySource.Count == 0)
                {
                    tStart = double.NaN;
                    tEnd = double.NaN;
                    return;
                }

                Point first = MemorySource[0];
                Point last = MemorySource[MemorySource.Count - 1];
                tStart = first.X;
                tEnd = last.X;
            }
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the source.
        /// </summary>
        public List<Point> GetXYData(long start, long length)
        {
            lock (_lockObject)
            {
                Point[] s = MemorySource.Slice(start, length);
                return new List<Point>(s);
            }
        }

        /// <summary>
        /// Returns the cached extremes without scanning, so the cost is the same for any length.
        /// </summary>
        public void GetYRange(out double yMin, out double yMax)
        {
            lock (_lockObject)
            {
                yMin = _yMin;
                yMax = _yMax;
            }
        }

        /// <summary>
        /// Maps a time to a fractional sample index by linear interpolation between the two
        /// neighbouring points. With X 10 at index 3 and X 14 at index 4, time 11 gives 3 + 1/4 =
        /// 3.25. An exact hit returns the whole index, and any other search result, such as a time
        /// past every point, gives NaN.
        /// </summary>
        public double ToSample(double time)
        {
            lock (_lockObject)
            {
                BinarySearchResult res;
                //Bug nr 29710: Needs to find exact time to avoid jumping when zooming in + out with xrange dragger and selecting different mouse modes/using keyboard
                int t0 = MemorySource.BinarySearch(time, _search, out res);

                switch (res)
                {
                    case BinarySearchResult.Exact:
                        return t0;

                    case BinarySearchResult.Between:
                        Point pp = MemorySource[t0];
                        Point px = MemorySource[t0 + 1];
                        double deltaT = px.X - pp.X;
                        double timediff = time - pp.X;
                       return ( t0 + (timediff / deltaT));

                    default:
                        return (double.NaN);
                 }
            }
        }

        /// <summary>
        /// Inverse of ToSample. A sample with a positive fractional part needs its ceiling in range
        /// and interpolates from the point at its floor, so 3.25 with X 10 and 14 at indices 3 and
        /// 4 gives 10 + 0.25 * 4 = 11. A whole sample returns that point's X, and a sample out of
        /// range gives NaN.
        /// </summary>
        public double ToTime(double sample)
        {
            lock (_lockObject)
            {
                if (sample - (long)sample > 0)//hack
                {
                    if (MemorySource.WithinRange((int)(Math.Ceiling(sample))))
                    {
                        Point pp = MemorySource[(int)sample];
                        Point px = MemorySource[(int)sample + 1];
                        double deltaT = px.X - pp.X;
                        double rest = sample - Math.Truncate(sample);
                        return (pp.X + (rest * deltaT));
                    }
                    return double.NaN;
                }
                else
                {
                    if (MemorySource.WithinRange((int)sample))
                    {
                        return (MemorySource[(int)sample].X);
                    }

                    return double.NaN;
                }

            }
        }
    }

    /// <summary>
    /// Orders a point by its X against a time, which is the key BinarySearch uses. This works only
    /// because the handlers keep X non-decreasing along the list.
    /// </summary>
    class BinarCANMessageHeader_BinarySearch : IComparer<Point, double>
    {

        public int Compare(Point x, double y)
        {
            return (x.X.CompareTo(y));
        }
    }
}
