// Stand-in for AvalonEdit's WPF editing classes TextArea, Caret, Selection, AbstractMargin and
// LineNumberMargin (AvalonEdit is not served). WPF does not run under Mono, so they only have to
// compile; caret and selection keep their offsets, the rest is state.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Indentation;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>The editing area: caret, selection, margins and the text view.</summary>
    public class TextArea : Control, IServiceProvider
    {
        private TextDocument _document = new TextDocument();

        public TextArea()
        {
            TextView = new TextView { Document = _document };
            Caret = new Caret(this);
            Selection = new Selection(this);
        }

        public TextDocument Document
        {
            get { return _document; }
            set
            {
                _document = value;
                TextView.Document = value;
            }
        }

        public TextView TextView { get; }

        public Caret Caret { get; }

        public Selection Selection { get; }

        public ObservableCollection<UIElement> LeftMargins { get; } = new ObservableCollection<UIElement>();

        public IIndentationStrategy IndentationStrategy { get; set; }

        public object GetService(Type serviceType)
        {
            return TextView.Services.GetService(serviceType);
        }

        public event TextCompositionEventHandler TextEntering;

        public event TextCompositionEventHandler TextEntered;

        public event EventHandler SelectionChanged;
    }

    /// <summary>The caret of a text area.</summary>
    public sealed class Caret
    {
        private readonly TextArea _textArea;
        private int _offset;

        internal Caret(TextArea textArea)
        {
            _textArea = textArea;
        }

        public int Offset
        {
            get { return Math.Min(_offset, _textArea.Document.TextLength); }
            set { _offset = Math.Max(0, Math.Min(value, _textArea.Document.TextLength)); }
        }

        public TextViewPosition Position
        {
            get { return new TextViewPosition(_textArea.Document.GetLocation(Offset)); }
            set { Offset = _textArea.Document.GetOffset(value.Line, value.Column); }
        }

        public int Line => Position.Line;

        public int Column => Position.Column;

        public event EventHandler PositionChanged;

        /// <summary>The caret's rectangle in the text view; empty without a layout.</summary>
        public Rect CalculateCaretRectangle()
        {
            return Rect.Empty;
        }
    }

    /// <summary>The selection of a text area, one stretch of text.</summary>
    public sealed class Selection
    {
        private readonly TextArea _textArea;

        internal Selection(TextArea textArea)
        {
            _textArea = textArea;
        }

        public int Offset { get; private set; }

        public int Length { get; private set; }

        public bool IsEmpty => Length == 0;

        internal void SetOffsetAndLength(int offset, int length)
        {
            int textLength = _textArea.Document.TextLength;
            Offset = Math.Max(0, Math.Min(offset, textLength));
            Length = Math.Max(0, Math.Min(length, textLength - Offset));
        }
    }

    /// <summary>A margin left of the text.</summary>
    public abstract class AbstractMargin : FrameworkElement
    {
        public TextView TextView { get; set; }

        public TextDocument Document => TextView?.Document;
    }

    /// <summary>The margin that shows line numbers.</summary>
    public class LineNumberMargin : AbstractMargin
    {
        /// <summary>The margin's background brush.</summary>
        public static readonly DependencyProperty BackgroundProperty = Control.BackgroundProperty.AddOwner(typeof(LineNumberMargin));
    }
}
