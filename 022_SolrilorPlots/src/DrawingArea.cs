/*
 * Hosts a Drawing in a docked picture box and repaints it from the application idle loop. The
 * constructor builds an IdleRepaintController for this control and the drawing, links both back to
 * each other, and subscribes to Application.Idle. Setting UpdateNeeded then asks for one Refresh
 * on the next idle pass. ToolContainerDrawing and GridLay attach their drawings into the tree, and
 * Dispose unhooks the idle handler and disposes the controller together with its displays.
 */
using System;
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.Graph.MainDrawings;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Layout;

namespace Solrilor.Plots
{
    public class DrawingArea : PictureBoxWithInput, IUpdateNeeded
    {
        private IdleRepaintController _controller;
        private Drawing _drawing;
        private ToolContainerDrawing _toolContainerDrawing;
        private GridLayoutDrawing _gridLay;
        private bool _updateNeeded;

        public DrawingArea(Drawing drawing)
        {
            Dock = System.Windows.Forms.DockStyle.Fill;

            Controller = new IdleRepaintController(this, drawing, null, this);
            Controller.Name = "DrawingArea";
            Drawing = drawing;
            Drawing.DrawingControl = this;

            Drawing.Controller = Controller;
            Application.Idle += new EventHandler(Application_Idle);
        }

        #region properties

        public IdleRepaintController Controller
        {
            get { return _controller; }
            set { _controller = value; }
        }

        public Drawing Drawing
        {
            get { return _drawing; }
            set { _drawing = value; }
        }

        public ToolContainerDrawing ToolContainerDrawing
        {
            get { return _toolContainerDrawing; }
            set 
            {
                _toolContainerDrawing = value;
                // Without a Drawing, the container is only stored and not added.
                if (Drawing != null)
                {
                    Drawing.Add(_toolContainerDrawing);
                    Drawing.NeedsRedraw();
                }
            }
        }

        /// <summary>
        /// The grid is added only when a tool container is already set, so assign
        /// ToolContainerDrawing first; otherwise the grid is stored but not shown.
        /// </summary>
        public GridLayoutDrawing GridLay
        {
            get { return _gridLay; }
            set 
            { 
                _gridLay = value;

                if (ToolContainerDrawing != null)
                {
                    _gridLay.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
                    ToolContainerDrawing.Panel.Add(_gridLay);
                    ToolContainerDrawing.NeedsRedraw();
                }
            }
        }

        public bool UpdateNeeded
        {
            get { return _updateNeeded; }
            set { _updateNeeded = value; }
        }

        /// <summary>
        /// Several update requests between idle passes collapse into one Refresh, and the flag is
        /// cleared after the repaint.
        /// </summary>
        void Application_Idle(object sender, EventArgs e)
        {
            if (UpdateNeeded)
            {
                Refresh();
                UpdateNeeded = false;
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Application.Idle is a static event, so the handler must be removed or the event
                // keeps this control reachable after disposal.
                Application.Idle -= new EventHandler(Application_Idle);

                if (_controller != null)
                {
                    // The displays are disposed before their controller.
                    foreach (WaveformDisplay display in _controller.Displays)
                    {
                        display.Dispose();
                    }
                    _controller.Dispose();
                }
            }

            base.Dispose(disposing);
        }
    }
}
