/*
 * Records the vertical layout of one document line as a node of a doubly linked list, holding its
 * top, height and width. Nodes order by line number, and only Height raises change notification.
 */
using System;
using ICSharpCode.AvalonEdit.Document;
using Solrilor.Utils;

namespace Solrilor.TextEditor
{
    public class DimensionNode : NotifyPropertyChangedBase, IComparable<DimensionNode>
    {
        private float _top;
        private float _height;
        private float _width;
        private DocumentLine _line;
        private DimensionNode _previous;
        private DimensionNode _next;

        private DimensionNode(DimensionNode previous, DimensionNode next, DocumentLine line)
        {
            _line = line;
            _previous = previous;
            _next = next;
        }

        /// <summary>
        /// The private constructor only links the neighbours and the line; this one adds the
        /// geometry, and Width stays 0 until set.
        /// </summary>
        public DimensionNode(DimensionNode previous, DimensionNode next, DocumentLine line, float top, float height)
            : this(previous, next, line)
        {
            _top = top;
            _height = height;
        }

        public DimensionNode Previous
        {
            get { return _previous; }
            set { _previous = value; }
        }

        public DimensionNode Next
        {
            get { return _next; }
            set { _next = value; }
        }

        public float Top
        {
            get { return _top; }
            set { _top = value; }
        }

        public float Height
        {
            get { return _height; }
            // Only Height's setter goes through SetProperty, so assigning Top or Width raises no
            // change notification.
            set { SetProperty(ref _height, value, null, "Height"); }
        }

        public float Bottom
        {
            // Derived rather than stored, e.g. Top 20 and Height 15 give Bottom 35.
            get { return this.Top + this.Height; }
        }

        public float Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public DocumentLine Line
        {
            get { return _line; }
        }

        /// <summary>
        /// Compares by document line number only, ignoring the Previous/Next links; other must not
        /// be null.
        /// </summary>
        public int CompareTo(DimensionNode other)
        {
            if (this.Line.LineNumber < other.Line.LineNumber) { return -1; }
            if (this.Line.LineNumber > other.Line.LineNumber) { return 1; }
            return 0;
        }

        public override string ToString()
        {
            return string.Format(
                "DimensionNode -> LineNr: {0}, Top: {1}, Bottom: {2}, Height: {3}",
                this.Line.LineNumber,
                this.Top,
                this.Bottom,
                this.Height);
        }
    }
}
