// Stand-in for ICSharpCode.AvalonEdit.Document.TextDocument (AvalonEdit is not served): the text of
// an editor with its lines, anchors, segment collections, line trackers and undo stack, kept up
// to date on every change.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>A text document.</summary>
    public sealed class TextDocument
    {
        private readonly StringBuilder _text = new StringBuilder();
        private readonly List<DocumentLine> _lines = new List<DocumentLine>();
        private readonly List<WeakReference> _anchors = new List<WeakReference>();
        private readonly List<WeakReference> _segmentCollections = new List<WeakReference>();
        private int _updateLevel;
        private int _lineCountAtUpdateStart;
        private bool _textChangedInUpdate;

        public TextDocument()
        {
            var first = new DocumentLine(this);
            _lines.Add(first);
            Lines = new ReadOnlyCollection<DocumentLine>(_lines);
            UndoStack = new UndoStack(this);
        }

        public TextDocument(string text)
            : this()
        {
            Text = text;
            UndoStack.ClearAll();
        }

        /// <summary>Raised before each change.</summary>
        public event EventHandler<DocumentChangeEventArgs> Changing;

        /// <summary>Raised after each change.</summary>
        public event EventHandler<DocumentChangeEventArgs> Changed;

        /// <summary>Raised when the text changed, once per outermost update.</summary>
        public event EventHandler TextChanged;

        /// <summary>Raised when the number of lines changed, once per outermost update.</summary>
        public event EventHandler LineCountChanged;

        public event EventHandler UpdateStarted;

        public event EventHandler UpdateFinished;

        /// <summary>The lines, indexed from 0.</summary>
        public IList<DocumentLine> Lines { get; }

        public int LineCount => _lines.Count;

        public int TextLength => _text.Length;

        public UndoStack UndoStack { get; }

        internal List<ILineTracker> LineTrackers { get; } = new List<ILineTracker>();

        /// <summary>The whole text; setting it replaces everything and rebuilds the line trackers.</summary>
        public string Text
        {
            get { return _text.ToString(); }
            set
            {
                BeginUpdate();
                Replace(0, TextLength, value ?? string.Empty, true);
                EndUpdate();
            }
        }

        public bool IsInUpdate => _updateLevel > 0;

        public char GetCharAt(int offset)
        {
            if (offset < 0 || offset >= TextLength)
                throw new ArgumentOutOfRangeException(nameof(offset));
            return _text[offset];
        }

        public string GetText(int offset, int length)
        {
            CheckRange(offset, length);
            return _text.ToString(offset, length);
        }

        public string GetText(ISegment segment)
        {
            return GetText(segment.Offset, segment.Length);
        }

        public DocumentLine GetLineByNumber(int number)
        {
            if (number < 1 || number > _lines.Count)
                throw new ArgumentOutOfRangeException(nameof(number), number, "Value must be between 1 and " + _lines.Count);
            return _lines[number - 1];
        }

        public DocumentLine GetLineByOffset(int offset)
        {
            if (offset < 0 || offset > TextLength)
                throw new ArgumentOutOfRangeException(nameof(offset), offset, "Value must be between 0 and " + TextLength);
            return _lines[FindLineIndex(offset)];
        }

        private int FindLineIndex(int offset)
        {
            int low = 0, high = _lines.Count - 1;
            while (low < high)
            {
                int mid = (low + high + 1) / 2;
                if (_lines[mid].Offset <= offset)
                    low = mid;
                else
                    high = mid - 1;
            }
            return low;
        }

        /// <summary>Offset of a line (from 1) and column (from 1; 0 counts as 1), limited to the line.</summary>
        public int GetOffset(int line, int column)
        {
            var documentLine = GetLineByNumber(line);
            if (column <= 0)
                return documentLine.Offset;
            return documentLine.Offset + Math.Min(column - 1, documentLine.Length);
        }

        public int GetOffset(TextLocation location)
        {
            return GetOffset(location.Line, location.Column);
        }

        public TextLocation GetLocation(int offset)
        {
            var line = GetLineByOffset(offset);
            return new TextLocation(line.LineNumber, offset - line.Offset + 1);
        }

        public TextAnchor CreateAnchor(int offset)
        {
            if (offset < 0 || offset > TextLength)
                throw new ArgumentOutOfRangeException(nameof(offset));
            var anchor = new TextAnchor(this, offset);
            _anchors.Add(new WeakReference(anchor));
            return anchor;
        }

        public void Insert(int offset, string text)
        {
            Replace(offset, 0, text);
        }

        public void Remove(int offset, int length)
        {
            Replace(offset, length, string.Empty);
        }

        public void Replace(int offset, int length, string text)
        {
            Replace(offset, length, text, false);
        }

        public void Replace(ISegment segment, string text)
        {
            Replace(segment.Offset, segment.Length, text);
        }

        /// <summary>BeginUpdate now, EndUpdate when the result is disposed.</summary>
        public IDisposable RunUpdate()
        {
            BeginUpdate();
            return new UpdateScope(this);
        }

        /// <summary>First index of c in offset..offset+count, or -1.</summary>
        public int IndexOf(char c, int startIndex, int count)
        {
            CheckRange(startIndex, count);
            for (int i = startIndex; i < startIndex + count; i++)
            {
                if (_text[i] == c)
                    return i;
            }
            return -1;
        }

        private sealed class UpdateScope : IDisposable
        {
            private TextDocument _document;

            public UpdateScope(TextDocument document)
            {
                _document = document;
            }

            public void Dispose()
            {
                _document?.EndUpdate();
                _document = null;
            }
        }

        /// <summary>Groups changes: one undo step, and TextChanged/LineCountChanged once at the end.</summary>
        public void BeginUpdate()
        {
            if (_updateLevel++ == 0)
            {
                _lineCountAtUpdateStart = LineCount;
                _textChangedInUpdate = false;
                UndoStack.StartGroup();
                UpdateStarted?.Invoke(this, EventArgs.Empty);
            }
        }

        public void EndUpdate()
        {
            if (_updateLevel == 0)
                throw new InvalidOperationException("EndUpdate without BeginUpdate.");
            if (--_updateLevel > 0)
                return;
            UndoStack.EndGroup();
            if (_textChangedInUpdate)
                TextChanged?.Invoke(this, EventArgs.Empty);
            if (LineCount != _lineCountAtUpdateStart)
                LineCountChanged?.Invoke(this, EventArgs.Empty);
            UpdateFinished?.Invoke(this, EventArgs.Empty);
        }

        internal void RegisterSegmentCollection(object collection)
        {
            _segmentCollections.Add(new WeakReference(collection));
        }

        internal void Replace(int offset, int length, string text, bool rebuild)
        {
            CheckRange(offset, length);
            text = text ?? string.Empty;
            if (length == 0 && text.Length == 0)
                return;
            var change = new DocumentChangeEventArgs(offset, _text.ToString(offset, length), text);
            BeginUpdate();
            Changing?.Invoke(this, change);
            _text.Remove(offset, length);
            _text.Insert(offset, text);
            if (rebuild)
            {
                RebuildLines();
                foreach (var tracker in LineTrackers.ToArray())
                    tracker.RebuildDocument();
            }
            else
            {
                UpdateLines(change);
            }
            UpdateAnchorsAndSegments(change);
            UndoStack.Push(change);
            _textChangedInUpdate = true;
            Changed?.Invoke(this, change);
            EndUpdate();
        }

        private void CheckRange(int offset, int length)
        {
            if (offset < 0 || offset > TextLength)
                throw new ArgumentOutOfRangeException(nameof(offset), offset, "Value must be between 0 and " + TextLength);
            if (length < 0 || offset + length > TextLength)
                throw new ArgumentOutOfRangeException(nameof(length), length, "Value must be between 0 and " + (TextLength - offset));
        }

        private void UpdateAnchorsAndSegments(DocumentChangeEventArgs change)
        {
            _anchors.RemoveAll(w => !(w.Target is TextAnchor anchor) || anchor.IsDeleted);
            foreach (var reference in _anchors.ToArray())
                (reference.Target as TextAnchor)?.Update(change);
            _segmentCollections.RemoveAll(w => w.Target == null);
            foreach (var reference in _segmentCollections.ToArray())
                (reference.Target as ISegmentTracker)?.UpdateOffsets(change);
        }

        /// <summary>Splits text into line lengths and break lengths; there is always one more line than breaks.</summary>
        private static List<KeyValuePair<int, int>> SplitLines(StringBuilder text, int start, int end)
        {
            var lines = new List<KeyValuePair<int, int>>();
            int lineStart = start;
            for (int i = start; i < end; i++)
            {
                char c = text[i];
                if (c == '\n' || c == '\r')
                {
                    int delimiter = c == '\r' && i + 1 < end && text[i + 1] == '\n' ? 2 : 1;
                    lines.Add(new KeyValuePair<int, int>(i - lineStart, delimiter));
                    i += delimiter - 1;
                    lineStart = i + 1;
                }
            }
            lines.Add(new KeyValuePair<int, int>(end - lineStart, 0));
            return lines;
        }

        private void RebuildLines()
        {
            foreach (var line in _lines)
                line.IsDeleted = true;
            _lines.Clear();
            foreach (var split in SplitLines(_text, 0, _text.Length))
                _lines.Add(new DocumentLine(this) { Length = split.Key, DelimiterLength = split.Value });
            Renumber(0);
        }

        private void UpdateLines(DocumentChangeEventArgs change)
        {
            // The lines touched by the change, widened by one line on each side so that a line
            // break split or joined at the edge ("\r" + "\n") is seen.
            int changeFirst = FindLineIndex(change.Offset);
            int changeLast = FindLineIndex(change.Offset + change.RemovalLength);
            int first = Math.Max(0, changeFirst - 1);
            int last = Math.Min(_lines.Count - 1, changeLast + 1);
            int regionStart = _lines[first].Offset;
            int regionEnd = _lines[last].Offset + _lines[last].TotalLength + change.InsertionLength - change.RemovalLength;
            var split = SplitLines(_text, regionStart, regionEnd);
            if (last < _lines.Count - 1)
            {
                // The region ends with the break of its last line: drop the empty piece after it.
                split.RemoveAt(split.Count - 1);
            }
            var oldLines = _lines.GetRange(first, last - first + 1);
            // Lines before and after the changed ones keep their objects while their lengths stay.
            int prefix = 0;
            while (prefix < changeFirst - first && prefix < split.Count && oldLines[prefix].TotalLength == split[prefix].Key + split[prefix].Value)
                prefix++;
            int suffix = 0;
            while (suffix < last - changeLast && prefix + suffix < Math.Min(oldLines.Count, split.Count)
                && oldLines[oldLines.Count - 1 - suffix].TotalLength == split[split.Count - 1 - suffix].Key + split[split.Count - 1 - suffix].Value)
                suffix++;
            int oldMiddle = oldLines.Count - prefix - suffix, newMiddle = split.Count - prefix - suffix;
            int keep = Math.Min(oldMiddle, newMiddle);
            // Removed lines go first, from the last one, while their numbers are still valid.
            for (int i = prefix + oldMiddle - 1; i >= prefix + keep; i--)
            {
                foreach (var tracker in LineTrackers.ToArray())
                    tracker.BeforeRemoveLine(oldLines[i]);
                _lines.RemoveAt(first + i);
                oldLines[i].IsDeleted = true;
                Renumber(first + i);
            }
            for (int i = prefix; i < prefix + keep; i++)
            {
                var line = oldLines[i];
                int total = split[i].Key + split[i].Value;
                if (line.TotalLength != total)
                {
                    foreach (var tracker in LineTrackers.ToArray())
                        tracker.SetLineLength(line, total);
                }
                line.Length = split[i].Key;
                line.DelimiterLength = split[i].Value;
            }
            var inserted = new List<DocumentLine>();
            for (int i = prefix + keep; i < prefix + newMiddle; i++)
            {
                var line = new DocumentLine(this) { Length = split[i].Key, DelimiterLength = split[i].Value };
                _lines.Insert(first + i, line);
                inserted.Add(line);
            }
            Renumber(first);
            foreach (var line in inserted)
            {
                foreach (var tracker in LineTrackers.ToArray())
                    tracker.LineInserted(line.PreviousLine, line);
            }
        }

        private void Renumber(int from)
        {
            int offset = from > 0 ? _lines[from - 1].Offset + _lines[from - 1].TotalLength : 0;
            for (int i = from; i < _lines.Count; i++)
            {
                _lines[i].Index = i;
                _lines[i].OffsetCore = offset;
                offset += _lines[i].TotalLength;
            }
        }
    }
}
