using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Solrilor.Interfaces.Gdi;
using Solrilor.Utils;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// An element holding other elements (and optionally real WinForms controls placed over its
    /// area). Additions, removals, changes, popup-menu and double-click requests travel up the
    /// tree through the virtual Element*/Request* methods, so the root drawing can report them.
    /// </summary>
    public class DrawingElementContainer : BorderDrawingElement
    {
        private readonly List<DrawingElement> _elements = new List<DrawingElement>();
        private readonly List<KeyValuePair<Control, ControlInfo>> _controls = new List<KeyValuePair<Control, ControlInfo>>();

        public List<DrawingElement> Elements
        {
            get { return _elements; }
        }

        public override IEnumerable<DrawingElement> ContainedElements
        {
            get { return _elements; }
        }

        /// <summary>
        /// WinForms controls shown over this element; ControlInfo says where (millimetres).
        /// </summary>
        public List<KeyValuePair<Control, ControlInfo>> Controls
        {
            get { return _controls; }
        }

        #region Adding and removing

        public virtual void Add(DrawingElement element)
        {
            Add(element, null);
        }

        protected virtual void Add(DrawingElement element, object containerData)
        {
            Add(element, containerData, _elements.Count);
        }

        /// <summary>
        /// Inserts the element at containerIndex of Elements (appended when out of range).
        /// </summary>
        protected void Add(DrawingElement element, object containerData, int containerIndex)
        {
            if (containerIndex < 0 || containerIndex > _elements.Count)
                containerIndex = _elements.Count;
            element.Container = this;
            element.ContainerData = containerData;
            element.ZoomFactor = ZoomFactor;
            _elements.Insert(containerIndex, element);
            ElementAdded(element);
            NeedsRedraw();
        }

        /// <summary>
        /// Raised with the element as sender before it leaves this container (it still holds its
        /// ContainerData then).
        /// </summary>
        public event EventHandler BeforeElementRemovedEvent;

        public virtual void Remove(DrawingElement element)
        {
            if (!_elements.Contains(element))
                return;
            BeforeElementRemovedEvent?.Invoke(element, EventArgs.Empty);
            _elements.Remove(element);
            element.Container = null;
            ElementRemoved(element);
            NeedsRedraw();
        }

        public bool Contains(DrawingElement element)
        {
            return _elements.Contains(element);
        }

        /// <summary>
        /// All elements of the given type in this part of the tree.
        /// </summary>
        public T[] GetObjectsOfType<T>() where T : class
        {
            return ThisElementAndBelow.OfType<T>().ToArray();
        }

        /// <summary>
        /// The elements of the given type held directly by this container.
        /// </summary>
        public T[] GetObjectsOfTypeFromContainer<T>() where T : class
        {
            return _elements.OfType<T>().ToArray();
        }

        #endregion

        #region Notifications up the tree

        protected virtual void ElementAdded(DrawingElement drawingElement)
        {
            if (Container != null)
                Container.ElementAdded(drawingElement);
        }

        protected virtual void ElementRemoved(DrawingElement drawingElement)
        {
            if (Container != null)
                Container.ElementRemoved(drawingElement);
        }

        protected virtual void ElementChanged(DrawingElement drawingElement)
        {
            if (Container != null)
                Container.ElementChanged(drawingElement);
        }

        protected virtual void RequestPopupMenu(DrawingElement drawingElement)
        {
            if (Container != null)
                Container.RequestPopupMenu(drawingElement);
        }

        protected virtual void RequestDoubleClick(DrawingElement drawingElement)
        {
            if (Container != null)
                Container.RequestDoubleClick(drawingElement);
        }

        internal void BubbleElementChanged(DrawingElement drawingElement)
        {
            ElementChanged(drawingElement);
        }

        internal void BubblePopupMenu(DrawingElement drawingElement)
        {
            RequestPopupMenu(drawingElement);
        }

        internal void BubbleDoubleClick(DrawingElement drawingElement)
        {
            RequestDoubleClick(drawingElement);
        }

        #endregion

        #region Layout and drawing

        /// <summary>
        /// Takes the bounds and gives every element the inner area.
        /// </summary>
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            base.SetDrawingBounds(bounds, c);
            ApplyDrawingBoundsToControls(c);
            foreach (DrawingElement element in _elements.ToArray())
                element.SetDrawingBounds(InnerBounds, c);
        }

        /// <summary>
        /// Puts the controls onto the control that shows the drawing, when the element is in one.
        /// </summary>
        public void PlaceControls()
        {
            Solrilor.Graph.MainDrawings.Drawing surface = DrawingSurface;
            Control host = surface == null ? null : surface.DrawingControl;
            if (host == null)
                return;
            foreach (KeyValuePair<Control, ControlInfo> info in _controls)
                if (info.Key.Parent != host)
                    host.Controls.Add(info.Key);
        }

        /// <summary>
        /// Works out each control's area (millimetres, kept in its ControlInfo) inside the inner
        /// bounds and, on screen, moves the control there.
        /// </summary>
        protected void ApplyDrawingBoundsToControls(DrawingContext c)
        {
            if (_controls.Count == 0 || !cellBounds.HasValue)
                return;
            PlaceControls();
            foreach (KeyValuePair<Control, ControlInfo> pair in _controls)
            {
                Control control = pair.Key;
                ControlInfo info = pair.Value;
                RectangleF area = InnerBounds;
                if (!float.IsNaN(info.MarginAll))
                    area.Inflate(-info.MarginAll, -info.MarginAll);
                SizeF sizeMm = SizeF.Empty;
                if (info.DockStyle != Solrilor.Graph.Layout.DockStyle.Fill && c.graphics != null)
                    sizeMm = new SizeF(GraphicsHelperMm(c.graphics, control.Width), GraphicsHelperMm(c.graphics, control.Height));
                switch (info.DockStyle)
                {
                    case Solrilor.Graph.Layout.DockStyle.None:
                        area = new RectangleF(area.X + info.RelativeLocation.X, area.Y + info.RelativeLocation.Y, sizeMm.Width, sizeMm.Height);
                        break;
                    case Solrilor.Graph.Layout.DockStyle.Top:
                        area.Height = Math.Min(sizeMm.Height, area.Height);
                        break;
                    case Solrilor.Graph.Layout.DockStyle.Bottom:
                        area = new RectangleF(area.X, area.Bottom - Math.Min(sizeMm.Height, area.Height), area.Width, Math.Min(sizeMm.Height, area.Height));
                        break;
                    case Solrilor.Graph.Layout.DockStyle.Left:
                        area.Width = Math.Min(sizeMm.Width, area.Width);
                        break;
                    case Solrilor.Graph.Layout.DockStyle.Right:
                        area = new RectangleF(area.Right - Math.Min(sizeMm.Width, area.Width), area.Y, Math.Min(sizeMm.Width, area.Width), area.Height);
                        break;
                }
                info.CellBounds = area;

                if (c.IsPrinter || c.graphics == null)
                    continue;
                // The page transform of the paint (millimetres and zoom) turns the area into
                // pixels of the drawing control.
                PointF[] pts = { area.Location, new PointF(area.Right, area.Bottom) };
                GraphicsHelper.TransformPoints(c.graphics, CoordinateSpace.Device, CoordinateSpace.Page, pts);
                Rectangle pixels = Rectangle.Round(RectangleF.FromLTRB(pts[0].X, pts[0].Y, pts[1].X, pts[1].Y));
                if (control.Bounds != pixels)
                    control.Bounds = pixels;
                control.Visible = !IsInvisible();
            }
        }

        private static float GraphicsHelperMm(Graphics g, int pixels)
        {
            return pixels * 25.4f / g.DpiX;
        }

        /// <summary>
        /// Controls cannot draw on paper themselves: when printing, those with a drawing of their
        /// own (ControlInfo.ControlDrawing or .Layout) are drawn into their area.
        /// </summary>
        protected override void OnDraw(DrawingContext c)
        {
            base.OnDraw(c);
            if (!c.IsPrinter)
                return;
            foreach (KeyValuePair<Control, ControlInfo> info in _controls)
            {
                if (info.Value.ControlDrawing != null)
                    info.Value.ControlDrawing.DrawOn(new GdiDrawingContext(c.graphics), info.Value.CellBounds);
                else if (info.Value.Layout != null)
                    info.Value.Layout.DrawOn(c, info.Value.CellBounds, CoordinateSpace.Page);
            }
        }

        #endregion

        #region Hit testing

        /// <summary>
        /// Results of the elements below (topmost first), then the container's own.
        /// </summary>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            foreach (DrawingElement element in Enumerable.Reverse(_elements.ToArray()).OrderByDescending(e => e.ZOrder))
            {
                if (!element.IsDrawn || element.IsInvisible())
                    continue;
                foreach (PointTestResult result in element.PointTest(ctx))
                    yield return result;
            }
            foreach (PointTestResult result in base.PointTest(ctx))
                yield return result;
        }

        /// <summary>
        /// The element nearest to the point (within maxDistance millimetres); a double click is
        /// reported for it.
        /// </summary>
        public DrawingElement FindObjectAtPoint(PointF point, float maxDistance, MouseAction action)
        {
            PointTestContext ctx = new PointTestContext(point.X, point.Y, action);
            DrawingElement found = null;
            double best = double.MaxValue;
            foreach (PointTestResult result in PointTest(ctx))
            {
                if (result.DrawingElement != null && result.Distance <= maxDistance && result.Distance < best)
                {
                    found = result.DrawingElement;
                    best = result.Distance;
                }
            }
            if (found != null && action == MouseAction.DoubleClicked)
                found.RequestDoubleClick();
            return found;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                foreach (DrawingElement element in _elements.ToArray())
                    element.Dispose();
            base.Dispose(disposing);
        }
    }
}
