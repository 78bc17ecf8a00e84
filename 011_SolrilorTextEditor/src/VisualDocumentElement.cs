/*
 * Abstract base for one run of a visual line: each element covers DocumentLength characters of the
 * line text from RelativeTextOffset and occupies VisualLength caret columns from VisualColumn, and
 * the two lengths need not match. Elements are chained through PreviousElement and NextElement,
 * which the owning line sets as elements are added, and horizontal placement comes from that
 * chain: Left is the previous element's Right, or the line's Left for the first element. The
 * default mappings treat an element as indivisible, snapping offsets and columns to its start or
 * end, while the caret steps one column at a time inside it. Subclasses supply size, rendering and
 * finer mapping, and opt into splitting and mouse tracking.
 */
using Solrilor.Interfaces.Gdi;
using Solrilor.TextEditor.Elements;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;

namespace Solrilor.TextEditor
{
    public abstract class VisualDocumentElement : IDisposable
    {
        private VisualDocumentLine _visualLine;
        private VisualDocumentElement _previousElement;
        private VisualDocumentElement _nextElement;

        /// <summary>
        /// This constructor leaves both neighbour links null, and RelativeTextOffset stays 0 until
        /// the owning line sets it.
        /// </summary>
        public VisualDocumentElement(VisualDocumentLine visualLine, int documentLength, int visualColumn, int visualLength)
        {
            _visualLine = visualLine;
            DocumentLength = documentLength;
            VisualColumn = visualColumn;
            VisualLength = visualLength;
        }

        public VisualDocumentElement(VisualDocumentLine visualLine, int documentLength, int visualColumn,
            int visualLength, VisualDocumentElement previousElement, VisualDocumentElement nextElement)
            : this(visualLine, documentLength, visualColumn, visualLength)
        {
            PreviousElement = previousElement;
            NextElement = nextElement;
        }

        public float ZoomFactor
        {
            get
            {
                return VisualLine.TextArea.ZoomFactor;
            }
        }

        public float Left
        {
            get
            {
                // Walks back through every previous element to the line start, so the cost grows
                // with position; after a line Left of 5 and widths 10 and 15, the third element's
                // Left is 30.
                if (PreviousElement != null)
                {
                    return PreviousElement.Right;
                }
                return VisualLine.Left;
            }
        }

        public float Right
        {
            get
            {
                return Left + Width;
            }
        }

        public abstract float Height
        {
            get;
        }

        public abstract float Width
        {
            get;
        }

        public GdiDrawingContext RenderGraphics
        {
            get
            {
                return VisualLine.RenderContext;
            }
        }

        public VisualDocumentLine VisualLine
        {
            get
            {
                return _visualLine;
            }
        }

        public ICSharpCode.AvalonEdit.Document.DocumentLine Line
        {
            get
            {
                return VisualLine.Line;
            }
        }

        /// <summary>
        /// The owning line adds this value to its own VisualLength only when the element is added,
        /// so changing it afterwards does not update the line total.
        /// </summary>
        public int VisualLength
        {
            get;
            set;
        }

        public int VisualColumn
        {
            get;
            internal set;
        }
        public int VisualColumnEnd
        {
            get
            {
                return VisualColumn + VisualLength;
            }
        }
        public int DocumentLength
        {
            get;
            internal set;
        }

        public int RelativeTextOffset
        {
            get;
            internal set;
        }

        public int RelativeTextOffsetEnd
        {
            get
            {
                return RelativeTextOffset + DocumentLength;
            }
        }

        public int AbsoluteTextOffset
        {
            get
            {
                // Adds the absolute offset the line reports for visual column 0, so the result
                // depends on the line's element mapping, whereas GetText reads Line.Offset
                // directly.
                return RelativeTextOffset + VisualLine.GetOffset(0);
            }
        }

        public int AbsoluteTextOffsetEnd
        {
            get
            {
                return RelativeTextOffset + VisualLine.GetOffset(0) + this.DocumentLength;
            }
        }

        public VisualDocumentElement PreviousElement
        {
            get
            {
                return _previousElement;
            }
            set
            {
                _previousElement = value;
            }
        }

        public VisualDocumentElement NextElement
        {
            get
            {
                return _nextElement;
            }
            set
            {
                _nextElement = value;
            }
        }

