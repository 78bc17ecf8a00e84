/*
 * Carries the row and cell a cell-level event concerns. Node and CellIndex are fixed when the
 * object is built, while Control stays writable so any handler can set or replace it.
 */
using System;
using System.Windows.Forms;
using Solrilor.Controls.Table.Nodes;
namespace Solrilor.Controls.Table
{
    public class CellEventArgs : EventArgs
    {
        private Node _node;
        private Control _control;
        /// <summary>
        /// Starts at -1, but the constructor always overwrites it with the index it is given.
        /// </summary>
        private int _cellIndex = -1;

        public CellEventArgs(Node node, int cellIndex)
        {
            Node = node;
            CellIndex = cellIndex;
        }

        public Node Node
        {
            get { return _node; }
            private set { _node = value; }
        }

        public int CellIndex
        {
            get { return _cellIndex; }
            private set { _cellIndex = value; }
        }

        public Control Control
        {
            get { return _control; }
            set { _control = value; }
        }
    }
}
