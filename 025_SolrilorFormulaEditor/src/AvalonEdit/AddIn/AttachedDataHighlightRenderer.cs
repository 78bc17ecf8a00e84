using System;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Rendering;
using System.Windows.Media;

namespace Solrilor.FormulaEditor.AvalonEdit.AddIn
{
    /// <summary>
    /// Background renderer that marks the text of attached data (files embedded in the formula).
    /// </summary>
    public class AttachedDataHighlightRenderer : IBackgroundRenderer
    {
        TextView _textView;
        List<AttachedData> _renderedSegments;

        public AttachedDataHighlightRenderer(TextView textView)
        {
            if (textView == null)
                throw new ArgumentNullException("AttachedDataHighlightRenderer : textView");
            _textView = textView;
            borderPen = new Pen(new SolidColorBrush(borderColor), borderThickness);
            backgroundBrush = new SolidColorBrush(fillColor);
            borderPen.Freeze();
            backgroundBrush.Freeze();

            _textView.BackgroundRenderers.Add(this);
        }

        #region SetHighlight
        public void SetHighlight(List<AttachedData> segments)
        {
            _renderedSegments = segments;
            _textView.InvalidateLayer(this.Layer);
        }

        public void ClearHighlight()
        {
            SetHighlight(null);
        }
        #endregion

        public KnownLayer Layer
        {
            get { return KnownLayer.Background; }
        }

        #region Render
        readonly Color borderColor = Color.FromArgb(200, 0, 128, 0);
        readonly Color fillColor = Color.FromArgb(50, 0, 128, 0);
        readonly int borderThickness = 1;

        Pen borderPen;
        Brush backgroundBrush;
        public void Draw(TextView textView, DrawingContext drawingContext)
        {
            if (_renderedSegments == null)
            {
                return;
            }
            foreach (var item in _renderedSegments)
            {
                BackgroundGeometryBuilder geoBuilder = new BackgroundGeometryBuilder();
                geoBuilder.CornerRadius = 2;
                geoBuilder.AddSegment(textView, item);
                Geometry geometry = geoBuilder.CreateGeometry();
                if (geometry != null)
                {
                    drawingContext.DrawGeometry(backgroundBrush, borderPen, geometry);
                }
            }
        }
        #endregion
    }
}