        /// <summary>
        /// The line's hit testing skips elements that return false, so only subclasses that
        /// override this to true receive the mouse calls below.
        /// </summary>
        public virtual bool CanBeTracked
        {
            get
            {
                return false;
            }
        }

        protected virtual string GetText()
        {
            // Reads the document text this element covers, starting at the line's start offset
            // plus RelativeTextOffset; ToString returns the same text.
            int start = VisualLine.Line.Offset + RelativeTextOffset;
            return VisualLine.Document.GetText(start, DocumentLength);
        }

        protected string GetText(int offset, int length)
        {
            return VisualLine.Document.GetText(offset, length);
        }

        protected SizeF MeasureText(string text, TextStyle style)
        {
            return MeasureText(null, text, style);
        }

        protected SizeF MeasureText(Graphics g,string text, TextStyle style)
        {
            var textArea = VisualLine.TextArea;
            SizeF s = SizeF.Empty;

            // A null Graphics selects the TextUtils overload that takes no Graphics; the font
            // comes from style, so ZoomFactor is not applied here.
            if (g == null)
            {
                s = TextUtils.MeasureText(text, style.Font);
            }
            else
            {
                s = TextUtils.MeasureText(g, text, style.Font);
            }
            return s;
        }

        public virtual int GetVisualColumn(int relativeTextOffset)
        {
            // Any offset before the element's end maps to its first column, any offset at or past
            // the end to its last; with VisualColumn 4, VisualLength 1, RelativeTextOffset 6 and
            // DocumentLength 3, offset 7 gives 4 and offset 9 gives 5.
            if (relativeTextOffset >= RelativeTextOffset + DocumentLength)
            {
                return VisualColumn + VisualLength;
            }
            return VisualColumn;
        }

        public virtual int GetVisualColumn(PointF point)
        {
            // -1 means no column; the line returns this value unchanged when this element is the
            // one under the point.
            return -1;
        }

        public virtual int GetRelativeOffset(int visualColumn)
        {
            // Mirror of the offset mapping: columns before the end map to the element's start
            // offset, columns at or past it to its end offset.
            if (visualColumn >= (VisualColumn + VisualLength))
            {
                return RelativeTextOffset + DocumentLength;
            }

            return RelativeTextOffset;
        }

        public abstract void Dispose();

        public abstract void Render(GdiDrawingContext ctx, Unit unit);

        public abstract PointF GetVisualPositionFromVisualColumn(int visualColumn);

        public abstract float GetVisualHeightFromVisualColumn(int visualColumn);

        public virtual int GetNextCaretPosition(int visualColumn, MovementDirection direction)
        {
            // Forward moves from any column in [VisualColumn, VisualColumnEnd), backward from any
            // column in (VisualColumn, VisualColumnEnd], otherwise -1; with VisualColumn 3 and
            // length 2, forward from 5 and backward from 3 both give -1, so the line tries the
            // next element.
            if (direction == MovementDirection.Forward)
            {
                if (VisualColumn <= visualColumn && visualColumn < VisualColumnEnd)
                {
                    return visualColumn + 1;
                }

                return -1;
            }
            else
            {
                if (VisualColumn < visualColumn && visualColumn <= VisualColumnEnd)
                {
                    return visualColumn - 1;
                }

                return -1;
            } 
        }

        /// <summary>
        /// The line's TryToSplit checks this first and leaves the element whole when it is false.
        /// </summary>
        public virtual bool CanSplit
        {
            get
            {
                return false;
            }
        }

        public virtual void Split(int splitVisualColumn, ListWithEvents<VisualDocumentElement> elements, int elementIndex)
        {
            throw new NotSupportedException();
        }

        public override string ToString()
        {
            return GetText();
        }

        internal virtual void MouseDown(MouseEventArgs e)
        {
        }

        internal virtual void MouseOver()
        {
        }

        internal virtual void MouseMove(MouseEventArgs e)
        {
        }

        internal virtual void MouseUp(MouseEventArgs e)
        {
        }

        internal virtual void MouseLeave()
        {
        }
        public bool ContainsLocation(PointF point)
        {
            // The hit box uses the line's Top with this element's own Width and Height, so a
            // shorter element does not cover the full line height.
            RectangleF rect = new RectangleF(Left, VisualLine.Top, Width, Height);

            return rect.Contains(point);
        }
    }
}
