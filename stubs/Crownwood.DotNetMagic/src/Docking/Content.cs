// Stand-in for DotNetMagic's docking Content: one control that a DockingManager docks at a side
// of its container or shows in a floating window, with the title and sizes it is shown with.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Docking
{
    /// <summary>Where a content is shown.</summary>
    public enum State
    {
        DockLeft,
        DockRight,
        DockTop,
        DockBottom,
        Floating
    }

    /// <summary>The Office 2003 back colour a content's window takes; Disable keeps the control's own.</summary>
    public enum Office2003Color
    {
        Disable
    }

    public class Content
    {
        /// <summary>The properties whose change PropertyChanged reports.</summary>
        public enum Property
        {
            Control,
            Title,
            DisplaySize,
            FloatingSize,
            AutoHideSize
        }

        public delegate void PropChangeHandler(Content obj, Property prop);

        private Control _control;
        private string _title;
        private Size _displaySize = new Size(200, 200);
        private Size _floatingSize = new Size(250, 300);
        private Size _autoHideSize = new Size(150, 150);

        internal Content(DockingManager manager, Control control, string title)
        {
            DockingManager = manager;
            _control = control;
            _title = title;
            UniqueName = Guid.NewGuid().ToString();
        }

        public event PropChangeHandler PropertyChanged;

        internal DockingManager DockingManager { get; private set; }

        public Control Control
        {
            get { return _control; }
            set
            {
                if (_control == value)
                    return;
                _control = value;
                DockingManager?.OnControlChanged(this);
                OnPropertyChanged(Property.Control);
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                DockingManager?.OnTitleChanged(this);
                OnPropertyChanged(Property.Title);
            }
        }

        /// <summary>A name that identifies the content in saved layouts.</summary>
        public string UniqueName { get; set; }

        public object Tag { get; set; }

        /// <summary>Whether the caller saves this content's own layout with its panel layout.</summary>
        public bool SaveLayout { get; set; }

        /// <summary>The size when docked: its width counts at the left or right, its height at the top or bottom.</summary>
        public Size DisplaySize
        {
            get { return _displaySize; }
            set
            {
                _displaySize = value;
                DockingManager?.OnSizeChanged(this);
                OnPropertyChanged(Property.DisplaySize);
            }
        }

        public Size FloatingSize
        {
            get { return _floatingSize; }
            set
            {
                _floatingSize = value;
                DockingManager?.OnSizeChanged(this);
                OnPropertyChanged(Property.FloatingSize);
            }
        }

        /// <summary>The size when shown from an auto-hidden side; kept with the layout.</summary>
        public Size AutoHideSize
        {
            get { return _autoHideSize; }
            set
            {
                _autoHideSize = value;
                OnPropertyChanged(Property.AutoHideSize);
            }
        }

        /// <summary>Whether the floating window is maximized.</summary>
        public bool IsFloatingMaximized { get; set; }

        public Office2003Color Office2003BackColor { get; set; }

        /// <summary>Whether the content is shown.</summary>
        public bool Visible { get; internal set; }

        /// <summary>Where the content is (or will be) shown.</summary>
        internal State State { get; set; } = State.DockLeft;

        /// <summary>Brings the shown content before the user: activates its window and focuses its control.</summary>
        public void BringToFront()
        {
            DockingManager?.BringToFront(this);
        }

        private void OnPropertyChanged(Property property)
        {
            PropertyChanged?.Invoke(this, property);
        }
    }

    /// <summary>The contents of a docking manager.</summary>
    public class ContentCollection : IEnumerable<Content>
    {
        private readonly List<Content> _items = new List<Content>();
        private readonly DockingManager _manager;

        internal ContentCollection(DockingManager manager)
        {
            _manager = manager;
        }

        /// <summary>Creates a content for control with title (not shown until added with a state).</summary>
        public Content Add(Control control, string title)
        {
            var content = new Content(_manager, control, title);
            _items.Add(content);
            return content;
        }

        internal void Add(Content content)
        {
            _items.Add(content);
        }

        /// <summary>Hides content and takes it out of the manager.</summary>
        public void Remove(Content content)
        {
            if (!_items.Contains(content))
                return;
            _manager.HideContent(content);
            _items.Remove(content);
        }

        public Content FindUniqueName(string uniqueName)
        {
            return _items.Find(c => c.UniqueName == uniqueName);
        }

        public IEnumerator<Content> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
