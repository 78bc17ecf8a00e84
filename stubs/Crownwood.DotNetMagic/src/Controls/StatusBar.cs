// Stand-in for DotNetMagic's StatusBarControl and StatusPanel: a bar docked at the bottom whose
// panels show their text side by side, each RequestedWidth wide.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace Crownwood.DotNetMagic.Controls
{
    public class StatusPanel : Label
    {
        public StatusPanel()
        {
            AutoSize = false;
            TextAlign = ContentAlignment.MiddleLeft;
            BorderStyle = BorderStyle.Fixed3D;
        }

        /// <summary>The width the panel asks for in its bar.</summary>
        public int RequestedWidth
        {
            get { return Width; }
            set { Width = value; Parent?.PerformLayout(); }
        }
    }

    public class StatusPanelCollection : Collection<StatusPanel>
    {
        private readonly StatusBarControl _owner;

        internal StatusPanelCollection(StatusBarControl owner)
        {
            _owner = owner;
        }

        public void AddRange(StatusPanel[] panels)
        {
            foreach (StatusPanel panel in panels)
                Add(panel);
        }

        protected override void InsertItem(int index, StatusPanel item)
        {
            base.InsertItem(index, item);
            _owner.Controls.Add(item);
            _owner.PerformLayout();
        }

        protected override void RemoveItem(int index)
        {
            _owner.Controls.Remove(this[index]);
            base.RemoveItem(index);
            _owner.PerformLayout();
        }

        protected override void SetItem(int index, StatusPanel item)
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

    public class StatusBarControl : Control
    {
        private const int GripSize = 14;
        private bool _sizingGrip = true;

        public StatusBarControl()
        {
            StatusPanels = new StatusPanelCollection(this);
            Dock = DockStyle.Bottom;
            Height = 22;
            SetStyle(ControlStyles.ResizeRedraw, true);
        }

        public StatusPanelCollection StatusPanels { get; private set; }

        /// <summary>Whether a grip to resize the form is drawn at the right end.</summary>
        public bool SizingGrip
        {
            get { return _sizingGrip; }
            set { _sizingGrip = value; Invalidate(); }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            int x = 2;
            foreach (StatusPanel panel in StatusPanels)
            {
                panel.SetBounds(x, 2, panel.Width, Math.Max(0, Height - 4));
                x += panel.Width + 2;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_sizingGrip)
                ControlPaint.DrawSizeGrip(e.Graphics, BackColor, Width - GripSize, Height - GripSize, GripSize, GripSize);
        }
    }
}
