// Stand-in for ICSharpCode.AvalonEdit.Document.TextSegment and TextSegmentCollection<T> (AvalonEdit
// is not served): stretches of text that a collection tied to a document moves with its edits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ICSharpCode.AvalonEdit.Document
{
    internal interface ISegmentTracker
    {
        void UpdateOffsets(DocumentChangeEventArgs change);
    }

    /// <summary>A stretch of text, kept in at most one TextSegmentCollection.</summary>
    public class TextSegment : ISegment
    {
        internal object OwnerSegmentCollection;

        public int StartOffset { get; set; }

        public int Length { get; set; }

        public int EndOffset
        {
            get { return StartOffset + Length; }
            set { Length = value - StartOffset; }
        }

        int ISegment.Offset => StartOffset;

        public override string ToString()
        {
            return "[" + GetType().Name + " Offset=" + StartOffset + " Length=" + Length + "]";
        }
    }

    /// <summary>Segments, ordered by start offset; tied to a document they follow its changes.</summary>
    public sealed class TextSegmentCollection<T> : ICollection<T>, ISegmentTracker where T : TextSegment
    {
        private readonly List<T> _segments = new List<T>();

        public TextSegmentCollection()
        {
        }

        public TextSegmentCollection(TextDocument textDocument)
        {
            textDocument.RegisterSegmentCollection(this);
        }

        public int Count => _segments.Count;

        public bool IsReadOnly => false;

        public void Add(T item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));
            if (item.OwnerSegmentCollection != null)
                throw new ArgumentException("The segment already belongs to a TextSegmentCollection.");
            item.OwnerSegmentCollection = this;
            int index = _segments.FindLastIndex(s => s.StartOffset <= item.StartOffset) + 1;
            _segments.Insert(index, item);
        }

        public bool Remove(T item)
        {
            if (item == null || item.OwnerSegmentCollection != this || !_segments.Remove(item))
                return false;
            item.OwnerSegmentCollection = null;
            return true;
        }

        public void Clear()
        {
            foreach (var segment in _segments)
                segment.OwnerSegmentCollection = null;
            _segments.Clear();
        }

        public bool Contains(T item)
        {
            return item != null && item.OwnerSegmentCollection == this;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _segments.CopyTo(array, arrayIndex);
        }

        /// <summary>The first segment that starts at or after startOffset.</summary>
        public T FindFirstSegmentWithStartAfter(int startOffset)
        {
            return _segments.FirstOrDefault(s => s.StartOffset >= startOffset);
        }

        /// <summary>The segments that contain offset (start ≤ offset ≤ end).</summary>
        public ReadOnlyCollection<T> FindSegmentsContaining(int offset)
        {
            return _segments.Where(s => s.StartOffset <= offset && offset <= s.EndOffset).ToList().AsReadOnly();
        }

        /// <summary>The segments that overlap or touch offset..offset+length.</summary>
        public ReadOnlyCollection<T> FindOverlappingSegments(int offset, int length)
        {
            int end = offset + length;
            return _segments.Where(s => s.StartOffset <= end && s.EndOffset >= offset).ToList().AsReadOnly();
        }

        /// <summary>The segment after the given one in start order, or null.</summary>
        public T GetNextSegment(T segment)
        {
            int index = _segments.IndexOf(segment);
            return index >= 0 && index + 1 < _segments.Count ? _segments[index + 1] : null;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _segments.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void ISegmentTracker.UpdateOffsets(DocumentChangeEventArgs change)
        {
            foreach (var segment in _segments)
            {
                int start = change.GetNewOffset(segment.StartOffset);
                int end = change.GetNewOffset(segment.EndOffset);
                // Text inserted at a segment's end stays outside; inserted inside it, it grows.
                if (segment.EndOffset == change.Offset && change.RemovalLength == 0)
                    end = segment.EndOffset;
                segment.StartOffset = start;
                segment.Length = Math.Max(0, end - start);
            }
            _segments.Sort((a, b) => a.StartOffset.CompareTo(b.StartOffset));
        }
    }
}
