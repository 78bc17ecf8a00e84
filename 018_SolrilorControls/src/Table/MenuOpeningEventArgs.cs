/*
 * Mutable arguments handed to handlers before a context menu opens. A handler can read
 * SelectedNode, add or replace entries in MenuItems, and set AbortOpening.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Controls.Table.Nodes;
namespace Solrilor.Controls.Table
{
    public class MenuOpeningEventArgs : EventArgs
    {
        private Node _selectedNode;
        /// <summary>
        /// Starts as an empty list, so handlers can add items directly without creating one.
        /// </summary>
        private List<ToolStripItem> _menuItems = new List<ToolStripItem>();
        private bool _abortOpening;

        public MenuOpeningEventArgs()
        {
        }

        public List<ToolStripItem> MenuItems
        {
            get { return _menuItems; }
            set { _menuItems = value; }
        }

        public Node SelectedNode
        {
            get { return _selectedNode; }
            set { _selectedNode = value; }
        }

        public bool AbortOpening
        {
            get { return _abortOpening; }
            set { _abortOpening = value; }
        }
    }
}
