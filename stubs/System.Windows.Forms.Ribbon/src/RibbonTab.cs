// Stand-in for System.Windows.Forms.RibbonTab: a page of the ribbon with its panels side by side.
// The tab raises Paint after its content area has been painted, so that callers can draw on it.
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public class RibbonTab : Component
    {
        private string _text;
        private bool _enabled = true;
        private bool _visible = true;

        public RibbonTab()
        {
            Panels = new RibbonPanelCollection(() => Owner?.Relayout());
        }

        /// <summary>Raised when the tab's content area has been painted.</summary>
        public event EventHandler<RibbonElementPaintEventArgs> Paint;

        /// <summary>The ribbon that shows the tab.</summary>
        public Ribbon Owner { get; internal set; }

        internal Control ContentControl { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RibbonPanelCollection Panels { get; private set; }

        [Localizable(true)]
        public string Text
        {
            get { return _text; }
            set { _text = value; Owner?.Relayout(); }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; Owner?.Relayout(); }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; Owner?.Relayout(); }
        }

        /// <summary>Kept as set; tabs are enabled through Enabled alone.</summary>
        public bool? CancelEnable { get; set; }

        /// <summary>Whether this is the tab whose panels the ribbon shows.</summary>
        public bool Active
        {
            get { return Owner != null && Owner.ActiveTab == this; }
        }

        /// <summary>The content area below the tab headers, in the coordinates Paint draws in.</summary>
        public Rectangle TabContentBounds
        {
            get { return ContentControl == null ? Rectangle.Empty : ContentControl.ClientRectangle; }
        }

        internal void OnPaint(Graphics graphics)
        {
            Paint?.Invoke(this, new RibbonElementPaintEventArgs(graphics));
        }
    }

    /// <summary>Shows a RibbonTab's panels from left to right and raises the tab's Paint.</summary>
    internal class RibbonTabContent : Control
    {
        private readonly RibbonTab _tab;

        public RibbonTabContent(RibbonTab tab, Padding itemMargin, Font font)
        {
            _tab = tab;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            int x = itemMargin.Left;
            foreach (RibbonPanel panel in tab.Panels)
            {
                var control = new RibbonPanelControl(panel, itemMargin, font) { Location = new Point(x, itemMargin.Top) };
                panel.HostControl = control;
                Controls.Add(control);
                x = control.Right + itemMargin.Left;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            _tab.OnPaint(e.Graphics);
        }
    }
}
