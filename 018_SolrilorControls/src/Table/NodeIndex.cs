/*
 * Immutable pairing of a node with an integer index, both fixed at construction.
 */
using Solrilor.Controls.Table.Nodes;
namespace Solrilor.Controls.Table
{
    public class NodeIndex
    {
        public NodeIndex(Node node, int index)
        {
            Node = node;
            Index = index;
        }

        public Node Node { get; }

        public int Index { get; }
    }
}
