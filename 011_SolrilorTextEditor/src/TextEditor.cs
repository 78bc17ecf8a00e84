/*
 * A WinForms panel that hosts one TextArea docked to fill it and exposes the TextArea's document,
 * selection, character styles, line alignments, zoom and wrap settings as its own properties,
 * mostly by forwarding to it. Selection-based operations read the current Selection offset and
 * length and pass them to TextArea methods; SetAlignmentAtSelection first turns that offset range
 * into line numbers. The margin, generator and transformer lists are owned here and handed out as
 * the same live instances, so callers edit them in place. Drawing onto a GDI context is delegated
 * to TextArea.Render.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ICSharpCode.AvalonEdit.Utils;
using Solrilor.Utils.GDI;
using Solrilor.Interfaces.Gdi;
using Solrilor.TextEditor.Elements;
using Solrilor.Utils.Collections;
using Solrilor.Utils;
using Document = ICSharpCode.AvalonEdit.Document.TextDocument;
using ICSharpCode.AvalonEdit.Editing;

namespace Solrilor.TextEditor
{
    public class TextEditor : Panel, IControlDrawing
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every forwarding member below
        /// reads the same instance.
        /// </summary>
        private TextArea _textArea;
        /// <summary>
        /// These three lists are returned by reference through public properties and never copied,
        /// so callers add or remove entries directly.
        /// </summary>
        private ListWithEvents<MarginElements> _marginElements = new ListWithEvents<MarginElements>();
        private List<IGenerator> _elementGenerator = new List<IGenerator>();
        private List<IVisualDocumentLineTransformer> _lineTransformers = new List<IVisualDocumentLineTransformer>();


        public TextEditor()
        {
            // The TextArea receives a reference back to this editor, and docking to Fill makes it
            // take the panel's whole client area.
            _textArea = new TextArea(this);
            _textArea.Dock = DockStyle.Fill;
            Controls.Add(_textArea);

            // An image generator and a link generator are registered by default, so images and
            // links embedded in the text are laid out as their elements without callers adding one.
            ImageElementGenerator gen = new ImageElementGenerator();
            ElementGenerators.Add(gen);
            // Both default generators are added before any caller code runs, so generators a
            // caller adds later come after them in the list.
            ElementGenerators.Add(new TextElementGenerator());
        }

        public bool WordWrap
        {
            get { return _textArea.WordWrap; }
            set 
            { 
                _textArea.WordWrap = value; 
            }
        }

        public float ZoomFactor
        {
            get { return _textArea.ZoomFactor; }
            set 
            {
                _textArea.ZoomFactor = value;
            }
        }

        [Browsable(false)]
        public ListWithEvents<MarginElements> MarginElements { get { return _marginElements; } }

        [Browsable(false)]
        public Document Document
        {
            get
            {
                return _textArea.Document;
            }
        }

        [Browsable(false)]
        public Selection Selection
        {
            get
            {
                return _textArea.Selection;
            }
        }
        
        [Browsable(false)]
        public TextStyle TextStyle
        {
            get
            {
                return _textArea.Style;
            }
        }

        [Browsable(false)]
        public bool ValidTextStyle
        {
            get
            {
                return _textArea.ValidStyle;
            }
        }

        /// <summary>
        /// The selection-format properties go through the public TextArea property, which returns
        /// the same _textArea field the other members use.
        /// </summary>
        [Browsable(false)]
        public bool BoldSelection
        {
            get
            {
                return TextArea.BoldSelection;
            }
            set
            {
                TextArea.BoldSelection = value;
            }
        }

        [Browsable(false)]
        public bool ItalicSelection
        {
            get
            {
                return TextArea.ItalicSelection;
            }
            set
            {
                TextArea.ItalicSelection = value;
            }
        }

        [Browsable(false)]
        public bool UnderlineSelection
        {
            get
            {
                return TextArea.UnderlineSelection;
            }
            set
            {
                TextArea.UnderlineSelection = value;
            }
        }

        [Browsable(false)]
        public string FamilyNameSelection
        {
            get
            {
                return TextArea.FamilyNameSelection;
            }
            set
            {
                TextArea.FamilyNameSelection = value;
            }
        }

        [Browsable(false)]
        public float SizeSelection
        {
            get
            {
                return TextArea.SizeSelection;
            }
            set
            {
                TextArea.SizeSelection = value;
            }
        }

        [Browsable(false)]
        public List<IGenerator> ElementGenerators { get { return _elementGenerator; } }

        [Browsable(false)]
        public List<IVisualDocumentLineTransformer> LineTransformers { get { return _lineTransformers; } }

        [Browsable(true)]
        public override string Text
        {
            get
            {
                return _textArea.Text;
            }
            set
            {
                _textArea.Text = value;
            }
        }

        [Browsable(false)]
        public IDocumentContainer DocumentContainer
        {
            get { return _textArea.DocumentContainer; }
            set { _textArea.DocumentContainer = value; }
        }

        [Browsable(false)]
        public CompressingTreeList<TextStyle> CharacterStyleList
        {
            get
            {
                return _textArea.CharacterStyleList;
            }
        }

        [Browsable(false)]
        public CompressingTreeList<LineAlignment> LineAlignmentList
        {
            get
            {
                return _textArea.LineAlignmentList;
            }
        }

        [Browsable(false)]
        public TextArea TextArea 
        { 
            get 
            { 
                return _textArea; 
            } 
        }

        /// <summary>
        /// Returns the control's pixel Size converted to SizeF; ZoomFactor is not applied.
        /// </summary>
        [Browsable(false)]
        public SizeF CurrentSizeOnScreen
        {
            get
            {
                return this.Size;
            }
        }

        /// <summary>
        /// Applies style to the span starting at the selection offset; with an empty selection the
        /// length passed is 0.
        /// </summary>
        public void FormatSelection(TextStyle style)
        {
            _textArea.SetFormat(Selection.Offset, Selection.Length, style);
        }

        public TextStyle GetFormatAtSelection()
        {
            return _textArea.GetFormat(Selection.Offset, Selection.Length);
        }

        public void InsertImageAtSelection(Image image)
        {
            _textArea.InsertImage(image);
        }

        public void InsertLinkAtSelection(string text, string link)
        {
            _textArea.InsertLink(text, link);
        }

        public void SetAlignmentAtSelection(LineAlignment alignment)
        {
            var startLine = Document.GetLineByOffset(Selection.Offset);
            var endLine = Document.GetLineByOffset(Selection.EndOffset);

            _textArea.SetAlignment(startLine.LineNumber, endLine.LineNumber, alignment);
        }

        /// <summary>
        /// Renders through the TextArea into rect with the given context; being virtual, a subclass
        /// may override what is drawn.
        /// </summary>
        public virtual void DrawOn(GdiDrawingContext context, RectangleF rect)
        {
            _textArea.Render(context, rect);
        }
    }
}
