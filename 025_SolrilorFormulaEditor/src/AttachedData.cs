/*
 * Marks a document range by start offset and length and attaches a file path and a raw byte
 * payload to it.
 */
using ICSharpCode.AvalonEdit.Document;

namespace Solrilor.FormulaEditor
{
    public class AttachedData : TextSegment
    {
        public AttachedData(int offset, int length)
        {
            this.StartOffset = offset;
            this.Length = length;
        }

        public string Filepath { get; set; }

        public byte[] Data { get; set; }
    }
}
