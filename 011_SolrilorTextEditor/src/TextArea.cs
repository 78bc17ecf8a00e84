/*
 * A Windows Forms panel that edits and draws rich text. It owns an AvalonEdit TextDocument, a
 * per-character list of TextStyle runs and a per-line list of alignments, and keeps both lists
 * sized to the document through the document's Changed and LineCountChanged events. Each paint
 * rebuilds the visible VisualDocumentLine objects from the DimensionTree, which holds each line's
 * top, height and width and is updated as lines are built, then draws them and the selection under
 * a scroll and zoom transform. Mouse and keyboard handlers turn points into document offsets and
 * drive the Selection and Caret, and the SelectionChanged event feeds back into the current typing
 * Style and scrolling. The Bold/Italic/Underline/Size/FamilyName properties read and write the
 * style runs under the selection, falling back to cached values when the caret has no character
 * after it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using Solrilor.TextEditor.Documents;
using Solrilor.TextEditor.Elements;
using Solrilor.Interfaces.Gdi;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Utils;
using System.ComponentModel;

namespace Solrilor.TextEditor
{
    /// <summary>
    /// Scrolling uses the Panel's AutoScrollPosition and AutoScrollMinSize, which CalculateBounds
    /// keeps in step with the laid-out lines.
    /// </summary>
    public class TextArea : Panel
    {
        #region Fields

        /// <summary>
        /// Owned document; the constructor subscribes to its events, and the Text property reads
        /// and writes through it.
        /// </summary>
        private TextDocument _document;
        private IDocumentContainer _documentContainer;
        private RectangleF _textAreaBounds;
        /// <summary>
        /// Current typing style: each inserted character gets a copy of it in CharacterStyleList,
        /// and it is applied to the selected range whenever it raises StyleChanged.
        /// </summary>
        private TextStyle _style;
        /// <summary>
        /// True after UpdateStyle received one style for the selection, false when GetFormat found
        /// the selection spanning several runs.
        /// </summary>
        private bool _validStyle;
        /// <summary>
        /// Per-line layout store, exposed as PixelDimensionTree; BuildVisualLine writes each built
        /// line's top, height and width into its node except when printing.
        /// </summary>
        private DimensionTree _treeHeight;
        private Selection _selection;
        private Caret _caret;
        private float _zoomFactor = 1.0f;
        private TextEditor _editor;
        /// <summary>
        /// Lines laid out for the current viewport; CalculateBounds disposes and rebuilds them on
        /// every paint, and its list events link neighbouring lines together.
        /// </summary>
        private ListWithEvents<VisualDocumentLine> _visibleDocumentLines = new ListWithEvents<VisualDocumentLine>();
        /// <summary>
        /// One TextStyle per document character, indexed by offset; the comparer given in the
        /// constructor lets equal neighbouring styles share one run.
        /// </summary>
        private CompressingTreeList<TextStyle> _characterStyleList;
        /// <summary>
        /// One alignment per document line, where entry i-1 belongs to line number i.
        /// </summary>
        private CompressingTreeList<LineAlignment> _lineAlignmentList;
        /// <summary>
        /// Line the mouse was last over, so it can be sent MouseLeave once the pointer moves off
        /// it.
        /// </summary>
        private VisualDocumentLine _lastVisualDocumentLine;
        // used to keep track of a possible selection start when left mouse button is down
        private int _rememberStartOffset = -1;

        private bool _wordWrap;

        // cache current values of the selected text
        private bool _cachedBoldSelection = false;
        private bool _cachedItalicSelection = false;
        private bool _cachedUnderlineSelection = false;
        /// <summary>
        /// Size and family cache start at 12 and Arial, the same values the constructor builds the
        /// initial Style from, so the getters' fallbacks and Style agree at start-up.
        /// </summary>
        private float _cachedSizeSelection = 12f;
        private string _cachedFamilyNameSelection = "Arial";

        #endregion

        #region Constructors

        public TextArea(TextEditor editor)
        {
            // Layout depends on the client size, so ResizeRedraw repaints the whole control after
            // a resize, and double buffering draws each frame off screen first.
            DoubleBuffered = true;
            SetStyle(ControlStyles.ResizeRedraw, true);

            _editor = editor;

            Margin = new Padding(0);
            Paint += TextEditor_Paint;
            BackColor = Color.White;

            // The document must exist before the DimensionTree is built and before the alignment
            // sync below runs, because both read it.
            _document = new TextDocument();
            _document.Changed += _document_Changed;
            _document.LineCountChanged += _document_LineCountChanged;

            _style = new TextStyle(new FontDescription(_cachedFamilyNameSelection, _cachedSizeSelection, FontStyle.Regular), Color.Black, Color.White);
            _style.StyleChanged += _style_StyleChanged;
            _treeHeight = new DimensionTree(this, _document);
            _selection = new Selection(this);
            _selection.SelectionChanged += _selection_SelectionChanged;

            // Hooked before any line is added, so every visual line added later gets its previous
            // and next links.
            VisibleDocumentLines.SuspendableListChanged += _visibleDocumentLines_ListChanged;

            // Styles are compared with Equals, so runs merge by value rather than by reference;
            // alignments are compared with ==.
            CharacterStyleList = new CompressingTreeList<TextStyle>((style1, style2) => style1.Equals(style2));
            LineAlignmentList = new CompressingTreeList<LineAlignment>((alignment1, alignment2) => alignment1 == alignment2);
            // The empty document already has its first line, which needs its alignment entry too.
            _document_LineCountChanged(this, EventArgs.Empty);

            _caret = new Caret(this);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000; 
                return cp;
            }
        }

        #endregion

        #region Properties

        public bool WordWrap
        {
            get => _wordWrap;
            set
            {
                // An unchanged value returns early and skips the repaint.
                if (_wordWrap == value)
                    return;

                _wordWrap = value;

                Refresh();
            }
        }

        public float ZoomFactor
        {
            get => _zoomFactor;
            set
            {
                // An unchanged zoom returns early so the tree is not rebuilt needlessly.
                if (_zoomFactor == value)
                    return;

                _zoomFactor = value;

                // Line layout uses bounds divided by the zoom, so the stored line dimensions are
                // rebuilt before the repaint.
                PixelDimensionTree.RebuildDocument();

                // hide and show caret to make caret redraw in the current zoom scale
                Caret.Show();

                Refresh();
            }
        }

        public RectangleF TextAreaBounds
        {
            get => _textAreaBounds;
            private set => _textAreaBounds = value;
        }

        [Browsable(false)]
        public TextDocument Document => _document;

        [Browsable(false)]
        public IDocumentContainer DocumentContainer
        {
            get => _documentContainer;
            set => _documentContainer = value;
        }

        [Browsable(false)]
        public Selection Selection => _selection;

        [Browsable(false)]
        public TextStyle Style
        {
            get => _style;
            set
            {
                // The replaced style is disposed here, so a caller must not keep using the old
                // instance after assigning a new one.
                if (_style != null)
                    _style.Dispose();
                _style = value;
            }
        }

        /// <summary>
        /// Reflects the last UpdateStyle call; false means the selection's characters do not share
        /// one style.
        /// </summary>
        public bool ValidStyle => _validStyle;

        /// <summary>
        /// Reads the size shared by the whole selection: the run holding the first selected
        /// character must reach at least the selection end. With a 12pt run on offsets 0-3 and a
        /// 14pt run on 4-8, offset 5 length 3 returns 14 and caches it, while offset 2 length 5
        /// crosses runs and returns -1, even if only another attribute differs. With no character
        /// at the caret it returns the cached size.
        /// </summary>
        public float SizeSelection
        {
            get
            {
                if (Selection.Offset < 0 || Selection.Offset >= CharacterStyleList.Count)
                    return _cachedSizeSelection;

                var startOfRun = CharacterStyleList.GetStartOfRun(Selection.Offset);
                var endOfRun = CharacterStyleList.GetEndOfRun(startOfRun);

                if (endOfRun >= Selection.EndOffset)
                {
                    _cachedSizeSelection = CharacterStyleList[startOfRun].Size;
                    return _cachedSizeSelection;
                }

                return -1;
            }
            set
            {
                // The cache is written first, so GetCurrentCachedTextStyle sees the new size when
                // there is no character at the caret. Otherwise the first selected character's
                // style is copied, its size changed and the copy set over the whole selection, so
                // the other attributes of every selected character become those of the first one;
                // UpdateStyle then makes it the typing style.
                _cachedSizeSelection = value;

                if (Selection.Offset < 0 || Selection.Offset >= CharacterStyleList.Count)
                    UpdateStyle(GetCurrentCachedTextStyle());
                else
                {
                    CharacterStyleList.SuspendEvents();
                    var style = CharacterStyleList[Selection.Offset].Copy();
                    style.Size = value;
                    CharacterStyleList.SetRange(Selection.Offset, Selection.Length, style);
                    CharacterStyleList.ResumeEvents();
                    UpdateStyle(style);
                }
            }
        }

        /// <summary>
        /// Same run test as SizeSelection; an empty string means the selection crosses a style run
        /// boundary, even when the family on both sides is the same.
        /// </summary>
        public string FamilyNameSelection
        {
            get
            {
                if (Selection.Offset < 0 || Selection.Offset >= CharacterStyleList.Count)
                    return _cachedFamilyNameSelection;

                var startOfRun = CharacterStyleList.GetStartOfRun(Selection.Offset);
                var endOfRun = CharacterStyleList.GetEndOfRun(startOfRun);

                if (endOfRun >= Selection.EndOffset)
                {
                    _cachedFamilyNameSelection = CharacterStyleList[startOfRun].FamilyName;
                    return _cachedFamilyNameSelection;
                }

                return "";
            }
            set
            {
                // Same sequence as the SizeSelection setter, changing only the family name of the
                // copied style.
                _cachedFamilyNameSelection = value;

                if (Selection.Offset < 0 || Selection.Offset >= CharacterStyleList.Count)
                    UpdateStyle(GetCurrentCachedTextStyle());
                else
                {
                    CharacterStyleList.SuspendEvents();
                    var style = CharacterStyleList[Selection.Offset].Copy();
                    style.FamilyName = value;
                    CharacterStyleList.SetRange(Selection.Offset, Selection.Length, style);
                    CharacterStyleList.ResumeEvents();
                    UpdateStyle(style);
                }
            }
        }

        /// <summary>
        /// False has two meanings here: the selection is uniformly not bold, or it crosses a style
        /// run boundary.
        /// </summary>
        public bool BoldSelection 
        {
            get
            {
                if (Selection.Offset < 0 || Selection.Offset >= CharacterStyleList.Count)
                    return _cachedBoldSelection;

                var startOfRun = CharacterStyleList.GetStartOfRun(Selection.Offset);
                var endOfRun = CharacterStyleList.GetEndOfRun(startOfRun);

                if (endOfRun >= Selection.EndOffset)
                {
                    _cachedBoldSelection = CharacterStyleList[startOfRun].Bold;
                    return _cachedBoldSelection;
                }

                return false;
            }
            set
            {
                // Same copy, change and SetRange sequence as the size setter, for the bold flag.
                _cachedBoldSelection = value;

                if (Selection.Offset < 0 || Selection.Offset >= CharacterStyleList.Count)
                    UpdateStyle(GetCurrentCachedTextStyle());
                else
                {
                    CharacterStyleList.SuspendEvents();
                    var style = CharacterStyleList[Selection.Offset].Copy();
                    style.Bold = value;
                    CharacterStyleList.SetRange(Selection.Offset, Selection.Length, style);
                    CharacterStyleList.ResumeEvents();
                    UpdateStyle(style);
                }
            }
        }

        /// <summary>
        /// As with BoldSelection, false also results from a selection that crosses a style run
        /// boundary.
        /// </summary>
        public bool ItalicSelection 
        {
            get
            {
                if (Selection.Offset < 0 || Selection.Offset >= CharacterStyleList.Count)
                    return _cachedItalicSelection;

                var startOfRun = CharacterStyleList.GetStartOfRun(Selection.Offset);
                var endOfRun = CharacterStyleList.GetEndOfRun(startOfRun);

                if (endOfRun >= Selection.EndOffset)
                {
                    _cachedItalicSelection = CharacterStyleList[startOfRun].Italic;
                    return _cachedItalicSelection;
                }

                return false;
            }
            set
            {
                // Same sequence as the other setters, for the italic flag.
                _cachedItalicSelection = value;

                if (Selection.Offset < 0 || Selection.Offset >= CharacterStyleList.Count)
                    UpdateStyle(GetCurrentCachedTextStyle());
                else
                {
                    CharacterStyleList.SuspendEvents();
                    var style = CharacterStyleList[Selection.Offset].Copy();
                    style.Italic = value;
                    CharacterStyleList.SetRange(Selection.Offset, Selection.Length, style);
                    CharacterStyleList.ResumeEvents();
                    UpdateStyle(style);
                }
            }
        }

        /// <summary>
        /// As with BoldSelection, false also results from a selection that crosses a style run
        /// boundary.
        /// </summary>
        public bool UnderlineSelection
        {
            get
            {
                if (Selection.Offset < 0 || Selection.Offset >= CharacterStyleList.Count)
                    return _cachedUnderlineSelection;

                var startOfRun = CharacterStyleList.GetStartOfRun(Selection.Offset);
                var endOfRun = CharacterStyleList.GetEndOfRun(startOfRun);

                if (endOfRun >= Selection.EndOffset)
                {
                    _cachedUnderlineSelection = CharacterStyleList[startOfRun].Underline;
                    return _cachedUnderlineSelection;
                }

                return false;
            }
            set
            {
                // Same sequence as the other setters, for the underline flag.
                _cachedUnderlineSelection = value;

                if (Selection.Offset < 0 || Selection.Offset >= CharacterStyleList.Count)
                    UpdateStyle(GetCurrentCachedTextStyle());
                else
                {
                    CharacterStyleList.SuspendEvents();
                    var style = CharacterStyleList[Selection.Offset].Copy();
                    style.Underline = value;
                    CharacterStyleList.SetRange(Selection.Offset, Selection.Length, style);
                    CharacterStyleList.ResumeEvents();
                    UpdateStyle(style);
                }
            }
        }

        [Browsable(false)]
        public DimensionTree PixelDimensionTree => _treeHeight;

        /// <summary>
        /// Setting the text replaces the whole document, which raises Changed and LineCountChanged
        /// to resize the style and alignment lists, and then every line is remeasured into the
        /// tree.
        /// </summary>
        [Browsable(true)]
        public override string Text
        {
            get => Document.Text;
            set
            {
                Document.Text = value;
                InitializeDimensionTree();
            }
        }

        internal ListWithEvents<VisualDocumentLine> VisibleDocumentLines => _visibleDocumentLines;

        /// <summary>
        /// Swapping the list moves the Changed subscription to the new instance, so only the
        /// current list triggers repaints.
        /// </summary>
        public CompressingTreeList<TextStyle> CharacterStyleList
        {
            get => _characterStyleList;
            private set
            {
                if (_characterStyleList != null)
                    _characterStyleList.Changed -= _characterStyleList_Changed;

                _characterStyleList = value;
                _characterStyleList.Changed += _characterStyleList_Changed;
            }
        }

        /// <summary>
        /// Shares the repaint handler with CharacterStyleList.
        /// </summary>
        public CompressingTreeList<LineAlignment> LineAlignmentList
        {
            get => _lineAlignmentList;
            private set
            {
                if (_lineAlignmentList != null)
                    _lineAlignmentList.Changed -= _characterStyleList_Changed;

                _lineAlignmentList = value;
                _lineAlignmentList.Changed += _characterStyleList_Changed;
            }
        }

        /// <summary>
        /// Any change to the style or alignment lists repaints the control.
        /// </summary>
        private void _characterStyleList_Changed(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// When true, _document_Changed leaves CharacterStyleList untouched, for code that updates
        /// the styles itself.
        /// </summary>
        public bool UpdateCharacterStyleList { get; set; }

        public Caret Caret => _caret;

        #endregion

        #region Events

        /// <summary>
        /// Raised after the typing style has been updated from the new selection and before
        /// scrolling and the repaint.
        /// </summary>
        public event EventHandler<SelectionArgs> SelectionChanged;

        /// <summary>
        /// Hides Control.KeyDown; this event is raised for every key before OnKeyDown dispatches
        /// it, while the base event is only raised for keys that OnKeyDown does not handle.
        /// </summary>
        public new event EventHandler<KeyEventArgs> KeyDown;

        /// <summary>
        /// Hides Control.KeyUp and is raised at the start of OnKeyUp.
        /// </summary>
        public new event EventHandler<KeyEventArgs> KeyUp;

        #endregion

        #region Event Listener

        /// <summary>
        /// A change to the typing style is pushed onto the selected range; with an empty selection
        /// SetFormat's loop does nothing and only a repaint follows.
        /// </summary>
        private void _style_StyleChanged(object sender, EventArgs e)
        {
            SetFormat(Selection.Offset, Selection.Length, Style);
        }

        /// <summary>
        /// Keeps CharacterStyleList at one entry per character by mirroring each removal and
        /// insertion at the same offsets.
        /// </summary>
        private void _document_Changed(object sender, DocumentChangeEventArgs e)
        {
            if (UpdateCharacterStyleList)
                return;

            CharacterStyleList.SuspendEvents();

            if (e.RemovalLength != 0)
            {
                int offset = e.Offset;
                // Removal runs from the last removed index down to Offset so every index still
                // names one of the removed characters: 3 characters removed at offset 10 remove
                // entries 12, 11, then 10.
                for (int i = offset + e.RemovalLength - 1; i >= offset; i--)
                {
                    CharacterStyleList.RemoveAt(i);
                }
            }

            if (e.InsertionLength != 0)
            {
                int offset = e.Offset;
                // Each inserted character gets its own copy of the typing style, so typed or
                // pasted text takes Style regardless of its neighbours.
                for (int i = offset; i < offset + e.InsertionLength; i++)
                {
                    CharacterStyleList.Insert(i, Style.Copy());
                }
            }

            CharacterStyleList.ResumeEvents();
        }

        /// <summary>
        /// Keeps one alignment entry per document line. Entries are matched only by count, so they
        /// are trimmed from or appended at the end of the list whichever line was removed or added,
        /// and new entries are Left.
        /// </summary>
        private void _document_LineCountChanged(object sender, EventArgs e)
        {
            LineAlignmentList.SuspendEvents();

            if (LineAlignmentList.Count > Document.LineCount)
            {
                while (LineAlignmentList.Count > Document.LineCount)
                    LineAlignmentList.RemoveAt(LineAlignmentList.Count - 1);
            }
            else
            {
                // Only indices at or past the current count are filled, which appends the missing
                // entries in order.
                for (int i = 0; i < Document.LineCount; i++)
                {
                    if(i >= LineAlignmentList.Count)
                        LineAlignmentList.Insert(i, LineAlignment.Left);
                }
            }

            LineAlignmentList.ResumeEvents();
        }

        private void _marginElements_ListChanged(object sender, ListChangedEventArgs<MarginElements> e)
        {
            Refresh();
        }

        /// <summary>
        /// Runs on every selection change, whether from the mouse, the keys or code.
        /// </summary>
        private void _selection_SelectionChanged(object sender, SelectionArgs e)
        {
            if(!Focused)
                SetFocus();

            // The format under the new selection becomes the typing style; a null result from
            // GetFormat sets ValidStyle to false.
            var currentStyle = GetFormat(Selection.Offset, Selection.Length);
            UpdateStyle(currentStyle);

            if(SelectionChanged!=null)
                SelectionChanged(this, e);

            // When the drag or Shift anchor equals the selection start, the selection grew
            // forward, so the view follows its end; otherwise it follows its start.
            ScrollToCaret(_rememberStartOffset == Selection.Offset);

            Refresh();
        }

        /// <summary>
        /// Only Added and Inserted changes relink: the new line is linked both ways to the entries
        /// before and after it in the list.
        /// </summary>
        private void _visibleDocumentLines_ListChanged(object sender, ListChangedEventArgs<VisualDocumentLine> e)
        {
            if (e.ChangeType == ChangeType.Added || e.ChangeType == ChangeType.Inserted)
            {
                var itemArgs = (ItemEventArgs<VisualDocumentLine>)e;
                VisualDocumentLine previousNode;
                VisualDocumentLine nextNode;
                GetPreviousAndNextNode(itemArgs.Index, out previousNode, out nextNode);

                if (previousNode != null)
                    previousNode.NextVisualDocumentLine = itemArgs.Item;
                itemArgs.Item.PreviousVisualDocumentLine = previousNode;

                itemArgs.Item.NextVisualDocumentLine = nextNode;
                if (nextNode != null)
                    nextNode.PreviousVisualDocumentLine = itemArgs.Item;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Neighbours of the item at index, null at either end of the list; called once the item is
        /// already in the list, so index+1 is the entry that follows it.
        /// </summary>
        private void GetPreviousAndNextNode(int index, out VisualDocumentLine previous, out VisualDocumentLine next)
        {
            previous = null;
            next = null;
            if ((index - 1 >= 0) && (index - 1 < VisibleDocumentLines.Count))
                previous = VisibleDocumentLines[index - 1];
            if (index + 1 < VisibleDocumentLines.Count)
                next = VisibleDocumentLines[index + 1];
        }

        /// <summary>
        /// Lets each margin element measure itself, then records the given rectangle unchanged as
        /// TextAreaBounds.
        /// </summary>
        private void MeasureTextAreaBounds(Graphics g, RectangleF bounds)
        {
            float x = bounds.Left;
            float y = bounds.Top;

            foreach (var element in _editor.MarginElements)
                element.CalculateBounds(g);

            TextAreaBounds = new RectangleF(x, y, bounds.Width, bounds.Height);
        }

        #endregion

        #region DrawEvents

        /// <summary>
        /// Screen painting works in pixels and hands the whole client rectangle to Render.
        /// </summary>
        private void TextEditor_Paint(object sender, PaintEventArgs e)
        {
            var g = e.Graphics;
            g.PageUnit = GraphicsUnit.Pixel;
            var ctx = new GdiDrawingContext(g);

            Render(ctx, ClientRectangle);
        }

        /// <summary>
        /// Draws the visible lines and the selection into a GdiDrawingContext, on screen or when
        /// printing; the graphics state saved here is restored in finally, so callers get their
        /// transform and clip back.
        /// </summary>
        public void Render(GdiDrawingContext ctx, RectangleF bounds)
        {
            Graphics g = ctx.Graphics;
            GraphicsState gState = g.Save();
            
            // Screen drawing works in pixels; any other page unit, such as a printer graphics, is
            // laid out in millimetres, the page unit the documentation pages print in.
            Unit unit = g.PageUnit == GraphicsUnit.Pixel ? Unit.Pixel : Unit.Millimeter;

            // Printing brings its own zoom; the screen uses ZoomFactor.
            var zoomFactor = ctx.IsPrinting ? ctx.ZoomFactor : ZoomFactor;
            try
            {
                g.ResetClip();
                g.ResetTransform();

                g.SmoothingMode = SmoothingMode.HighQuality;
                g.TextRenderingHint = TextRenderingHint.AntiAlias;

                MeasureTextAreaBounds(g, bounds);

                var textAreaBounds = TextAreaBounds;
                // On screen the layout bounds are divided by the zoom so lines are laid out in
                // unzoomed units and scaled back by ScaleTransform below: at zoom 2 an
                // 800-pixel-wide area is laid out 400 units wide.
                if (!ctx.IsPrinting)
                    textAreaBounds = new RectangleF(TextAreaBounds.X / zoomFactor, TextAreaBounds.Y / zoomFactor, TextAreaBounds.Width / zoomFactor, TextAreaBounds.Height / zoomFactor);

                // Rebuilds the visible lines for this frame before anything is drawn.
                CalculateBounds(ctx, textAreaBounds, unit);

                RenderBackground(g);

                foreach (var element in _editor.MarginElements)
                    element.Refresh();

                if (!ctx.IsPrinting)
                {
                    // AutoScrollPosition is negative when scrolled, so this shifts drawing up and
                    // left; the clip is set to the bounds and moved back so it stays fixed on the
                    // screen.
                    g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
                    g.SetClip(bounds);
                    g.TranslateClip(-AutoScrollPosition.X, -AutoScrollPosition.Y);
                }

                // Scaling is applied after the scroll translation, so the scroll offset stays in
                // screen pixels while line coordinates are zoomed.
                g.ScaleTransform(zoomFactor, zoomFactor);

                if(ctx.IsPrinting)
                    g.SetClip(bounds);

                // The selection is drawn after the text, over it.
                RenderVisualLines(ctx, unit, VisibleDocumentLines);
                RenderSelection(ctx, Selection, VisibleDocumentLines);
            }
            finally
            {
                g.Restore(gState);
            }
        }

        #endregion

        #region Input handling

        /// <summary>
        /// Double-click selects the word around the caret, which the preceding mouse-down has
        /// already placed.
        /// </summary>
        protected override void OnDoubleClick(System.EventArgs e)
        {
            SelectWholeWord();
            base.OnDoubleClick(e);
        }

        /// <summary>
        /// Word separators for SelectWholeWord are only line breaks and spaces, so punctuation and
        /// tabs count as part of a word.
        /// </summary>
        private bool ContainsSelectionCharacter(char character)
        {
            switch (character)
            {
                case '\n':
                case '\r':
                case ' ':
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Expands from the caret to the surrounding word. With "ab cd" and the caret at 3 the
        /// backward scan stops on the space at 2, so start is 3, and the forward scan stops at the
        /// end, 5, selecting "cd". On a separator the backward scan begins one character earlier:
        /// the caret on the space at 2 gives start 0 while the forward scan stops at once,
        /// selecting "ab".
        /// </summary>
        private void SelectWholeWord()
        {
            var offset = Selection.Offset;
            // A caret at the end of the text has no character to examine, so the selection is left
            // unchanged.
            if (offset < 0 || offset >= Document.TextLength)
                return;

            var character = Document.GetCharAt(offset);

            if (ContainsSelectionCharacter(character))
            {
                offset--;

                if (offset < 0 || offset >= Document.TextLength)
                    return;

                character = Document.GetCharAt(offset);
            }

            // find word start
            while (!ContainsSelectionCharacter(character))
            {
                offset--;

                if (offset < 0 || offset >= Document.TextLength)
                    break;

                character = Document.GetCharAt(offset);
            }

            // The backward scan stops on a separator or at -1, so the word starts one past that
            // position.
            var start = offset + 1;
            offset = Selection.Offset;
            character = Document.GetCharAt(offset);

            // find word end
            while (!ContainsSelectionCharacter(character))
            {
                offset++;

                if (offset < 0 || offset >= Document.TextLength)
                    break;

                character = Document.GetCharAt(offset);
            }
            // The forward scan stops on a separator or at TextLength, one past the word's last
            // character.
            var length = offset - start;

            Selection.SetOffsetAndLength(start, length);
        }

        /// <summary>
        /// A click collapses the selection to the clicked offset and stores it as the anchor that
        /// OnMouseMove extends a drag from.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            SetFocus();

            // The offset is looked up in document coordinates, so the point is first freed of
            // scroll and zoom.
            var point = PointShifted(e.Location);
            int offset = GetOffset(point);
            _rememberStartOffset = offset;
            Selection.SetOffsetAndLength(offset, 0);

            var visualLine = FindVisualLineAtPoint(e.Location);
            if (visualLine != null)
                visualLine.MouseDown(e);

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Maps a client point to unzoomed document coordinates by undoing the scroll and then the
        /// zoom: with AutoScrollPosition.Y at -200 and zoom 2, a click at y 100 becomes (100 + 200)
        /// / 2 = 150.
        /// </summary>
        private Point PointShifted(Point pt)
        {
            return new Point((int)((pt.X - AutoScrollPosition.X) / ZoomFactor), (int)((pt.Y - AutoScrollPosition.Y) / ZoomFactor));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // While the left button is held after a click, the selection spans from the anchor to
            // the offset under the pointer in either direction: anchor 10 and pointer offset 4
            // give offset 4, length 6.
            if (e.Button == MouseButtons.Left && _rememberStartOffset != -1)
            {
                var point = PointShifted(e.Location);
                int offset = GetOffset(point);
                int startOffset = Math.Min(_rememberStartOffset, offset);
                int length = Math.Abs(_rememberStartOffset - offset);
                Selection.SetOffsetAndLength(startOffset, length);
                Refresh();
            }

            // Hover tracking: the previous line gets MouseLeave once the pointer is outside it,
            // then the line now under the pointer, if any, receives MouseMove.
            if (_lastVisualDocumentLine != null && !_lastVisualDocumentLine.ContainsLocation(e.Location))
            {
                _lastVisualDocumentLine.MouseLeave();
                _lastVisualDocumentLine = null;
            }
            _lastVisualDocumentLine = FindVisualLineAtPoint(e.Location);
            if (_lastVisualDocumentLine != null)
                _lastVisualDocumentLine.MouseMove(e);
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Ends any drag, so later mouse moves stop changing the selection.
            _rememberStartOffset = -1;

            var visualLine = FindVisualLineAtPoint(e.Location);

            if (visualLine != null)
                visualLine.MouseUp(e);

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Tab and the arrow keys, the arrows also with Shift, are claimed as input so they reach
        /// OnKeyDown instead of moving focus between controls.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Tab:
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                case Keys.Shift | Keys.Left:
                case Keys.Shift | Keys.Right:
                case Keys.Shift | Keys.Down:
                case Keys.Shift | Keys.Up:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Every character is text for the editor, so none is taken as a mnemonic of the form's
        /// menu (Mono's menus take mnemonics without Alt: an "f" would open a "&amp;File" menu).
        /// </summary>
        protected override bool IsInputChar(char charCode)
        {
            return true;
        }

        /// <summary>
        /// Tab is inserted as text; every other control character, such as backspace or carriage
        /// return, is left to OnKeyDown.
        /// </summary>
        private bool IsControlCharacter(char character)
        {
            if (character == '\t')
                return false;

            return char.IsControl(character);
        }

        /// <summary>
        /// Inserts each typed character at the selection; control characters are skipped here
        /// because OnKeyDown handles their keys.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            var character = e.KeyChar;
            if (!IsControlCharacter(character))
                Selection.Insert(character.ToString());

            base.OnKeyPress(e);
        }

        /// <summary>
        /// Home and End are marked as input keys so they arrive in OnKeyDown.
        /// </summary>
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Home)
            {
                e.IsInputKey = true;
            }
            else if (e.KeyCode == Keys.End)
            {
                e.IsInputKey = true;
            }
            else
                base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Raises the hiding KeyDown event, then runs the first matching branch. The Shift-arrow
        /// branches must come before the plain arrow branches because both test the same KeyCode.
        /// ModifierKeys is compared for equality, so extra modifiers fall through: Ctrl+Shift+Left
        /// reaches the plain Left branch, and Ctrl+Alt+C reaches base.OnKeyDown.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (KeyDown != null)
                KeyDown(this, e);

            if (e.KeyCode == Keys.Back)
                Caret.Back();

            else if (e.KeyCode == Keys.Delete)
                Caret.Delete();

            else if ((ModifierKeys == Keys.Shift) && e.KeyCode == Keys.Left)
            {
                Caret.ShiftLeft();
            }
            else if ((ModifierKeys == Keys.Shift) && e.KeyCode == Keys.Right)
            {
                Caret.ShiftRight();
            }
            else if ((ModifierKeys == Keys.Shift) && e.KeyCode == Keys.Up)
            {
                Caret.ShiftUp();
            }
            else if ((ModifierKeys == Keys.Shift) && e.KeyCode == Keys.Down)
            {
                Caret.ShiftDown();
            }
            else if (e.KeyCode == Keys.Left)
            {
                Caret.Left();
            }
            else if (e.KeyCode == Keys.Right)
            {
                Caret.Right();
            }
            else if (e.KeyCode == Keys.Up)
            {
                Caret.Up();
            }
            else if (e.KeyCode == Keys.Down)
            {
                Caret.Down();
            }
            else if (e.KeyCode == Keys.Return)
                Selection.InsertNewLine();
            else if ((ModifierKeys == Keys.Control) && e.KeyCode == Keys.C)
                Selection.Copy();
            else if ((ModifierKeys == Keys.Control) && e.KeyCode == Keys.V)
                Selection.Paste();
            else if ((ModifierKeys == Keys.Control) && e.KeyCode == Keys.X)
                Selection.Cut();
            else if ((ModifierKeys == Keys.Control) && e.KeyCode == Keys.A)
                Selection.SelectAll();

            else if (e.KeyCode == Keys.Home)
            {
                Caret.Home();
            }
            else if (e.KeyCode == Keys.End)
            {
                Caret.End();
            }
            else
                base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (KeyUp != null)
                KeyUp(this, e);

            // The anchor survives only while Shift alone is held, so releasing Shift ends the
            // extended selection.
            if (ModifierKeys != Keys.Shift)
                _rememberStartOffset = -1;

            base.OnKeyUp(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // Hides the caret while another control has focus.
            Caret.Hide();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Builds a style from the selection properties; it is only called when the caret has no
        /// character after it, where every getter returns its cached field, so the result is the
        /// cached formatting.
        /// </summary>
        private TextStyle GetCurrentCachedTextStyle()
        {
            TextStyle style = new TextStyle(FamilyNameSelection);
            style.Bold = BoldSelection;
            style.Italic = ItalicSelection;
            style.Underline = UnderlineSelection;
            style.Size = SizeSelection;

            return style;
        }

        /// <summary>
        /// Copies only the font description of the given style into Style, with Style's events
        /// suspended around the assignment; null leaves Style as it is and marks the selection as
        /// mixed.
        /// </summary>
        private void UpdateStyle(TextStyle style)
        {
            if (style != null)
            {
                Style.SuspendEvents();
                Style.FontDescription = style.FontDescription;
                _validStyle = true;
                Style.ResumeEvents();
            }
            else
                _validStyle = false;

            Refresh();
        }

        /// <summary>
        /// Line numbers are 1-based and both ends are inclusive: startLine 2 and endLine 3 set
        /// entries 1 and 2.
        /// </summary>
        public void SetAlignment(int startLine, int endLine, LineAlignment alignment)
        {
            LineAlignmentList.SuspendEvents();

            for (int i = startLine; i <= endLine; i++)
            {
                DocumentLine line = Document.GetLineByNumber(i);
                LineAlignmentList[i-1] = alignment;
            }

            LineAlignmentList.ResumeEvents();

            Caret.Show();
            Refresh();
        }

        public void InsertLink(string text, string link)
        {
            // The link is inserted at the selection as tag text built by DocumentTags.
            Selection.Insert(DocumentTags.GetLinkFormat(text, link));
        }

        /// <summary>
        /// An image needs a DocumentContainer to hold the media; without one nothing happens. The
        /// image is added to the container's Medias, and only a tag carrying the media's Id goes
        /// into the text.
        /// </summary>
        public void InsertImage(Image image)
        {
            if (DocumentContainer == null)
                return;

            var media = new ImageMedia(image);
            DocumentContainer.Medias.Add(media);
            Selection.Insert(DocumentTags.GetImageFormat(media.Id));
        }

        /// <summary>
        /// Assigns one copy of style to every offset from offset to offset + length - 1; all
        /// entries share that copy, which lets the list keep them as one run. The range must lie
        /// within CharacterStyleList.
        /// </summary>
        public void SetFormat(int offset, int length, TextStyle style)
        {
            var newStyle = style.Copy();

            CharacterStyleList.SuspendEvents();
            for (int i = offset; i < offset + length; i++)
            {
                // insert into the list of styles
                CharacterStyleList[i] = newStyle;
            }
            CharacterStyleList.ResumeEvents();
            
            Refresh();
        }

        /// <summary>
        /// Returns the style shared by the range, or null when it spans several runs or there is no
        /// style to read. With an empty range the character before the caret is read, except at a
        /// line start, where the caret's own offset is kept: a caret at 5 mid-line reads offset 4.
        /// </summary>
        public TextStyle GetFormat(int offset, int length)
        {
            // in case the text was deleted from the end of the document 
            if (offset >= CharacterStyleList.Count)
            {
                // assign the last style from the end of the list
                if (CharacterStyleList.Count - 1 >= 0)
                {
                    var style = CharacterStyleList[CharacterStyleList.Count - 1];

                    // update cached style for paragraphs
                    _cachedBoldSelection = style.Bold;
                    _cachedFamilyNameSelection = style.FamilyName;
                    _cachedItalicSelection = style.Italic;
                    _cachedSizeSelection = style.Size;
                    _cachedUnderlineSelection = style.Underline;

                    return style;
                }

                return null;
            }

            // line breaks are not styled, lets check previous char
            DocumentLine line = Document.GetLineByOffset(offset);
            // A caret at a line start has only the line break before it, so it keeps its own
            // offset.
            bool lineBreakPresent = line.Offset == offset;
            if (!lineBreakPresent && length == 0)
                offset--;
            if (offset < 0)
                offset = 0;

            // possible when last line doesn't have a style
            if (offset < 0 || offset >= CharacterStyleList.Count)
                return null;

            // Step 2: Get the start and end indices of the current run.
            int startOfRun = CharacterStyleList.GetStartOfRun(offset);
            int endOfRun = CharacterStyleList.GetEndOfRun(startOfRun);

            // Step 3: Get the style of the current run IF the current document line is in the run.
            if (startOfRun <= offset && offset + length <= endOfRun)
                return CharacterStyleList[startOfRun];

            return null;
        }

        /// <summary>
        /// Scrolls to the selection end when forward is true, otherwise to its start.
        /// </summary>
        private void ScrollToCaret(bool forward)
        {
            ScrollToOffset(forward ? Selection.EndOffset : Selection.Offset);
        }

        /// <summary>
        /// Changes the scroll only on an axis where the offset lies outside the visible window.
        /// Left of the view, the position becomes the left edge; right of it, the view scrolls so
        /// the position sits at the right edge plus two caret widths. Above the view the line's top
        /// becomes the top; below it the line's bottom meets the bottom edge: client height 300 and
        /// line bottom 330 give a scroll of 30.
        /// </summary>
        private void ScrollToOffset(int offset)
        {
            VisualDocumentLine visualLine;
            var visualPosition = GetVisualPosition(offset, Document, out visualLine);


            // AutoScrollPosition is negative when scrolled, so its absolute value is the distance
            // scrolled from the top-left.
            int verticalScrollValue = Math.Abs(AutoScrollPosition.Y);
            int verticalScrollMax = verticalScrollValue + ClientSize.Height;
            int horizontalScrollValue = Math.Abs(AutoScrollPosition.X);
            int horizontalScrollMax = horizontalScrollValue + ClientSize.Width;

            int shiftX = -AutoScrollPosition.X;
            int shiftY = -AutoScrollPosition.Y;

            if (visualPosition.X < horizontalScrollValue)
                shiftX = (int)visualPosition.X;

            if (visualPosition.X >= horizontalScrollMax)
            {
                shiftX = visualPosition.X > ClientSize.Width ? (int)(visualPosition.X - ClientSize.Width) : 0;
                shiftX += (2 * Caret.Width);
            }

            if (verticalScrollValue > visualPosition.Y)
                shiftY = (int)visualLine.Top;

            if (visualPosition.Y >= verticalScrollMax)
                shiftY = (int)(visualLine.Bottom - ClientSize.Height);

            // The setter takes positive distances, the opposite sign to what the getter returns.
            AutoScrollPosition = new Point(shiftX, shiftY);
        }

        private void SetFocus()
        {
            Focus();
        }

        private char GetChar(KeyEventArgs e)
        {
            var code = e.KeyValue;
            if ((!e.Shift) && (code >= 65 && code <= 90))
                return (char)(code + 32);
            return (char)code;
        }
        #endregion

        #region Dispose

        /// <summary>
        /// On explicit disposal, unhooks the document, margin-element and paint handlers and
        /// disposes the caret and the dimension tree.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _caret.Dispose();

                _document.Changed -= _document_Changed;

                _editor.MarginElements.SuspendableListChanged -= _marginElements_ListChanged;
                
                Paint -= TextEditor_Paint;

                _treeHeight.Dispose();
            }
            
            base.Dispose(disposing);
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Measures every document line once to fill the tree: lines are stacked from top 0, and
        /// BuildVisualLine writes each line's top, height and width into its node. The built lines
        /// are only needed for those writes and are disposed at the end.
        /// </summary>
        protected void InitializeDimensionTree()
        {
            var visualDocumentLines = new List<VisualDocumentLine>();

            using (var g = CreateGraphics())
            {
                MeasureTextAreaBounds(g, ClientRectangle);

                float top = 0;
                float left = TextAreaBounds.Left;
                var nodes = PixelDimensionTree.Nodes;
                var context = new ElementContext(DocumentContainer, CharacterStyleList);
                var ctx = new GdiDrawingContext(g);
                for (int i = 0; i < nodes.Count; i++)
                {
                    DimensionNode node = nodes[i];

                    var line = BuildVisualLine(ctx, Unit.Pixel, left, top, Width, Height, node.Line, node, context);
                    top += line.Height;
                    visualDocumentLines.Add(line);
                }
            }

            foreach (var line in visualDocumentLines)
                line.Dispose();
        }

        /// <summary>
        /// Rebuilds VisibleDocumentLines for the part of the document in view and, on screen,
        /// updates the scroll extent.
        /// </summary>
        public void CalculateBounds(GdiDrawingContext ctx, RectangleF bounds, Unit unit)
        {
            Graphics g = ctx.Graphics;

            var zoomFactor = ctx.IsPrinting ? ctx.ZoomFactor : ZoomFactor;

            foreach (var line in VisibleDocumentLines)
                line.Dispose();
            VisibleDocumentLines.Clear();

            // On screen the scroll offset decides the first line; printing always starts at the
            // document top.
            float top = AutoScrollPosition.Y;
            if (ctx.IsPrinting)
                top = 0;

            // Scroll distance in unzoomed pixels: a scroll of -300 at zoom 1.5 gives 200.
            var pixelTop = Math.Abs(top / zoomFactor);

            //Search for the first visible node						
            var firstNode = PixelDimensionTree.GetNodeByVisualPosition(pixelTop);
            //It is possible that the node is only partly visible, hence need to search for previous node.
            firstNode = PixelDimensionTree.FindPreviousNode(firstNode);

            if (firstNode != null)
            {
                DocumentLine currentLine = firstNode.Line;
                float currentTop = firstNode.Top;
                // Tree tops are in pixels; converting them lets printing lay out in millimetres.
                currentTop = new UnitScalar(currentTop, Unit.Pixel).Convert(unit);
                VisualDocumentLine visualLine = null;
                ElementContext context = new ElementContext(DocumentContainer, CharacterStyleList);
                var actualTop = new UnitScalar(Math.Abs(top / zoomFactor), Unit.Pixel).Convert(unit);

                // Adds lines until the next line's top lies past the bottom of the view.
                while ((currentTop < (actualTop + bounds.Height)) && (currentLine != null) && (firstNode != null))
                {
                    visualLine = BuildVisualLine(ctx,
                                                                unit,
                                                                bounds.Left,
                                                                currentTop,
                                                                bounds.Width,
                                                                bounds.Height,
                                                                currentLine,
                                                                firstNode,
                                                                context);

                    // Stored tops include the bounds' own top offset.
                    visualLine.Top = bounds.Top + currentTop;
                    VisibleDocumentLines.Add(visualLine);

                    var visualHeight = new UnitScalar(visualLine.Height, Unit.Pixel);
                    currentTop += visualHeight.Convert(unit);
                    currentLine = currentLine.NextLine;
                    firstNode = firstNode.Next;
                }

                // One more line beyond the view is built and added when the document has one.
                if ((currentLine != null) && (firstNode != null))
                {
                    visualLine = BuildVisualLine(ctx,
                                                                unit,
                                                                bounds.Left,
                                                                currentTop,
                                                                bounds.Width,
                                                                bounds.Height,
                                                                currentLine,
                                                                firstNode,
                                                                context);
                    visualLine.Top = bounds.Top + currentTop;
                    VisibleDocumentLines.Add(visualLine);
                    var visualHeight = new UnitScalar(visualLine.Height, Unit.Pixel);
                    currentTop += visualHeight.Convert(unit);
                }
            }

            if (!ctx.IsPrinting)
            {
                float width = 0;
                double height = PixelDimensionTree.TotalHeight;
                for (int i = 0; i < VisibleDocumentLines.Count; i++)
                {
                    if (width < VisibleDocumentLines[i].Width)
                        width = VisibleDocumentLines[i].Width;
                }
                width += bounds.Left + (Caret.Width * 2);
                if ((AutoScrollMinSize.Width != width || AutoScrollMinSize.Height != height))
                {
                    if (VScroll) width += SystemInformation.VerticalScrollBarWidth;
                    if (HScroll) height += SystemInformation.HorizontalScrollBarHeight;
                    AutoScrollMinSize = new Size((int)(width * zoomFactor), (int)(height * zoomFactor));
                }
            }
        }


        /// <summary>
        /// Calculates the position of the caret.
        /// </summary>
        /// <returns>The position of the caret in the text area.</returns>
        public PointF GetVisualPosition(Selection selection, TextDocument document)
        {
            VisualDocumentLine line = null;
            return GetVisualPosition(selection, document, out line);
        }

        /// <summary>
        /// Calculates the position of the caret.
        /// </summary>
        /// <returns>The position of the caret in the text area.</returns>
        public PointF GetVisualPosition(Selection selection, TextDocument document, out VisualDocumentLine visualLine)
        {
            // Uses the selection end, Offset + Length.
            int offset = selection.Offset + selection.Length;
            return GetVisualPosition(offset, document, out visualLine);
        }

        /// <summary>
        /// Uses the visible line for the offset when there is one and builds it otherwise; returns
        /// Point.Empty with a null line when the document has no line at the offset.
        /// </summary>
        public PointF GetVisualPosition(int offset, TextDocument document, out VisualDocumentLine visualLine)
        {
            DocumentLine line = document.GetLineByOffset(offset);
            visualLine = null;
            if (line == null)
                return Point.Empty;

            visualLine = GetOrBuildVisualLine(line);
            return visualLine.GetVisualPosition(offset);
        }

        /// <summary>
        /// First visible line whose vertical span contains Y, both edges inclusive, or null; X is
        /// not tested.
        /// </summary>
        public VisualDocumentLine FindVisualLineAtPoint(PointF point)
        {
            return VisibleDocumentLines.Find(item => (item.Top <= point.Y) && (point.Y <= item.Bottom));
        }

        /// <summary>
        /// Returns -1 when no lines are visible. A point outside every visible line falls back to
        /// the first visible line, or to the last one when Y is at or below the first line's bottom
        /// and more than one line is visible.
        /// </summary>
        public int GetOffset(Point point)
        {
            var visualLine = FindVisualLineAtPoint(point);
            if (visualLine == null)
            {
                if (VisibleDocumentLines.Count > 0)
                {
                    visualLine = VisibleDocumentLines[0];
                    if (VisibleDocumentLines.Count > 1)
                    {
                        var lastLine = VisibleDocumentLines[VisibleDocumentLines.Count - 1];
                        if (point.Y >= visualLine.Bottom)
                            visualLine = lastLine;
                    }
                }
                else
                    return -1;
            }
            return visualLine.GetOffset(point);
        }

        public VisualDocumentLine GetOrBuildVisualLine(int lineNr)
        {
            DocumentLine line = Document.GetLineByNumber(lineNr);
            return GetOrBuildVisualLine(line);
        }

        public VisualDocumentLine GetOrBuildVisualLine(DocumentLine line)
        {
            return GetOrBuildVisualLine(line, false);
        }

        /// <summary>
        /// Reuses a visible line unless forceToBuild is set; otherwise lays the line out at its
        /// tree node's top with bounds divided by the zoom, the same unzoomed layout Render uses. A
        /// line built here is not added to VisibleDocumentLines.
        /// </summary>
        public VisualDocumentLine GetOrBuildVisualLine(DocumentLine line, bool forceToBuild)
        {
            VisualDocumentLine visualLine = null;
            if (!forceToBuild)
            {
                visualLine = VisibleDocumentLines.Find(item => item.Line.Equals(line));
                if (visualLine != null) return visualLine;
            }

            DimensionNode node = PixelDimensionTree.GetNodeByOffset(line.Offset);

            var context = new ElementContext(DocumentContainer, CharacterStyleList);
            var left = TextAreaBounds.Left;
            var top = node.Top;
            var ctx = new GdiDrawingContext(null);
            visualLine = BuildVisualLine(ctx, Unit.Pixel, left, top, Width / ZoomFactor, Height /ZoomFactor, line, node, context);

            return visualLine;
        }

        /// <summary>
        /// Finds the line covering Y, building lines outside the view when needed: above the first
        /// visible line it walks up from that line's number, otherwise down from the last visible
        /// line's number, stopping at the first line whose span holds Y. When none does, the last
        /// line built is returned.
        /// </summary>
        public VisualDocumentLine GetOrBuildVisualLine(Point point)
        {
            VisualDocumentLine nearestVisualLine = VisibleDocumentLines.Find(item => (item.Top <= point.Y) && (point.Y <= item.Bottom));

            int visualLinenr = 0;
            bool backwards = false;
            if (VisibleDocumentLines.Count > 0)
            {
                backwards = point.Y < VisibleDocumentLines[0].Top;
                if (backwards)
                    visualLinenr = VisibleDocumentLines[0].Line.LineNumber;
                else
                    visualLinenr = VisibleDocumentLines[VisibleDocumentLines.Count - 1].Line.LineNumber;
            }

            if (nearestVisualLine != null) return nearestVisualLine;

            if (backwards)
            {
                for (int i = visualLinenr; i >= 1; i--)
                {
                    nearestVisualLine = GetOrBuildVisualLine(i);
                    if ((nearestVisualLine.Top <= point.Y) && (point.Y <= nearestVisualLine.Bottom)) break;
                }
            }
            else
            {
                for (int i = visualLinenr; i <= Document.LineCount; i++)
                {
                    nearestVisualLine = GetOrBuildVisualLine(i);
                    if ((nearestVisualLine.Top <= point.Y) && (point.Y <= nearestVisualLine.Bottom)) break;
                }
            }
            return nearestVisualLine;
        }

        /// <summary>
        /// Lays out one document line: generates its elements, runs the editor's line transformers,
        /// measures it, then shifts Left for its alignment.
        /// </summary>
        private VisualDocumentLine BuildVisualLine(GdiDrawingContext ctx, Unit unit, float left, float top, float boundsWidth, float boundsHeight, DocumentLine line, DimensionNode node, ElementContext context)
        {
            var visualLine = new VisualDocumentLine(this, line);
            visualLine.RenderContext = ctx;
            visualLine.Top = top;
            visualLine.Left = left;
            visualLine.GenerateElements(context, _editor.ElementGenerators);

            var construction = new RunConstruction(this, visualLine);
            visualLine.RunTransformers(construction, _editor.LineTransformers.ToArray());
            visualLine.SetVisualDimensions();

            var visualWidth = new UnitScalar(visualLine.Width, Unit.Pixel).Convert(unit);

            switch (visualLine.Alignment)
            {
                case LineAlignment.Left:
                    break;
                case LineAlignment.Right:
                    // Right alignment: bounds width 400 and line width 100 give left + 300; a line
                    // wider than the bounds stays at left.
                    var displacementLeft = boundsWidth - visualWidth;
                    if (displacementLeft < 0) displacementLeft = 0;
                    visualLine.Left = left + displacementLeft;
                    break;
                case LineAlignment.Center:
                    // Centre alignment: (400 / 2) - (100 / 2) = 150 past left, likewise clamped at
                    // 0.
                    var displacementCenter = (boundsWidth / 2) - (visualWidth / 2);
                    if (displacementCenter < 0) displacementCenter = 0;
                    visualLine.Left = left + displacementCenter;
                    break;
            }

            // do not update tree when printing
            if(ctx == null || !ctx.IsPrinting)
            {
                // Tree nodes hold the screen layout in pixels, so a printed layout, possibly in
                // millimetres, does not overwrite them.
                node.Top = top;
                node.Height = visualLine.Height;
                node.Width = visualLine.Width;
            }
            
            return visualLine;
        }

        #region Render

        private void RenderBackground(Graphics g)
        {
        }

        /// <summary>
        /// Draws the lines in list order, which is top to bottom as CalculateBounds added them.
        /// </summary>
        private void RenderVisualLines(GdiDrawingContext ctx, Unit unit, IList<VisualDocumentLine> visualLines)
        {
            for (int i = 0; i < visualLines.Count; i++)
            {
                VisualDocumentLine visualLine = visualLines[i];
                visualLine.Render(ctx, unit);
            }
        }

        /// <summary>
        /// Fills rectangles over the selected part of each visible line; nothing is drawn for an
        /// empty selection or when printing.
        /// </summary>
        private void RenderSelection(GdiDrawingContext ctx, Selection selection, IList<VisualDocumentLine> visualLines)
        {
            if (selection.Length != 0 && !ctx.IsPrinting)
            {
                Graphics g = ctx.Graphics;

                int selectionOffset = selection.Offset;
                int selectionLength = selection.Length;
                int endSelectionOffset = selectionOffset + selectionLength;

                // firstLine holds the selection start; a selection starting above the view starts
                // at the first visible line instead, and one ending below the view ends at the
                // last.
                VisualDocumentLine firstLine = visualLines.Find(item => (item.Line.Offset <= selectionOffset) && !(selectionOffset > item.Line.EndOffset));
                VisualDocumentLine endLine = visualLines.Find(item => (endSelectionOffset <= item.Line.EndOffset));
                VisualDocumentLine headingLine = visualLines[0];
                if (selectionOffset < headingLine.Line.Offset)
                    firstLine = headingLine;
                if (firstLine == null) return;

                VisualDocumentLine terminalLine = visualLines[visualLines.Count - 1];
                if (endSelectionOffset > terminalLine.Line.EndOffset)
                    endLine = terminalLine;

                // Alpha 100 of 255 lets the already drawn text show through the fill.
                using (SolidBrush selectionBrush = new SolidBrush(Color.FromArgb(100, 168, 205, 241)))
                {
                    // A selection inside one line is a single rectangle from its start position to
                    // its end position.
                    if (firstLine.Equals(endLine))
                    {
                        string text = firstLine.Document.GetText(selectionOffset, selectionLength);

                        PointF pointStart = firstLine.GetVisualPosition(selectionOffset);
                        PointF pointEnd = firstLine.GetVisualPosition(selectionOffset + selectionLength);
                        RectangleF rect = new RectangleF(pointStart.X, pointStart.Y, pointEnd.X - pointStart.X, firstLine.Height);
                        g.FillRectangle(selectionBrush, rect);
                    }
                    else
                    {
                        if (endLine != null)
                        {
                            int firstIndex = visualLines.IndexOf(firstLine);
                            // Lines are walked by line-number distance from firstLine's index: the
                            // first is filled from the selection start to its line end, the last
                            // from its Left to the selection end, and those between across their
                            // full width.
                            int count = endLine.Line.LineNumber - firstLine.Line.LineNumber;
                            for (int i = firstIndex; i <= firstIndex + count; i++)
                            {
                                VisualDocumentLine visualLine = visualLines[i];
                                if (i == firstIndex)
                                {
                                    PointF pointStart = visualLine.GetVisualPosition(selectionOffset);
                                    int lengthStart = visualLine.Line.EndOffset - selectionOffset;
                                    PointF pointEnd = visualLine.GetVisualPosition(selectionOffset + lengthStart);
                                    RectangleF rect = new RectangleF(pointStart.X, pointStart.Y, pointEnd.X - pointStart.X, visualLine.Height);
                                    g.FillRectangle(selectionBrush, rect);
                                }
                                else if (i == firstIndex + count)
                                {
                                    Point start = new Point((int)visualLine.Left, (int)visualLine.Top);
                                    PointF pointEnd = visualLine.GetVisualPosition(selectionOffset + selectionLength);
                                    RectangleF rect = new RectangleF(start.X, start.Y, pointEnd.X - start.X, visualLine.Height);
                                    g.FillRectangle(selectionBrush, rect);
                                }
                                else
                                {
                                    Point start = new Point((int)visualLine.Left, (int)visualLine.Top);
                                    Point end = new Point((int)visualLine.Right, (int)visualLine.Top);
                                    RectangleF rect = new RectangleF(start.X, start.Y, end.X - start.X, visualLine.Height);
                                    g.FillRectangle(selectionBrush, rect);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
