using System;
using System.Collections.Generic;
using System.Drawing;

using Solrilor.Utils;
using Solrilor.Graph.Layout;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Simple label, that has similar features like <see cref="System.Windows.Forms.Label"/> in Windows Forms.
    /// A helpfull class to create legend or axis elements.
    /// </summary>
    public class LabelDrawing : ContentAlignmentElement
    {
        /// <summary>
        /// The standard sized for initializing a new <see cref="LabelDrawing"/> and related.
        /// <c>12f</c>
        /// </summary>
        public const float StandardSize = 12f;

        private Color _color;

        #region Ctor

        /// <summary>
        /// Creates a new instance of <see cref="LabelDrawing"/> with standard sized font and an empty text.
        /// </summary>
        /// <see cref="StandardSize"/>
        public LabelDrawing()
        {
            // Each label creates its own font, which DisposeFont later disposes.
            this.Content = new StringContent("", new Font("Arial", StandardSize, FontStyle.Regular));
            base.ContentAlignment = Solrilor.Graph.Layout.ContentAlignment.MiddleLeft;
            this.Color = Color.White;
            // Default size is 15 by 5 in the element's units; text larger than this is not resized
            // for.
            this.Width = 15f;
            this.Height = 5f;
        }

        /// <summary>
        /// Creates a new instance of <see cref="LabelDrawing"/> with standard sized font. Use <paramref name="text"/> for initialization.
        /// </summary>
        /// <param name="text"></param>
        /// <see cref="StandardSize"/>
        public LabelDrawing(string text)
        {
            this.Content = new StringContent(text, new Font("Arial", StandardSize, FontStyle.Regular));
            base.ContentAlignment = Solrilor.Graph.Layout.ContentAlignment.MiddleLeft;
            this.Color = Color.White;
            this.Width = 15f;
            this.Height = 5f;
        }

        /// <summary>
        /// Creates a new instance of <see cref="LabelDrawing"/> with specified font. Use <paramref name="text"/> and <paramref name="font"/> for initializing.
        /// </summary>
        /// <param name="text"></param>
        public LabelDrawing(string text, Font font)
        {
            this.Content = new StringContent(text, font);
            base.ContentAlignment = Solrilor.Graph.Layout.ContentAlignment.MiddleLeft;
            this.Color = Color.White;
            this.Width = 15f;
            this.Height = 5f;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get/set, color of the text.
        /// </summary>
        public Color Color
        {
            get { return this._color; }
            set
            {
                this._color = value;
                NeedsRedraw();
            }
        }

        public override object Content
        {
            // Content is recreated as an empty StringContent when null, so the casts in Font,
            // FontSize and Text never see null; any other content type makes those casts throw.
            get
            {
                if (base.Content == null)
                    base.Content = new StringContent("", new Font("Arial", StandardSize, FontStyle.Regular));
                return base.Content;
            }
            set
            {
                base.Content = value;
            }
        }

        public override System.Drawing.Font Font
        {
            get { return ((StringContent)this.Content).Font; }
            set
            {
                // The label keeps its own copy of the given font, so the old one can be disposed
                // before the copy is set.
                Font copy = value == null ? null : (Font)value.Clone();
                this.DisposeFont();
                ((StringContent)this.Content).Font = copy;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Returns the size of the font associated with the container.
        /// </summary>
        public float FontSize
        {
            get { return ((StringContent)this.Content).Font.Size; }
            set
            {
                // Skipping an equal size avoids disposing and recreating the font for nothing.
                if (((StringContent)this.Content).Font.Size == value)
                    return;

                string name = ((StringContent)this.Content).Font.Name;
                FontStyle style = ((StringContent)this.Content).Font.Style;
                // Name and style are read first because disposing the font makes them unavailable.
                this.DisposeFont();
                ((StringContent)this.Content).Font = new Font(name, value, style);
            }
        }
        public override string Text
        {
            get
            {
                return ((StringContent)this.Content).Text;
            }
            set
            {
                // Throws if the current text is null.
                if (((StringContent)this.Content).Text.Equals(value))
                    return;


                ((StringContent)this.Content).Text = value;
                NeedsRedraw();
            }
        }
        #endregion

        /// <summary>
        /// Disposes the font of the current content and clears it; callers must set a new font
        /// straight after.
        /// </summary>
        private void DisposeFont()
        {
            if (this.Content != null)
            {
                ((StringContent)this.Content).Font.Dispose();
                ((StringContent)this.Content).Font = null;
            }
        }

        public override void SetDrawingBounds(RectangleF bounds, DrawingContext ctx)
        {
            object d = this.ContainerData;

            base.SetDrawingBounds(bounds, ctx);
        }

        protected override void OnDraw(DrawingContext c)
        {
            base.OnDraw(c);
            using (SolidBrush b = new SolidBrush(this.Color))
            {
                if (this.Content is StringContent)
                {
                    StringContent content = (StringContent)this.Content;
                    // Only StringContent is drawn; other content types draw nothing beyond the
                    // base.
                    c.graphics.DrawText(content.Text, content.Font, b, new PointF(this.ContentBounds.X, this.ContentBounds.Y), GraphicsHelper.GetStringFormat());
                }
            }
        }

        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            return base.PointTest(ctx);
        }
    }
}
