/*
 * A line-number margin control placed beside a TextArea and sized to fit the widest line number.
 * Painting is routed to OnRender, which fills the background and then sets a transform matching
 * the text area's vertical scroll and zoom. It then clips to the visible height. Every bounds
 * change forces the width back to the measured preferred width, so layout cannot resize it freely.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using Solrilor.TextEditor.Elements;
using Solrilor.Utils;

namespace Solrilor.TextEditor
{
    public class LineNrMargin : MarginElements
    {
        #region Instantiation
        public LineNrMargin(TextArea textArea)
        {
            _textArea = textArea;
            this.Margin = new Padding(0);
            _textStyle = new TextStyle(
                new FontDescription("Consolas", 10.0f, FontStyle.Regular),
                Color.Black,
                Color.White);
            // Paint is routed to OnRender so that the abstract rendering hook does the drawing.
            this.Paint += new PaintEventHandler(LineNrMargin_Paint);
        }
        #endregion

        #region Private Fields
        private TextArea _textArea;
        private TextStyle _textStyle;
        private RectangleF _bounds = RectangleF.Empty;
        private Padding _margin = new Padding(0);
        #endregion

        #region Event Handlers
        void LineNrMargin_Paint(object sender, PaintEventArgs e)
        {
            this.OnRender(e.Graphics);
        }
        #endregion

        #region Overriden Methods
        public override Size GetPreferredSize(Size proposedSize)
        {
            // MarginElements' constructor sets Size before this constructor's body assigns
            // _textArea, and that call reaches here through SetBoundsCore, so a null _textArea
            // must fall back to the proposed size.
            if (_textArea == null) { return proposedSize; }

            // just consider the size of the lineNrs, because the backgroung
            // in the Render method is drawn using the margin as size
            // this avoid backgroung overlaps the text area editor

            float width = 0.0f;
            using (Graphics g = this.CreateGraphics())
            {
                // line 0000 will be used as preferred width size
                DocumentLine maxLengthLine = _textArea.Document.Lines[_textArea.Document.LineCount - 1];
                SizeF lineSize = (SizeF)TextRenderer.MeasureText(maxLengthLine.LineNumber.ToString(), _textArea.Style.Font);
                SizeF defaultSize = (SizeF)TextRenderer.MeasureText("0000", _textArea.Style.Font);
                width = Math.Max(lineSize.Width, defaultSize.Width);
            }

            return new Size((int)width, proposedSize.Height);
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Every bounds change replaces the width with the preferred one while keeping the
            // requested height.
            Size size = this.GetPreferredSize(new Size(width, height));
            base.SetBoundsCore(x, y, size.Width, size.Height, specified);
        }
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Measures the same two strings as GetPreferredSize, but with the supplied Graphics
        /// instead of TextRenderer.
        /// </summary>
        public override void CalculateBounds(Graphics g)
        {
            // line 0000 will be used as preferred width size
            DocumentLine maxLengthLine = _textArea.Document.Lines[_textArea.Document.LineCount - 1];
            SizeF lineSize = g.MeasureString(maxLengthLine.LineNumber.ToString(), _textArea.Style.Font);
            SizeF defaultSize = g.MeasureString("0000", _textArea.Style.Font);
            float width = Math.Max(lineSize.Width, defaultSize.Width);
        }

        public override void OnRender(Graphics g)
        {
            g.FillRectangle(Brushes.LightGray, new Rectangle(0, 0, this.Width, this.Height));
            // Translating by the scroll offset and scaling by zoom maps document coordinates into
            // the margin. The clip rectangle is given in those transformed coordinates, starting
            // at the scrolled-off amount -AutoScrollPosition.Y.
            g.TranslateTransform(0, _textArea.AutoScrollPosition.Y);
            var zoom = _textArea.ZoomFactor;
            g.ScaleTransform(zoom, zoom);
            RectangleF clipRect = new RectangleF(
                0,
                -_textArea.AutoScrollPosition.Y,
                this.Width,
                _textArea.TextAreaBounds.Height);
            g.SetClip(clipRect);
        }
        #endregion
    }
}
