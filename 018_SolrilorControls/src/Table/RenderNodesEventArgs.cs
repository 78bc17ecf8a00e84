/*
 * Immutable arguments for a rendering event: the graphics context to draw with and the list of
 * nodes, both fixed when the object is built.
 */
using System;
using System.Collections.Generic;
using Solrilor.Controls.Table.Nodes;
namespace Solrilor.Controls.Table
{
    public class RenderNodesEventArgs : EventArgs
    {
        private TableGraphicContext _ctx;
        /// <summary>
        /// Holds the list reference passed to the constructor.
        /// </summary>
        private IList<Node> _nodes;

        public RenderNodesEventArgs(TableGraphicContext ctx, IList<Node> nodes)
        {
            GraphicsContext = ctx;
            Nodes = nodes;
        }

        public TableGraphicContext GraphicsContext
        {
            get { return _ctx; }
            private set { _ctx = value; }
        }

        public IList<Node> Nodes
        {
            get { return _nodes; }
            private set { _nodes = value; }
        }
    }
}
