using System;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;
using System.Windows.Media;

namespace Solrilor.FormulaEditor.AvalonEdit.AddIn
{
    /// <summary>
    /// Background renderer that marks the bracket at the caret and its partner.
    /// </summary>
    public class ParenthesesHighlightRenderer : IBackgroundRenderer
    {
        TextView _textView;
        BracketParser.BracketResult _result;

        public ParenthesesHighlightRenderer(TextView textView)
        {
            if (textView == null)
                throw new ArgumentNullException("ParenthesesHighlightRenderer : textView");
            _textView = textView;
            borderPen = new Pen(new SolidColorBrush(borderColor), borderThickness);
            backgroundBrush = new SolidColorBrush(fillColor);
            borderPen.Freeze();
            backgroundBrush.Freeze();

            _textView.BackgroundRenderers.Add(this);
        }

        /// <summary>
        /// Only a result with both brackets found is drawn.
        /// </summary>
        public void SetHighlight(BracketParser.BracketResult result)
        {
            _result = result;
            _textView.InvalidateLayer(this.Layer);
        }

        public KnownLayer Layer
        {
            get { return KnownLayer.Selection; }
        }

        #region Render
        readonly Color borderColor = Color.FromArgb(200, 150, 150, 150);
        readonly Color fillColor = Color.FromArgb(60, 150, 150, 150);
        readonly int borderThickness = 1;

        Pen borderPen;
        Brush backgroundBrush;
        public void Draw(TextView textView, DrawingContext drawingContext)
        {
            if (_result == null || !_result.HasMatch)
            {
                return;
            }
            BackgroundGeometryBuilder geoBuilder = new BackgroundGeometryBuilder();
            geoBuilder.AddSegment(textView, new TextSegment { StartOffset = _result.BracketOpeningOffset, Length = _result.BracketMatchingOpeningSymbol.Length });
            geoBuilder.CloseFigure();
            geoBuilder.AddSegment(textView, new TextSegment { StartOffset = _result.BracketClosingOffset, Length = _result.BracketMatchingClosingSymbol.Length });
            Geometry geometry = geoBuilder.CreateGeometry();
            if (geometry != null)
            {
                drawingContext.DrawGeometry(backgroundBrush, borderPen, geometry);
            }
        }
        #endregion
    }
}
