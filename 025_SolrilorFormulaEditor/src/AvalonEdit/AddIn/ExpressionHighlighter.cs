/*
 * Highlights sets of text segments by drawing filled, bordered shapes behind the text on
 * AvalonEdit's background layer. The constructor derives a translucent fill and a stronger border
 * from one base colour and registers the highlighter with the TextView. SetHighlight swaps in a
 * new segment collection and invalidates the layer, and Draw merges all the segments into one
 * geometry. UniqueName only stores the identifying string given at construction.
 */
using System;

using ICSharpCode.AvalonEdit.Document;
using System.Windows;
using ICSharpCode.AvalonEdit.Utils;
using ICSharpCode.AvalonEdit.Rendering;
using System.Windows.Media;

namespace Solrilor.FormulaEditor.AvalonEdit.AddIn
{
    public class ExpressionHighlighter : IBackgroundRenderer
    {
        TextView _textView;
        TextSegmentCollection<TextSegment> _RenderedReferences;
        public string UniqueName
        {
            get { return _UniqueName; }
        }

        /// <summary>
        /// Highlight the expressions, e.g. formulaName in program and graphNames.
        /// </summary>

        /// <param name="UniqueName">
        /// is used to indentify the Hilighter
        /// </param>
        /// <param name="textView"></param>
        /// <param name="FillColor">
        /// base color of the highlight
        /// </param>
        public ExpressionHighlighter(string UniqueName, TextView textView,Color FillColor)
        {
            if (textView == null)
                throw new ArgumentNullException("ErrorHighlightRenderer : textView");
            _textView = textView;
            // Only the RGB of the given colour is used: the border gets alpha 200 and the fill
            // gets alpha 50, so any alpha passed in is ignored.
            borderColor = Color.FromArgb( 200,FillColor.R,FillColor.G,FillColor.B);
            fillColor = Color.FromArgb( 50,FillColor.R,FillColor.G,FillColor.B);
            borderPen = new Pen(new SolidColorBrush(borderColor), borderThickness);
            backgroundBrush = new SolidColorBrush(fillColor);
            borderPen.Freeze();
            backgroundBrush.Freeze();
   

            _textView.BackgroundRenderers.Add(this);
            _UniqueName = UniqueName;
        }
        #region SetHighlight
        public void SetHighlight(TextSegmentCollection<TextSegment> references)
        {
            // The check compares references, so redrawing after changing a collection in place
            // needs a different instance or a ClearHighlight first.
            if (references != _RenderedReferences)
            {
                _RenderedReferences = references;
                _textView.InvalidateLayer(this.Layer);
               
            }


        }

        public void ClearHighlight()
        {
            SetHighlight(null);
        
        }
        #endregion
        /// <summary>
        /// Wann der TextEditor den Renderer aufruft.
          /// </summary>
        public KnownLayer Layer
        {
            get
            {
                //Always render below text.
                return KnownLayer.Background;
            }
        }
        
        #region Render
        Color borderColor;
        Color fillColor;
        readonly int borderThickness = 1;
        string _UniqueName = string.Empty;

        Pen borderPen;
        Brush backgroundBrush;
        public void Draw(TextView textView, DrawingContext drawingContext)
        {
            if (_RenderedReferences == null)
            {
                return;
            }
            // One builder collects every segment. CloseFigure after each one keeps them as
            // separate figures rather than joining neighbouring segments.
            BackgroundGeometryBuilder geoBuilder = new BackgroundGeometryBuilder();
            foreach (var item in _RenderedReferences)
            {

                geoBuilder.AddSegment(textView, new TextSegment { StartOffset = item.StartOffset, Length = item.Length });
                 geoBuilder.CloseFigure();


            }
            Geometry geometry = geoBuilder.CreateGeometry();
            if (geometry != null)
            {
                // The whole set is drawn in a single call, filled with the translucent brush and
                // outlined with the border pen.
                drawingContext.DrawGeometry(backgroundBrush, borderPen, geometry);
            }
        }
        #endregion
    }
}
