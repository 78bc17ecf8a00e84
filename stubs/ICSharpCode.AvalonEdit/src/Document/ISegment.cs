// Stand-in for ICSharpCode.AvalonEdit.Document.ISegment (AvalonEdit is not served): a stretch of a
// document given by offset and length.
namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>A stretch of text.</summary>
    public interface ISegment
    {
        int Offset { get; }

        int Length { get; }

        int EndOffset { get; }
    }
}
