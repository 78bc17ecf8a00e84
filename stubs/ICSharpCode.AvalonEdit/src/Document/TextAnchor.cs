// Stand-in for ICSharpCode.AvalonEdit.Document.TextAnchor (AvalonEdit is not served): an offset in a
// document that moves with the edits before it; removing the text around it deletes it.
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>How an anchor moves when text is inserted exactly at its offset.</summary>
    public enum AnchorMovementType
    {
        /// <summary>Moves after text inserted at the anchor, as AfterInsertion does.</summary>
        Default,
        BeforeInsertion,
        AfterInsertion,
    }

    /// <summary>A position that follows the text.</summary>
    public sealed class TextAnchor
    {
        private readonly TextDocument _document;

        internal TextAnchor(TextDocument document, int offset)
        {
            _document = document;
            Offset = offset;
        }

        public int Offset { get; private set; }

        public bool IsDeleted { get; private set; }

        /// <summary>Whether the anchor stays (at the start of the removal) when the text around it is removed.</summary>
        public bool SurviveDeletion { get; set; }

        public AnchorMovementType MovementType { get; set; }

        public int Line => _document.GetLineByOffset(Offset).LineNumber;

        public int Column => Offset - _document.GetLineByOffset(Offset).Offset + 1;

        public TextLocation Location => new TextLocation(Line, Column);

        public event EventHandler Deleted;

        internal void Update(DocumentChangeEventArgs change)
        {
            if (IsDeleted || Offset < change.Offset)
                return;
            if (Offset == change.Offset)
            {
                if (change.RemovalLength == 0 && MovementType != AnchorMovementType.BeforeInsertion)
                    Offset += change.InsertionLength;
                return;
            }
            if (Offset >= change.Offset + change.RemovalLength)
            {
                Offset += change.InsertionLength - change.RemovalLength;
                return;
            }
            // Inside the removed text.
            Offset = change.Offset;
            if (!SurviveDeletion)
            {
                IsDeleted = true;
                Deleted?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
