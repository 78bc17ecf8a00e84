// Stand-in for System.Windows.Forms.RibbonOrbDropDown: the menu the ribbon's orb opens, with the
// menu items on top and, under their caption, the recent items. Opening is raised first, so its
// handler can fill RecentItems.
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public class RibbonOrbDropDown : ToolStripDropDownMenu
    {
        private const int MinimumRecentWidth = 300;

        public RibbonOrbDropDown()
        {
            MenuItems = new RibbonItemCollection(() => { });
            RecentItems = new RibbonItemCollection(() => { });
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RibbonItemCollection MenuItems { get; private set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RibbonItemCollection RecentItems { get; private set; }

        [Localizable(true)]
        public string RecentItemsCaption { get; set; }

        /// <summary>The roundness of the menu's corners, in pixels; the menu here is square.</summary>
        public int BorderRoundness { get; set; }

        /// <summary>The area the recent items are drawn in (its width limits their text).</summary>
        public Rectangle ContentRecentItemsBounds
        {
            get { return new Rectangle(Padding.Left, 0, Math.Max(Width, MinimumRecentWidth) - Padding.Horizontal, Height); }
        }

        /// <summary>Opens the menu below the orb.</summary>
        internal void ShowBelow(Control orb)
        {
            // Filled beforehand, so the menu is not taken for empty; filled again after Opening.
            FillItems();
            Show(orb, new Point(0, orb.Height));
        }

        protected override void OnOpening(CancelEventArgs e)
        {
            base.OnOpening(e);
            if (!e.Cancel)
                FillItems();
        }

        private void FillItems()
        {
            Items.Clear();
            foreach (RibbonItem item in MenuItems)
                Items.Add(RibbonMenu.CreateMenuItem(item));
            if (RecentItems.Count > 0 || !string.IsNullOrEmpty(RecentItemsCaption))
            {
                Items.Add(new ToolStripSeparator());
                Items.Add(new ToolStripLabel(RecentItemsCaption) { Font = new Font(Font, FontStyle.Bold) });
                foreach (RibbonItem item in RecentItems)
                    Items.Add(RibbonMenu.CreateMenuItem(item));
            }
        }
    }
}
