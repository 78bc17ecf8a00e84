/*
 * A Node that can expand and collapse. Toggling IsExpanded shows or hides its descendant rows,
 * clears their cached layout and fires the expand or collapse hooks while table drawing is
 * suspended. Children added later take the group's current expansion as their visibility, and
 * ExpandAll opens every nested group.
 */
using System.Collections.Generic;
using System.Drawing;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
namespace Solrilor.Controls.Table.Nodes
{
    public class Group : Node
    {
        private bool _isExpand;
        private RectangleF _expanderBounds = RectangleF.Empty;

        public Group()
        {
            RowEdit = false;
        }

        public Group(float height)
            : base(height)
        {
            RowEdit = false;
        }

        public Group(string text, float height)
            : base(text, height)
        {
            RowEdit = false;
        }

        public bool IsExpanded
        {
            get { return _isExpand; }
            set
            {
                // Assigning the same value returns early, so the hooks and redraw run only on a
                // real change. Drawing is suspended for the whole change, so the Refresh calls
                // raised by each child's Visible setter return early, and the single Refresh after
                // ResumeDrawing redraws once. BeforeCollapse or BeforeExpand runs while _isExpand
                // still holds the old state.
                if (_isExpand == value)
                    return;
                if (TablePanel != null)
                    DrawingHelper.SuspendDrawing(TablePanel);
                try
                {
                    if (_isExpand)
                        BeforeCollapse();
                    else
                        BeforeExpand();
                    _isExpand = value;
                    SetNodesVisibility();
                    InvalidateChildren(this, _isExpand);
                    if (_isExpand)
                        OnExpanded();
                    else
                        OnCollapsed();
                }
                finally
                {
                    if (TablePanel != null)
                        DrawingHelper.ResumeDrawing(TablePanel);
                }
                Refresh();
            }
        }

        public RectangleF ExpanderBounds
        {
            get { return _expanderBounds; }
            internal set { _expanderBounds = value; }
        }

        private void SetNodesVisibility()
        {
            foreach (var node in Children)
                SetNodesVisibility(node);
        }

        /// <summary>
        /// The node takes the group's state, and recursion stops at a nested group that is
        /// collapsed: its own row follows, but its descendants keep their current visibility.
        /// Example: expanding A, whose child group B is collapsed, makes B visible and leaves B's
        /// children as they were.
        /// </summary>
        private void SetNodesVisibility(Node node)
        {
            node.Visible = IsExpanded;
            var group = node as Group;
            if (group != null)
                if (!group.IsExpanded)
                    return;

            foreach (var child in node.Children)
                SetNodesVisibility(child);
        }

        public void ExpandAll()
        {
            IsExpanded = true;
            ExpandAll(Children);
        }

        /// <summary>
        /// Each nested group is opened before its children are walked, so the whole subtree ends
        /// expanded.
        /// </summary>
        private void ExpandAll(IList<Node> children)
        {
            foreach (var node in children)
                if (node is Group)
                {
                    var group = node as Group;
                    group.IsExpanded = true;
                    ExpandAll(group.Children);
                }
        }

        /// <summary>
        /// A newly added child is hidden when the group is collapsed and shown when it is expanded;
        /// this happens before the base sets its parent and table.
        /// </summary>
        protected override void NodeAddedOrInserted(Node node)
        {
            node.Visible = IsExpanded;
            base.NodeAddedOrInserted(node);
        }

        /// <summary>
        /// The base version returns the given bounds unchanged.
        /// </summary>
        public virtual RectangleF CalculateExpanderBounds(RectangleF bounds)
        {
            return bounds;
        }
    }
}
