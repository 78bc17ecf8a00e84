// Stand-in for ICSharpCode.AvalonEdit.Document.DocumentChangeEventArgs (AvalonEdit is not served):
// one change of a document, text removed and inserted at an offset.
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>Describes one change: RemovedText was replaced by InsertedText at Offset.</summary>
    public class DocumentChangeEventArgs : EventArgs
    {
        public DocumentChangeEventArgs(int offset, string removedText, string insertedText)
        {
            Offset = offset;
            RemovedText = removedText ?? string.Empty;
            InsertedText = insertedText ?? string.Empty;
        }

        public int Offset { get; }

        public string RemovedText { get; }

        public string InsertedText { get; }

        public int RemovalLength => RemovedText.Length;

        public int InsertionLength => InsertedText.Length;

        /// <summary>Where an offset of the old text lies in the new text (offsets in the removed part go to Offset).</summary>
        public int GetNewOffset(int offset)
        {
            if (offset < Offset)
                return offset;
            if (offset >= Offset + RemovalLength)
                return offset + InsertionLength - RemovalLength;
            return Offset;
        }
    }
}
