/*
 * Shows and edits a trigger delay as a draggable box on a horizontal line. The delay, in percent,
 * is read from and written to the timebase settings of the first board in cluster 1, and reloaded
 * when the system configuration changes. CalculateGeometry turns the panel size, the mode and the
 * current delay into the pixel positions used by both painting and the drag handle, and
 * SetTriggerValue moves the handle and repaints after each change. In ECR mode with retrigger, two
 * boxes with three ticks are drawn instead of one box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Solrilor.Controls;
using Solrilor.TransPC;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.Scope
{
    public partial class DraggableTrigger : UserControl
    {
        MouseTracker mouseTracker;
        DraggableObject dragObject;
        /// <summary>
        /// Delay in percent of the box width; negative values move the box left of the trigger
        /// tick.
        /// </summary>
        double triggerDelay;
        bool ecrMode;
        bool retrigger;
        /// <summary>
        /// Derived from timeBaseMode in ReloadValues. scopeMode selects the Scope delay property,
        /// and every other mode uses the Blk one.
        /// </summary>
        bool scopeMode;
        TimeBaseMode timeBaseMode;

        public DraggableTrigger()
        {
            InitializeComponent();

            DoubleBuffered = true;
            TransPCSystem system = TpcSystemHolder.TheTpcSystem;
            if (system != null)
            {
                system.ConfigurationChanged += new EventHandler<ConfigurationChangedEventArgs>(system_ConfigurationChanged);
            }
            mouseTracker = new MouseTracker(panel1);

            dragObject = new DraggableObject(MouseButtons.Left, Keys.None, Keys.None);
            dragObject.HitArea = new Padding(10000);
            dragObject.CursorOfferDrag = Cursors.SizeWE;
            dragObject.DragLocationChanged += new EventHandler<DraggableObjectDragedEventArgs>(dragObject_DragLocationChanged);
            mouseTracker.AddDraggableObject(dragObject);
            ReloadValues();
        }

        void system_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            ReloadValues();
        }

        void dragObject_DragLocationChanged(object sender, DraggableObjectDragedEventArgs e)
        {
            Geometry g;
            g = CalculateGeometry(panel1.Bounds);
            double td;
            // Pointer x as percent of box width measured from xa. The multiply and divide are
            // integer math, and the result then snaps to a multiple of 5 and is clamped. With xa
            // 56, boxWidth 54 and x 80, 2400 / 54 gives 44, which rounds to 45.
            td = 100 * (e.Location.X - g.xa) / g.boxWidth;
            td = Math.Round(td / 5) * 5;
            if (td > g.trigDelMax)
                td = g.trigDelMax;
            if (td < g.trigDelMin)
                td = g.trigDelMin;

            // The handle and drawing follow the drag at once, whether or not the settings accept
            // the value.
            triggerDelay = td;
            SetTriggerValue();

            // Every drag update except the final OnEnd one writes the delay to the settings.
            if (e.DragType != DraggableObjectDragType.OnEnd)
                BasicSetTriggerDelay(td);
        }

        void panel1_Paint(object sender, PaintEventArgs e)
        {
            DrawGraphics(e.Graphics, panel1.Bounds);
        }

        /// <summary>
        /// After a write, the property is read back so the shown delay is whatever the settings
        /// hold. With no settings, or in a non-scope ECR mode, nothing is written and the dragged
        /// value stays shown; a TransPCException leaves it the same way.
        /// </summary>
        private void BasicSetTriggerDelay(double value)
        {
            TimeBaseSettings tbSettings = GetTbSettings();
            if (tbSettings != null)
            {
                try
                {
                    if (scopeMode)
                    {
                        tbSettings.ScopeTriggerDelay = value;
                        triggerDelay = tbSettings.ScopeTriggerDelay;
                    }
                    else
                    {
                        if (ecrMode)
                            return;
                        else
                        {
                            tbSettings.BlkTriggerDelay = value;
                            triggerDelay = tbSettings.BlkTriggerDelay;
                        }
                    }
                    SetTriggerValue();
                }
                catch (TransPCException) { }

            }
        }

        private void ReloadValues()
        {
            try
            {
                TimeBaseSettings tbSettings = GetTbSettings();
                // The mode is read first because scopeMode, ecrMode and the choice of delay
                // property all depend on it. With no settings the null access throws and is
                // caught, and the previous values stay.
                timeBaseMode = tbSettings.TimeBaseMode;
                retrigger = tbSettings.EcrEnableRetrigger;
                scopeMode = timeBaseMode == TimeBaseMode.Scope;
                ecrMode = IsECRMode(timeBaseMode);
                triggerDelay = scopeMode ? tbSettings.ScopeTriggerDelay : tbSettings.BlkTriggerDelay;
                SetTriggerValue();
            }
            catch (Exception) { } // do nothing if something went really wrong 
        }

        public static bool IsECRMode(TimeBaseMode timeBaseMode)
        {
            switch (timeBaseMode)
            {
                case TimeBaseMode.AutoECR:
                case TimeBaseMode.NormalECR:
                case TimeBaseMode.SoftECR:
                case TimeBaseMode.SingleShotECR:
                    return true;
                default:
                    return false;
            }
        }

        private void SetTriggerValue()
        {
            TimeBaseSettings tbSettings = GetTbSettings();
            try
            {
                Geometry g = CalculateGeometry(panel1.Bounds);
                dragObject.Location = new Point(g.xPre, g.yCenter);
                panel1.Invalidate();
            }
            catch (Exception) { }
        }

        protected TimeBaseSettings GetTbSettings()
        {
            // return null if there is no TimeBaseSettings
            TimeBaseSettings tbSettings = null;
            TransPCSystem system = TpcSystemHolder.TheTpcSystem;
            if (system != null)
            {
                var boards = system.GetBoardsWithClusterNr(1); // the first cluster; 0 holds the boards left out of the measurement
                if (boards.Count > 0)
                    tbSettings = boards[0].TimeBaseSettings;
            }
            return tbSettings;
        }

        struct Geometry
        {
            public int yCenter;
            public int yBoxTop;
            public int yBoxBottom;
            public double trigDelMin;
            public double trigDelMax;
            public int tickCenter;
            public int xa;
            public int xb;
            public int wShift;
            public int boxWidth;
            public int xPre;
            public int xPost;
        }

        /// <summary>
        /// Worked for a 223 by 57 panel outside ECR mode: width 219, height 53, yCenter 26, box
        /// from y 0 to 52, total 4, tickCenter 2 + 54 = 56, boxWidth 54. A delay of 0 spans x 56 to
        /// 110, -100 spans 2 to 56, and 200 spans 164 to 218.
        /// </summary>
        private Geometry CalculateGeometry(Rectangle rect)
        {
            Geometry g = new Geometry();

            var width = rect.Width - 4;
            var height = rect.Height - 4;

            g.yCenter = height / 2;
            g.yBoxTop = g.yCenter - height / 2;
            g.yBoxBottom = g.yCenter + height / 2;
            if (ecrMode)
            {
                g.trigDelMin = -100;
                g.trigDelMax = 0;
            }
            else
            {
                g.trigDelMin = -100;
                g.trigDelMax = 200;
            }
            // total is the delay span plus one 100 percent box, in box widths: in ECR mode (0 +
            // 100 + 100) / 100 = 2.
            double total = (g.trigDelMax - g.trigDelMin + 100) / 100;
            g.tickCenter = 2 + (int)(width / total);
            // With retrigger the ticks sit 15 pixels to each side of the centre, and the 30 pixels
            // between them are taken out of the width the boxes share.
            if (ecrMode && retrigger)
            {
                g.xa = g.tickCenter - 15;
                g.xb = g.tickCenter + 15;
            }
            else
            {
                g.xa = g.xb = g.tickCenter;
            }
            g.wShift = width - (g.xb - g.xa);
            g.boxWidth = (int)(g.wShift / total);
            int shift = (int)(triggerDelay / 100.0 * g.boxWidth);
            g.xPre = g.xa + shift;
            // In the retrigger case xPost is measured from xb, so the xa to xb gap lies between
            // the pre and post boxes.
            g.xPost = g.xb + shift + g.boxWidth;

            return g;
        }

        static void DrawTriggerTick(Graphics graphics, Point pos)
        {
            graphics.FillRectangle(Brushes.White, pos.X - 1, pos.Y - 4, 3, 9);
        }

        void DrawGraphics(Graphics graphics, Rectangle rect)
        {
            Geometry g = CalculateGeometry(rect);

            Pen pen = Pens.White;
            graphics.DrawLine(pen, 0, g.yCenter, rect.Width - 1, g.yCenter);
            // Equal xa and xb mean no retrigger gap: one tick and one closed box from xPre to
            // xPost.
            if (g.xa == g.xb)
            {
                DrawTriggerTick(graphics, new Point(g.tickCenter, g.yCenter));
                graphics.DrawLines(pen, new Point[] { 
                        new Point(g.xPre, g.yBoxBottom), 
                        new Point(g.xPost, g.yBoxBottom), 
                        new Point(g.xPost, g.yBoxTop), 
                        new Point(g.xPre, g.yBoxTop),
                        new Point(g.xPre, g.yBoxBottom),
                });
            }
            else
            {
                // Ticks at both ends of the gap, plus one 61.8 percent of the way from xa to xb.
                DrawTriggerTick(graphics, new Point(g.xa, g.yCenter));
                DrawTriggerTick(graphics, new Point(g.xa + (int)((g.xb - g.xa) * 0.618), g.yCenter));
                DrawTriggerTick(graphics, new Point(g.xb, g.yCenter));

                // Each box is left open on its gap side, and dotted lines (1 pixel on, 2 off) join
                // their tops and bottoms across the gap.
                graphics.DrawLines(pen, new Point[] { 
                        new Point(g.xa, g.yBoxBottom), 
                        new Point(g.xPre, g.yBoxBottom), 
                        new Point(g.xPre, g.yBoxTop), 
                        new Point(g.xa, g.yBoxTop),
                });
                graphics.DrawLines(pen, new Point[] { 
                        new Point(g.xb, g.yBoxBottom), 
                        new Point(g.xPost, g.yBoxBottom), 
                        new Point(g.xPost, g.yBoxTop), 
                        new Point(g.xb, g.yBoxTop),
                });
                Pen pen2 = new Pen(Color.White);
                pen2.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
                pen2.DashPattern = new float[] { 1F, 2F };
                graphics.DrawLine(pen2, g.xa, g.yBoxTop, g.xb, g.yBoxTop);
                graphics.DrawLine(pen2, g.xa, g.yBoxBottom, g.xb, g.yBoxBottom);
            }
        }
    }
}
