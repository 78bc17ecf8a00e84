// Stand-in for ICSharpCode.AvalonEdit.Utils.CompressingTreeList<T> (AvalonEdit is not served) in the
// form the code uses it: a list that stores runs of equal neighbouring values once, tells where
// the run around an index starts and ends, and raises Changed (held back while events are
// suspended).
using System;
using System.Collections;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Utils
{
    /// <summary>A list that keeps runs of equal neighbouring values as one entry.</summary>
    public class CompressingTreeList<T> : IList<T>
    {
        private class Run
        {
            public T Value;
            public int Count;
        }

        private readonly Func<T, T, bool> _comparisonFunc;
        private readonly List<Run> _runs = new List<Run>();
        private readonly List<int> _starts = new List<int>();
        private bool _startsValid = true;
        private int _count;
        private int _suspendEventCount;

        /// <summary>Creates an empty list; comparisonFunc tells which neighbouring values form one run.</summary>
        public CompressingTreeList(Func<T, T, bool> comparisonFunc)
        {
            _comparisonFunc = comparisonFunc ?? throw new ArgumentNullException(nameof(comparisonFunc));
        }

        /// <summary>Raised after each change while events are not suspended.</summary>
        public event EventHandler Changed;

        public int Count => _count;

        public bool IsReadOnly => false;

        public T this[int index]
        {
            get { return _runs[FindRun(index)].Value; }
            set { SetRange(index, 1, value); }
        }

        /// <summary>First index of the run that holds index.</summary>
        public int GetStartOfRun(int index)
        {
            return _starts[FindRun(index)];
        }

        /// <summary>First index after the run that holds index.</summary>
        public int GetEndOfRun(int index)
        {
            int run = FindRun(index);
            return _starts[run] + _runs[run].Count;
        }

        /// <summary>Sets count entries from index on to value.</summary>
        public void SetRange(int index, int count, T value)
        {
            if (index < 0 || count < 0 || index + count > _count)
                throw new ArgumentOutOfRangeException(nameof(index));
            if (count == 0)
                return;
            RemoveRangeCore(index, count);
            InsertCore(index, value, count);
            OnChanged();
        }

        public void Insert(int index, T item)
        {
            if (index < 0 || index > _count)
                throw new ArgumentOutOfRangeException(nameof(index));
            InsertCore(index, item, 1);
            OnChanged();
        }

        public void Add(T item)
        {
            Insert(_count, item);
        }

        public void RemoveAt(int index)
        {
            if (index < 0 || index >= _count)
                throw new ArgumentOutOfRangeException(nameof(index));
            RemoveRangeCore(index, 1);
            OnChanged();
        }

        public void Clear()
        {
            _runs.Clear();
            _count = 0;
            _startsValid = false;
            OnChanged();
        }

        /// <summary>Holds Changed back until the matching ResumeEvents.</summary>
        public void SuspendEvents()
        {
            _suspendEventCount++;
        }

        public void ResumeEvents()
        {
            if (_suspendEventCount > 0)
                _suspendEventCount--;
        }

        public int IndexOf(T item)
        {
            int index = 0;
            foreach (var run in _runs)
            {
                if (_comparisonFunc(run.Value, item))
                    return index;
                index += run.Count;
            }
            return -1;
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            foreach (var item in this)
                array[arrayIndex++] = item;
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (var run in _runs)
                for (int i = 0; i < run.Count; i++)
                    yield return run.Value;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void OnChanged()
        {
            if (_suspendEventCount == 0)
                Changed?.Invoke(this, EventArgs.Empty);
        }

        private int FindRun(int index)
        {
            if (index < 0 || index >= _count)
                throw new ArgumentOutOfRangeException(nameof(index));
            UpdateStarts();
            int low = 0, high = _runs.Count - 1;
            while (low < high)
            {
                int mid = (low + high + 1) / 2;
                if (_starts[mid] <= index)
                    low = mid;
                else
                    high = mid - 1;
            }
            return low;
        }

        private void UpdateStarts()
        {
            if (_startsValid)
                return;
            _starts.Clear();
            int start = 0;
            foreach (var run in _runs)
            {
                _starts.Add(start);
                start += run.Count;
            }
            _startsValid = true;
        }

        private void InsertCore(int index, T value, int count)
        {
            int position;
            if (index == _count)
            {
                position = _runs.Count;
            }
            else
            {
                int run = FindRun(index);
                int offset = index - _starts[run];
                if (offset > 0)
                {
                    if (_comparisonFunc(_runs[run].Value, value))
                    {
                        _runs[run].Count += count;
                        _count += count;
                        _startsValid = false;
                        return;
                    }
                    // Split the run so that the new values go between its two parts.
                    _runs.Insert(run + 1, new Run { Value = _runs[run].Value, Count = _runs[run].Count - offset });
                    _runs[run].Count = offset;
                    position = run + 1;
                }
                else
                {
                    position = run;
                }
            }
            if (position > 0 && _comparisonFunc(_runs[position - 1].Value, value))
                _runs[position - 1].Count += count;
            else if (position < _runs.Count && _comparisonFunc(_runs[position].Value, value))
                _runs[position].Count += count;
            else
                _runs.Insert(position, new Run { Value = value, Count = count });
            _count += count;
            _startsValid = false;
        }

        private void RemoveRangeCore(int index, int count)
        {
            while (count > 0)
            {
                int run = FindRun(index);
                int offset = index - _starts[run];
                int removed = Math.Min(count, _runs[run].Count - offset);
                _runs[run].Count -= removed;
                _count -= removed;
                count -= removed;
                if (_runs[run].Count == 0)
                {
                    _runs.RemoveAt(run);
                    // The runs on both sides of the removed one may now form one run.
                    if (run > 0 && run < _runs.Count && _comparisonFunc(_runs[run - 1].Value, _runs[run].Value))
                    {
                        _runs[run - 1].Count += _runs[run].Count;
                        _runs.RemoveAt(run);
                    }
                }
                _startsValid = false;
            }
        }
    }
}
