/*
 * Shows a text label that stands for a link, drawn underlined in blue using the base element's
 * font description. The link acts as one unit: caret moves, column lookups and clicks all resolve
 * to its start or end column. Its visual length equals the label's length, whatever documentLength
 * it covers in the text. A mouse-up passes the stored link to ApplicationHelper.Open, and hovering
 * switches the cursor to a hand.
 */
using System.Drawing;

using ICSharpCode.AvalonEdit.Document;

using Solrilor.Interfaces.Gdi;
using Solrilor.Utils;
using Solrilor.Utils.GDI;

namespace Solrilor.TextEditor.Elements
{
    public class VisualLinkElement : VisualTextElement
    {
        #region Methods

#pragma warning disable 419,1587

        public VisualLinkElement(VisualDocumentLine visualLine, int documentLength, int visualColumn, string text, string link)
            : base(visualLine, documentLength, visualColumn, text.Length)
        {
            _text = text;
            _link = link;
        }


#pragma warning restore 419,1587
        #endregion


        #region Fields

        private string _link;
        private string _text;

        #endregion Fields


        #region Properties

        public override TextStyle TextStyle
        {
            get
            {
                // Each read builds a fresh TextStyle with Underline added, blue text and a
                // transparent background. The setter stores into the base, which only supplies the
                // font description.
                FontDescription fd = base.TextStyle.FontDescription.Copy();
                fd.Style |= System.Drawing.FontStyle.Underline;
                return new TextStyle(fd, Color.Blue, Color.Transparent);
            }
            internal set
            {
                base.TextStyle = value;
            }
        }

        public override bool CanBeTracked
        {
            get { return true; }
        }
        #endregion Properties


        #region Methods

        /// <summary>
        /// This returns the label rather than document text, so the inherited width measurement
        /// uses the label.
        /// </summary>
        protected override string GetText()
        {
            return _text;
        }

        public override int GetNextCaretPosition(int visualColumn, MovementDirection direction)
        {
            // The caret skips the whole link: forward jumps to its end and backward to its start.
            switch (direction)
            {
                case MovementDirection.Forward: return this.VisualColumnEnd;
                case MovementDirection.Backward: return this.VisualColumn;
                default: return this.VisualColumn;
            }
        }
        /// <summary>
        /// Gets the height from visual column. This assumes that the visual line is split in only two.
        /// </summary>
        /// <param name="visualColumn">The visual column.</param>
        /// <returns></returns>
        public override PointF GetVisualPositionFromVisualColumn(int visualColumn)
        {
            PointF position;
            if (visualColumn == this.VisualColumn)
            {
                position = new PointF(this.Left, this.VisualLine.Top);
            }
            else
            {
                position = new PointF(this.Right, this.VisualLine.Top);
            }
            return position;
        }

        public override int GetVisualColumn(int relativeTextOffset)
        {
            // Any offset at or past the end of the link's span maps to the end column, and offsets
            // inside it map to the start. For example, with RelativeTextOffset 5 and
            // DocumentLength 20, offset 25 gives VisualColumn plus the label length, while offset
            // 12 gives VisualColumn.
            if (relativeTextOffset >= this.RelativeTextOffset + this.DocumentLength)
            {
                return this.VisualColumn + this.VisualLength;
            }
            return this.VisualColumn;
        }

        public override int GetVisualColumn(PointF point)
        {
            // This uses the same midpoint rule as images: the left half picks the start column and
            // the right half the end.
            float middle = this.Left + this.Width / 2;
            if (point.X < middle)
            {
                return this.VisualColumn;
            }
            else
            {
                return VisualColumnEnd;
            }
        }

        public override void Render(GdiDrawingContext ctx, Unit unit)
        {
            Graphics g = ctx.Graphics;

            using (Brush f = new SolidBrush(this.TextStyle.ForeColor))
            {
                TextUtils.RenderText(g, _text, this.TextStyle.Font, f, this.Left, this.VisualLine.Top);
            }
        }

        internal override void MouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.MouseUp(e);
            ApplicationHelper.Open(_link);
        }

        internal override void MouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Hand;
        }

        internal override void MouseLeave()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;            
        }

        #endregion Methods
    }
}
