/*
 * Paints an optional drop shadow, outline and background for an element, then hands on to the base
 * OnDraw. BorderType selects the shape. Simple uses a plain rectangle inset by the border
 * thickness, while Gradient and Round use rounded rectangles of radius 8 on BorderBounds. Turning
 * on ShowShadow also turns on the background and sets it black, and the next SetDrawingBounds then
 * reserves right and bottom margin for the shadow. Every setter calls NeedsRedraw even when the
 * value is unchanged.
 */
using Solrilor.Utils;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Solrilor.Graph.Drawing
{
    public abstract class BorderDrawingElement : DrawingElement, IBorder
    {
        #region Render Stuff

        private bool _EnableBorder;
        private Color _BorderColor;
        private bool _EnableBackground;
        private float _BorderThickness;
        private BorderType _BorderType;
        private string _text;
        private System.Drawing.Font _font;
        private bool _ShowShadow;

        public virtual Font Font
        {
            get { return _font; }
            set
            {
                _font = value;
                NeedsRedraw();
            }
        }

        public virtual string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                NeedsRedraw();
            }
        }

        public bool EnableBackground
        {
            get { return _EnableBackground; }
            set
            {
                _EnableBackground = value;
                NeedsRedraw();
            }
        }

        public BorderType BorderType
        {
            get { return _BorderType; }
            set
            {
                _BorderType = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Copies its value into EnableBackground and sets BackgroundColor to black whether the
        /// shadow is being turned on or off. A different background colour must therefore be set
        /// after this property.
        /// </summary>
        public bool ShowShadow
        {
            get { return _ShowShadow; }
            set
            {
                _ShowShadow = value;
                EnableBackground = value;
                BackgroundColor = Color.Black;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Defaults are the border off, 0.5 thick, orange, Simple type, no text, and a new 10-point
        /// Arial font for each instance.
        /// </summary>
        public BorderDrawingElement()
        {
            this.EnableBorder = false;
            this.BorderThickness = 0.5f;
            this.BorderColor = Color.Orange;
            this.BorderType = BorderType.Simple;
            this.Text = null;
            this.Font = new Font("Arial", 10.0f);
        }


        public bool EnableBorder
        {
            get
            {
                return _EnableBorder;
            }
            set
            {
                _EnableBorder = value;
                NeedsRedraw();
            }
        }

        public Color BorderColor
        {
            get
            {
                return _BorderColor;
            }
            set
            {
                _BorderColor = value;
                NeedsRedraw();
            }
        }

        public virtual float BorderThickness
        {
            get
            {
                return _BorderThickness;
            }
            set
            {
                _BorderThickness = value;
                NeedsRedraw();
            }
        }

        protected RectangleF GetBorderBounds(DrawingContext c, out SizeF? txtSize)
        {
            txtSize = null;

            var bounds = GetBorderBounds();

            return bounds;

        }


        /// <summary>
        /// Shrinks BorderBounds by BorderThickness on every side. For example, 100 x 50 at (0, 0)
        /// with thickness 0.5 becomes 99 x 49 at (0.5, 0.5).
        /// </summary>
        protected RectangleF GetBorderBounds()
        {
            return RectangleF.Inflate(this.BorderBounds, -this.BorderThickness, -this.BorderThickness);
        }

        /// <summary>
        /// A right margin of 2 and a bottom margin of 2.5 leave room for the shadow, which OnDraw
        /// offsets 1.5 right and down.
        /// </summary>
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            base.SetDrawingBounds(bounds, c);


            if (this.ShowShadow)
            {
                this.MarginRight = 2f;
                this.MarginBottom = 2.5f;
            }


        }

        /// <summary>
        /// Painting order is shadow, outline, background, then base.OnDraw, so each later step
        /// covers earlier ones where they overlap.
        /// </summary>
        protected override void OnDraw(DrawingContext c)
        {
            if (ShowShadow)
            {
                // The shadow is InnerBounds shifted 1.5 right and down and filled with the border
                // colour at alpha 50. The pen only supplies a brush in that colour; no outline is
                // passed.
                RectangleF shadowBounds = this.InnerBounds;
                shadowBounds.X += 1.5f;
                shadowBounds.Y += 1.5f;
                using (Pen borderPen = new Pen(Color.FromArgb(50, this.BorderColor), this.BorderThickness))
                {

                    c.graphics.DrawRoundedRectangle(shadowBounds, 8, null, borderPen.Brush);
                }

            }

            if (EnableBorder)
            {
                if (this.BorderType == BorderType.Simple)
                {
                    using (Pen borderPen = new Pen(this.BorderColor, this.BorderThickness))
                    {
                        SizeF? txtSize;
                        var bounds = GetBorderBounds(c, out txtSize);
                        c.graphics.DrawRectangle(borderPen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
                        if (txtSize.HasValue == true)
                        {

                            using (SolidBrush translucentBrush = new SolidBrush(Color.Black))
                                c.graphics.FillRectangle(translucentBrush, new RectangleF(new PointF(this.BorderBounds.X + 5, this.BorderBounds.Y + 0), txtSize.Value));

                            using (SolidBrush brush = new SolidBrush(this.BorderColor))
                                c.graphics.DrawText(this.Text, this.Font, brush, this.BorderBounds.X + 5, this.BorderBounds.Y + 0);
                        }

                    }
                }
                else if (this.BorderType == BorderType.Gradient)
                {
                    // Gradient and Round draw the same rounded outline on the full BorderBounds;
                    // they differ only in the background fill below.
                    using (Pen borderPen = new Pen(this.BorderColor, this.BorderThickness))
                    {

                        c.graphics.DrawRoundedRectangle(BorderBounds, 8, borderPen);


                    }
                }
                else if (this.BorderType == BorderType.Round)
                {
                    using (Pen borderPenTranslucent = new Pen(this.BorderColor, this.BorderThickness))
                    {

                        c.graphics.DrawRoundedRectangle(BorderBounds, 8, borderPenTranslucent);


                    }
                }

            }

            if (EnableBackground)
            {
                if (this.BorderType == BorderType.Simple)
                {
                    if (EnableBackground)
                    {
                        // Simple fills the same inset rectangle that the Simple outline uses.
                        using (SolidBrush translucentBrush = new SolidBrush(this.BackgroundColor))
                        {
                            SizeF? size;
                            var bounds = GetBorderBounds(c, out size);
                            c.graphics.FillRectangle(translucentBrush, bounds);
                        }
                    }
                }
                else if (this.BorderType == BorderType.Gradient)
                {
                    // The fill fades from BackgroundColor to transparent at 45 degrees across
                    // BorderBounds. This call also strokes the outline with the border pen, even
                    // when EnableBorder is false.
                    using (Pen borderPen = new Pen(this.BorderColor, this.BorderThickness))
                    {
                        using (LinearGradientBrush backgroundTranslutent = new LinearGradientBrush(BorderBounds, BackgroundColor, Color.Transparent, 45))
                        {
                            c.graphics.DrawRoundedRectangle(BorderBounds, 8, borderPen, backgroundTranslutent);
                        }


                    }
                }
                else if (this.BorderType == BorderType.Round)
                {
                    // Round fills the rounded shape with solid BackgroundColor and also strokes it
                    // with the border pen.
                    using (Pen borderPenTranslucent = new Pen(this.BorderColor, this.BorderThickness))
                    {
                        using (SolidBrush backgroundTranslutent = new SolidBrush(this.BackgroundColor))
                        {
                            c.graphics.DrawRoundedRectangle(BorderBounds, 8, borderPenTranslucent, backgroundTranslutent);
                        }
                    }
                }
            }

            base.OnDraw(c);
        }


        #endregion
    }
}
