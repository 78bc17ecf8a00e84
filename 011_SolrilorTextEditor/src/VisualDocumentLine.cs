/*
 * Holds the laid-out form of one document line as an ordered list of visual elements, built by
 * GenerateElements from the registered generators and the character style list. A change handler
 * on that list links each added element to its neighbours and adds its length to the line's
 * VisualLength. Geometry comes from several places: Top and Left are set from outside, Width is
 * summed by SetVisualDimensions, and Height is computed lazily from the elements. Mappings between
 * absolute offsets, line-relative offsets, visual columns and points find the element covering the
 * value and delegate to it. FormatElement restyles a column range by splitting and merging text
 * elements, and pointer events are routed to trackable elements, with the last hovered element
 * remembered so it can be told when the pointer leaves.
 */
using Solrilor.Interfaces.Gdi;
using Solrilor.TextEditor.Elements;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;
using ICSharpCode.AvalonEdit.Document;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Solrilor.TextEditor
{
    public class VisualDocumentLine : IDisposable
    {
        private TextArea _textArea;
        private DocumentLine _documentLine;
        private TextDocument _document;
        /// <summary>
        /// Ordered by visual column; the change handler keeps each element's PreviousElement and
        /// NextElement consistent with this order when items are added.
        /// </summary>
        private ListWithEvents<VisualDocumentElement> _elements;
        /// <summary>
        /// Cached height; 0 or less means not yet computed, and GenerateElements and FormatElement
        /// reset it to 0.
        /// </summary>
        private float _height;
        private float _width;
        private float _top;
        private float _left;
        private VisualDocumentLine _previousVisualDocumentLine;
        private VisualDocumentLine _nextVisualDocumentLine;
        /// <summary>
        /// Element that last received MouseMove, kept so it can be sent MouseLeave once the pointer
        /// is outside its bounds.
        /// </summary>
        private VisualDocumentElement _lastVisualDocumentElement;

        private GdiDrawingContext _renderGraphics;
        public VisualDocumentLine(TextArea textArea, DocumentLine line)
        {
            _textArea = textArea;
            _document = _textArea.Document;
            _documentLine = line;
            _elements = new ListWithEvents<VisualDocumentElement>();
            // Subscribing in the constructor means linking and VisualLength accumulation apply
            // from the very first Add.
            _elements.SuspendableListChanged += _elements_ListChanged;
        }

        public GdiDrawingContext RenderContext
        {
            get 
            {
                return _renderGraphics; 
            }
            set 
            { 
                _renderGraphics = value; 
            }
        }

        public ListWithEvents<VisualDocumentElement> Elements
        {
            get
            {
                return _elements;
            }
        }

        public TextDocument Document
        {
            get
            {
                return _document;
            }
        }

        public DocumentLine Line
        {
            get
            {
                return _documentLine;
            }
        }

        public float Top
        {
            get
            {
                return _top;
            }
            set
            {
                _top = value;
            }
        }

        public float Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        public float Left
        {
            get
            {
                return _left;
            }
            set
            {
                _left = value;
            }
        }

        public float Right
        {
            get
            {
                return Left + Width;
            }
        }

        public float Bottom
        {
            get
            {
                return Top + Height;
            }
        }

        public float Height
        {
            get
            {
                // When the cached value is unset it is recomputed from the elements; if that is
                // still 0 (no elements, or all zero height), the TextArea style height is returned
                // without caching, so the next read recomputes it.
                if (_height <= 0)
                {
                    _height = EvaluateHeight();

                    if (_height <= 0)
                        return _textArea.Style.Height;
                }

                return _height;
            }
        }

        public LineAlignment Alignment
        {
            get
            {
                int lineIdx = Line.LineNumber - 1;
                if (_textArea.LineAlignmentList.Count == 0 || lineIdx >= _textArea.LineAlignmentList.Count)
                {
                    return LineAlignment.Left;
                }
                // Reads the value stored at the start of the run that contains this line's index.
                int runStart = _textArea.LineAlignmentList.GetStartOfRun(lineIdx);

                return _textArea.LineAlignmentList[runStart];
            }
        }

        public TextArea TextArea
        {
            get
            {
                return _textArea;
            }
        }

        public VisualDocumentLine PreviousVisualDocumentLine
        {
            get
            {
                return _previousVisualDocumentLine;
            }
            set
            {
                _previousVisualDocumentLine = value;
            }
        }

        public VisualDocumentLine NextVisualDocumentLine
        {
            get
            {
                return _nextVisualDocumentLine;
            }
            set
            {
                _nextVisualDocumentLine = value;
            }
        }

        /// <summary>
        /// Sum of the VisualLength of every element added since the last reset; GenerateElements
        /// resets it to 0 because the change handler ignores clearing.
        /// </summary>
        public int VisualLength
        {
            get;
            private set;
        }

        
        #region 'Dimensions'
        private void _elements_ListChanged(object sender, ListChangedEventArgs<VisualDocumentElement> e)

        {
            // Only additions and inserts are handled; other change types leave the links and
            // VisualLength as they are.
            switch (e.ChangeType)
            {
                case ChangeType.Added:
                case ChangeType.Inserted:

                    ItemEventArgs<VisualDocumentElement> itemArgs = e;
                    VisualDocumentElement previous, next;

                    // The neighbours are read from the list at Index±1, so this expects the event
                    // after the item is in place: inserting B at index 1 into [A, C] links A→B→C.
                    GetPreviousAndNextElement(itemArgs.Index, out previous, out next);

                    if (previous != null)
                    {
                        previous.NextElement = itemArgs.Item;
                    }

                    itemArgs.Item.PreviousElement = previous;
                    itemArgs.Item.NextElement = next;
                    if (next != null)
                    { 
                        next.PreviousElement = itemArgs.Item;
                    }
                    // Adds the element's length as it is at insertion time.
                    VisualLength += itemArgs.Item.VisualLength;
                    break;
            }
        }
        #endregion

        public void Dispose()
        {
            foreach (VisualDocumentElement element in Elements)
            {
                element.Dispose();
            }
        }

        private void GetPreviousAndNextElement(int index, out VisualDocumentElement previous, out VisualDocumentElement next)
        {
            previous = null;
            next = null;

            // Either neighbour is null at the list ends, which makes the first element's Left fall
            // back to the line's Left.
            if (index - 1 >= 0 && index - 1 < Elements.Count)
            {
                previous = Elements[index - 1];
            }

            if (index + 1 < Elements.Count)
            {
                next = Elements[index + 1];
            }
        }

        public PointF GetVisualPosition(int offset)
        {
            // Converts an absolute offset to a column and then to a point, so both lookups'
            // boundary rules apply.
            int relativeCol = GetVisualColumn(offset);

            return GetVisualPositionFromVisualColumn(relativeCol);
        }

        public int GetOffset(PointF point)
        {
            int visualColumn = GetVisualColumn(point);
            return GetOffset(visualColumn);
        }

        public int GetOffset(int visualColumn)
        {
            return Line.Offset + GetRelativeOffset(visualColumn);
        }

        public float GetVisualHeightFromVisualColumn(int visualColumn)
        {
            // The column range is inclusive at both ends, so a column shared by two elements (A at
            // 0–3, B at 3–5, column 3) goes to the earlier element; with no match the line height
            // is returned.
            for (int i = 0; i < Elements.Count; i++)
            {
                VisualDocumentElement element = Elements[i];

                if (element.VisualColumn <= visualColumn &&
                    visualColumn <= element.VisualColumnEnd)
                {
                    return element.GetVisualHeightFromVisualColumn(visualColumn);
                }
            }

            return this.Height;
        }

        public PointF GetVisualPositionFromVisualColumn(int visualColumn)
        {
            // Same inclusive search as the height lookup; a column outside every element, or an
            // empty line, yields the line's top-left corner.
            for (int i = 0; i < Elements.Count; i++)
            {
                VisualDocumentElement element = Elements[i];

                if (element.VisualColumn <= visualColumn &&
                    visualColumn <= element.VisualColumnEnd)
                {
                    return element.GetVisualPositionFromVisualColumn(visualColumn);
                }
            }

            return new PointF(Left, Top);
        }

        public int GetNextCaretPosition(int visualColumn, MovementDirection direction)
        {
            // Both directions scan from the first element and take the first element that accepts
            // the move; -1 is returned for an empty line or when no element accepts it, e.g.
            // moving forward from VisualLength.
            if (direction == MovementDirection.Forward)
            {
                if (Elements.Count == 0)
                {
                    return -1;
                }

                for (int i = 0; i < Elements.Count; i++)
                {
                    VisualDocumentElement element = Elements[i];

                    int nextCaretPos = element.GetNextCaretPosition(visualColumn, direction);

                    if (nextCaretPos != -1)
                    {
                        return nextCaretPos;
                    }
                }
            }
            else
            {
                if (Elements.Count == 0)
                {
                    return -1;
                }

                for (int i = 0; i < Elements.Count; i++)
                {
                    VisualDocumentElement element = Elements[i];

                    int nextCaretPos = element.GetNextCaretPosition(visualColumn, direction);

                    if (nextCaretPos != -1)
                    {
                        return nextCaretPos;
                    }
                }
            }

            return -1;
        }

        public int GetVisualColumn(int offset)
        {
            // Converts to a line-relative offset; both ends of each element's offset range are
            // inclusive, so an offset at a boundary maps through the earlier element.
            int relativeOffset = offset - Line.Offset;

            foreach (var element in Elements)
            {
                if (element.RelativeTextOffset <= relativeOffset && 
                    element.RelativeTextOffset + element.DocumentLength >= relativeOffset)
                {
                    return element.GetVisualColumn(relativeOffset);
                }
            }

            // No element covers the offset (including an empty line), so the end of the line is
            // returned.
            return VisualLength;
        }

        public int GetVisualColumn(PointF point)
        {
            // Only X is compared; the point's Y is ignored.
            foreach (var element in Elements)
            {
                if (element.Left <= point.X && point.X <= element.Right)
                {
                    return element.GetVisualColumn(point);
                }
            }

            // Left of the line maps to column 0; a point right of every element, or in a gap
            // between elements, maps to the line end.
            if (point.X < Left)
            {
                return 0;
            }

            return VisualLength;
        }

        public int GetRelativeOffset(int visualColumn)
        {
            // Stays 0 for an empty line, so the result is then the line start.
            int lastDocumentEnd = 0;

            foreach (var element in Elements)
            {
                // Unlike the column lookups, the range here is half-open, so a boundary column
                // goes to the later element.
                if (element.VisualColumn <= visualColumn && element.VisualColumn + element.VisualLength > visualColumn)
                {
                    return element.GetRelativeOffset(visualColumn);
                }

                lastDocumentEnd = element.RelativeTextOffsetEnd;
            }

            // Column past every element: returns the end offset of the last element; with a text
            // run covering offsets 0–4 and an image covering 4–5, column 10 gives 5.
            return lastDocumentEnd;
        }

        public int ValidateVisualColumn(TextViewPosition position)
        {
            // Passing -1 makes the column come purely from the position's offset.
            return ValidateVisualColumn(Document.GetOffset(position.Location), -1);
        }

        /// <summary>
        /// Gets a valid visual column for the specified offset and visual column.
        /// This method returns a valid value even when the position is outside the valid range.
        /// </summary>
        public int ValidateVisualColumn(int offset, int visualColumn)
        {
            if (visualColumn < 0)
            {
                // A negative column means no column was supplied, so it is derived from the
                // offset.
                return GetVisualColumn(offset);
            }
            else
            {
                // Round-trips the column to an absolute offset; if that lands elsewhere, the
                // column does not match the offset and is derived from the offset instead.
                int posOffset = GetRelativeOffset(visualColumn);

                posOffset += this.Line.Offset;

                if (posOffset != offset)
                {
                    return GetVisualColumn(offset);
                }
                else if (visualColumn > VisualLength)
                {
                    // With a single text element over offsets 0–5 and columns 0–5, offset
                    // Line.Offset+5 and column 8 round-trip to the same offset, so the column is
                    // clamped to 5.
                    return VisualLength;
                }
                return visualColumn;
            }
        }

        /// <summary>
        /// Calculate the height for the textline according the elements characters 
        /// </summary>
        /// <returns> Return the hight of the textline as a float</returns>
        private float EvaluateHeight()
        {
            // Maximum of the element heights; 0 when the line has no elements.
            float maxHeight = 0;

            for (int i = 0; i < Elements.Count; i++)
            {
                if (maxHeight < Elements[i].Height)
                {
                    maxHeight = Elements[i].Height;
                }
            }

            return maxHeight;
        }

        /// <summary>
        /// SetDimension
        /// </summary>
        internal void SetVisualDimensions()
        {
            // Width is changed only here or through its setter, so it stays stale after
            // GenerateElements or FormatElement until this runs.
            Width = 0;

            for (int i = 0; i < Elements.Count; i++)
            {
                VisualDocumentElement element = Elements[i];
                Width += element.Width; 
            }
        }

        protected void SetElementTextPos(VisualDocumentElement element, int relativeTextOffset, int visualColumn)
        {
            // Called after the element has been added, so its VisualColumn is computed from the
            // element before it.
            element.RelativeTextOffset = relativeTextOffset;
            element.VisualColumn = visualColumn;
        }

        #region 'Construction'
        public void GenerateElements(ElementContext context, List<IGenerator> generators)
        {
            // Rebuilding starts from scratch: the list, VisualLength and the cached height are all
            // reset, and pos walks absolute document offsets from the line start to its end.
            Elements.Clear();
            VisualLength = 0;
            _height = 0;
            int pos = _documentLine.Offset;
            int length = _documentLine.Length;
            int lineEndOffset = _documentLine.EndOffset;

            while (pos < lineEndOffset)
            {
                // Each pass finds the nearest offset any generator wants to claim, capped at the
                // line end; -1 from a generator means no interest.
                int nextInterestedOffset = lineEndOffset;
                foreach (IGenerator generator in generators)
                {
                    generator.VisualLine = this;
                    generator.InterestedOffset = generator.GetFirstInterestedOffset(pos);

                    if (generator.InterestedOffset != -1)
                    {
                        // A generator may not report an offset behind pos; doing so aborts the
                        // whole rebuild with an exception.
                        if (generator.InterestedOffset < pos)
                        {
                            throw new ArgumentOutOfRangeException(generator.GetType().Name + ".InterestedOffset", generator.InterestedOffset,
                                                                  "GetFirstInterestedOffset must not return an offset less than startOffset. Return -1 to signal no interest.");
                        }
                        if (generator.InterestedOffset < nextInterestedOffset)
                        {
                            nextInterestedOffset = generator.InterestedOffset;
                        }
                    }
                }

                // The text before the nearest claimed offset becomes one plain text element; with
                // no claims it runs to the line end, after which the loop ends.
                if (nextInterestedOffset > pos)
                {
                    int plainTextLength = nextInterestedOffset - pos;

                    int docLinePos = pos - Line.Offset;
                    int visualPos = 0;

                    if (Elements.Count > 0)
                    {
                        // The new element starts at the column where the previous element ends, or
                        // 0 for the first.
                        visualPos = Elements[Elements.Count - 1].VisualColumnEnd;
                    }

                    // CharacterStyles is indexed by absolute offset, and the whole gap gets the
                    // style found at pos, so a style change inside the gap is only split off if
                    // some generator reports it as an interested offset.
                    int startIndex = context.CharacterStyles.GetStartOfRun(pos);

                    TextStyle myStyle = context.CharacterStyles[startIndex].Copy();

                    VisualTextElement plainTextElement = new VisualTextElement(this, plainTextLength, visualPos, myStyle);
                    Elements.Add(plainTextElement);
                    SetElementTextPos(plainTextElement, docLinePos, visualPos);

                    pos += plainTextLength;
                }

                // Every generator whose stored offset equals pos builds its element in list order;
                // pos moves forward through the ref argument, so a later generator in the same
                // pass is compared with the advanced pos.
                foreach (IGenerator generator in generators)
                {
                    generator.VisualLine = this;
                    if (generator.InterestedOffset == pos)
                    {
                        int docLinePos = pos - Line.Offset;
                        int samePos = pos;
                        
                        try
                        {
                            // E.g. on a line at offset 100 with an image at 104: text covers
                            // 100–104 (columns 0–4), the generator consumes 104 and pos becomes
                            // 105, and the next pass adds text from 105.
                            VisualDocumentElement element = generator.ConstructElement(context, ref pos);

                            if (element != null)
                            {
                                Elements.Add(element);
                                int visualPos = 0;
                                // The element was just added, so the one before it sits at
                                // Count-2.
                                if (Elements.Count > 1)
                                {
                                    visualPos = Elements[Elements.Count - 2].VisualColumnEnd;
                                }

                                SetElementTextPos(element, docLinePos, visualPos);
                            }
                        }
                        catch (Exception)
                        {
                            // A failing generator produces no element; pos skips its
                            // InterestedLength characters, or one character when that is -1, and
                            // the skipped text gets no element.
                            if (generator.InterestedLength == -1)
                            {
                                pos = samePos + 1;
                            }
                            else
                            {
                                pos = samePos + generator.InterestedLength;
                            }
                        }
                    }
                }
            }
        }

        internal void RunTransformers(ITextRunConstructionContext context, IVisualDocumentLineTransformer[] transformers)
        {
            // Transformers run in array order on the live element list, so each one sees the
            // changes of those before it, and any elements they add go through the change handler.
            foreach (IVisualDocumentLineTransformer transformer in transformers)
            {
                transformer.Transform(context, this.Elements);
            }
        }

        public void FormatElement(int visualColumn, int visualLength, TextStyle style)
        {
            if (Elements == null)
            {
                return;
            }

            // Clearing the cached height makes it recompute after restyling, since font sizes may
            // change.
            _height = 0;
            int visualStart = visualColumn;
            int visualEnd = visualStart + visualLength;

            // Collects elements overlapping the half-open range [visualStart, visualEnd); an
            // element at columns 2–6 overlaps range 5–8, one at 8–10 does not.
            List<VisualDocumentElement> splittingElements = Elements.FindAll(
            delegate(VisualDocumentElement item)
            {
                var visStart = item.VisualColumn;
                var visEnd = item.VisualColumn + item.VisualLength;

                if (visStart < visualEnd && visualStart < visEnd)
                {
                    return true;
                }

                return false;
            });

            if (splittingElements.Count > 0)
            {
                VisualDocumentElement ele1 = splittingElements[0];
                // TryToSplit returns null when the element cannot split or lies wholly inside the
                // range; otherwise it returns the pieces in column order.
                var l1 = TryToSplit(ele1, visualStart, visualEnd);
                VisualDocumentElement ele2 = null;
                if (splittingElements.Count > 1)
                {
                    ele2 = splittingElements[splittingElements.Count - 1];
                }

                // Several overlapping elements: the first and last are trimmed at the range edges
                // and everything styled by the range is merged into one new text element.
                if(ele2 != null)
                {
                    var l2 = TryToSplit(ele2, visualStart, visualEnd);
                    int index = Elements.IndexOf(ele1);
                    for (int i = 1; i < splittingElements.Count; ++i)
                    {
                        // Removes every overlapping element except the first, whose index is used
                        // as the insertion point.
                        Elements.Remove(splittingElements[i]);
                    }
                    // An unsplit first element is kept in place, restyled if it is a text element,
                    // and the insertion point moves past it.
                    if (l1 == null)
                    {
                        if (ele1 is VisualTextElement)
                            ((VisualTextElement)ele1).TextStyle = style;
                        index++;
                    }
                    else
                    {
                        Elements.Remove(ele1);
                    }
                    // The left leftover piece of the first element keeps its original style and
                    // goes back at the insertion point.
                    if (l1 != null && l1.Count > 1)
                    {
                        Elements.Insert(index, l1[0]);
                        index++;
                    }

                    // The merge gathers the in-range part of the first element, all inner
                    // elements, and the in-range part of the last element (or the whole last
                    // element if it was not split).
                    List<VisualDocumentElement> mergeElements = new List<VisualDocumentElement>();

                    if(l1 != null && l1.Count > 1)
                    {
                        mergeElements.Add(l1[1]);
                    }

                    for(int i = 1; i < splittingElements.Count - 1; ++i)
                    {
                        mergeElements.Add(splittingElements[i]);
                    }

                    if (l2 == null)
                    {
                        mergeElements.Add(ele2);
                    }
                    else if(l2.Count > 0)
                    {
                        mergeElements.Add(l2[0]);
                    }

                    VisualDocumentElement ele3 = MergeElements(mergeElements);
                    ((VisualTextElement)ele3).TextStyle = style;
                    Elements.Insert(index, ele3);
                    index++;

                    // The right leftover of the last element keeps its style and follows the
                    // merged element.
                    if (l2 != null && l2.Count > 1)
                    {
                        Elements.Insert(index, l2[1]);
                    }
                }
                else if (l1 == null)
                {
                    // A single element that was not split is restyled in place, but only if it is
                    // a text element.
                    if (ele1 is VisualTextElement)
                    {
                        VisualTextElement plainEle = (VisualTextElement)ele1;
                        plainEle.TextStyle = style;
                    }
                }
                else
                {
                    int index = Elements.IndexOf(ele1);
                    // The single split element is replaced by its pieces; the in-range piece is
                    // index 1 when the element starts before the range, otherwise index 0.
                    Elements.Remove(ele1);
                    ((VisualTextElement)l1[ele1.VisualColumn < visualStart ? 1 : 0]).TextStyle = style;
                    Elements.Insert(index, l1[0]);
                    index++;
                    Elements.Insert(index, l1[1]);
                    index++;

                    if (l1.Count > 2)
                    {
                        Elements.Insert(index, l1[2]);
                    }
                }
            }
        }

        private VisualDocumentElement MergeElements(List<VisualDocumentElement> mergeElements)
        {
            // Only text elements count: the first sets the starting column and document length,
            // and each later one adds its visual and document lengths.
            VisualDocumentElement element = null;
            foreach(VisualDocumentElement ele in mergeElements)
            {
                if(ele is VisualTextElement)
                {
                    if(element == null)
                    {
                        element = new VisualTextElement(this, ele.DocumentLength, ele.VisualColumn);
                    }
                    else
                    {
                        element.VisualLength += ele.VisualLength;
                        element.DocumentLength += ele.DocumentLength;
                    }
                }
            }

            return element;
        }

        private List<VisualDocumentElement> TryToSplit(VisualDocumentElement element, int visualStart, int visualEnd)
        {
            if (!element.CanSplit)
            {
                return null;
            }

            List<VisualDocumentElement> resultList = null;

            // An element already wholly inside the range needs no split and can be restyled as a
            // whole.
            if (visualStart <= element.VisualColumn && 
                element.VisualColumnEnd <= visualEnd)
            {
                return null;
            }

            // The element starts before the range, so the first piece covers its columns before
            // visualStart and the second starts at visualStart; a third piece is added when the
            // second ends before visualEnd.
            if (element.VisualColumn < visualStart)
            {
                if (element is VisualTextElement)
                {
                    int s1 = visualStart - element.VisualColumn;
                    var e1 = new VisualTextElement(this, s1, element.VisualColumn);
                    int l1 = visualEnd - visualStart + 1;
                    int s2 = element.VisualColumnEnd - visualStart + 1;
                    var e2 = new VisualTextElement(this, s2, visualStart);

                    VisualTextElement e3 = null;
                    if (e2.VisualColumnEnd < visualEnd)
                    {
                        int s3 = visualEnd - e2.VisualColumnEnd + 1;
                        e3 = new VisualTextElement(this, s3, e2.VisualColumnEnd + 1);
                    }

                    resultList = new List<VisualDocumentElement>();
                    resultList.Add(e1);
                    resultList.Add(e2);

                    if (e3 != null)
                    {
                        resultList.Add(e3);
                    }
                }
                else
                {
                    throw new ArgumentException("This element can not be splitted");
                }
            }
            else if (visualEnd < element.VisualColumnEnd)
            {
                // The element starts inside the range and runs past its end, so it is cut at
                // visualEnd: an element at 4–10 with a range ending at 7 becomes pieces 4–7 and
                // 7–10.
                if (element is VisualTextElement)
                {
                    var e1 = new VisualTextElement(this, visualEnd - element.VisualColumn, element.VisualColumn);
                    var e2 = new VisualTextElement(this, element.VisualColumnEnd - visualEnd, visualEnd);

                    resultList = new List<VisualDocumentElement>();
                    resultList.Add(e1);
                    resultList.Add(e2);
                }
                else
                {
                    throw new ArgumentException("This element can not be splitted");
                }
            }

            return resultList;
        }
        #endregion

        public object GetDescription()
        {
            return null;
        }

        public void Render(GdiDrawingContext ctx, Unit unit)
        {
            // Elements render in list order with the same context and unit; each element places
            // itself from its own Left and the line's geometry.
            foreach (var ele in Elements)
            {
                ele.Render(ctx, unit);
            }
        }

        public override string ToString()
        {
            return string.Format("LineNr: {0}  Offset: {1}  Length: {2}", Line.LineNumber, Line.Offset, Line.Length);
        }


        #region PointerEvents
        internal virtual void MouseDown(MouseEventArgs e)
        {
            // Only a tracked element under the pointer receives the press; presses elsewhere on
            // the line are dropped.
            var v = FindVisualDocumentElementAt(e.Location);
            if (v != null)
            {
                v.MouseDown(e);
            }
        }

        internal virtual void MouseMove(MouseEventArgs e)
        {
            // When mouse left the element
            if (_lastVisualDocumentElement != null)
            {
                // The previously hovered element is told to leave only once the pointer is outside
                // its bounds.
                if (!_lastVisualDocumentElement.ContainsLocation(e.Location))
                {
                    _lastVisualDocumentElement.MouseLeave();
                    _lastVisualDocumentElement = null;
                }
            }

            // Re-resolved on every move, so the first tracked element under the pointer becomes
            // the hovered one, or none.
            _lastVisualDocumentElement = FindVisualDocumentElementAt(e.Location);

            if (_lastVisualDocumentElement != null)
            {
                // Enter visual document element
                _lastVisualDocumentElement.MouseMove(e);
            }
        }

        internal virtual void MouseUp(MouseEventArgs e)
        {
            var v = FindVisualDocumentElementAt(e.Location);
            if (v != null)
            {
                v.MouseUp(e);
            }
        }

        internal virtual void MouseLeave()
        {
            // Called when the pointer leaves the line, so the hovered element gets its leave call
            // even if no MouseMove showed it outside.
            if (_lastVisualDocumentElement != null)
            {
                // LeaveElement
                _lastVisualDocumentElement.MouseLeave();
                _lastVisualDocumentElement = null;
            }
        }
        #endregion

        protected VisualDocumentElement FindVisualDocumentElementAt(PointF point)
        {
            // Returns the first tracked element whose box, from its Left and the line's Top with
            // its own Width and Height, contains the point; untracked elements are never returned.
            return
                Elements.Find(
                    element =>
                    {
                        if (!element.CanBeTracked)
                        {
                            return false; //This element is not tracked
                        }

                        RectangleF rect = new RectangleF(element.Left, Top, element.Width, element.Height);

                        return rect.Contains(point);
                    });
        }
    
        public bool ContainsLocation(PointF point)
        {
            // Uses the line's own box, whose Width is only current after SetVisualDimensions.
            RectangleF rect = new RectangleF(Left, Top, Width, Height);

            return rect.Contains(point);
        }
    }
}
