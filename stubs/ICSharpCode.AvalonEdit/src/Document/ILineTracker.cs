// Stand-in for ICSharpCode.AvalonEdit.Document.ILineTracker and WeakLineTracker (AvalonEdit is not
// served): a document tells its registered trackers about every line it inserts, resizes or
// removes, and asks them to rebuild when its whole text is replaced.
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>Follows the lines of a document.</summary>
    public interface ILineTracker
    {
        /// <summary>Called before line is removed; its number is still valid.</summary>
        void BeforeRemoveLine(DocumentLine line);

        /// <summary>Called before the length (with line break) of line changes.</summary>
        void SetLineLength(DocumentLine line, int newTotalLength);

        /// <summary>Called after newLine was inserted after insertionPos.</summary>
        void LineInserted(DocumentLine insertionPos, DocumentLine newLine);

        /// <summary>Called after the whole text was replaced.</summary>
        void RebuildDocument();
    }

    /// <summary>Registers a tracker with a document without keeping the tracker alive.</summary>
    public sealed class WeakLineTracker : ILineTracker
    {
        private TextDocument _document;
        private readonly WeakReference _target;

        private WeakLineTracker(TextDocument document, ILineTracker target)
        {
            _document = document;
            _target = new WeakReference(target);
        }

        public static WeakLineTracker Register(TextDocument textDocument, ILineTracker targetTracker)
        {
            if (textDocument == null)
                throw new ArgumentNullException(nameof(textDocument));
            if (targetTracker == null)
                throw new ArgumentNullException(nameof(targetTracker));
            var tracker = new WeakLineTracker(textDocument, targetTracker);
            textDocument.LineTrackers.Add(tracker);
            return tracker;
        }

        public void Deregister()
        {
            if (_document != null)
            {
                _document.LineTrackers.Remove(this);
                _document = null;
            }
        }

        private ILineTracker Target
        {
            get
            {
                var target = (ILineTracker)_target.Target;
                if (target == null)
                    Deregister();
                return target;
            }
        }

        void ILineTracker.BeforeRemoveLine(DocumentLine line) => Target?.BeforeRemoveLine(line);

        void ILineTracker.SetLineLength(DocumentLine line, int newTotalLength) => Target?.SetLineLength(line, newTotalLength);

        void ILineTracker.LineInserted(DocumentLine insertionPos, DocumentLine newLine) => Target?.LineInserted(insertionPos, newLine);

        void ILineTracker.RebuildDocument() => Target?.RebuildDocument();
    }
}
