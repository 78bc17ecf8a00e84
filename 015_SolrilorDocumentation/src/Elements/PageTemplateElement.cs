/*
 * A design panel used as a page template area: it has no border and no margin, starts at zero
 * size, and paints its background light yellow. Changing PrintOnlyOnSamePageLayout asks the paper
 * view to refresh all papers; setting the value it already has does nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Solrilor.Documentation.Design;
using Solrilor.Documentation.Elements;

namespace Solrilor.Documentation.Elements
{
    public class PageTemplateElement : DesignPanel
    {
        bool _printOnlyOnSamePageLayout = true;

        public PageTemplateElement(PaperView paperView, PaperControl paperControl)
            : base(paperView, paperControl)
        {
            this.Width = 0;
            this.Height = 0;
            this.DrawBorder = false;
            this.Margin = new Padding(0, 0, 0, 0);
        }

        private void FooterElement_LocationChanged(object sender, EventArgs e)
        {
            this.PaperView.InvalidatePapers();
        }

        /// <summary>
        /// The base background is painted first and then entirely covered by the yellow clear.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            Graphics g = e.Graphics;

            // set background color of page footer
            g.Clear(Color.LightYellow);
        }

        public bool PrintOnlyOnSamePageLayout 
        { 
            get { return _printOnlyOnSamePageLayout; }
            set
            {
                // An unchanged value returns early, so the papers are not refreshed needlessly.
                if (_printOnlyOnSamePageLayout == value)
                {
                    return;
                }
                _printOnlyOnSamePageLayout = value;
                this.PaperView.RefreshPapers();
            }
        }

    }

}
