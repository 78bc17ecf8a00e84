/*
 * Row-level event arguments. They hold the node being edited, the cell index that was
 * double-clicked, and the selection at the time. Handlers can set Control, CellIndex, EditingNode
 * and ShowControlOnBottomOfNode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Controls.Table.Nodes;
namespace Solrilor.Controls.Table
{
    public class RowEventArgs : EventArgs
    {
        private int _cellIndex = -1;
        private Node _editingNode;
        private Control _control;
        private bool _showControlOnBottomOfNode;
        /// <summary>
        /// The constructor always overwrites both the empty list and the -1 cell index with its
        /// arguments.
        /// </summary>
        private IList<Node> _selectedNodes = new List<Node>();

        public RowEventArgs(Node selectedNode, int cellDoubleClickIndex, IList<Node> selectedNodes)
        {
            _editingNode = selectedNode;
            _cellIndex = cellDoubleClickIndex;
            // Keeps the caller's list reference, so later changes to that list show through
            // SelectedNodes.
            _selectedNodes = selectedNodes;
        }

        public Node EditingNode
        {
            get { return _editingNode; }
            set { _editingNode = value; }
        }

        public IList<Node> SelectedNodes
        {
            get { return _selectedNodes; }
        }

        public Control Control
        {
            get { return _control; }
            set { _control = value; }
        }

        public int CellIndex
        {
            get { return _cellIndex; }
            set { _cellIndex = value; }
        }

        public bool ShowControlOnBottomOfNode
        {
            get { return _showControlOnBottomOfNode; }
            set { _showControlOnBottomOfNode = value; }
        }
    }
}
