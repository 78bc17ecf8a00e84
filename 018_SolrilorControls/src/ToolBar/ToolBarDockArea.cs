using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Interfaces.WinForms.ToolBar;

namespace Solrilor.Controls.ToolBar
{
    /// <summary>
    /// Edge panel that docks ToolBarStrips in lines. Docked at Top or Bottom the lines run
    /// horizontally, at Left or Right vertically. A strip sits on its DockLine at its Offset, or
    /// right after the strip before it when they would overlap; the area grows to the lines it
    /// holds. A strip dragged by its grip docks on the line under the mouse, or floats when the
    /// mouse leaves the area.
    /// </summary>
    public class ToolBarDockArea : AbstractToolBarDockArea
    {
        private ToolBarStrip _draggedStrip;

        public ToolBarDockArea()
        {
            Dock = DockStyle.Top;
        }

        public bool IsHorizontal
        {
            get { return Dock != DockStyle.Left && Dock != DockStyle.Right; }
        }

        /// <summary>
        /// Line under the given point (client coordinates): the line whose band contains it, or one
        /// past the last line when it lies beyond them.
        /// </summary>
        public int FindDockLine(ToolBarStrip strip, Point location)
        {
            int position = IsHorizontal ? location.Y : location.X;
            int start = 0;
            List<List<ToolBarStrip>> lines = GetLines();
            for (int i = 0; i < lines.Count; i++)
            {
                int end = start + LineThickness(lines[i]);
                if (position < end)
                    return lines[i][0].DockLine;
                start = end;
            }
            return lines.Count == 0 ? 0 : lines[lines.Count - 1][0].DockLine + 1;
        }

        private List<List<ToolBarStrip>> GetLines()
        {
            List<ToolBarStrip> strips = new List<ToolBarStrip>();
            foreach (Control control in Controls)
            {
                ToolBarStrip strip = control as ToolBarStrip;
                if (strip != null && strip.Visible)
                    strips.Add(strip);
            }
            strips.Sort((a, b) => a.DockLine != b.DockLine ? a.DockLine.CompareTo(b.DockLine) : a.Offset.CompareTo(b.Offset));
            List<List<ToolBarStrip>> lines = new List<List<ToolBarStrip>>();
            foreach (ToolBarStrip strip in strips)
            {
                if (lines.Count == 0 || lines[lines.Count - 1][0].DockLine != strip.DockLine)
                    lines.Add(new List<ToolBarStrip>());
                lines[lines.Count - 1].Add(strip);
            }
            return lines;
        }

        private int LineThickness(List<ToolBarStrip> line)
        {
            int thickness = 0;
            foreach (ToolBarStrip strip in line)
                thickness = Math.Max(thickness, IsHorizontal ? strip.Height : strip.Width);
            return thickness;
        }

        public override void RecalculateLayout()
        {
            SuspendLayout();
            int lineStart = 0;
            foreach (List<ToolBarStrip> line in GetLines())
            {
                int next = 0;
                foreach (ToolBarStrip strip in line)
                {
                    int offset = Math.Max(strip.Offset, next);
                    strip.Location = IsHorizontal ? new Point(offset, lineStart) : new Point(lineStart, offset);
                    next = offset + (IsHorizontal ? strip.Width : strip.Height);
                }
                lineStart += LineThickness(line);
            }
            if (IsHorizontal)
                Height = lineStart;
            else
                Width = lineStart;
            ResumeLayout();
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            ToolBarStrip strip = e.Control as ToolBarStrip;
            if (strip != null)
            {
                strip.StartDragging += Strip_StartDragging;
                strip.CheckDragging += Strip_CheckDragging;
                strip.EndDragging += Strip_EndDragging;
            }
            RecalculateLayout();
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            base.OnControlRemoved(e);
            ToolBarStrip strip = e.Control as ToolBarStrip;
            if (strip != null)
            {
                strip.StartDragging -= Strip_StartDragging;
                strip.CheckDragging -= Strip_CheckDragging;
                strip.EndDragging -= Strip_EndDragging;
            }
            RecalculateLayout();
        }

        /// <summary>
        /// Strips count only while shown, so the lines are laid out again when the area appears.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            RecalculateLayout();
        }

        protected override void OnDockChanged(EventArgs e)
        {
            base.OnDockChanged(e);
            foreach (Control control in Controls)
            {
                ToolBarStrip strip = control as ToolBarStrip;
                if (strip != null)
                    strip.UpdateLayout();
            }
            RecalculateLayout();
        }

        private void Strip_StartDragging(object sender, EventArgs e)
        {
            _draggedStrip = (ToolBarStrip)sender;
            _draggedStrip.Capture = true;
        }

        private void Strip_CheckDragging(object sender, EventArgs e)
        {
            if (_draggedStrip == null || !ReferenceEquals(sender, _draggedStrip))
                return;
            Point mouse = PointToClient(MousePosition);
            Rectangle dockBounds = ClientRectangle;
            dockBounds.Inflate(IsHorizontal ? 0 : 10, IsHorizontal ? 10 : 0);
            if (dockBounds.Contains(mouse))
            {
                int offset = Math.Max(0, IsHorizontal ? mouse.X : mouse.Y);
                _draggedStrip.DockWith(this, FindDockLine(_draggedStrip, mouse), offset);
            }
            else if (_draggedStrip.IsAllowed(DockStyle.None))
            {
                ToolBarStrip strip = _draggedStrip;
                _draggedStrip = null;
                strip.Float(MousePosition);
            }
        }

        private void Strip_EndDragging(object sender, EventArgs e)
        {
            _draggedStrip = null;
            RecalculateLayout();
        }
    }
}
