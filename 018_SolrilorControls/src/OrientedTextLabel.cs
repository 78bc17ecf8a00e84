/*
 * A Label that paints its own background and text. The text is drawn whole and rotated by
 * RotationAngle, or character by character along an arc or around a full circle. It lives in a
 * private field behind the overridden Text, and each appearance setter calls Invalidate so the
 * next OnPaint uses the new value. With AutoSize on, GetPreferredSize and SetBoundsCore keep the
 * label one line high across the parent's width. When the text is rotated by exactly ±90 degrees,
 * that line height becomes the width and the label spans the parent's height. OnPaintBackground
 * draws a two-tone fill with a gray frame, and OnPaint draws the text followed by the label's
 * Image.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Utils;

namespace Solrilor.Controls
{
    public class OrientedTextLabel : Label
    {
        /// <summary>
        /// Stored in degrees. The trigonometry converts it with angle / 180 * π, while
        /// RotateTransform takes the degrees directly.
        /// </summary>
        private double rotationAngle;
        /// <summary>
        /// Holds the display text in place of base.Text. OnPaint does not call the base, so Label's
        /// own text drawing never runs.
        /// </summary>
        private string text;
        private Orientation textOrientation;
        private Direction textDirection;

        /// <summary>
        /// With angle 0 and Rotate mode, a new label draws ordinary horizontal text. The direction
        /// starts at its enum default.
        /// </summary>
        public OrientedTextLabel()
        {
            rotationAngle = 0;
            textOrientation = Orientation.Rotate;
        }
        /// <summary>
        /// Passes straight through to Label.AutoSize. GetPreferredSize and SetBoundsCore read the
        /// value through this property.
        /// </summary>
        public new bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
            }
        }

        [Description("Rotation Angle")]
        [Category("Appearance")]
        public double RotationAngle
        {
            get
            {
                return rotationAngle;
            }
            set
            {
                rotationAngle = value;
                this.Invalidate();
            }
        }

        [Description("Kind of Text Orientation")]
        [Category("Appearance")]
        public Orientation TextOrientation
        {
            get
            {
                return textOrientation;
            }
            set
            {
                textOrientation = value;
                this.Invalidate();
            }
        }

        [Description("Direction of the Text")]
        [Category("Appearance")]
        public Direction TextDirection
        {
            get
            {
                return textDirection;
            }
            set
            {
                textDirection = value;
                this.Invalidate();
            }
        }

        [Description("Display Text")]
        [Category("Appearance")]
        public override string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Measures the fixed string "AAAA" instead of the text, so the size depends only on the
        /// font. The height is the measured line height rounded up plus 6 px; a 13.2 px line gives
        /// 14 + 6 = 20. Without a parent, the proposed size provides the other dimension.
        /// </summary>
        public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
        {
            if (AutoSize == true)
            {
                Int32 x;
                Int32 y;
                using(Graphics gr = this.CreateGraphics())
                {
                    SizeF size = gr.MeasureString("AAAA", this.Font);
                    Int32 height = (int)Math.Ceiling(size.Height) + 6;
                    // This is an exact comparison, so an angle of 89.9 uses the horizontal layout.
                    if (textOrientation == Orientation.Rotate && (Math.Abs(rotationAngle) == 90))
                    {
                        x = height;
                        if (this.Parent != null) y = this.Parent.Height;
                        else y = proposedSize.Height;
                    }
                    else
                    {
                        y = height;
                        if (this.Parent != null) x = this.Parent.Width;
                        else x = proposedSize.Width;
                    }
                }
                
                return new System.Drawing.Size(x, y);
            }
            return base.GetPreferredSize(proposedSize);
        }

        /// <summary>
        /// While AutoSize is on, every bounds change is replaced by the preferred size. Width and
        /// Height are added to specified so the base applies both, even when the caller only moved
        /// the control.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, Int32 width, Int32 height, BoundsSpecified specified)
        {
            if (this.AutoSize == true)
            {
                System.Drawing.Size newSize = GetPreferredSize(new System.Drawing.Size(width, height));
                width = newSize.Width;
                height = newSize.Height;
                specified |= BoundsSpecified.Width;
                specified |= BoundsSpecified.Height;
            }

            base.SetBoundsCore(x, y, width, height, specified);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            Graphics g = pevent.Graphics;

            // Hintergrund wird von Graphics gemalt, da es sonst ab einer Winkel von 90deg flackert
            using (SolidBrush sb = new SolidBrush(this.BackColor))
            {
                using (SolidBrush sbLight = new SolidBrush(ControlPaint.Light(this.BackColor)))
                {
                    // At exactly -90 degrees the left half gets the lighter color; at any other
                    // angle the top half does. For example, a 40x100 client area at -90 gets a
                    // 20x100 light strip.
                    if (RotationAngle == -90)
                    {
                        g.FillRectangle(sb, this.ClientRectangle);
                        g.FillRectangle(sbLight, new RectangleF(this.ClientRectangle.X, this.ClientRectangle.Y, this.ClientRectangle.Width / 2.0f, this.ClientRectangle.Height));
                    }
                    else
                    {
                        g.FillRectangle(sb, this.ClientRectangle);
                        g.FillRectangle(sbLight, new RectangleF(this.ClientRectangle.X, this.ClientRectangle.Y, this.ClientRectangle.Width, this.ClientRectangle.Height / 2.0f));
                    }
                
                }
            }
            

            using (Pen pen = new Pen(System.Drawing.Color.Gray))
            {
                // Shrinks the frame by the pen width so its right and bottom edges stay inside the
                // client area. A 1 px pen on a 100x20 area gives a 99x19 rectangle.
                var r = new RectangleF(this.ClientRectangle.X, this.ClientRectangle.Y, this.ClientRectangle.Width - pen.Width, this.ClientRectangle.Height - pen.Width);
                DrawingHelper.DrawRectangle(g, pen, r);
            }
              
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            StringFormat stringFormat = new StringFormat();
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.Trimming = StringTrimming.None;
            Brush myBrush = new SolidBrush(this.ForeColor);
            float widthText = g.MeasureString(text, this.Font).Width;
            float heightText = g.MeasureString(text, this.Font).Height;
            float radius = 0;
            // The radius is 90 % of half the shorter client side. For example, 200x100 gives 100 *
            // 0.9 / 2 = 45.
            if (this.ClientRectangle.Width < this.ClientRectangle.Height)
            {
                radius = this.ClientRectangle.Width * 0.9f / 2;
            }
            else
            {
                radius = this.ClientRectangle.Height * 0.9f / 2;
            }
            switch (textOrientation)
            {
                case Orientation.Arc:
                    // The angular step per character is in radians: twice the text width divided
                    // by the radius, spread over the characters. For example, width 90, radius 45
                    // and 6 characters give 2 * 90 / 45 / 6 ≈ 0.667 rad.
                    float angle = 2 * widthText / radius / text.Length;
                    if (textDirection == Direction.Clockwise)
                    {
                        for (int counter = 0; counter < text.Length; counter++)
                        {
                            // Puts each character on a circle of radius r centred at (r, r): x =
                            // r(1 − cos θ) and y = r(1 − sin θ), where θ = counter·step plus
                            // RotationAngle in radians. For example, θ = 0 puts the first
                            // character at (0, r). The transform is reset after each character so
                            // the offsets do not add up.
                            g.TranslateTransform(
                                (float)(radius * (1 - Math.Cos(angle * counter + rotationAngle / 180 * Math.PI))),
                                (float)(radius * (1 - Math.Sin(angle * counter + rotationAngle / 180 * Math.PI)))
                                );

                            // Turns the glyph to follow the circle by converting the same step
                            // back to degrees and offsetting it by -90 and the rotation angle.
                            g.RotateTransform(-90 + (float)rotationAngle + 180 * angle * counter / (float)Math.PI);
                            g.DrawString(text[counter].ToString(), this.Font, myBrush, 0, 0);
                            g.ResetTransform();
                        }
                    }
                    else
                    {
                        for (int counter = 0; counter < text.Length; counter++)
                        {
                            // Using 1 + sin mirrors the positions vertically, and the rotation
                            // below is negated to match, so the characters run the other way
                            // around the circle.
                            g.TranslateTransform(
                                (float)(radius * (1 - Math.Cos(angle * counter + rotationAngle / 180 * Math.PI))),
                                (float)(radius * (1 + Math.Sin(angle * counter + rotationAngle / 180 * Math.PI)))
                                );

                            g.RotateTransform(-90 - (float)rotationAngle - 180 * angle * counter / (float)Math.PI);
                            g.DrawString(text[counter].ToString(), this.Font, myBrush, 0, 0);
                            g.ResetTransform();
                        }
                    }

                    break;
                // Spaces the characters evenly over the whole circle, using 2π / length radians
                // regardless of the text width. Eight characters end up 45 degrees apart.
                case Orientation.Circle:
                    if (textDirection == Direction.Clockwise)
                    {
                        for (int counter = 0; counter < text.Length; counter++)
                        {
                            g.TranslateTransform(
                                (float)(radius * (1 - Math.Cos((Math.PI * 2 / text.Length) * counter + rotationAngle / 180 * Math.PI))),
                                (float)(radius * (1 - Math.Sin((Math.PI * 2 / text.Length) * counter + rotationAngle / 180 * Math.PI)))
                                );

                            g.RotateTransform(-90 + (float)rotationAngle + 360f / text.Length * counter);
                            g.DrawString(text[counter].ToString(), this.Font, myBrush, 0, 0);
                            g.ResetTransform();
                        }
                    }
                    else
                    {
                        for (int counter = 0; counter < text.Length; counter++)
                        {
                            g.TranslateTransform(
                                (float)(radius * (1 - Math.Cos((Math.PI * 2 / text.Length) * counter + rotationAngle / 180 * Math.PI))),
                                (float)(radius * (1 + Math.Sin((Math.PI * 2 / text.Length) * counter + rotationAngle / 180 * Math.PI)))
                                );

                            g.RotateTransform(-90 - (float)rotationAngle - 360f / text.Length * counter);
                            g.DrawString(text[counter].ToString(), this.Font, myBrush, 0, 0);
                            g.ResetTransform();
                        }
                    }
                    break;

                case Orientation.Rotate:
                    double angRad = rotationAngle / 180 * Math.PI;
                    // Centres the rotated text: starting from the client centre, it subtracts half
                    // of the text's width and height vectors rotated by angRad. At angle 0 this
                    // reduces to ((W − w) / 2, (H − h) / 2), the usual centred origin.
                    g.TranslateTransform(
                        (float)(this.ClientRectangle.Width + heightText * Math.Sin(angRad) - widthText * Math.Cos(angRad)) / 2,
                        (float)(this.ClientRectangle.Height - heightText * Math.Cos(angRad) - widthText * Math.Sin(angRad)) / 2
                        );
                    g.RotateTransform((float)rotationAngle);
                    g.DrawString(text, this.Font, myBrush, 0, 0);
                    g.ResetTransform();
                    break;
            }

            // Wenn ein Image angegeben ist wird dies entsprechend ausgerichtet eingezeichnet
            DrawImage(g, Image, new Rectangle(0, 0, this.Width, this.Height), ImageAlign);
        }
    }

}
