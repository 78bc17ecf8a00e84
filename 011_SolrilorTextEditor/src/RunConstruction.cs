/*
 * Gives run construction access to the text area, its document and one visual line, and answers
 * GetText from a cached string. TextStyle is null here.
 */
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Utils;
using Solrilor.TextEditor.Elements;

namespace Solrilor.TextEditor
{
	public class RunConstruction : ITextRunConstructionContext
	{
		private TextArea _textArea;
		private VisualDocumentLine _visualLine;
		private string _cachedString;
		private int _cachedStringOffset;

		public RunConstruction(TextArea textArea, VisualDocumentLine visualLine)
		{
			_textArea = textArea;
			_visualLine = visualLine;
		}

		public TextDocument Document
		{
			get { return _textArea.Document; }
		}

		public TextArea TextArea
		{
			get { return _textArea; }
		}

		public VisualDocumentLine VisualLine
		{
			get { return _visualLine; }
		}

		public TextStyle TextStyle
		{
			get { return null; }
		}

		/// <summary>
		/// A request inside the last fetched range is sliced from it; any other fetches that range
		/// and caches it. Example: after fetching 100–149, offset 120, length 10 reads cache index
		/// 20, while offset 140, length 20 refetches.
		/// </summary>
		public StringSegment GetText(int offset, int length)
		{
			if (_cachedString != null
				&& offset >= _cachedStringOffset
				&& offset + length <= _cachedStringOffset + _cachedString.Length)
			{
				return new StringSegment(_cachedString, offset - _cachedStringOffset, length);
			}
			else
			{
				_cachedStringOffset = offset;
				return new StringSegment(_cachedString = this.Document.GetText(offset, length));
			}
		}
	}
}
