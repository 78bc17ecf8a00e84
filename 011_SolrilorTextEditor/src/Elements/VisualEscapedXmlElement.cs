using System.Drawing;

using ICSharpCode.AvalonEdit.Document;

using Solrilor.Interfaces.Gdi;
using Solrilor.Utils.GDI;

namespace Solrilor.TextEditor.Elements
{
    /// <summary>
    /// Shows an XML escape sequence as its decoded characters, taking one visual column however
    /// many document characters it covers.
    /// </summary>
    public class VisualEscapedXmlElement : VisualDocumentElement
    {
        #region Fields

        private TextStyle _style;
        /// <summary>
        /// -1 marks an unmeasured width; the first read of Width measures it and keeps the result.
        /// </summary>
        private float _width = -1;

        #endregion Fields


        #region Constructors

#pragma warning disable 419,1587
        /// <summary>
        /// Creates an element that shows an escaped XML sequence as its decoded text.
        /// </summary>
        /// <param name="visualLine"></param>
        /// <param name="documentLength">Length of the text element in the document.(Which is needed to calculate the next text offset)</param>
        /// <param name="visualColumn"></param>
        /// <param name="style"></param>
#pragma warning restore 419,1587
        public VisualEscapedXmlElement(VisualDocumentLine visualLine, int documentLength, int visualColumn, TextStyle style)
            : base(visualLine, documentLength, visualColumn, 1)
        {
            _style = style;
        }        

        #endregion Constructors


        #region Properties

        public override float Height
        {
            get { return this.TextStyle.Height; }
        }

        public override float Width
        {
            get 
            {
                if (_width == -1)
                {
                    string t = this.GetDecodedText();
                    // Measuring the text doubled and subtracting a single copy cancels the padding
                    // that text measurement adds around each string. Example: if "&" measures 14
                    // and "&&" measures 22, the stored width is 8.
                    _width = MeasureText(t + t, this.TextStyle).Width - MeasureText(t, this.TextStyle).Width;
                }
                return _width;
            }
        }

        public TextStyle TextStyle
        {
            get { return _style; }
        }

        #endregion Properties


        #region Methods

        private string GetDecodedText()
        {
            string t = this.GetText();
            // WebUtility.HtmlDecode turns entities such as &amp;lt; into their characters; text
            // with no entity is returned as it was.
            t = System.Net.WebUtility.HtmlDecode(t);
            return t;
        }

        public override void Dispose()
        {
        }

        public override void Render(GdiDrawingContext ctx, Unit unit)
        {
            Graphics g = ctx.Graphics;
            string txt = GetDecodedText();

            // Draws with TextRenderer (GDI) at whole-pixel coordinates, so Left and Top are
            // truncated to int.
            System.Windows.Forms.TextRenderer.DrawText(g,
                                           txt,
                                           TextStyle.Font,
                                           new Point((int)this.Left, (int)this.VisualLine.Top),
                                           TextStyle.ForeColor);
        }

#pragma warning disable 419,1587
        /// <summary>
        /// Gets the height from visual column. This assumes that the visual line is split in only two.
        /// </summary>
        /// <param name="visualColumn">The visual column.</param>
        /// <returns></returns>
#pragma warning restore 419,1587
        public override PointF GetVisualPositionFromVisualColumn(int visualColumn)
        {
            PointF position;
            // The element covers one column, so any column other than its start is treated as its
            // right edge.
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

        public override float GetVisualHeightFromVisualColumn(int visualColumn)
        {
            return Height;
        }

        #endregion Methods
    }
}
