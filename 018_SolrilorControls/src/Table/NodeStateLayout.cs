/*
 * XML-serializable tree of node states under a NodeState root: each entry pairs an identifier with
 * an expanded flag, true unless given, and a list of child entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Solrilor.Controls.Table;
[XmlRoot("NodeState")]
public class NodeStateLayout
{
    public string? Identifier { get; set; }
    public bool IsExpanded { get; set; }
    public List<NodeStateLayout> Children { get; set; } = new List<NodeStateLayout>();
    public NodeStateLayout() : base()
    {
    }
    public NodeStateLayout(string? identifier, bool isExpanded = true)
    {
        Identifier = identifier;
        IsExpanded = isExpanded;
    }
}
