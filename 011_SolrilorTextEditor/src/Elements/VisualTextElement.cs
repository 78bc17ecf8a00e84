#region Using Directives

using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;

using Solrilor.Utils;
using Solrilor.Interfaces.Gdi;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;

#endregion Using Directives

namespace Solrilor.TextEditor.Elements
{
    /// <summary>
    /// A run of plain text in one style, one visual column per document character unless a derived
    /// class sets another visual length.
    /// </summary>
    public class VisualTextElement : VisualDocumentElement
    {
        #region Constructors

#pragma warning disable 419,1587
        /// <summary>
        /// Constructor for classes inheriting VisualTextElement which may not need the added target visual 
        /// </summary>
        /// <param name="visualLine"></param>
        /// <param name="documentLength">Length of the text element in the document.(Which is needed to calculate the next text offset)</param>
        /// <param name="visualColumn"></param>
        public VisualTextElement(VisualDocumentLine visualLine, int documentLength, int visualColumn)
            : base(visualLine, documentLength, visualColumn, documentLength)
        {
            this.TextStyle = new TextStyle(new FontDescription("Arial", 12), Color.Black, Color.White);
        }


        /// <summary>
        /// Constructor for classes inheriting VisualTextElement which may need to define the visual length which may not be same as the document length.
        /// </summary>
        /// <param name="visualLine"></param>
        /// <param name="documentLength">Length of the text element in the document.(Which is needed to calculate the next text offset)</param>
        /// <param name="visualColumn"></param>
        /// <param name="visualLength">Visual length of the element which could be different to the length in the document</param>
        public VisualTextElement(VisualDocumentLine visualLine, int documentLength, int visualColumn, int visualLength)
            : base(visualLine, documentLength, visualColumn, visualLength)
        {
            this.TextStyle = new TextStyle(new FontDescription("Arial", 12), Color.Black, Color.White);
        }

        public VisualTextElement(VisualDocumentLine visualLine, int documentLength, int visualColumn, TextStyle style)
            : base(visualLine, documentLength, visualColumn, documentLength)
        {
            this.TextStyle = style;
        }

#pragma warning restore 419,1587
        #endregion Constructors


        #region Fields

        private TextStyle _textStyle;
        /// <summary>
        /// -1 marks an unmeasured width. Split resets it because the lengths change.
        /// </summary>
        private float _width = -1;

        #endregion Fields


        #region Properties

        public virtual TextStyle TextStyle
        {
            get { return _textStyle; }
            internal set { _textStyle = value; }
        }

        public override float Height
        {
            get
            {
                return this.TextStyle.Height;
            }
        }

        public override float Width
        {
            get
            {
                if (_width == -1)
                {
                    string t = this.GetText();
                    _width = MeasureText(t, this.TextStyle).Width;
                }
                return _width;
            }
        }

        public override bool CanSplit
        {
            get { return true; }
        }

        #endregion Properties


        #region Methods

        public override void Dispose()
        { }

#pragma warning disable 419,1587
        /// <summary>
        /// Renders the text at the element's position.
        /// </summary>
        /// <param name="ctx">The drawing context.</param>
        /// <param name="unit">The unit.</param>
#pragma warning restore 419,1587
        public override void Render(GdiDrawingContext ctx, Unit unit)
        {
            Graphics g = ctx.Graphics;
            string txt = this.GetText();
            using (Brush f = new SolidBrush(this.TextStyle.ForeColor))
            {
                TextUtils.RenderText(g, txt, this.TextStyle.Font, f, this.Left, this.VisualLine.Top);
            }
        }


        /// <summary>
        /// Gets the x and y position of a visual column.
        /// </summary>
        /// <param name="visualColumn">The visual column.</param>
        /// <returns></returns>
        public override PointF GetVisualPositionFromVisualColumn(int visualColumn)
        {
            int l = this.Line.Offset + RelativeTextOffset;
            // Counts characters from the element start; a column at or before the element start
            // gives zero characters.
            int len = visualColumn - this.VisualColumn > 0 ? visualColumn - this.VisualColumn : 0;
            string t = this.VisualLine.Document.GetText(l, len);
            SizeF textSize = MeasureText(t, this.TextStyle);
            PointF position = new PointF(this.Left + textSize.Width, this.VisualLine.Top);

            return position;
        }

