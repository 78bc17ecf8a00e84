// Stand-in for System.Windows.Forms.Ribbon: the Office-style command bar at the top of a form.
// Drawn here from plain WinForms parts: a row with the orb (which opens OrbDropDown) and the tab
// headers, and below it the panels of the active tab. Minimized shows the header row only.
using System.ComponentModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public class Ribbon : Control
    {
        private const int HeaderHeight = 26;
        private static readonly Color ThemeBackColor = Color.FromArgb(223, 233, 245);

        private readonly Label _caption = new Label { Dock = DockStyle.Top, TextAlign = ContentAlignment.MiddleCenter };
        private readonly Panel _header = new Panel { Dock = DockStyle.Top, Height = HeaderHeight };
        private readonly Button _orb = new Button { Dock = DockStyle.Left, Width = 56, Text = "File", FlatStyle = FlatStyle.Flat };
        private readonly FlowLayoutPanel _tabStrip = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
        private readonly Panel _content = new Panel { Dock = DockStyle.Fill };
        private readonly ToolTip _toolTip = new ToolTip();
        private RibbonTab _activeTab;
        private bool _minimized;
        private bool _captionBarVisible = true;
        private int _captionBarHeight = 24;
        private int _updatingSuspended;
        private bool _relayoutPending;
        private Image _orbImage;
        private Font _ribbonTabFont;

        public Ribbon()
        {
            Dock = DockStyle.Top;
            BackColor = ThemeBackColor;
            Tabs = new RibbonTabCollection(Relayout);
            OrbDropDown = new RibbonOrbDropDown();
            QuickAcessToolbar = new RibbonQuickAccessToolbar();
            _orb.FlatAppearance.BorderSize = 0;
            _orb.BackColor = Color.FromArgb(25, 121, 202);
            _orb.ForeColor = Color.White;
            _orb.Click += (s, e) => OrbDropDown.ShowBelow(_orb);
            _header.Controls.Add(_tabStrip);
            _header.Controls.Add(_orb);
            Controls.Add(_content);
            Controls.Add(_header);
            Controls.Add(_caption);
            Relayout();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RibbonTabCollection Tabs { get; private set; }

        public RibbonOrbDropDown OrbDropDown { get; private set; }

        /// <summary>The quick access toolbar (the name is spelled as the library spells it).</summary>
        public RibbonQuickAccessToolbar QuickAcessToolbar { get; private set; }

        /// <summary>The tab whose panels are shown.</summary>
        internal RibbonTab ActiveTab
        {
            get { return _activeTab; }
        }

        /// <summary>Whether only the tab headers are shown.</summary>
        public bool Minimized
        {
            get { return _minimized; }
            set { _minimized = value; Relayout(); }
        }

        /// <summary>Whether a bar with the form's text is shown above the tabs.</summary>
        public bool CaptionBarVisible
        {
            get { return _captionBarVisible; }
            set { _captionBarVisible = value; Relayout(); }
        }

        public int CaptionBarHeight
        {
            get { return _captionBarHeight; }
            set { _captionBarHeight = value; Relayout(); }
        }

        /// <summary>The orb's picture; without one the orb shows its text.</summary>
        public Image OrbImage
        {
            get { return _orbImage; }
            set { _orbImage = value; _orb.Image = value; _orb.Text = value == null ? "File" : string.Empty; }
        }

        public RibbonOrbStyle OrbStyle { get; set; }

        public RibbonTheme ThemeColor { get; set; }

        /// <summary>The font of the tab headers.</summary>
        public Font RibbonTabFont
        {
            get { return _ribbonTabFont ?? Font; }
            set { _ribbonTabFont = value; Relayout(); }
        }

        /// <summary>The space around the tab headers.</summary>
        public Padding TabsMargin
        {
            get { return _tabStrip.Padding; }
            set { _tabStrip.Padding = value; }
        }

        /// <summary>The space around panels and items.</summary>
        public Padding ItemMargin { get; set; } = new Padding(3);

        /// <summary>Kept as set; the ribbon's height follows its content alone.</summary>
        public bool SuspendAutoSizeEvent { get; set; }

        /// <summary>Stops laying out the ribbon on changes until ResumeUpdating.</summary>
        public void SuspendUpdating()
        {
            _updatingSuspended++;
        }

        public void ResumeUpdating()
        {
            if (_updatingSuspended > 0)
                _updatingSuspended--;
            if (_updatingSuspended == 0 && _relayoutPending && IsHandleCreated)
                Relayout();
        }

        /// <summary>The height of the header row plus, unless minimized, the panels.</summary>
        private int DesiredHeight
        {
            get
            {
                int height = HeaderHeight + (_captionBarVisible ? _captionBarHeight : 0);
                if (!_minimized)
                    height += ItemMargin.Vertical + RibbonPanelControl.RowHeight * 3 + ItemMargin.Vertical + 16 + 4;
                return height;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (_relayoutPending)
                Relayout();
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, DesiredHeight, specified);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            _caption.Text = Text;
        }

        /// <summary>Builds the tab headers and the active tab's content anew.</summary>
        internal void Relayout()
        {
            // Before the handle exists (e.g. while the designer code fills the ribbon) the layout
            // is built once, when the handle is created.
            if (_updatingSuspended > 0 || Tabs == null || !IsHandleCreated)
            {
                _relayoutPending = true;
                return;
            }
            _relayoutPending = false;
            SuspendLayout();
            _caption.Visible = _captionBarVisible;
            _caption.Height = _captionBarHeight;
            _tabStrip.Controls.Clear();
            foreach (Control old in _content.Controls)
                old.Dispose();
            _content.Controls.Clear();
            _toolTip.RemoveAll();

            if (_activeTab != null && (!Tabs.Contains(_activeTab) || !_activeTab.Visible))
                _activeTab = null;
            foreach (RibbonTab tab in Tabs)
            {
                tab.Owner = this;
                tab.ContentControl = null;
                foreach (RibbonPanel panel in tab.Panels)
                {
                    panel.Owner = this;
                    panel.HostControl = null;
                    foreach (RibbonItem item in panel.Items)
                    {
                        item.Owner = this;
                        item.HostControl = null;
                    }
                }
                if (!tab.Visible)
                    continue;
                if (_activeTab == null)
                    _activeTab = tab;
                RibbonTab header = tab;
                var button = new Button
                {
                    Text = tab.Text,
                    Font = RibbonTabFont,
                    AutoSize = true,
                    FlatStyle = FlatStyle.Flat,
                    Enabled = tab.Enabled,
                    Margin = new Padding(0, 2, 2, 0),
                    BackColor = tab == _activeTab ? Color.White : ThemeBackColor,
                };
                button.FlatAppearance.BorderSize = tab == _activeTab ? 1 : 0;
                button.Click += (s, e) => { _activeTab = header; BeginInvoke((MethodInvoker)Relayout); };
                _tabStrip.Controls.Add(button);
            }

            if (_activeTab != null && !_minimized)
            {
                var content = new RibbonTabContent(_activeTab, ItemMargin, Font) { Dock = DockStyle.Fill, BackColor = BackColor, Enabled = _activeTab.Enabled };
                _activeTab.ContentControl = content;
                _content.Controls.Add(content);
                foreach (RibbonPanel panel in _activeTab.Panels)
                {
                    foreach (RibbonItem item in panel.Items)
                        SetToolTip(item);
                }
            }
            _content.Visible = !_minimized;
            ResumeLayout(true);
            Height = DesiredHeight;
            Invalidate(true);
        }

        internal void SetToolTip(RibbonItem item)
        {
            if (item.HostControl != null)
                _toolTip.SetToolTip(item.HostControl, item.ToolTip);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _toolTip.Dispose();
                OrbDropDown.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
