/*
 * A serializable pair of a node name, which defaults to empty rather than null, and a flag for
 * whether the node is expanded.
 */
using System;

namespace Solrilor.Controls
{
    [Serializable]
    public class NodeState
    {
        public bool IsExpanded;
        public string NodeName = "";
    }
}
