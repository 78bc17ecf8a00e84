// Stand-in for Crownwood.DotNetMagic.Controls.TabPage: a page of a DotNetMagic tab control. It
// either holds child controls itself or shows one Control, which the tab control then hosts
// directly (so that control's Parent is the tab control).
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
    public class TabPage : Panel
    {
        /// <summary>Event data naming a page.</summary>
        public class TabPageEvent : EventArgs
        {
            public TabPageEvent(TabPage tabPage)
            {
                TabPage = tabPage;
            }

            public TabPage TabPage { get; private set; }
        }

        private string _title = string.Empty;
        private Control _control;
        private Image _image;
        private bool _selected;

        public TabPage()
        {
            UniqueName = Guid.NewGuid().ToString();
            CloseButton = new TabPageButton(this);
        }

        public TabPage(string title) : this()
        {
            _title = title ?? string.Empty;
        }

        public TabPage(string title, Control control) : this(title)
        {
            _control = control;
        }

        /// <summary>Raised when the close button is pressed while this page is selected.</summary>
        public event EventHandler<TabPageEvent> ClosePressed;

        /// <summary>The tab control that shows this page.</summary>
        internal TabControl Owner { get; set; }

        /// <summary>The control shown when the page is selected (this page itself when null).</summary>
        internal Control DisplayControl
        {
            get { return _control ?? this; }
        }

        /// <summary>The text of the page's tab.</summary>
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value ?? string.Empty;
                Owner?.Invalidate();
            }
        }

        /// <summary>The control the page shows in place of its own child controls.</summary>
        public Control Control
        {
            get { return _control; }
            set
            {
                if (_control == value)
                    return;
                Control old = DisplayControl;
                _control = value;
                if (Owner != null)
                    Owner.ReplaceDisplayControl(this, old);
            }
        }

        public Image Image
        {
            get { return _image; }
            set
            {
                _image = value;
                Owner?.Invalidate();
            }
        }

        /// <summary>The close button drawn on the page's tab.</summary>
        public TabPageButton CloseButton { get; private set; }

        /// <summary>The tool tip of the page's tab.</summary>
        public string ToolTip { get; set; }

        /// <summary>A name that identifies the page in saved layouts.</summary>
        public string UniqueName { get; set; }

        /// <summary>Whether the page is the selected page of its tab control.</summary>
        public bool Selected
        {
            get { return Owner != null ? Owner.SelectedTab == this : _selected; }
            set
            {
                _selected = value;
                if (value && Owner != null)
                    Owner.SelectedTab = this;
            }
        }

        /// <summary>Whether the page asked to be selected when it is added to a tab control.</summary>
        internal bool SelectOnAdd
        {
            get { return _selected; }
        }

        public bool BoldSelectedPage { get; set; }

        public Color InactiveBackColor { get; set; } = Color.Empty;

        public Color InactiveTextBackColor { get; set; } = Color.Empty;

        public Color InactiveTextColor { get; set; } = Color.Empty;

        public Color SelectBackColor { get; set; } = Color.Empty;

        public Color SelectTextBackColor { get; set; } = Color.Empty;

        public Color SelectTextColor { get; set; } = Color.Empty;

        /// <summary>
        /// Closes the page. In tabbed groups their PageCloseRequest is asked first (force tells
        /// it that the page must close); elsewhere the page leaves its tab control.
        /// </summary>
        public void Close(bool force)
        {
            if (Owner == null)
                return;
            if (Owner.Leaf != null && Owner.Leaf.TabbedGroups != null)
                Owner.Leaf.TabbedGroups.RequestClose(Owner, this, force);
            else
                Owner.TabPages.Remove(this);
        }

        internal void OnClosePressed()
        {
            ClosePressed?.Invoke(this, new TabPageEvent(this));
        }
    }

    /// <summary>A button drawn on a page's tab.</summary>
    public class TabPageButton
    {
        private readonly TabPage _page;
        private bool _visible = true;

        internal TabPageButton(TabPage page)
        {
            _page = page;
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                _page.Owner?.Invalidate();
            }
        }
    }

    /// <summary>The pages of a tab control; adding and removing shows and hides them.</summary>
    public class TabPageCollection : Collection<TabPage>
    {
        private readonly TabControl _owner;

        internal TabPageCollection(TabControl owner)
        {
            _owner = owner;
        }

        public void AddRange(TabPage[] pages)
        {
            foreach (TabPage page in pages)
                Add(page);
        }

        protected override void InsertItem(int index, TabPage item)
        {
            base.InsertItem(index, item);
            _owner.OnPageAdded(item, index);
        }

        protected override void RemoveItem(int index)
        {
            TabPage page = this[index];
            base.RemoveItem(index);
            _owner.OnPageRemoved(page, index);
        }

        protected override void SetItem(int index, TabPage item)
        {
            RemoveItem(index);
            InsertItem(index, item);
        }

        protected override void ClearItems()
        {
            while (Count > 0)
                RemoveItem(Count - 1);
        }
    }
}
