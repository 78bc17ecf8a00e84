// Stand-in for DotNetMagic's tab group tree: TabbedGroups lays out a root TabGroupSequence whose
// children are further sequences or TabGroupLeaf nodes; each leaf shows its pages in a TabControl.
// A sequence splits its area among its children by their Space (percent), side by side
// (Horizontal) or stacked (Vertical).
using System;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Controls
{
    public abstract class TabGroupBase
    {
        private decimal _space = 100m;

        protected TabGroupBase(TabbedGroups tabbedGroups)
        {
            TabbedGroups = tabbedGroups;
        }

        /// <summary>The groups control this node belongs to.</summary>
        internal TabbedGroups TabbedGroups { get; set; }

        /// <summary>The sequence holding this node (null for the root).</summary>
        public TabGroupSequence Parent { get; internal set; }

        /// <summary>The share of the parent's length this node takes, in percent.</summary>
        public decimal Space
        {
            get { return _space; }
            set
            {
                _space = value;
                TabbedGroups?.ArrangeGroups();
            }
        }

        internal void SetSpace(decimal space)
        {
            _space = space;
        }

        public abstract bool IsLeaf { get; }

        public bool IsSequence
        {
            get { return !IsLeaf; }
        }
    }

    public class TabGroupBaseCollection : CollectionWithEvents<TabGroupBase>
    {
    }

    public class TabGroupSequence : TabGroupBase
    {
        private LayoutDirection _direction;

        internal TabGroupSequence(TabbedGroups tabbedGroups, LayoutDirection direction) : base(tabbedGroups)
        {
            _direction = direction;
            Children = new TabGroupBaseCollection();
            GroupControl = new Panel();
        }

        /// <summary>The control covering the sequence's area; its children's controls lie in it.</summary>
        public Control GroupControl { get; private set; }

        public override bool IsLeaf
        {
            get { return false; }
        }

        public LayoutDirection Direction
        {
            get { return _direction; }
            set
            {
                _direction = value;
                TabbedGroups?.ArrangeGroups();
            }
        }

        public TabGroupBaseCollection Children { get; private set; }

        /// <summary>Appends a new, empty leaf and shares the space anew.</summary>
        public TabGroupLeaf AddNewLeaf()
        {
            var leaf = TabbedGroups.CreateLeaf();
            Insert(Children.Count, leaf, null);
            return leaf;
        }

        /// <summary>Removes every child (their pages leave the groups).</summary>
        public void Clear()
        {
            var children = new TabGroupBase[Children.Count];
            Children.CopyTo(children, 0);
            Children.Clear();
            foreach (TabGroupBase child in children)
                TabbedGroups.Detach(child);
            TabbedGroups.OnTreeChanged();
        }

        /// <summary>
        /// Inserts child at index. With space null the children share the space evenly; else the
        /// child gets space and the others keep their proportions in the rest.
        /// </summary>
        internal void Insert(int index, TabGroupBase child, decimal? space)
        {
            child.Parent = this;
            Children.Insert(index, child);
            if (space == null)
            {
                foreach (TabGroupBase c in Children)
                    c.SetSpace(100m / Children.Count);
            }
            else
            {
                decimal others = 100m - space.Value;
                decimal oldTotal = 0;
                foreach (TabGroupBase c in Children)
                {
                    if (c != child)
                        oldTotal += c.Space;
                }
                foreach (TabGroupBase c in Children)
                    c.SetSpace(c == child ? space.Value : (oldTotal > 0 ? c.Space * others / oldTotal : others / (Children.Count - 1)));
            }
            TabbedGroups.OnTreeChanged();
        }

        /// <summary>Appends child with the given space, leaving the others as they are.</summary>
        internal void Append(TabGroupBase child, decimal space)
        {
            child.Parent = this;
            child.SetSpace(space);
            Children.Add(child);
            TabbedGroups.OnTreeChanged();
        }

        /// <summary>Removes child; its space goes to the others in proportion.</summary>
        internal void Remove(TabGroupBase child)
        {
            Children.Remove(child);
            child.Parent = null;
            Normalize();
        }

        /// <summary>Scales the children's spaces to add up to 100.</summary>
        internal void Normalize()
        {
            decimal total = 0;
            foreach (TabGroupBase c in Children)
                total += c.Space;
            foreach (TabGroupBase c in Children)
                c.SetSpace(total > 0 ? c.Space * 100m / total : 100m / Children.Count);
        }
    }

    public class TabGroupLeaf : TabGroupBase
    {
        internal TabGroupLeaf(TabbedGroups tabbedGroups, TabControl tabControl) : base(tabbedGroups)
        {
            TabControl = tabControl;
            tabControl.Leaf = this;
        }

        public override bool IsLeaf
        {
            get { return true; }
        }

        /// <summary>The tab control showing this leaf's pages (null once the leaf is removed).</summary>
        public TabControl TabControl { get; internal set; }

        public TabPageCollection TabPages
        {
            get { return TabControl?.TabPages; }
        }

        /// <summary>Moves the selected page of sourceLeaf to a new leaf left (before) or right of this one.</summary>
        public void NewHorizontalGroup(TabGroupLeaf sourceLeaf, bool before)
        {
            TabbedGroups.NewGroup(this, sourceLeaf, before, LayoutDirection.Horizontal);
        }

        /// <summary>Moves the selected page of sourceLeaf to a new leaf above (before) or below this one.</summary>
        public void NewVerticalGroup(TabGroupLeaf sourceLeaf, bool before)
        {
            TabbedGroups.NewGroup(this, sourceLeaf, before, LayoutDirection.Vertical);
        }

        /// <summary>Sets the leaf's length along its sequence, in pixels; the other children share the rest.</summary>
        public void SetPixelLength(int length)
        {
            TabGroupSequence parent = Parent;
            if (parent == null || parent.Children.Count < 2 || TabControl == null)
                return;
            int total = TabbedGroups.SequenceLength(parent);
            if (total <= 0)
                return;
            decimal space = Math.Max(5m, Math.Min(95m, length * 100m / total));
            decimal othersOld = 100m - Space;
            foreach (TabGroupBase child in parent.Children)
                child.SetSpace(child == this ? space : (othersOld > 0 ? child.Space * (100m - space) / othersOld : (100m - space) / (parent.Children.Count - 1)));
            TabbedGroups.ArrangeGroups();
        }
    }
}