        public override float GetVisualHeightFromVisualColumn(int visualColumn)
        {
            int l = this.Line.Offset + RelativeTextOffset;
            int len = visualColumn - this.VisualColumn > 0 ? visualColumn - this.VisualColumn : 0;
            // With zero characters the height of the first character is measured instead, so an
            // empty prefix still gives a line height.
            if (len == 0) len = 1;
            string t = this.VisualLine.Document.GetText(l, len);
            SizeF textSize = MeasureText(t, this.TextStyle);
            return textSize.Height;
        }

#pragma warning disable 419,1587
        /// <summary>
        /// Gets the visual column which is adjacent to the x position.
        /// </summary>
        /// <param name="point">The point to locate the visual column of the text.</param>
        /// <returns></returns>
#pragma warning restore 419,1587
        public override int GetVisualColumn(PointF point)
        {
            string text = this.GetText();
            SizeF size;
            float left = this.Left;

            // Measurements start from the previous element's right edge when there is one, rather
            // than from this element's own Left.
            if (this.PreviousElement != null)
            {
                left = this.PreviousElement.Right;
            }

            StringBuilder txt = new StringBuilder();
            // Each prefix is measured in turn, so the cost grows with the square of the text
            // length.
            for (int i = 0; i < text.Length; i++)
            {
                txt.Append(text[i]);
                size = MeasureText(txt.ToString(), this.TextStyle);
                float middle = left + size.Width / 2;

                // A point in the left half of the current prefix width returns the column before
                // the character; a point between that midpoint and the prefix's right edge returns
                // the column after it.
                if (point.X <= middle)
                {
                    return this.VisualColumn + i;
                }
                else if (middle < point.X && point.X <= left + size.Width)
                {
                    return this.VisualColumn + i + 1;
                }
            }

            // -1 means the point lies to the right of all the text.
            return -1;
        }

        /// <summary>
        /// Gets the text offset, relative to the start of the line, from a given visual column.
        /// </summary>
        /// <param name="visualColumn">The visual column.</param>
        /// <returns></returns>
        public override int GetRelativeOffset(int visualColumn)
        {
            // Assumes one column per document character; elements whose visual length differs must
            // override this.
            return RelativeTextOffset + visualColumn - VisualColumn;
        }

        /// <summary>
        /// Gets the visual column value from the 
        /// given (relative to start of the line) text offset.
        /// </summary>
        /// <param name="relativeTextOffset">Offset relative to the start of the line.</param>
        /// <returns></returns>
        public override int GetVisualColumn(int relativeTextOffset)
        {
            return VisualColumn + relativeTextOffset - RelativeTextOffset;
        }

#pragma warning disable 419,1587
        /// <summary>
        /// Splits the text element.
        /// </summary>
        /// <param name="splitVisualColumn">The split visual column. The new fisrt visaul element ends and the second one will start at this visual column</param>
        /// <param name="elements">The line elements.</param>
        /// <param name="elementIndex">Index of the element.</param>
#pragma warning restore 419,1587
        public override void Split(int splitVisualColumn, ListWithEvents<VisualDocumentElement> elements, int elementIndex)
        {
            // The split column must fall strictly inside the element so both parts have at least
            // one column. Example: columns 10 to 14 (length 5) accept 11 to 14.
            if (splitVisualColumn <= this.VisualColumn || splitVisualColumn >= this.VisualColumn + this.VisualLength)
            {
                throw new ArgumentOutOfRangeException("splitVisualColumn", splitVisualColumn, "Value must be between " + (this.VisualColumn + 1) + " and " + (this.VisualColumn + this.VisualLength - 1));
            }
            if (elements == null)
            {
                throw new ArgumentNullException("elements");
            }
            if (elements[elementIndex] != this)
            {
                throw new ArgumentException("Invalid elementIndex - couldn't find this element at the index");
            }
            var len = splitVisualColumn - this.VisualColumn;
            // The new part is created with the remaining document length and column 0; SplitHelper
            // then sets its real position.
            var newSecondPart = CreateInstance(this.DocumentLength - len);
            // The split offset assumes one document character per column. Example: element at
            // column 10, offset 3, split at column 12 makes the first part 2 long and starts the
            // second at offset 5.
            this.SplitHelper(this, newSecondPart, splitVisualColumn, len + this.RelativeTextOffset);
            this._width = -1;
            // Inserted right after this element so the line's order of elements stays by column.
            elements.Insert(elementIndex + 1, newSecondPart);
        }


