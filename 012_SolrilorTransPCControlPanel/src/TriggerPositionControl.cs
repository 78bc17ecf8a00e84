/*
 * Draws a horizontal time axis with trigger, retrigger and holdoff markers and lets the user drag
 * them. The pre-trigger plus post-trigger total maps onto the left half of the axis, from its
 * start to its midpoint. `Draw` computes each marker's pixel position and stores it in that
 * marker's draggable object. The `MouseTracker` reports drags back through handlers that turn the
 * x position into a value with `XtoValue`, update the properties and raise `ValuesDraging` or
 * `ValuesDraged`. The retrigger and holdoff markers are drawn and draggable only while their
 * nullable values are set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.Utils;

namespace Solrilor.TransPC.ControlPanel
{
    public class TriggerPositionControl : Control
    {
        /// <summary>
        /// Minimum gap, in value units, kept between the trigger and a dragged retrigger or holdoff
        /// marker.
        /// </summary>
        const double PositionAccuracy = 1.0; // for dragging

        /// <summary>
        /// Loaded once from resource bytes in the static constructor and shared by every instance.
        /// </summary>
        static Cursor cursorDragT;
        static Cursor cursorDragRT;
        static Cursor cursorDragHO;

        Bitmap ImageTrigger;
        Bitmap ImageRetrigger;
        Bitmap ImageHoldoff;

        double preTrigger;
        double postTrigger;
        /// <summary>
        /// Null means the marker is neither drawn nor registered for dragging.
        /// </summary>
        double? retrigger;
        double? holdoff;

        MouseTracker mouseTracker;
        DraggableObject dragTrigger;
        DraggableObject dragRetrigger;
        DraggableObject dragHoldoff;

        private System.ComponentModel.IContainer components;

        static TriggerPositionControl()
        {
            using (var ms = new System.IO.MemoryStream(Resource1.CursorDragT))
                cursorDragT = new Cursor(ms);
            using (var ms = new System.IO.MemoryStream(Resource1.CursorDragRT))
                cursorDragRT = new Cursor(ms);
            using (var ms = new System.IO.MemoryStream(Resource1.CursorDragHO))
                cursorDragHO = new Cursor(ms);
        }

        public TriggerPositionControl()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            // this call is required by the Windows.Forms Designer.
            InitializeComponent();

            InitImages();
            // Marker bitmaps are tinted from `ForeColor`, so they are rebuilt whenever the fore
            // colour or the system colours change.
            this.ForeColorChanged +=
                (sender, e) =>
                {
                    InitImages();
                };
            this.SystemColorsChanged +=
                (sender, e) =>
                {
                    InitImages();
                };

            dragTrigger = new DraggableObject(MouseButtons.Left, Keys.None, Keys.None);
            dragTrigger.CursorOfferDrag = cursorDragT;
            // Padding of 6 horizontally and 1000 vertically around the marker location; the
            // retrigger and holdoff markers reuse the same hit area.
            dragTrigger.HitArea = new Padding(6, 1000, 6, 1000);
            dragTrigger.DragLocationChanged += dragTrigger_DragLocationChanged;

            // The retrigger and holdoff markers differ from the trigger's setup only in the first
            // `Keys` argument, Shift instead of None.
            dragRetrigger = new DraggableObject(MouseButtons.Left, Keys.Shift, Keys.None);
            dragRetrigger.CursorOfferDrag = cursorDragRT;
            dragRetrigger.HitArea = dragTrigger.HitArea;
            dragRetrigger.DragLocationChanged += dragRetrigger_DragLocationChanged;

            dragHoldoff = new DraggableObject(MouseButtons.Left, Keys.Shift, Keys.None);
            dragHoldoff.CursorOfferDrag = cursorDragHO;
            dragHoldoff.HitArea = dragTrigger.HitArea;
            dragHoldoff.DragLocationChanged += dragHoldoff_DragLocationChanged;

            mouseTracker = new MouseTracker(this);
            // Only the trigger is registered at construction; the retrigger and holdoff are added
            // or removed by their property setters.
            mouseTracker.AddDraggableObject(dragTrigger);
        }

        public double PreTrigger
        {
            get
            {
                return preTrigger;
            }
            set
            {
                preTrigger = value;
                Invalidate();
            }
        }

        public double PostTrigger
        {
            get
            {
                return postTrigger;
            }
            set
            {
                postTrigger = value;
                Invalidate();
            }
        }

        public double? Retrigger
        {
            get
            {
                return retrigger;
            }
            set
            {
                retrigger = value;
                // A non-null value registers the marker for dragging and null unregisters it, so
                // the drag handlers only run while a value exists.
                if (retrigger != null)
                    mouseTracker.AddDraggableObject(dragRetrigger);
                else
                    mouseTracker.RemoveDraggableObject(dragRetrigger);
                Invalidate();
            }
        }

        public double? Holdoff
        {
            get
            {
                return holdoff;
            }
            set
            {
                holdoff = value;
                if (holdoff != null)
                    mouseTracker.AddDraggableObject(dragHoldoff);
                else
                    mouseTracker.RemoveDraggableObject(dragHoldoff);
                Invalidate();
            }
        }

        /// <summary>
        /// Event that is raised when a dragging event has occured
        /// </summary>
        public event EventHandler ValuesDraging;
        /// <summary>
        /// Event that is raised when a new value has been dragged
        /// </summary>
        public event EventHandler ValuesDraged;

        /// <summary>
        /// Raises the corresponding drag events
        /// </summary>
        /// <param name="e"></param>
        void RaiseDragEvents(DraggableObjectDragedEventArgs e)
        {
            // A drag in progress raises `ValuesDraging`; a drop or an exit raises `ValuesDraged`;
            // any other drag type raises nothing.
            switch (e.DragType)
            {
            case DraggableObjectDragType.Drag:
                if (ValuesDraging != null)
                    ValuesDraging(this, EventArgs.Empty);
                break;
            case DraggableObjectDragType.Dropped:
            case DraggableObjectDragType.Exit:
                if (ValuesDraged != null)
                    ValuesDraged(this, EventArgs.Empty);
                break;
            }
        }

        void dragTrigger_DragLocationChanged(object sender, DraggableObjectDragedEventArgs e)
        {
            // The total stays fixed: pre-trigger comes from x, clamped to 0..total, and
            // post-trigger gets the rest. With width 211, x=55 gives 100·50/100 = 50, so 50/50 for
            // a total of 100. Only `PostTrigger` goes through its setter, which does the repaint.
            double totalT = preTrigger + postTrigger;
            this.preTrigger = XtoValue(dragTrigger.DragLocation.X, 0.0, totalT);
            this.PostTrigger = totalT - preTrigger;
            RaiseDragEvents(e);
        }
        void dragRetrigger_DragLocationChanged(object sender, DraggableObjectDragedEventArgs e)
        {
            // Subtracting 1 undoes the +1 offset that `Draw` applies when placing the marker. The
            // value is clamped between pre+1 and the total, then made relative to the trigger, so
            // the retrigger ranges from 1 up to the post-trigger time.
            this.Retrigger = XtoValue(dragRetrigger.DragLocation.X - 1, preTrigger + PositionAccuracy, preTrigger + postTrigger) - preTrigger;
            RaiseDragEvents(e);
        }
        void dragHoldoff_DragLocationChanged(object sender, DraggableObjectDragedEventArgs e)
        {
            // With an upper bound of 2·pre+post, the holdoff measured from the trigger can reach
            // the whole total, which moves the marker into the right half of the axis.
            this.Holdoff = XtoValue(dragHoldoff.DragLocation.X - 1, preTrigger + PositionAccuracy, 2 * preTrigger + postTrigger) - preTrigger;
            RaiseDragEvents(e);
        }

        void InitImages()
        {
            var manTrigger = new MakeTransparentWithForegroundManipulator(ForeColor, Color.Black);
            ImageTrigger = ManipulatedBitmapCache.GetBitmap(Solrilor.TransPC.ControlPanel.Resource1.PositionMarkTrigger, manTrigger);
            ImageRetrigger = ManipulatedBitmapCache.GetBitmap(Solrilor.TransPC.ControlPanel.Resource1.PositionMarkRetrigger, manTrigger);
            ImageHoldoff = ManipulatedBitmapCache.GetBitmap(Solrilor.TransPC.ControlPanel.Resource1.PositionMarkHoldoff, manTrigger);
            this.Invalidate();
        }

        /// <summary>
        /// Maps axS to 0 and the axis midpoint to the total, so positions right of the midpoint
        /// give values above the total. With a total of zero or less it returns 0 and skips the
        /// clamp.
        /// </summary>
        double XtoValue(int x, double min, double max)
        {
            const int da = 5;
            int axS = da;
            int axE = ClientSize.Width - 1 - da;
            int axH = (axS + axE) / 2;
            double totalT = preTrigger + postTrigger;
            if (totalT <= 0)
                return 0.0;
            double v = totalT * (x - axS) / (axH - axS);
            if (v > max)
                v = max;
            if (v < min)
                v = min;
            return v;
        }

        void Draw(Graphics g)
        {
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;

            const int da = 5;
            int axS = da;
            int axE = ClientSize.Width - 1 - da;
            int axH = (axS + axE) / 2;

            int axVS = 0;
            int axVE = ClientSize.Height - 1;
            int axVH = (axVS + axVE) / 2;

            Pen axPen = SystemPens.ControlText;

            // The line spans the full axis at mid-height, while the rectangle covers only its left
            // half, the pre-plus-post span.
            g.DrawLine(axPen, axS, axVH, axE, axVH);

            g.DrawRectangle(axPen, new Rectangle(axS, axVS, axH - axS, axVE - axVS));
            
            double totalT = preTrigger + postTrigger;
            if (totalT <= 0)
                return;

            // For example, width 211 gives axS 5 and axH 105; with pre 50 of total 100 the trigger
            // sits at 5 + 100·50/100 = 55.
            int t = axS + (int)((axH - axS) * preTrigger / totalT);
            dragTrigger.Location = new Point(t, axVH);

            // -1000 marks a marker that is not drawn, which the `rt >= 0` and `ho >= 0` checks
            // below test for.
            int rt = -1000;
            if (retrigger != null)
            {
                rt = axS + (int)((axH - axS) * (preTrigger + retrigger.Value) / totalT);
                dragRetrigger.Location = new Point(rt + 1, axVH);
            }

            int ho = -1000;
            if (holdoff != null)
            {
                // A holdoff up to the total maps with the same scale, reaching at most about axE;
                // a larger holdoff is pinned to the axis end.
                if (Holdoff.Value <= totalT)
                    ho = axS + (int)((axH - axS) * (preTrigger + holdoff.Value) / totalT);
                else
                    ho = axE;
                dragHoldoff.Location = new Point(ho + 1, axVH);
            }

            // Each marker image is centred on its x position and drawn one pixel below the top.
            g.DrawImage(ImageTrigger, t - ImageTrigger.Width / 2, axVS + 1, ImageTrigger.Width, ImageTrigger.Height);
            if (rt >= 0)
                g.DrawImage(ImageRetrigger, rt - ImageRetrigger.Width / 2, axVS + 1, ImageRetrigger.Width, ImageRetrigger.Height);
            if (ho >= 0)
                g.DrawImage(ImageHoldoff, ho - ImageHoldoff.Width / 2, axVS + 1, ImageHoldoff.Width, ImageHoldoff.Height);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            Draw(pe.Graphics);
            base.OnPaint(pe);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
    }
}
