// Stand-in for ICSharpCode.AvalonEdit.Document.DocumentLine (AvalonEdit is not served): one line of
// a TextDocument; the object stays the same while the line exists, its numbers follow the edits.
namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>A line of a document.</summary>
    public sealed class DocumentLine : ISegment
    {
        internal DocumentLine(TextDocument document)
        {
            Document = document;
        }

        internal TextDocument Document { get; }

        internal int Index { get; set; }

        internal int OffsetCore { get; set; }

        /// <summary>Offset of the first character.</summary>
        public int Offset => OffsetCore;

        /// <summary>Length without the line break.</summary>
        public int Length { get; internal set; }

        /// <summary>Length of the line break (0 for the last line, 1 or 2).</summary>
        public int DelimiterLength { get; internal set; }

        /// <summary>Length with the line break.</summary>
        public int TotalLength => Length + DelimiterLength;

        /// <summary>Offset after the last character, before the line break.</summary>
        public int EndOffset => Offset + Length;

        /// <summary>Number of the line, from 1.</summary>
        public int LineNumber => Index + 1;

        /// <summary>True once the line was removed from its document.</summary>
        public bool IsDeleted { get; internal set; }

        public DocumentLine NextLine => IsDeleted || Index + 1 >= Document.LineCount ? null : Document.Lines[Index + 1];

        public DocumentLine PreviousLine => IsDeleted || Index == 0 ? null : Document.Lines[Index - 1];

        public override string ToString()
        {
            return "[DocumentLine Number=" + LineNumber + " Offset=" + Offset + " Length=" + Length + "]";
        }
    }
}