        /// <summary>
        /// Create a new instance of of the element derived from VisualTextElement and with the specified length
        /// This method must be overriden by derived classes.
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        protected virtual VisualTextElement CreateInstance(int length)
        {
            return new VisualTextElement(VisualLine, length, 0, this.TextStyle);
        }

        /// <summary>
        /// Splits the element. Called by Split(int, ListWithEvents-VisualDocumentElement-, int)
        /// </summary>
        /// <param name="firstPart"></param>
        /// <param name="secondPart"></param>
        /// <param name="splitVisualColumn"></param>
        /// <param name="splitRelativeTextOffset">Splitting point relative to the start of the line</param>
        protected void SplitHelper(VisualDocumentElement firstPart, VisualDocumentElement secondPart, int splitVisualColumn, int splitRelativeTextOffset)
        {
            if (firstPart == null)
            {
                throw new ArgumentNullException("firstPart");
            }
            if (secondPart == null)
            {
                throw new ArgumentNullException("secondPart");
            }
            var relativeSplitVisualColumn = splitVisualColumn - this.VisualColumn;
            var relativeSplitRelativeTextOffset = splitRelativeTextOffset - this.RelativeTextOffset;
            // Both parts must keep at least one visual column, while the document split may give a
            // part zero characters.
            if (relativeSplitVisualColumn <= 0 || relativeSplitVisualColumn >= this.VisualLength)
            {
                throw new ArgumentOutOfRangeException("splitVisualColumn", splitVisualColumn, "Value must be between " + (this.VisualColumn + 1) + " and " + (this.VisualColumn + this.VisualLength - 1));
            }
            if (relativeSplitRelativeTextOffset < 0 || relativeSplitRelativeTextOffset > this.DocumentLength)
            {
                throw new ArgumentOutOfRangeException("splitRelativeTextOffset", splitRelativeTextOffset, "Value must be between " + this.RelativeTextOffset + " and " + (this.RelativeTextOffset + this.DocumentLength));
            }

            // Lengths and position are read before any assignment because firstPart is usually
            // this element and is changed in place below.
            var totalLength = this.VisualLength;
            var totalDocumentLength = this.DocumentLength;

            var originalVisualColumn = this.VisualColumn;
            var originalRelativeTextOffset = this.RelativeTextOffset;

            firstPart.VisualColumn = originalVisualColumn;
            secondPart.VisualColumn = originalVisualColumn + relativeSplitVisualColumn;

            firstPart.RelativeTextOffset = originalRelativeTextOffset;
            secondPart.RelativeTextOffset = originalRelativeTextOffset + relativeSplitRelativeTextOffset;

            firstPart.VisualLength = relativeSplitVisualColumn;
            secondPart.VisualLength = totalLength - relativeSplitVisualColumn;

            // The two document lengths always sum to the original document length, and the two
            // visual lengths to the original visual length.
            firstPart.DocumentLength = relativeSplitRelativeTextOffset;
            secondPart.DocumentLength = totalDocumentLength - relativeSplitRelativeTextOffset;
        }

        #endregion Methods
    }
}
