using System;
using System.Drawing;
using Solrilor.Graph.Drawing;

namespace Solrilor.Graph.Layout {
    /// <summary>
    /// Layout strategy for a container of drawing elements; the container is exposed through
    /// DrawingElement.
    /// </summary>
    public interface ILayout {
        /// <summary>
        ///     Calculates the new layout for the associated control
        /// </summary>
        void InvalidateLayout(DrawingElement SourceElement);
        /// <summary>
        /// Computes element positions and sizes against the given drawing context.
        /// </summary>
        void RecalculateLayout(DrawingContext ctx, DrawingElement element);
        /// <summary>
        ///     Starts the initialization of the CurveGraphView control
        /// </summary>
        void BeginInit();
        /// <summary>
        ///     Ends the initialization of the CurveGraphView control
        /// </summary>
        void EndInit();

        /// <summary>
        ///     True if the intialization of the CurveGraphView is still running
        /// </summary>
        bool Init { get; }

        /// <summary>
        /// Returns the height of the panel holding the given element.
        /// </summary>
        float GetHeightOfPanel(DrawingElement element);
        float GetWidthOfPanel(DrawingElement element);

        /// <summary>
        /// When true, elements are placed by their DockStyle rather than by explicit position.
        /// </summary>
        bool UseDockStyle { get;}
        /// <summary>
        /// Null when no visible region is set.
        /// </summary>
        RectangleF? VisibleArea { get;}
        DrawingElementContainer DrawingElement { get;}
    }

    /// <summary>
    /// Position and size settings of one element, read by an ILayout.
    /// </summary>
    public interface ILayoutProperties {
        DockStyle DockStyle { get; set; }
        /// <summary>
        ///     The width of the control
        /// </summary>
        float Width { get; set; }

        /// <summary>
        /// Width after layout, which can differ from the requested Width.
        /// </summary>
        float ActualWidth { get; }

        /// <summary>
        ///     The height of the control
        /// </summary>
        float Height { get; set; }

        /// <summary>
        /// Height after layout, which can differ from the requested Height.
        /// </summary>
        float ActualHeight { get; }

        /// <summary>
        ///     The Size of the control
        /// </summary>
        SizeF Size { get; set; }

        /// <summary>
        ///     x coordinate of the control position
        /// </summary>
        float XPos { get; set; }

        /// <summary>
        ///     y coordinate of the control position
        /// </summary>
        float YPos { get; set; }

        /// <summary>
        /// Read-only here; the position is set through XPos and YPos.
        /// </summary>
        PointF Location { get; }

        /// <summary>
        ///     Specifies to which edge(s) of the container the control is anchored
        /// </summary>
        AnchorStyles Anchor { get; set; }
    }

    /// <summary>
    ///     Enum for the type of scrollbar
    /// </summary>
    public enum ScrollbarType {
        /// <summary>
        ///     Vertical scrollbar
        /// </summary>
        Vertical,

        /// <summary>
        ///     Horizontal scrollbar
        /// </summary>
        Horizontal
    };

    /// <summary>
    ///     Specifies the Type of size for a object
    /// </summary>
    public enum SizeType {
        /// <summary>
        ///     Automatically scales the object
        /// </summary>
        AutoSize,

        /// <summary>
        ///     Relative size
        /// </summary>
        Percent,

        /// <summary>
        ///     Absolute size
        /// </summary>
        Absolute
    };
}
