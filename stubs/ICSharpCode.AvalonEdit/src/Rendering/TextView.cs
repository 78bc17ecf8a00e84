// Stand-in for AvalonEdit's WPF rendering classes (TextView, VisualLine, VisualLineElement,
// VisualLineElementGenerator, IBackgroundRenderer, BackgroundGeometryBuilder; AvalonEdit is not
// served). Over the WPF stand-ins nothing is drawn: a text view without a
// layout has no visual lines.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Rendering
{
    /// <summary>The layers of a text view, from back to front.</summary>
    public enum KnownLayer
    {
        Background,
        Selection,
        Text,
        Caret,
    }

    /// <summary>Which vertical point of a visual line a position refers to.</summary>
    public enum VisualYPosition
    {
        LineTop,
        TextTop,
        LineBottom,
        TextBottom,
        TextMiddle,
        LineMiddle,
    }

    /// <summary>Draws behind (or between) the layers of a text view.</summary>
    public interface IBackgroundRenderer
    {
        KnownLayer Layer { get; }

        void Draw(TextView textView, DrawingContext drawingContext);
    }

    /// <summary>Shows the lines of a document.</summary>
    public class TextView : FrameworkElement
    {
        public TextDocument Document { get; set; }

        public IList<IBackgroundRenderer> BackgroundRenderers { get; } = new ObservableCollection<IBackgroundRenderer>();

        public IList<VisualLineElementGenerator> ElementGenerators { get; } = new ObservableCollection<VisualLineElementGenerator>();

        /// <summary>The lines laid out for display; none without a layout.</summary>
        public ReadOnlyCollection<VisualLine> VisualLines { get; } = new ReadOnlyCollection<VisualLine>(new List<VisualLine>());

        public bool VisualLinesValid => false;

        public ServiceContainer Services { get; } = new ServiceContainer();

        public Vector ScrollOffset { get; private set; }

        public double VerticalOffset => ScrollOffset.Y;

        public event EventHandler ScrollOffsetChanged;

        public void EnsureVisualLines()
        {
        }

        public void InvalidateLayer(KnownLayer knownLayer)
        {
        }

        public VisualLine GetVisualLine(int documentLineNumber)
        {
            return null;
        }

        public Point GetVisualPosition(TextViewPosition position, VisualYPosition yPositionMode)
        {
            return new Point();
        }
    }

    /// <summary>A document line laid out for display.</summary>
    public class VisualLine
    {
        public DocumentLine FirstDocumentLine { get; internal set; }

        public int StartOffset => FirstDocumentLine?.Offset ?? 0;

        /// <summary>Distance of the line's top from the document's top.</summary>
        public double VisualTop { get; internal set; }

        public int VisualLength { get; internal set; }

        public ReadOnlyCollection<VisualLineElement> Elements { get; } = new ReadOnlyCollection<VisualLineElement>(new List<VisualLineElement>());

        public int GetRelativeOffset(int visualColumn)
        {
            return visualColumn;
        }
    }

    /// <summary>A piece of a visual line.</summary>
    public abstract class VisualLineElement
    {
        protected VisualLineElement(int visualLength, int documentLength)
        {
            VisualLength = visualLength;
            DocumentLength = documentLength;
        }

        public int VisualColumn { get; internal set; }

        public int VisualLength { get; }

        public int RelativeTextOffset { get; internal set; }

        public int DocumentLength { get; }
    }

    /// <summary>A visual line element that shows a WPF element in place of text.</summary>
    public class InlineObjectElement : VisualLineElement
    {
        public InlineObjectElement(int documentLength, UIElement element)
            : base(1, documentLength)
        {
            Element = element;
        }

        public UIElement Element { get; }
    }

    /// <summary>Makes visual line elements for parts of the text.</summary>
    public abstract class VisualLineElementGenerator
    {
        public abstract int GetFirstInterestedOffset(int startOffset);

        public abstract VisualLineElement ConstructElement(int offset);
    }

    /// <summary>Builds the outline of text segments in a text view.</summary>
    public sealed class BackgroundGeometryBuilder
    {
        public double CornerRadius { get; set; }

        public bool AlignToWholePixels { get; set; }

        public double BorderThickness { get; set; }

        public void AddSegment(TextView textView, ISegment segment)
        {
        }

        public void CloseFigure()
        {
        }

        /// <summary>The outline built; null when there is nothing laid out.</summary>
        public Geometry CreateGeometry()
        {
            return null;
        }
    }
}
