/*
 * Arguments for a drag-driven reorder. They carry the raw drag event, the dragged source nodes and
 * the target node, all fixed at construction. Handled is writable, so a handler can mark the
 * reorder as dealt with.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Controls.Table.Nodes;
namespace Solrilor.Controls.Table
{
    public class ReorderingEventArgs : EventArgs
    {
        private DragEventArgs _dargEventArgs;
        private bool _handled;
        /// <summary>
        /// The initial empty list is always replaced by the constructor argument, which may be
        /// null.
        /// </summary>
        private IList<Node> _sourceNode = new List<Node>();
        private Node _targetNode;

        public ReorderingEventArgs(DragEventArgs e, IList<Node> sourceNodes, Node targetNode)
        {
            DargEventArgs = e;
            SourceNode = sourceNodes;
            TargetNode = targetNode;
        }

        public DragEventArgs DargEventArgs
        {
            get { return _dargEventArgs; }
            private set { _dargEventArgs = value; }
        }

        public bool Handled
        {
            get { return _handled; }
            set { _handled = value; }
        }

        public IList<Node> SourceNode
        {
            get { return _sourceNode; }
            private set { _sourceNode = value; }
        }

        public Node TargetNode
        {
            get { return _targetNode; }
            private set { _targetNode = value; }
        }
    }
}
