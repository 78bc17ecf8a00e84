/*
 * Tracks one DimensionNode per document line, in line order, giving each line a vertical Top,
 * Bottom and Height and keeping the sum of all heights. The document calls the ILineTracker
 * methods as lines are inserted or removed. These methods edit _nodes, whose ListChanged handler
 * relinks the nodes' Previous/Next chain and adjusts the total, while the callers shift the Top of
 * later nodes. A node that raises PropertyChanged for Height moves every following node by the
 * difference. RebuildDocument discards all nodes and recreates them from the document's lines, and
 * the search methods map a text offset, a y position or a neighbour to a node.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using ICSharpCode.AvalonEdit.Document;
using Solrilor.Utils.Collections;

namespace Solrilor.TextEditor
{
    public class DimensionTree : ILineTracker, IDisposable
    {
        private TextArea _textArea;
        private TextDocument _document;
        private ListWithEvents<DimensionNode> _nodes = new ListWithEvents<DimensionNode>();
        /// <summary>
        /// Held so that Dispose can deregister; Register is what ties this tracker to the
        /// document's line changes.
        /// </summary>
        private WeakLineTracker weakLineTracker;

        /// <summary>
        /// Sum of the Height of every node in _nodes, kept current by the list-change and
        /// Height-change handlers rather than recomputed.
        /// </summary>
        private double _totalHeight;

        public DimensionTree(TextArea textArea, TextDocument document)
        {
            this._textArea = textArea;
            this._document = document;
            // Subscribed before RebuildDocument, so the appends it makes already link the nodes
            // and add to the total.
            this._nodes.ListChanged += _nodes_ListChanged;
            this.weakLineTracker = WeakLineTracker.Register(document, this);
            this.RebuildDocument();
        }

        public double TotalHeight
        {
            get
            {
                return _totalHeight;
            }
        }

        public ReadOnlyCollection<DimensionNode> Nodes
        {
            get
            {
                // Each call wraps the live list, so the wrapper reflects later inserts and
                // removals.
                return new ReadOnlyCollection<DimensionNode>(_nodes);
            }
        }       

        private void node_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var node = (DimensionNode)sender;
            switch(e.PropertyName)
            {
                case "Height":
                    {
                        // Relies on the node recording its previous Height under "Height" in
                        // ValuesBefore before raising the event. Example: a change from 16 to 20
                        // adds 4 to the total and to the Top of every following node.
                        float oldHeight = (float)node.ValuesBefore["Height"];
                        _totalHeight -= oldHeight;
                        _totalHeight += node.Height;
                        for (DimensionNode n = node.Next; n != null; n = n.Next)
                            n.Top += node.Height - oldHeight;
                        break;
                    }
            }
        }

        #region IDisposable
        public void Dispose()
        {
            _nodes.ListChanged -= _nodes_ListChanged;
            weakLineTracker.Deregister();
        }

        private void _nodes_ListChanged(object sender, ListChangedEventArgs<DimensionNode> e)
        {
            switch(e.ChangeType)
            {
                case ChangeType.Insert:
                case ChangeType.Append:
                    {
                        // After an insert the new item already sits at Index, so the neighbours
                        // read here are the ones it now lies between.
                        var args = (ItemEventArgs<DimensionNode>)e;
                        DimensionNode previous, next;
                        this.GetPreviousAndNextNode(args.Index, out previous, out next);
                        if(previous != null)
                        {
                            // keep the chain valid
                            previous.Next = args.Item;
                        }
                        // add node to the chain
                        args.Item.Previous = previous;
                        args.Item.Next = next;

                        if (next != null)
                        {
                            // keep chain valid
                            next.Previous = args.Item;
                        }
                        _totalHeight += args.Item.Height;
                        break;
                    }
                case ChangeType.RemoveAt:
                    {
                        var args = (ItemEventArgs<DimensionNode>)e;
                        // The removed node's own links give its neighbours, which are then joined
                        // to each other to close the gap.
                        DimensionNode previous = args.Item.Previous;
                        DimensionNode next = args.Item.Next;
                        if (previous != null)
                            previous.Next = next;
                        if(next != null)
                        {
                            next.Previous = previous;
                            // Moves the following nodes up by the removed line's height.
                            for (DimensionNode n = next; n != null; n = n.Next)
                                n.Top -= args.Item.Height;
                        }
                        _totalHeight -= args.Item.Height;
                        break;
                    }
                case ChangeType.Clear:
                case ChangeType.Reset:
                    {
                        // Clear and Reset only zero the total.
                        _totalHeight = 0d;
                        break;
                    }
            }
        }

        #endregion

        #region ILineTracker

        public void BeforeRemoveLine(DocumentLine line)
        {
            // DocumentLine numbers start at 1, so line n sits at index n - 1. The handler is
            // detached before RemoveAt so the dropped node can no longer shift the nodes that
            // followed it.
            var node = _nodes[line.LineNumber - 1];
            node.PropertyChanged -= node_PropertyChanged;
            _nodes.RemoveAt(line.LineNumber - 1);
        }

        /// <summary>
        /// Length changes are ignored; a node's height changes only through its Height property.
        /// </summary>
        public void SetLineLength(DocumentLine line, int newTotalLength)
        {            
        }

        public void LineInserted(DocumentLine insertionPos, DocumentLine newLine)
        {
            int currentLineNumber = newLine.LineNumber;
            // The new node's Top is the Bottom of the node above it, or 0 for the first line.
            float previousBottom = 0;
            if (newLine.LineNumber > 1)
                previousBottom = _nodes[newLine.LineNumber - 2].Bottom;
            var index = currentLineNumber - 1;

            DimensionNode previous, next;
            this.GetPreviousAndNextNode(index, out previous, out next);
            
            // Every new node starts with the height from the text area's style.
            DimensionNode node = new DimensionNode(previous, next, newLine, previousBottom, _textArea.Style.Height);
            node.PropertyChanged += node_PropertyChanged;

            // The insert raises ListChanged, which relinks the chain and adds the height to the
            // total; the loop after it pushes each following node down by that height.
            _nodes.Insert(index, node);
            for (DimensionNode n = node.Next; n != null; n = n.Next)
                n.Top += node.Height;
        }

        private void GetPreviousAndNextNode(int index, out DimensionNode previous, out DimensionNode next)
        {
            // Either neighbour stays null when its index falls outside the list, for example
            // previous at index 0.
            previous = null;
            next = null;
            if (index - 1 >= 0 && index - 1 < _nodes.Count)
            {
                previous = _nodes[index - 1];
            }
            if (index + 1 < _nodes.Count)
            {
                next = _nodes[index + 1];
            }
        }

        #endregion

        public void RebuildDocument()
        {
            // Handlers are detached first so the discarded nodes stop reaching
            // node_PropertyChanged.
            foreach (var node in _nodes)
            {
                node.PropertyChanged -= node_PropertyChanged;
            }
            // удаляем все метаданные
            _nodes.Clear();

            // Each node's Top is the Bottom of the node built just before it, so the nodes stack
            // from 0 in line order.
            float currentBottom = 0;
            foreach (var line in _document.Lines)
            {
                if (line.LineNumber > 1)
                    currentBottom = _nodes[line.LineNumber - 2].Bottom;
                var index = line.LineNumber - 1;

                DimensionNode previous, next;
                this.GetPreviousAndNextNode(index, out previous, out next);

                DimensionNode node = new DimensionNode(previous, next, line, currentBottom, _textArea.Style.Height);
                node.PropertyChanged += node_PropertyChanged;
                _nodes.Add(node);                
            }
        }

        #region Search methods

        public DimensionNode GetNodeByOffset(int offset)
        {
            // Linear scan with EndOffset inclusive: an offset at a line's end matches that line,
            // and where two ranges touch, the earlier node wins.
            return _nodes.Find(item => item.Line.Offset <= offset && offset <= item.Line.EndOffset);
        }

        public DimensionNode GetNodeByVisualPosition(float yPosition)
        {
            // Heights are summed from 0 here instead of reading Top. Both bounds are inclusive, so
            // with heights 16 and 16 a y of 16 returns the first node and 20 the second; past the
            // total height, or with no nodes, the result is null.
            float yOffset = 0;
            for (int i = 0; i < _nodes.Count; ++i)
            {
                if(yOffset <= yPosition && yPosition <= yOffset + _nodes[i].Height)
                {
                    return _nodes[i];
                }
                yOffset += _nodes[i].Height;
            }
            return null;
        }

        public DimensionNode FindPreviousNode(DimensionNode node)
        {
            if (node == null)
                return null;
            // BinarySearch depends on the list being in the order DimensionNode compares in. For
            // the first node, or for a negative not-found result, the node itself is returned.
            int index = _nodes.BinarySearch(node);
            if (index - 1 < 0)
                return node;
            return _nodes[index - 1];
        }

        public DimensionNode FindNextNode(DimensionNode node)
        {
            if (node == null)
                return null;
            int index = _nodes.BinarySearch(node);
            // At the last index the node itself is returned rather than null.
            if (index + 1 >= _nodes.Count)
                return node;
            return _nodes[index + 1];
        }

        #endregion
    }
}
