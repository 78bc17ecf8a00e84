/*
 * Underlines error ranges with a red zigzag line drawn on AvalonEdit's background layer. The
 * constructor builds the frozen pen and registers the renderer with the TextView, so it draws from
 * then on. SetHighlight stores a segment collection and invalidates the layer, after which Draw
 * turns each segment's screen bounds into a zigzag through DrawWave.
 */
using System;

using ICSharpCode.AvalonEdit.Document;
using System.Windows;
using ICSharpCode.AvalonEdit.Utils;
using ICSharpCode.AvalonEdit.Rendering;
using System.Windows.Media;

namespace Solrilor.FormulaEditor.AvalonEdit.AddIn
{
    public class ErrorHighlightRenderer: IBackgroundRenderer
    {
        TextView _textView;
        TextSegmentCollection<TextSegment> _RenderedReferences;

	   /// <summary>
	   /// A background renderer that highlights references
	   /// </summary>
	   /// <param name="textView">Corresponding "_textEditor.TextArea.TextView"</param>
        public ErrorHighlightRenderer(TextView textView)
        {
            if (textView == null)
                throw new ArgumentNullException("ErrorHighlightRenderer : textView");
            _textView = textView;
            borderPen = new Pen(new SolidColorBrush(borderColor), borderThickness);
            backgroundBrush = new SolidColorBrush(fillColor);
            // Freezing makes the pen and brush read-only, so they can be reused on every Draw
            // without change tracking.
            borderPen.Freeze();
            backgroundBrush.Freeze();
   

            _textView.BackgroundRenderers.Add(this);

        }
        #region SetHighlight
        public void SetHighlight(TextSegmentCollection<TextSegment> references)
        {
            // The check compares references, so passing the same collection again after changing
            // its contents does not trigger a redraw.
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
        /// <summary>
        /// Opaque red; the stored pen draws at thickness 1.
        /// </summary>
        readonly Color borderColor = Color.FromArgb(255,255, 0,0);
        readonly Color fillColor = Color.FromArgb(22, 30, 130, 255);
        readonly int borderThickness = 1;
        
        Pen borderPen;
        Brush backgroundBrush;
        public void Draw(TextView textView, DrawingContext drawingContext)
        {
            if (_RenderedReferences == null)
            {
                return;
            }
            foreach(var item in _RenderedReferences)
            {
                // A new builder per segment gives each error its own bounding box. A segment that
                // spans several lines is underlined along the bottom of the whole box.
                BackgroundGeometryBuilder geoBuilder = new BackgroundGeometryBuilder();
                geoBuilder.AddSegment(textView, new TextSegment { StartOffset = item.StartOffset, Length = item.Length });
                Geometry geometry = geoBuilder.CreateGeometry();
                if (geometry != null)
                {
                    var positions = DrawWave(geometry.Bounds.BottomLeft, geometry.Bounds.BottomRight);


                    // Draws a line between each pair of consecutive points; the last point has no
                    // successor.
                    for (int i = 0; i < positions.Length; i++)
                    {
                        if (i + 1 < positions.Length)
                        drawingContext.DrawLine(borderPen, positions[i], positions[i+1]);
                    }
                }
            }
        }

        /// <summary>
        /// Starting at the truncated start.X, it emits a low point and a point 2 units lower and 2
        /// to the right, every 4 units. For example, x 10 to 22 at y 50 gives (10,50), (12,52),
        /// (14,50), (16,52), (18,50), (20,52). Ranges 4 units wide or less become a straight
        /// start-to-end line.
        /// </summary>
        Point[] DrawWave(Point start,Point end)
        {
            System.Collections.Generic.List<Point> positions = new System.Collections.Generic.List<Point>();

            if (end.X - start.X > 4)
            {
                for (int i = (int)start.X; i <= end.X - 2; i+=4)
                {
                    positions.Add(new Point(i, start.Y));
                    positions.Add(new Point(i+2,start.Y+2));
                }
            }
            else
            {
                positions.Add(start);
                positions.Add(end);
            }
            return positions.ToArray();
        }

        #endregion
    }
}
