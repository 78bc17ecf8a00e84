// Stand-in for ICSharpCode.AvalonEdit.Document.AnchorSegment (AvalonEdit is not served): a segment
// whose ends are anchors, so it follows the edits of its document.
namespace ICSharpCode.AvalonEdit.Document
{
    public sealed class AnchorSegment : ISegment
    {
        private readonly TextAnchor _start, _end;

        public AnchorSegment(TextDocument document, int offset, int length)
        {
            _start = document.CreateAnchor(offset);
            _start.SurviveDeletion = true;
            _end = document.CreateAnchor(offset + length);
            _end.SurviveDeletion = true;
        }

        public int Offset => _start.Offset;

        public int EndOffset => _end.Offset;

        public int Length => EndOffset - Offset;
    }
}
