/*
 * Draws a line of text as an aligned box, with the measured text size driving the box size through
 * GetContentSize. OnDraw fills the optional background, draws the text within InnerBounds and
 * strokes the optional border, all under a clip around the box. Unlike its base, a new label has
 * no fill and no border, and uses 10 em Arial Narrow regular black text with padding. Fonts and
 * brushes are created for each measure or draw and disposed straight away.
 */
using System.Drawing;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;

namespace Solrilor.Graph.Drawing
{
    public class BoxLabel : AlignedBoxDrawingElement
    {
        string labelFontFamilyName;
        float labelFontEmSize;
        string label;
        FontStyle labelFontStyle;
        Color labelTextColor;

        public BoxLabel()
            : base()
        {
            this.ZOrder = 30;
        }

        /// <summary>
        /// The integer size becomes the em size; style and colour keep their defaults.
        /// </summary>
        public BoxLabel(string FontFamilyName, int FontSize)
            : this()
        {
            labelFontFamilyName = FontFamilyName;
            labelFontEmSize = FontSize;
        }

        protected override void InitializeAttributes()
        {
            base.InitializeAttributes();



            fillBackground = false;
            showBorder = false;
            alignment = ContentAlignment.MiddleCenter;
            labelFontFamilyName = "Arial Narrow";
            labelFontEmSize = 10f;
            labelFontStyle = FontStyle.Regular;
            labelTextColor = Color.Black;
            label = "";

            // The padding, 2 horizontally and 1 vertically, is added to the text size when the
            // base class sizes the box.
            SetPaddingX(2);
            SetPaddingY(1);
        }

        public string Text
        {
            get { return label; }
            set
            {
                if (label != value)
                {
                    label = value;
                    NeedsRedraw();
                }
            }
        }
        public string LabelFontFamilyName
        {
            get
            {
                return labelFontFamilyName;
            }
            set
            {
                if (labelFontFamilyName != value)
                {
                    labelFontFamilyName = value;
                    NeedsRedraw();
                }
            }
        }

        public float LabelFontEmSize
        {
            get { return labelFontEmSize; }
            set
            {
                if (labelFontEmSize != value)
                {
                    labelFontEmSize = value;
                    NeedsRedraw();
                }
            }
        }

        public FontStyle LabelFontStyle
        {
            get { return labelFontStyle; }
            set
            {
                if (labelFontStyle != value)
                {
                    labelFontStyle = value;
                    NeedsRedraw();
                }
            }
        }

        public Color LabelTextColor
        {
            get { return labelTextColor; }
            set
            {
                if (labelTextColor != value)
                {
                    labelTextColor = value;
                    NeedsRedraw();
                }
            }

        }

        protected virtual Font CreateLabelFont()
        {
            return new Font(labelFontFamilyName, labelFontEmSize, labelFontStyle);
        }

        protected virtual Brush CreateLabelTextBrush()
        {
            return new SolidBrush(labelTextColor);
        }

        /// <summary>
        /// The clip is the box grown by half a unit per side, so the border stroke on its edge is
        /// kept. The same clip is set again before the border is drawn.
        /// </summary>
        protected override void OnDraw(DrawingContext context)
        {
            RectangleF box = BorderBounds;
            RectangleF clipRect = box;
            clipRect.Inflate(.5f, .5f);
            context.graphics.SetClip(clipRect);
            using (Font labelFont = CreateLabelFont())
            {
                using (Brush labelBrush = CreateLabelTextBrush())
                {
                    DrawBackground(context, box);
                    // Text is laid out in InnerBounds, not in the box itself.
                    context.graphics.DrawText(label, labelFont, labelBrush, InnerBounds);
                    context.graphics.SetClip(clipRect);
                    DrawBorder(context, box);
                }
            }
        }

        /// <summary>
        /// Called when the base class sizes the box and computes PreferredSize, so font or text
        /// changes alter the box at the next layout.
        /// </summary>
        protected override SizeF GetContentSize(DrawingContext c)
        {
            using (Font font = CreateLabelFont())
            {
                return c.graphics.MeasureText(this.label, font);
            }

        }
    }
}
