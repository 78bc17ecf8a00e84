// Stand-in for ICSharpCode.AvalonEdit.Utils.StringSegment (AvalonEdit is not served): a part of a
// string, given by offset and length, without copying it.
namespace ICSharpCode.AvalonEdit.Utils
{
    /// <summary>A part of a string.</summary>
    public struct StringSegment
    {
        public StringSegment(string text)
            : this(text, 0, text.Length)
        {
        }

        public StringSegment(string text, int offset, int count)
        {
            Text = text;
            Offset = offset;
            Count = count;
        }

        public string Text { get; }

        public int Offset { get; }

        public int Count { get; }

        public override string ToString()
        {
            return Text.Substring(Offset, Count);
        }
    }
}
