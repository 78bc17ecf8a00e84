/*
 * Tab control that can grow or shrink only in height to fit the controls on its pages. With
 * AutoSizeOnlyVertically on, GetPreferredSize keeps the current width. SetBoundsCore replaces the
 * requested height with the lowest bottom edge of any page's direct child, plus optional scroll
 * bar room, a 2 px pad and the tab strip's overhead. It also follows pages as they are added and
 * subscribes to the location and size events of each control placed on them, routing those events
 * to InvalidateTabPageLayout and InvalidateTabControlLayout.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Solrilor.Controls
{
    public class ExtTabControl : TabControl
    {
        bool _autoSizeOnlyVertically;
        bool _addExtraSpaceForScrollbars;

        public ExtTabControl()
            : base()
        {
            // Wiring works on two levels: the controls added here are tab pages, and each page's
            // own ControlAdded is then watched for its children.
            this.ControlAdded += new ControlEventHandler(ExtTabControl_ControlAdded);
            this.ControlRemoved += new ControlEventHandler(ExtTabControl_ControlRemoved);
        }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool AddExtraSpaceForScrollbars
        {
            get { return _addExtraSpaceForScrollbars; }
            set
            {
                if (_addExtraSpaceForScrollbars == value) return;
                _addExtraSpaceForScrollbars = value;
                InvalidateTabControlLayout();
            }
        }

        [Browsable(true)]
        [DefaultValue(false)]
        public bool AutoSizeOnlyVertically
        {
            get { return _autoSizeOnlyVertically; }
            set
            {
                if (_autoSizeOnlyVertically == value) return;
                _autoSizeOnlyVertically = value;
                InvalidateTabControlLayout();
            }
        }

        void ExtTabControl_ControlAdded(object sender, ControlEventArgs e)
        {
            e.Control.ControlAdded += new ControlEventHandler(Control_ControlAdded);
        }

        void Control_ControlAdded(object sender, ControlEventArgs e)
        {
            e.Control.LocationChanged += new EventHandler(Control_LocationChanged);
            e.Control.SizeChanged += new EventHandler(Control_SizeChanged);            
        }

        void Control_LocationChanged(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            if (control.Parent is TabPage)
            {
                InvalidateTabPageLayout((TabPage)control.Parent);
            }
            InvalidateTabControlLayout();
        }

        void Control_SizeChanged(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            if (control.Parent is TabPage)
            {
                InvalidateTabPageLayout((TabPage)control.Parent);
            }
            InvalidateTabControlLayout();
        }

        void ExtTabControl_ControlRemoved(object sender, ControlEventArgs e)
        {
            // Removing a newly created delegate works, because delegates with the same target and
            // method compare equal.
            e.Control.ControlAdded -= new ControlEventHandler(Control_ControlAdded);
        }

        void InvalidateTabPageLayout(TabPage page)
        {

        }

        void InvalidateTabControlLayout()
        {

        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            if (AutoSizeOnlyVertically)
            {
                // The width stays as it is; only the proposed height is accepted.
                return new Size(this.Width, proposedSize.Height);
            }
            return base.GetPreferredSize(proposedSize);
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (AutoSizeOnlyVertically)
            {
                int maxwidth = 0;
                int maxheight = 0;
                foreach (TabPage page in this.TabPages)
                {
                    Size preferredSize = CalculatePreferredSize();
                    if (maxwidth < preferredSize.Width) maxwidth = preferredSize.Width;
                    if (maxheight < preferredSize.Height) maxheight = preferredSize.Height;
                }

                switch (this.Alignment)
                {
                    case TabAlignment.Top:
                    case TabAlignment.Bottom:
                        // With tabs on top or bottom, the difference between the outer bounds and
                        // the display rectangle is the room taken by the tab strip and borders,
                        // and it is added to the content height. With no tab pages, the height is
                        // this overhead alone.
                        int verticalPadding = this.Bounds.Height - this.DisplayRectangle.Height;
                        maxheight += verticalPadding;
                        break;

                    case TabAlignment.Left:
                    case TabAlignment.Right:
                        int horizontalPadding = this.Bounds.Width - this.DisplayRectangle.Width;
                        maxwidth += horizontalPadding;
                        break;
                }                

                // Example: a content bottom of 200 plus the 2 px pad gives 202; bounds 300 high
                // with a 274 display rectangle add 26, so the height becomes 228. Height is then
                // added to specified so that the base applies it.
                if(height != maxheight)
                {
                    height = maxheight;
                    specified |= BoundsSpecified.Height;
                }
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        private Size CalculatePreferredSize()
        {
            int rowbottom = 0;
            int columnright = 0;
            CalculatePreferredSize(this, ref rowbottom, ref columnright);

            if (AddExtraSpaceForScrollbars)
            {
                // Reserves one scroll bar width and one scroll bar height on top of the content
                // extent.
                columnright += SystemInformation.VerticalScrollBarWidth;
                rowbottom += SystemInformation.HorizontalScrollBarHeight;
            }

            int padding = 2;
            columnright += padding;
            rowbottom += padding;

            return new Size(columnright, rowbottom);
        }

        private void CalculatePreferredSize(TabControl tabControl, ref int bottom, ref int right)
        {
            // bottom and right are shared across all pages, so the result is the largest extent of
            // any single page, not the sum.
            foreach (TabPage page in tabControl.TabPages)
            {
                CalculatePreferredSize(page, ref bottom, ref right);
            }
        }

        private void CalculatePreferredSize(TabPage tabPage, ref int bottom, ref int right)
        {
            // Only each page's direct children are measured, and their right and bottom edges give
            // the extent.
            foreach (Control control in tabPage.Controls)
            {
                // The controls are the page's own, so their bounds are already in the page's client
                // coordinates (converting through the screen created the page's window during
                // layout, and Mono then showed the page empty).
                Point p = new Point(control.Bounds.Right, control.Bounds.Bottom);
                if (right < p.X) right = p.X;
                if (bottom < p.Y) bottom = p.Y;
            }
        }
    }
}
