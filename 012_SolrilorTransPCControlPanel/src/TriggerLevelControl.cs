/*
 * A picture control that draws horizontal comparator level lines over a bitmap. The bitmap is
 * recolored to the foreground colour through a cache and rebuilt whenever ForeColor or the system
 * colours change. Setting Mode, LevelA or LevelB stores the value and invalidates the control.
 * OnPaint then maps each level, a fraction of the height with 0 at the bottom, to a y position and
 * draws solid or dashed lines chosen by the mode. While AutoSize is on and an image exists,
 * bounds, minimum size and maximum size are all forced to the bitmap's size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TransPC.ControlPanel
{
    public partial class TriggerLevelControl : UserControl
    {
        private ComparatorMode mode;
        /// <summary>
        /// Null means not set, and OnPaint draws no lines unless both levels have a value.
        /// </summary>
        private double? levelA;
        private double? levelB;

        public TriggerLevelControl()
        {
            InitializeComponent();
            SetBackgroundImage();
            // The bitmap is rebuilt on these events so its colouring keeps matching ForeColor.
            ForeColorChanged += delegate(object sender, EventArgs e) { SetBackgroundImage(); };
            SystemColorsChanged += delegate(object sender, EventArgs e) { SetBackgroundImage(); };
        }

        private void SetBackgroundImage()
        {
            // The manipulator is built from the current ForeColor, and the cache is asked for the
            // TrigLevels resource processed by it.
            IBitmapManipulator manipulator = new MakeTransparentWithForegroundManipulator(ForeColor);
            BackgroundImage = ManipulatedBitmapCache.GetBitmap(Resource1.TrigLevels, manipulator);
        }

        public ComparatorMode Mode
        {
            get { return mode; }
            set
            {
                mode = value;
                // Invalidate only queues a repaint, and the lines are redrawn in OnPaint from the
                // stored values.
                Invalidate();
            }
        }

        public double? LevelA
        {
            get { return levelA; }
            set
            {
                levelA = value;
                Invalidate();
            }
        }

        public double? LevelB
        {
            get { return levelB; }
            set
            {
                levelB = value;
                Invalidate();
            }
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // With AutoSize on, any requested width and height is replaced by the bitmap's size,
            // so layout code cannot resize the control.
            if (AutoSize && BackgroundImage != null)
            {
                width = BackgroundImage.Width;
                height = BackgroundImage.Height;
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        public override bool AutoSize
        {
            get { return base.AutoSize; }
            set
            {
                base.AutoSize = value;
                // Turning AutoSize on pins both size limits to the bitmap. Turning it off leaves
                // the earlier limits in place until they are set again.
                if (base.AutoSize
                     && BackgroundImage != null)
                {
                    MinimumSize = new Size(BackgroundImage.Width, BackgroundImage.Height);
                    MaximumSize = new Size(BackgroundImage.Width, BackgroundImage.Height);
                }
            }
        }

        public override Size MinimumSize
        {
            get { return base.MinimumSize; }
            set
            {
                // While AutoSize applies, the given value is ignored and the bitmap size is stored
                // instead. MaximumSize below follows the same rule.
                if (AutoSize && BackgroundImage != null)
                    base.MinimumSize = new Size(BackgroundImage.Width, BackgroundImage.Height);
                else
                    base.MinimumSize = value;
            }
        }

        public override Size MaximumSize
        {
            get { return base.MaximumSize; }
            set
            {
                if (AutoSize && BackgroundImage != null)
                    base.MaximumSize = new Size(BackgroundImage.Width, BackgroundImage.Height);
                else
                    base.MaximumSize = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!levelA.HasValue || !levelB.HasValue)
                return;
            // pos1 belongs to the higher level and so has the smaller y, pos2 belongs to the lower
            // level, and pos3 to their midpoint.
            float pos1 = LevelToPos(Math.Max(levelA.Value, levelB.Value));
            float pos2 = LevelToPos(Math.Min(levelA.Value, levelB.Value));
            float pos3 = LevelToPos((levelA.Value + levelB.Value) / 2);
            using (Pen pen = new Pen(ForeColor))
            using (Pen gripesPen = new Pen(ForeColor))
            {
                gripesPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                // Each mode picks which positions get the solid pen and which get the dashed one,
                // and a mode not listed here draws no lines.
                switch (mode)
                {
                    case ComparatorMode.LevelUp:
                        e.Graphics.DrawLine(pen, 0, pos1, Width, pos1);
                        e.Graphics.DrawLine(gripesPen, 0, pos2, Width, pos2);
                        break;
                    case ComparatorMode.LevelDown:
                        e.Graphics.DrawLine(gripesPen, 0, pos1, Width, pos1);
                        e.Graphics.DrawLine(pen, 0, pos2, Width, pos2);
                        break;
                    // LevelBoth draws both levels dashed and their midpoint solid.
                    case ComparatorMode.LevelBoth:
                        e.Graphics.DrawLine(gripesPen, 0, pos1, Width, pos1);
                        e.Graphics.DrawLine(gripesPen, 0, pos2, Width, pos2);
                        e.Graphics.DrawLine(pen, 0, pos3, Width, pos3);
                        break;
                    // Both window modes draw the two levels solid, with no midpoint line.
                    case ComparatorMode.Open_amp__window_Up:
                    case ComparatorMode.Open_amp__window_Down:
                        e.Graphics.DrawLine(pen, 0, pos1, Width, pos1);
                        e.Graphics.DrawLine(pen, 0, pos2, Width, pos2);
                        break;
                }
            }
        }

        private float LevelToPos(double level)
        {
            // Level 0 maps to the bottom edge and 1 to the top. With Height 87, level 0.25 gives
            // 87 - 21.75 = 65.25.
            float result = (float) (Height - level*Height);
            // Positions outside rows 0 to Height - 1 are pushed one pixel past the edge, -1 above
            // and Height below, so such a line falls outside the client area. Level 0 itself gives
            // 87 > 86 and so becomes Height.
            if (result < 0)
                result = -1;
            if (result > Height - 1)
                result = Height;
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the designer's components container, if one was created, before the base
            // control is disposed.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

      
    }
}
