/*
 * Lays out a page-shaped panel with one PaperSurface child that fills it, and hooks both into
 * printing. The constructor sets up a context menu whose one item opens a print preview through
 * PrintHelper. It also points that helper at the surface, so printing and preview render the
 * surface rather than this outer panel. Before layout, SetDrawingBounds copies the page margins,
 * converted to millimetres, onto the surface. A right-button press is claimed here, and the
 * surface's MouseUp then opens the menu.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Solrilor.Graph.Drawing;

using Solrilor.Graph.Layout;
using System.Windows.Forms;

namespace Solrilor.Graph.Printing
{
    public class APaperDrawingElement : PanelDrawing
    {
        private PaperSurface _PaperPanelSurface;

        public PaperSurface PaperSurface
        {
            get { return _PaperPanelSurface; }
        }

        private ContextMenuStrip readoutMenuStrip;
        public ContextMenuStrip ReadoutMenuStrip
        {
            get { return readoutMenuStrip; }
        }

        private Pen WhitePen;

        public APaperDrawingElement()
        {
            DockStyle = Solrilor.Graph.Layout.DockStyle.None;
            EnableBorder = true;
            BorderColor = Color.White;
            BorderThickness = 0.25f;

            // The menu is owned here but shown by PaperSurface on a right-button release, through
            // the ReadoutMenuStrip property.
            readoutMenuStrip = new ContextMenuStrip();
            readoutMenuStrip.Items.Add("Show Print Preview", null, new System.EventHandler(PrintPage));

            _PaperPanelSurface = new PaperSurface(this);
            _PaperPanelSurface.EnableBorder = true;
            _PaperPanelSurface.BorderColor = Color.White;
            _PaperPanelSurface.BorderThickness = 1;

            Add(_PaperPanelSurface);

            // InitializePrinter runs before PrintHelper is read on the next two lines. The helper
            // is then aimed at the surface and handed to it.
            InitializePrinter();
            PrintHelper.DrawingElement = PaperSurface;
            _PaperPanelSurface.InitializePrinter(PrintHelper);

        }

        private void PrintPage(object sender, EventArgs e)
        {
            PrintHelper.PrintPreview(null);
        }
        
        #region DrawingElement overrides

        protected override void AllocateDrawingResources()
        {
            this.WhitePen = new Pen(Brushes.White, 0.25f);
            base.AllocateDrawingResources();
        }

        protected override void FreeDrawingResources()
        {
            this.WhitePen.Dispose();
            base.FreeDrawingResources();
        }

        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            System.Drawing.Printing.Margins m = this.PageMargins;

            // Margins are in hundredths of an inch and 0.254 mm is one such unit, so a margin of
            // 100 (one inch) becomes 25.4 mm.
            float mmPrHundredthInch = 0.254f;

            this.PaperSurface.MarginLeft =  m.Left* mmPrHundredthInch;
            this.PaperSurface.MarginRight = m.Right * mmPrHundredthInch;
            this.PaperSurface.MarginTop =  m.Top * mmPrHundredthInch;
            this.PaperSurface.MarginBottom =m.Bottom * mmPrHundredthInch;


            base.SetDrawingBounds(bounds, c);
        }

        /// <summary>
        /// Children's hits are yielded first, then the surface, then this panel. The deepest hit
        /// comes first and the outer panel last.
        /// </summary>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            // Check children
            foreach (PointTestResult r in base.PointTest(ctx))
                yield return r;

            // Check if the mouse is over the inner bounds of me or my children by now
            if (this.PaperSurface.InnerBounds.Contains(ctx.X, ctx.Y))
                yield return new PointTestResult(this.PaperSurface, 0, 1);
            if (this.InnerBounds.Contains(ctx.X, ctx.Y))
                yield return new PointTestResult(this, 0, 1);
        }

        /// <summary>
        /// Returning true claims the right-button press so the base class does not act on it. Other
        /// buttons fall through to the base handler.
        /// </summary>
        public override bool MouseDown(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            if (e.Button == MouseButtons.Right)    // Vis meny
                return true;
            else
                return base.MouseDown(e, mousePosMm, IsSender, mouseState);
        }
        #endregion



    }
}
