// Stand-in for AvalonEdit's WPF TextEditor, TextEditorOptions and TextViewPosition (AvalonEdit is not
// served). Over the WPF stand-ins nothing is drawn: this editor surface keeps the
// state the code sets and reads and hands text work on to the TextDocument.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    /// <summary>The editor control: a TextArea over a TextDocument.</summary>
    public class TextEditor : Control
    {
        public TextEditor()
        {
            TextArea = new TextArea();
            TextArea.Document.TextChanged += OnTextChanged;
        }

        public TextArea TextArea { get; }

        public TextDocument Document
        {
            get { return TextArea.Document; }
            set
            {
                TextArea.Document.TextChanged -= OnTextChanged;
                TextArea.Document = value;
                value.TextChanged += OnTextChanged;
            }
        }

        /// <summary>Raised when the text of the document changed.</summary>
        public event EventHandler TextChanged;

        private void OnTextChanged(object sender, EventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }

        public string Text
        {
            get { return Document.Text; }
            set { Document.Text = value; }
        }

        public TextEditorOptions Options { get; set; } = new TextEditorOptions();

        public IHighlightingDefinition SyntaxHighlighting { get; set; }

        public bool IsReadOnly { get; set; }

        public bool WordWrap { get; set; }

        public bool ShowLineNumbers { get; set; }

        public int CaretOffset
        {
            get { return TextArea.Caret.Offset; }
            set { TextArea.Caret.Offset = value; }
        }

        public int SelectionStart
        {
            get { return TextArea.Selection.Offset; }
            set { Select(value, SelectionLength); }
        }

        public int SelectionLength
        {
            get { return TextArea.Selection.Length; }
            set { Select(SelectionStart, value); }
        }

        public string SelectedText
        {
            get { return Document.GetText(SelectionStart, SelectionLength); }
            set
            {
                Document.Replace(SelectionStart, SelectionLength, value);
                Select(SelectionStart, value.Length);
            }
        }

        public event MouseEventHandler MouseHover;

        public event MouseEventHandler MouseHoverStopped;

        public void Select(int start, int length)
        {
            TextArea.Selection.SetOffsetAndLength(start, length);
            TextArea.Caret.Offset = start + length;
        }

        public void BeginChange()
        {
            Document.BeginUpdate();
        }

        public void EndChange()
        {
            Document.EndUpdate();
        }

        public void SelectAll()
        {
            Select(0, Document.TextLength);
        }

        /// <summary>Copies the selection to the clipboard.</summary>
        public void Copy()
        {
            if (SelectionLength > 0)
                Clipboard.SetText(SelectedText);
        }

        /// <summary>Moves the selection to the clipboard.</summary>
        public void Cut()
        {
            if (IsReadOnly || SelectionLength == 0)
                return;
            Copy();
            SelectedText = string.Empty;
        }

        /// <summary>Replaces the selection by the clipboard's text.</summary>
        public void Paste()
        {
            if (!IsReadOnly && Clipboard.ContainsText())
            {
                SelectedText = Clipboard.GetText();
                Select(SelectionStart + SelectionLength, 0);
            }
        }

        public void ScrollTo(int line, int column)
        {
        }

        public void ScrollToLine(int line)
        {
        }

        /// <summary>The text position under a point of the control; none without a layout.</summary>
        public TextViewPosition? GetPositionFromPoint(Point point)
        {
            return null;
        }
    }

    /// <summary>Editing options.</summary>
    public class TextEditorOptions
    {
        public int IndentationSize { get; set; } = 4;

        public bool ConvertTabsToSpaces { get; set; }

        public bool HighlightCurrentLine { get; set; }
    }

    /// <summary>A position in the text view: line and column from 1.</summary>
    public struct TextViewPosition
    {
        public TextViewPosition(int line, int column)
        {
            Line = line;
            Column = column;
            VisualColumn = column - 1;
        }

        public TextViewPosition(TextLocation location)
            : this(location.Line, location.Column)
        {
        }

        public int Line { get; set; }

        public int Column { get; set; }

        public int VisualColumn { get; set; }

        public TextLocation Location => new TextLocation(Line, Column);
    }
}
