/*
 * A WinForms picture-box control that hosts the readout drawing. It sets the drawing's background
 * to black, binds the drawing to itself, and places a 2-by-2 ReadoutGridLayout with visible grid
 * lines inside a top-docked scalable panel. Drawing-element changes reach the
 * ReadoutDrawingController, which sets UpdateNeeded. On Application.Idle, the control repaints
 * once if the flag is set and then clears it, so several changes between idle periods lead to one
 * refresh.
 */
namespace Solrilor.DigitalAnalogReadouts
{
    using System;
    using System.Windows.Forms;
    using Solrilor.Graph.Drawing;
    using Solrilor.Graph.MainDrawings;
    using Solrilor.Graph.Layout;
    using System.Timers;
    using Solrilor.Plots;
    using Solrilor.DigitalAnalogReadouts.Layout;
    using Solrilor.Controls;

    public class ReadoutDrawing: PictureBoxWithInput,IUpdateNeeded
    {
        private ReadoutGridLayout _grid;
        private Solrilor.Graph.MainDrawings.Drawing _drawing;
        private ReadoutDrawingController _controller;
        private IExternDisplayElements _ExternElements;


        public Solrilor.Graph.MainDrawings.Drawing Drawing
        {
            get { return _drawing; }
            set { _drawing = value; }
        }

       
        public IExternDisplayElements ExternElements
        {
            get { return _ExternElements; }
        }


       
        public ReadoutDrawing(Solrilor.Graph.MainDrawings.Drawing drawing, IExternDisplayElements externElements)
            : base()
        {
            AllowDrop = true;
            _ExternElements = externElements;
            Drawing = drawing;
            Drawing.BackgroundColor = System.Drawing.Color.Black;
            Drawing.DrawingControl = this;
            // The control is passed twice: once as the WinForms control and once as the
            // IUpdateNeeded target that the controller flags.
            _controller = new ReadoutDrawingController(this, drawing, this);
            _controller.Name = "ReadoutDrawingController";
            PanelDrawing panelDrawing = new PanelDrawing();
            panelDrawing.EnableScalableLayout = true;
            panelDrawing.DockStyle = Solrilor.Graph.Layout.DockStyle.Top;

            // Starts with 2 rows and 2 columns; SetDescription on the grid can resize it later.
            _grid = new ReadoutGridLayout(2, 2, externElements);
            _grid.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
            _grid.GridLayout.ShowGrid = true;


            panelDrawing.Add(_grid);
            drawing.Add(panelDrawing);
            // Subscribes to the static Application.Idle event until the control is disposed.
            Application.Idle += new EventHandler(Application_Idle);
            _controller.PopupMenuRequested += new EventHandler<DrawingElementEventArgs>(_controller_PopupMenuRequested);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing the handler from the static event releases the reference that
                // Application.Idle held to this control.
                Application.Idle -= Application_Idle;
                _controller.Dispose();
            }

            base.Dispose(disposing);
        }

        void _controller_PopupMenuRequested(object sender, DrawingElementEventArgs e)
        {

          
        }

      

        /// <summary>
        /// Runs when the message loop goes idle; the flag is cleared only after Refresh has
        /// repainted.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            if (UpdateNeeded)
            {
                Refresh();
                UpdateNeeded = false;
            }
        }

        private bool _updateNeeded;
        #region IUpdateNeeded Members

        public bool UpdateNeeded
        {
            get
            {
                return _updateNeeded;
            }
            set
            {
                _updateNeeded = value;
            }
        }

        #endregion
    }


}
