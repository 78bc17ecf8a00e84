/*
 * Draws a round dial gauge for an AnalogReadout: a white circle, a center dot, tick marks labelled
 * with their values, and a red needle for the current value. Values map linearly onto a 270-degree
 * sweep. The sweep starts at 225 degrees (lower left) and runs clockwise to -45 degrees (lower
 * right), with angles counted counter-clockwise and y flipped for screen space. OnPrepareDrawing
 * fills the shared mark list from the current bounds, and OnDraw paints that list, so tick
 * positions follow a layout change only after a prepare pass. The pens and the font exist between
 * AllocateDrawingResources and FreeDrawingResources, and OnDraw needs them allocated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Graph.Drawing;
using System.Drawing;
using Solrilor.Utils;
using Solrilor.Graph.Layout;
using Solrilor.Utils.Collections;

namespace Solrilor.DigitalAnalogReadouts
{
    public class AnalogDrawing : DrawingElement
    {
        /// <summary>
        /// Supplies Min, Max and CurrentValue, which are read again on every prepare and draw.
        /// </summary>
        AnalogReadout _readout;
        Pen WhitePen;
        Pen WhitePenMajor;
        Pen RedPen;
        Font font;
        
        public AnalogDrawing(AnalogReadout readout)            
        {
            _readout = readout;
        }

        public override void SetDrawingBounds(System.Drawing.RectangleF bounds, DrawingContext c)
        {
            // Top and bottom margins are each 10% of the container's border height. They are
            // assigned before the base call so they are in place when the base implementation
            // runs.
            MarginTop = Container.BorderBounds.Height * 0.1f;
            MarginBottom = Container.BorderBounds.Height * 0.1f;

            base.SetDrawingBounds(bounds, c);
        }

        protected override void AllocateDrawingResources()
        {
            // The thin pen draws the circle, the minor ticks and the center dot's brush; the 1.0
            // pen draws major ticks.
            WhitePen = new Pen(Brushes.White, 0.25f);
            WhitePenMajor = new Pen(Brushes.White, 1.0f);
            RedPen = new Pen(Brushes.Red, 1.0f);
            font = new Font("Arial", 10.0f);
        }

        protected override void FreeDrawingResources()
        {
            WhitePen.Dispose();
            WhitePenMajor.Dispose();
            RedPen.Dispose();
            font.Dispose();
        }

        private double MapValueToAngle(double value)
        {
            // Linear map from value to angle: with Min 0 and Max 100, value 0 gives 225°, 50 gives
            // 90° (straight up) and 100 gives -45°. Values outside the range land beyond the
            // sweep.
            return (225.0d -270.0d / (_readout.Max - _readout.Min) * (value - _readout.Min));
        }

        private double MapAngleToValue(double angle)
        {
            // Inverse of MapValueToAngle: with Min 0 and Max 100, angle 90 gives -(90 - 225) / 2.7
            // + 0 = 50.
            return (-(angle - 225.0d) / (270.0d / (_readout.Max - _readout.Min)) + _readout.Min);
        }

        private float GetRadius()
        {
            // Half the shorter side, so a full circle fits inside the inner bounds.
            if (InnerBounds.Width > InnerBounds.Height) return InnerBounds.Height / 2;
            return InnerBounds.Width / 2;
        }

        private RectangleF GetArcBounds()
        {
            float r = GetRadius();
            RectangleF retVal = new RectangleF(InnerBounds.X, InnerBounds.Y, 2.0f * r, 2.0f *r);
            // A square of side 2r, centered inside InnerBounds, so the dial sits in the middle
            // whatever the bounds' proportions.
            return ContentAlignmentHelper.ApplyAlignment(InnerBounds, retVal, Graph.Layout.ContentAlignment.MiddleCenter, false);
        }

        private float TranslateX(float value)
        {
            PointF center = GetCenter();
            return center.X + value;
        }

        private float TranslateY(float value)
        {
            PointF center = GetCenter();
            float r = GetRadius();
            // Screen y grows downward, so the math-space y is subtracted from the center instead
            // of added.
            return (center.Y - value);
        }

        private PointF GetCenter()
        {            
            RectangleF arcBounds = GetArcBounds();
            return DrawingHelper.GetCenterPoint(arcBounds);
        }

        /// <summary>
        /// Marks built by OnPrepareDrawing and read by OnDraw. The list is cleared on each prepare
        /// so positions from old bounds are not kept.
        /// </summary>
        List<Mark> list = new List<Mark>();
        protected override void OnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            base.OnPrepareDrawing(c, pass, out ok);

            list.Clear();

            // Marks start at Min and advance in steps of a quarter of the range, and Max is added
            // at the end. All of them are created as major ticks.
            list.Add(new Mark(_readout.Min, CalculateScreenCoordinates(_readout.Min, true), true));

            int iTicks = 4;
            double d = (_readout.Max - _readout.Min) / iTicks;
            double ld = _readout.Min;
            for (int i = 0; i < iTicks; i++)
            {
                ld = ld + d;
                list.Add(new Mark(ld, CalculateScreenCoordinates(ld, true), true));
            }

            list.Add(new Mark(_readout.Max, CalculateScreenCoordinates(_readout.Max, true), true));
        }

        /// <summary>
        /// Returns the outer point on the circle as Value1 and, as Value2, an inner point 4 pixels
        /// in for major or 2 for minor ticks, both in screen coordinates.
        /// </summary>
        private ValuePair<PointF, PointF> CalculateScreenCoordinates(double value, bool MajorLine)
        {
            float r = GetRadius();
            double d = MapValueToAngle(value);
            float x = (float)(r * Math.Cos(MathHelper.DegreeToRadiant(d)));
            float y = (float)(r * Math.Sin(MathHelper.DegreeToRadiant(d)));

            r = MajorLine ? r - 4 : r - 2;
            float x1 = (float)(r * Math.Cos(MathHelper.DegreeToRadiant(d)));
            float y1 = (float)(r * Math.Sin(MathHelper.DegreeToRadiant(d)));


            x = TranslateX(x);
            y = TranslateY(y);
            x1 = TranslateX(x1);
            y1 = TranslateY(y1);
            return new ValuePair<PointF, PointF>(new PointF(x, y), new PointF(x1, y1));
        }

        protected override void OnDraw(DrawingContext c)
        {
            base.OnDraw(c);

            RectangleF arcBounds = GetArcBounds();
            PointF center = GetCenter();

            // Full circle, although the scale itself uses only the 270-degree sweep.
            c.graphics.DrawArc(WhitePen, arcBounds, 0, 360);

            float markerSize = 5.0f;
            c.graphics.FillEllipse(WhitePen.Brush, center.X - markerSize / 2, center.Y - markerSize / 2, markerSize, markerSize);

            foreach (Mark mInfo in list)
            {

                c.graphics.DrawLine(mInfo.IsMajor ? WhitePenMajor : WhitePen,
                    new PointF(mInfo.ScreenValues.Value1.X, mInfo.ScreenValues.Value1.Y),
                    new PointF(mInfo.ScreenValues.Value2.X, mInfo.ScreenValues.Value2.Y));
            

                string value = mInfo.Value.ToString();
                SizeF size = GraphicsHelper.MeasureDisplayString(c.graphics, value, font);
                // An outer point lower on screen than the inner one means the tick is in the lower
                // half of the dial, so the label goes above the inner end; otherwise it goes 1
                // pixel below it. For example, the Min tick at 225° lies below center and is
                // labelled above its inner end.
                if (mInfo.ScreenValues.Value1.Y > mInfo.ScreenValues.Value2.Y)
                {
                    c.graphics.DrawString(mInfo.Value.ToString(), font, Brushes.White, new PointF(mInfo.ScreenValues.Value2.X - size.Width / 2, mInfo.ScreenValues.Value2.Y - size.Height));

                }
                else
                {
                    c.graphics.DrawString(mInfo.Value.ToString(), font, Brushes.White, new PointF(mInfo.ScreenValues.Value2.X - size.Width / 2, mInfo.ScreenValues.Value2.Y + 1));
                }
            }

            // The needle runs along the value's angle, from 5 pixels inside the circle to the edge
            // of the center dot, half of markerSize from the center.
            double angle = MapValueToAngle(_readout.CurrentValue);
            float rr = GetRadius();
            float xx = (float)((rr - 5.0) * Math.Cos(MathHelper.DegreeToRadiant(angle)));
            float yy = (float)((rr - 5.0) * Math.Sin(MathHelper.DegreeToRadiant(angle)));

            float x1_ = (float)((markerSize / 2) * Math.Cos(MathHelper.DegreeToRadiant(angle)));
            float y1_ = (float)((markerSize / 2) * Math.Sin(MathHelper.DegreeToRadiant(angle)));

            xx = TranslateX(xx);
            yy = TranslateY(yy);

            x1_ = TranslateX((float)x1_);
            y1_ = TranslateY((float)y1_);

            c.graphics.DrawLine(RedPen, new PointF(xx, yy), new PointF(x1_, y1_));
        }

    }
}
