/*
 * Joins several virtual arrays end to end into one cached data source, optionally placing two
 * generated mark samples between each pair of consecutive non-empty arrays. The constructor
 * records each non-empty array with its inclusive start and end index in the merged sequence. Read
 * copies samples from the array that covers each requested index. In the gaps, it asks the mark
 * generator for a value built from the running minimum and maximum. Search maps a merged index to
 * its array and updates the shared range fields that Read tests against.
 */
using System;
using System.Collections.Generic;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.SignalProcessing.VirtualArray.Functions
{
    public class MergeData<T> 
        : CacheDataSource<T> where T : IComparable<T>
    {
        private long _cachedLength;

        private long _startRange;
        private long _endRange;

        private Func<Tuple<T, T>> _evaluateMinMax;
        private T _min;
        private T _max;

        private Func<T, T, int, T> _generateMark;

        /// <summary>
        /// Entries are (first merged index, last merged index, source array), added in ascending,
        /// non-overlapping order, which BinarySearchBetween relies on.
        /// </summary>
        private List<Tuple<long, long, VirtualArray<T>>> _virtualArrays = new List<Tuple<long, long, VirtualArray<T>>>();

        public MergeData(List<VirtualArray<T>> virtualArrays, bool insertMark, Func<Tuple<T, T>> evaluateMinMax, Func<T, T, int, T> generateMark)
            : base(32768)
        {
            var empty = 0;

            for (int i = 0; i < virtualArrays.Count; i++)
            {
                var virtualArray = virtualArrays[i];

                if (virtualArray.Length == 0)
                    empty++;
                else if (insertMark)
                {
                    // i - empty counts the non-empty arrays before this one, so each earlier gap
                    // adds two slots. Lengths 10, 0, 5 put the third array at 12..16, leaving 10
                    // and 11 for marks.
                    var startRange = (i - empty == 0 ? _cachedLength : _cachedLength + 2 * (i - empty));//startrange is behind the marksamples
                    _virtualArrays.Add(new Tuple<long, long, VirtualArray<T>>(startRange, startRange + virtualArray.Length - 1, virtualArray));
                    _cachedLength += virtualArray.Length; 

                }
                else
                {
                    _virtualArrays.Add(new Tuple<long, long, VirtualArray<T>>(_cachedLength, _cachedLength + virtualArray.Length - 1, virtualArray));
                    _cachedLength += virtualArray.Length;
                }
            }
            _evaluateMinMax = evaluateMinMax;
            _generateMark = generateMark;

            if (insertMark)
            {
                // Without evaluateMinMax, _min and _max start as default(T).
                if (_evaluateMinMax != null)
                {
                    var minmax = _evaluateMinMax();
                    _min = minmax.Item1;
                    _max = minmax.Item2;
                }

                // Adds two mark slots for each gap between non-empty arrays; in the example above
                // the length becomes 15 + 2 = 17.
                _cachedLength += 2 * (virtualArrays.Count - empty - 1);
            }
        }

        public override long Length
        {
            get { return _cachedLength; }
        }

        #region IDisposable Members

        public override void Dispose()
        {
            // Do nothing for now...
        }

        #endregion

        protected override void Read(long index, T[] buffer, int count)
        {
            var virtualArray = Search(index, _virtualArrays, out _startRange, out _endRange);

            for (var i = 0; i < count; i++)
            {
                if (_startRange <= index + i && index + i <= _endRange)
                {
                    buffer[i] = virtualArray[index + i - _startRange];
                    // Each copied sample widens the running min and max, so marks generated later
                    // reflect the range of data read so far.
                    if (_min.CompareTo(buffer[i]) > 0)
                        _min = buffer[i];
                    if (_max.CompareTo(buffer[i]) < 0)
                        _max = buffer[i];                    
                }
                else{
                    // The two mark slots lie right before the next array, so a block may start or
                    // end between them. The last argument tells the generator which of the two
                    // mark samples it is building, 0 for the first and 1 for the second.
                    virtualArray = Search(index + i, _virtualArrays, out _startRange, out _endRange);
                    // Searching an index in a gap returns the following array, so an index before
                    // its start is a mark slot. Merged index 10 gives 10 - 12 + 2 = 0, and index
                    // 11 gives 1.
                    if (index + i < _startRange)
                        buffer[i] = _generateMark != null ? _generateMark(_min, _max, (int)(index + i - _startRange + 2)) : default(T);
                    else
                        buffer[i] = virtualArray[index + i - _startRange];
                }
            }
        }

        private VirtualArray<T> Search(long index, List<Tuple<long, long, VirtualArray<T>>> list, out long startRange, out long endRange)
        {
            var selectedArray = BinarySearchBetween(index, list);

            if (selectedArray < 0)
                throw new IndexOutOfRangeException();

            startRange = list[selectedArray].Item1;
            endRange = list[selectedArray].Item2;
            var foundArray = list[selectedArray].Item3;

            return foundArray;
        }

        /// <summary>
        /// Returns the position of the range that contains index. If no range contains it, the loop
        /// ends with first at the first range starting after index, which maps mark slots to the
        /// following array.
        /// </summary>
        private static int BinarySearchBetween(long index, List<Tuple<long, long, VirtualArray<T>>> list)
        {
            int first = 0;
            var last = list.Count - 1;

            while (first <= last)
            {
                var middle = first + (last - first) / 2;

                var rangeAndArray = list[middle];

                int comparison = 0;
                if (rangeAndArray.Item1 <= index && index <= rangeAndArray.Item2)
                    comparison = 0;
                else if (index < rangeAndArray.Item1)
                    comparison = 1;
                else if (index > rangeAndArray.Item2)
                    comparison = -1;

                if (comparison == -1)
                    first = middle + 1;
                else if (comparison == 1)
                    last = middle - 1;
                else
                    return middle;
            }
            return first;
        }

    }
}
