// Stand-in for ICSharpCode.AvalonEdit.Document.TextLocation (AvalonEdit is not served): a line
// and column, both counted from 1.
using System;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>A position given by line and column (both from 1).</summary>
    public struct TextLocation : IEquatable<TextLocation>
    {
        public TextLocation(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; }

        public int Column { get; }

        public bool Equals(TextLocation other) => Line == other.Line && Column == other.Column;

        public override bool Equals(object obj) => obj is TextLocation other && Equals(other);

        public override int GetHashCode() => Line * 7919 + Column;

        public override string ToString() => "(Line " + Line + ", Col " + Column + ")";
    }
}
