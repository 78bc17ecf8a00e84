/*
 * Tracks the editor's selection. Its start is a document anchor, so it follows edits, while the
 * length is stored and clamped to the document whenever it is read. Every change goes through
 * SetOffsetAndLength, which clamps both values, re-anchors the start and raises SelectionChanged
 * unless events are suspended. Editing methods replace, copy or remove the selected text through
 * the document and the clipboard.
 */
using ICSharpCode.AvalonEdit.Document;
using Solrilor.Utils.Events;
using System;
using System.Windows.Forms;

namespace Solrilor.TextEditor
{
	public class Selection : ISuspendEvents
	{
		private int _suspendEventCount;
		private int _offset;
		private int _length;
		private TextArea _textArea;
		private bool _forward = true;
		private TextAnchor _offsetAnchor;

		public Selection(TextArea textArea)
		{
			_textArea = textArea;
			_offsetAnchor = _textArea.Document.CreateAnchor(0);
		}

		public int Offset
		{
			get
			{
				if (_offsetAnchor.IsDeleted)
					return 0;
				return _offsetAnchor.Offset;
			}
			set
			{
				SetOffsetAndLength(value, Length);
			}
		}

		public int EndOffset
		{
			get { return Offset + Length; }
		}

		public int Length
		{
			get
			{
				// The stored length is cut back and written back when the text has shrunk under
				// it. For example, offset 8 with length 5 in a 10-character document reads as 2.
				if (Offset + _length > _textArea.Document.TextLength)
					_length = _textArea.Document.TextLength - Offset;
				if (Offset + _length < 0)
					_length = 0;
				return _length;
			}
			set
			{
				SetOffsetAndLength(Offset, value);
			}
		}

		public event EventHandler<SelectionArgs> SelectionChanged;
		protected void RaiseSelectionChangedEvent(bool forward)
		{
			if (_suspendEventCount > 0)
			{
				return;
			}

			// Copying the delegate first keeps a handler removed between the check and the call
			// from causing a null call.
			var handler = SelectionChanged;
			if (handler != null)
				handler(this, new SelectionArgs(this, forward));
		}

		public void SetOffsetAndLength(int offset, int length)
		{
			bool selectionChanged = false;
			int oldOffset = _offset;

			// _forward is true when the start stays put and only the end moves. Comparisons use
			// _offset, the value last set here, not the anchor's current position.
			_forward = _offset == offset;

			if (_offset != offset)
			{
				if (offset < 0)
					offset = 0;
				if (offset > _textArea.Document.TextLength)
					offset = _textArea.Document.TextLength;
				_offset = offset;
				selectionChanged = true;
			}

			if (_length != length)
			{
				// Clamping uses the already updated _offset. With 10 characters, (8, 5) gives
				// offset 8, length 2, and (12, 3) gives offset 10, length 0.
				if (_offset + length > _textArea.Document.TextLength)
					length = _textArea.Document.TextLength - _offset;
				if (length < 0)
					length = 0;
				_length = length;
				selectionChanged = true;
			}

			if (selectionChanged)
			{
				_offsetAnchor = null;
				// A new anchor at the clamped start replaces the old one, so later edits move the
				// selection from here.
				_offsetAnchor = _textArea.Document.CreateAnchor(_offset);
				RaiseSelectionChangedEvent(_forward);
			}
		}

		public void InsertNewLine()
		{
			String newLine = Environment.NewLine;
			_textArea.Document.BeginUpdate();
			_textArea.Document.Replace(Offset, Length, newLine);
			if(Length == 0)
				Offset += 2;
			else
				SetOffsetAndLength(Offset + 2, 0);
			_textArea.Document.EndUpdate();
		}

		public void Insert(string text)
		{
			_textArea.Document.BeginUpdate();
			_textArea.Document.Replace(Offset, Length, text.ToString());
			// With nothing selected the anchor has already moved past the inserted text; a replaced
			// selection leaves it at the start, so the caret is moved past the inserted text.
			if (Length > 0)
				SetOffsetAndLength(Offset + text.Length, 0);
			_textArea.Document.EndUpdate();
		}

		public void Insert(char character)
		{
			_textArea.Document.BeginUpdate();
			_textArea.Document.Replace(Offset, Length, character.ToString());
			if (Length == 0)
				Offset++;
			else
				SetOffsetAndLength(Offset + 1, 0);
			_textArea.Document.EndUpdate();
		}

		public void Copy()
		{
			string txt = _textArea.Document.GetText(Offset, Length);
			// An empty selection leaves the clipboard unchanged.
			if (!string.IsNullOrEmpty(txt))
				Clipboard.SetText(txt);
		}

		public void Paste()
		{
			string txt = Clipboard.GetText();

			Insert(txt);
		}

		public void Delete()
		{
			_textArea.Document.Remove(Offset, Length);
			SetOffsetAndLength(Offset, 0);
		}

		public void Cut()
		{
			// Copy must come first, since Delete empties the range it reads.
			Copy();
			Delete();
		}

		public void SelectAll()
		{
			// Offset is set first because the Length setter clamps against the current start;
			// setting Length first from offset 5 would cut it to TextLength - 5.
			Offset = 0;
			Length = _textArea.Document.TextLength;
		}

		public override string ToString()
		{
			return string.Format("Offset: {0}  Length: {1}", Offset, Length);
		}

		public void SuspendEvents()
		{
			_suspendEventCount++;
		}

		public void ResumeEvents()
		{
			ResumeEvents(false);
		}

		public void ResumeEvents(bool fireLastEvent)
		{
			ResumeEvents(fireLastEvent, false);
		}

		public void ResumeEvents(bool fireLastEvent, bool resumeImmediately)
		{
			// Suspends nest. Each SuspendEvents needs one ResumeEvents unless resumeImmediately
			// clears them all, and extra calls at zero do nothing.
			if (_suspendEventCount == 0)
				return;
			if (resumeImmediately)
				_suspendEventCount = 0;
			else
				_suspendEventCount--;

			// fireLastEvent raises one event, with the last direction, only once suspension has
			// fully ended; changes made while suspended are not replayed one by one.
			if (_suspendEventCount == 0 & fireLastEvent)
			{
				RaiseSelectionChangedEvent(_forward);
			}
		}
	}
}
