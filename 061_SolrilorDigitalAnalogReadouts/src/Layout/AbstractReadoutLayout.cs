/*
 * Hosts readouts in a layout container, gives each new readout the shared display and waveform,
 * and recalculates all readouts on a repeating timer. AddReadout sets a readout's display,
 * waveform and fill docking, appends it to the readout list, places it through the overridable
 * AddToContainer and then raises ReadoutAdded. The timer runs while the layout is visible. Each
 * tick stops the timer, runs every readout's channel calculation on the drawing control's thread
 * when one is attached, and then restarts the timer. A right press returns true in MouseDown, and
 * the release opens readoutMenuStrip in MouseUp.
 */
namespace Solrilor.DigitalAnalogReadouts.Layout
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing;
    using Solrilor.Graph.Drawing;
    using Solrilor.Graph.Layout;
    using Solrilor.Plots;
    using Solrilor.Utils;
    using Solrilor.Utils.Collections;
    using Solrilor.Utils.Extensions;
    using Solrilor.TransPC.Devices;
    using Solrilor.ScalarTables;
    using Solrilor.ScalarTables.Common;
    using Solrilor.Graph;
    using System.Timers;


   /// <summary>
   /// Subclasses choose the container type, fill the context menu and define the description format
   /// through GetDescription and SetDescription.
   /// </summary>
   public  abstract class AbstractReadoutLayout : PanelDrawing
    {

        /// <summary>
        /// This class leaves it unassigned and only shows it in MouseUp; both layouts shown here
        /// create and fill it in their constructors.
        /// </summary>
        protected ContextMenuStrip readoutMenuStrip;
        
        private IExternDisplayElements _externElements;
        private System.Timers.Timer _timer = new System.Timers.Timer();

        private WaveformDisplay _GlobalDisplay;
        private TpcWaveformBase _GlobalWaveform;
        private DrawingElementContainer _container;
        /// <summary>
        /// Subclasses turn their content into an object and rebuild their content from one; the
        /// flow layout throws NotSupportedException for both.
        /// </summary>
        public abstract object GetDescription();
        public abstract void SetDescription(object desc);


        


        public IExternDisplayElements ExternElements
        {
            get { return _externElements; }
        }

        public System.Timers.Timer Timer
        {
            get { return _timer; }
        }

        /// <summary>
        /// Copied onto a readout only inside AddReadout, so setting it later does not change
        /// readouts that were already added.
        /// </summary>
        public WaveformDisplay GlobalDisplay
        {
            get { return _GlobalDisplay; }
            set { _GlobalDisplay = value; }
        }

        public TpcWaveformBase GlobalWaveform
        {
            get { return _GlobalWaveform; }
            set { _GlobalWaveform = value; }
        }

        /// <summary>
        /// Assigned once by the constructor; subclasses cast it back to the container type they
        /// passed to the base constructor.
        /// </summary>
        public DrawingElementContainer LayoutContainer
        {
            get { return _container; }
            private set { _container = value; }
        }

        /// <summary>
        /// The sender passed to handlers is the new readout, not the layout.
        /// </summary>
        public event EventHandler ReadoutAdded;
        private void RaiseReadoutAddedEvent(AbstractReadout readout)
        {
            // The null check covers the case where nobody has subscribed.
            if (ReadoutAdded != null)
            {
                ReadoutAdded(readout, EventArgs.Empty);
            }
        }

       

        public AbstractReadoutLayout(DrawingElementContainer container, IExternDisplayElements externElements)
        {
            LayoutContainer = container;
           
            // The container fills the whole panel before it is added as its only child.
            container.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
            Add(container);
            _externElements = externElements;
            _timer.Elapsed += timer_Tick;
            // Recalculation period of 350 ms. System.Timers.Timer raises Elapsed on a thread-pool
            // thread; timer_Tick hands the recalculation to the UI thread.
            _timer.Interval = 350;
            // Ticking starts right at construction; after that, the VisibilityChanged handler
            // stops and restarts the timer.
            _timer.Start();
          

            this.VisibilityChanged += ReadoutGridLayout_VisibilityChanged;
              
        }




        protected override void Dispose(bool disposing)
        {
            

            // Detaches the tick and visibility handlers before base disposal.
            _timer.Elapsed -= timer_Tick;
            VisibilityChanged -= ReadoutGridLayout_VisibilityChanged;
            base.Dispose(disposing);
        }
      

        /// <summary>
        /// When a removed element is a readout, it is also dropped from the readout list, so
        /// CalculateReadouts stops calling it; List.Remove returns false without throwing if the
        /// readout is not in the list.
        /// </summary>
        protected override void ElementRemoved(DrawingElement drawingElement)
        {
            if (drawingElement is AbstractReadout)
            {
                AbstractReadout.Remove((AbstractReadout)drawingElement);
            }

            base.ElementRemoved(drawingElement);

        }

        private void ReadoutGridLayout_VisibilityChanged(object sender, EventArgs e)
        {

            if (Visible)
            {
                Timer.Start();
            }

            else Timer.Stop();
        }


        /// <summary>
        /// Readouts in the order they were added; CalculateReadouts calls them in this order.
        /// </summary>
        private List<AbstractReadout> _AbstractReadout = new List<AbstractReadout>();
        public List<AbstractReadout> AbstractReadout
        {
            get { return _AbstractReadout; }
        }


        public AbstractReadout AddReadout(AbstractReadout readout)
        {
            readout.Display = GlobalDisplay;
            readout.Waveform = GlobalWaveform;
           
            readout.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
            
            // The list entry is made before placement, and the grid override of AddToContainer
            // relies on the row and column fields that were set before this call.
            _AbstractReadout.Add(readout);
             AddToContainer(readout);
            
            // Raised only after the readout is in both the list and the container.
            RaiseReadoutAddedEvent(readout);
          
            return readout;
        }

        /// <summary>
        /// The base version appends to the container; the grid layout overrides it to place the
        /// readout in a chosen cell.
        /// </summary>
        public virtual void AddToContainer(AbstractReadout readout)
        {
            _container.Add(readout);
           
        }

        private void timer_Tick(object sender, ElapsedEventArgs e)
        {
            // Elapsed fires on thread-pool threads, so stopping here keeps a slow calculation from
            // overlapping the next tick; restarting afterwards means the 350 ms interval counts
            // from the end of each run.
            _timer.Stop();
            // The readouts change drawing elements, so they are recalculated on the thread of the
            // control that shows them.
            Control control = DrawingSurface != null ? DrawingSurface.DrawingControl : null;
            // Invoke blocks until CalculateReadouts finishes on the control's thread; with no
            // surface or control, the calculation runs on the timer thread.
            if (control != null && control.InvokeRequired)
                control.Invoke(new MethodInvoker(CalculateReadouts));
            else
                CalculateReadouts();
            _timer.Start();
        }

        private void CalculateReadouts()
        {
            foreach (var item in AbstractReadout)
            {
                item.ChannelCalculation.CallFunction();
            }
        }

        public override bool MouseDown(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            // Right presses return true without calling the base handler; the menu opens on
            // release instead.
            if (e.Button == MouseButtons.Right)
            {
                return true;
            }
            return base.MouseDown(e, mousePosMm, IsSender, mouseState);
        }

       

        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // ContextMenuStrip.Show(Point) takes screen coordinates, so the mouse position is
                // converted from the drawing control's client coordinates.
                Point drawingPoint = DrawingSurface.DrawingControl.PointToScreen(new Point(e.X, e.Y));
                readoutMenuStrip.Show(drawingPoint);
            }

            // The base handler also runs for right-button releases, after the menu is shown.
            base.MouseUp(e, mousePosMm, IsSender, mouseState);
        }


        
    }

}
