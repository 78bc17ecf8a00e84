/*
 * Draws a legend box that places visible entries in a grid filled row by row: entry i goes to row
 * i / columns and column i % columns. GetEntries raises GetEntriesEvent so subscribers can append
 * entries, and VisibleEntries keeps those with ShowInLegend set. GetMaxTextLengths measures each
 * entry's text to find the widest text per column. ComputeSize uses those widths to report the
 * content size, while OnDraw repeats the same measurements to place each sample and its text. The
 * entries are fetched again on every such call, so subscribers are invoked several times per
 * layout and draw and must return the same list each time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using Solrilor.Graph.Layout;

using Solrilor.Utils;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// This class represents a standard drawing legend.
    /// </summary>
    public class Legend : AlignedBoxDrawingElement
    {
        /// <summary>
        /// simple default font description for default creation.
        /// </summary>
        public static FontDescription defaultFont = new FontDescription("Arial Narrow", 10f, FontStyle.Regular);

        // label sizes
        protected const float columnSpacing = 3.0f;
        /// <summary>
        /// Spacings and the sample width are in the same drawing units as the measured text;
        /// sampleWidth is the strip reserved on the left of each entry for its sample.
        /// </summary>
        protected const float rowSpacing = 1.0f;
        protected const float spcBtwSampleAndText = 1.0f;
        protected const float sampleWidth = 10f;

        /// <summary>
        /// Must be at least 1, since row and column indices and the row count are computed by
        /// dividing by it; InitializeAttributes sets it to 1.
        /// </summary>
        protected int columns;
        /// <summary>
        /// Only a description is kept; a new Font is created from it and disposed on every measure
        /// and draw call.
        /// </summary>
        protected FontDescription _FontDescription;
        private Color labelTextColor;


        /// <summary>
        /// Creates a new instance of <see cref="Legend"/>.
        /// </summary>
        public Legend()
        {
            this.ZOrder = 90;
        }

        #region Properties

        /// <summary>
        /// Returns or sets the font for the backend label.
        /// </summary>
        public FontDescription FontDescription
        {
            get { return this._FontDescription; }
            // Redraws on every assignment, while Columns and LabelTextColor skip the redraw when
            // the value is unchanged.
            set
            {
                this._FontDescription = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Returns or sets the number of columns.
        /// </summary>
        public int Columns
        {
            get { return this.columns; }
            set
            {
                if (this.columns != value)
                {
                    this.columns = value;
                    NeedsRedraw();
                }
            }
        }

        /// <summary>
        /// Returns or sets the text color.
        /// </summary>
        public Color LabelTextColor
        {
            get { return this.labelTextColor; }
            set
            {
                if (this.labelTextColor != value)
                {
                    this.labelTextColor = value;
                    NeedsRedraw();
                }
            }
        }
        #endregion

        /// <summary>
        /// Defaults: a white background at alpha 210, one column, a margin of 4, top-right
        /// alignment, the shared defaultFont, and black text.
        /// </summary>
        protected override void InitializeAttributes()
        {
            base.InitializeAttributes();
            this.fillBackground = true;
            this.backgroundColor = Color.FromArgb(210, Color.White);

            this.columns = 1;
            this.SetMargin(4f);
            this.alignment = System.Drawing.ContentAlignment.TopRight;
            this._FontDescription = defaultFont;
            this.labelTextColor = Color.Black;
        }

        /// <summary>
        /// Example: 5 entries, 2 columns, widths [20, 15], textHeight 4 give rows = 3 and cols = 2;
        /// width = 35 + (10 + 1) * 2 + 1 * 3 = 60, and height = 4 * 3 + 2 * 1 = 14.
        /// </summary>
        protected virtual SizeF ComputeSize(float[] maxTextLengths, float textHeight)
        {
            List<DrawingElement> entries = this.VisibleEntries();
            int count = entries.Count;
            // Integer ceiling division, so a partly filled last row still counts as a row.
            int rows = (count + this.columns - 1) / this.columns;
            int cols = Math.Min(count, this.columns);
            float labelWidth = 0;
            for (int i = 0; i < maxTextLengths.Length; i++)
                labelWidth += maxTextLengths[i];

            return new SizeF(labelWidth + (sampleWidth + spcBtwSampleAndText) * cols + (cols - 1) * columnSpacing,
               textHeight * rows + (rows - 1) * rowSpacing);
        }

        protected virtual List<DrawingElement> VisibleEntries()
        {
            List<DrawingElement> result = new List<DrawingElement>();
            foreach (DrawingElement elem in this.GetEntries())
                if (elem.ShowInLegend)
                    result.Add(elem);
            return result;
        }

        /// <summary>
        /// The array has min(count, columns) slots, so with fewer entries than columns each entry
        /// gets its own slot; otherwise i % columns folds the later rows onto the same column
        /// widths.
        /// </summary>
        protected float[] GetMaxTextLengths(DrawingContext c, Font font)
        {
            List<DrawingElement> entries = this.VisibleEntries();
            int cols = Math.Min(entries.Count, this.columns);
            float[] maxTextLengths = new float[cols];
            for (int i = 0; i < entries.Count; ++i)
            {
                string text = entries[i].LegendText;
                SizeF size = c.graphics.MeasureText(text, font);
                float textLength = size.Width;

                int col = i % this.columns;
                maxTextLengths[col] = Math.Max(maxTextLengths[col], textLength);

            }
            return maxTextLengths;
        }

        /// <summary>
        /// Returns a rectangle relative to the box origin, which OnDraw shifts by the border
        /// bounds. Example: index 3 with 2 columns gives row 1 and column 1; with widths [20, 15],
        /// x = paddingLeft + 20 + (3 + 10 + 1) = paddingLeft + 34, width = 10 + 1 + 15 = 26, and y
        /// = paddingTop + textHeight + 1.
        /// </summary>
        protected virtual RectangleF ComputeEntryPos(int index, float[] maxTextLengths, float textHeight)
        {
            int row = index / this.columns;
            int col = index % this.columns;

            float x = 0f;
            for (int i = 0; i < col; i++)
                x += maxTextLengths[i];
            float w = sampleWidth + 1f + maxTextLengths[col];
            x = this.paddingLeft + x + (columnSpacing + sampleWidth + spcBtwSampleAndText) * col;

            float y = this.paddingTop + row * textHeight + row * 1f;
            RectangleF result = new RectangleF(x, y, w, textHeight);

            return result;
        }

        /// <summary>
        /// This event should be provided to give all legend entries to the legend.
        /// </summary>
        public event EventHandler<GetEntriesEventArgs> GetEntriesEvent;

        /// <summary>
        /// Gets the entries required as legend.
        /// </summary>
        /// <returns></returns>
        public virtual List<DrawingElement> GetEntries()
        {
            // A fresh args object is created on each call, so subscribers always append to an
            // empty list; with no subscribers the result is empty.
            GetEntriesEventArgs ea = new GetEntriesEventArgs(this);
            if (this.GetEntriesEvent != null)
                this.GetEntriesEvent(this, ea);
            return ea.Entries;
        }

        /// <summary>
        /// Returns a new Font that the caller owns; both callers dispose it through using.
        /// </summary>
        protected virtual Font CreateLabelFont(FontDescription description)
        {
            return description.CreateFont();
        }

        /// <summary>
        /// Returns a new brush on each call, which the caller disposes.
        /// </summary>
        protected virtual Brush CreateLabelTextBrush(bool isPrinter)
        {
            return new SolidBrush(this.labelTextColor);
        }

        protected override SizeF GetContentSize(DrawingContext c)
        {
            float[] maxTextLengths;
            float textHeight;
            SizeF sizeF;
            using (Font font = this.CreateLabelFont(this._FontDescription))
            {
                maxTextLengths = this.GetMaxTextLengths(c, font);
                // A fixed sample string gives one line height for every row, independent of the
                // entries' own texts.
                sizeF = c.graphics.MeasureText("Abc", font);
                textHeight = sizeF.Height;

                sizeF = this.ComputeSize(maxTextLengths, textHeight);
            }
            return sizeF;
        }
        protected override void OnDraw(DrawingContext c)
        {
            // Box bounds are computed first so that BorderBounds reflects the current layout
            // before it is used for clipping and placement.
            this.CalculateBoxBounds(c);
            RectangleF borderBounds = this.BorderBounds;
            RectangleF clipBounds = borderBounds;
            // The clip is widened by half a unit on each side, so drawing that lies exactly on the
            // border edge stays visible.
            clipBounds.Inflate(0.5f, 0.5f);
            c.graphics.SetClip(clipBounds);

            using (Font labelFont = this.CreateLabelFont(this.FontDescription))
            {
                // The flag is true only for printer output that is not a snapshot.
                using (Brush textBrush = this.CreateLabelTextBrush(c.IsPrinter && !c.IsSnapshot))
                {
                    float[] maxTextLengths = this.GetMaxTextLengths(c, labelFont);
                    float textHeight = c.graphics.MeasureText("Abc", labelFont).Height;

                    // fill
                    this.DrawBackground(c, borderBounds);

                    List<DrawingElement> entries = this.VisibleEntries();
                    for (int i = 0; i < entries.Count; ++i)
                    {
                        RectangleF entryPos = this.ComputeEntryPos(i, maxTextLengths, textHeight);

                        // Converts the box-relative position from ComputeEntryPos into page
                        // coordinates.
                        entryPos.X += borderBounds.X;
                        entryPos.Y += borderBounds.Y;

                        //draws the legend samples
                        RectangleF sampleRect = entryPos;
                        // Splits the entry rectangle into the sample strip on the left and the
                        // text area after the gap.
                        sampleRect.Width = sampleWidth;
                        entryPos.X += sampleWidth + spcBtwSampleAndText;
                        entryPos.Width -= sampleWidth + spcBtwSampleAndText;

                        entries[i].DrawLegendSample(c, sampleRect);


                        c.graphics.DrawText(entries[i].LegendText, labelFont, textBrush, entryPos);
                        // Re-applies the legend clip after each entry, so a clip changed while
                        // drawing one entry does not carry over to the next.
                        c.graphics.SetClip(clipBounds);
                    }

                    // border
                    this.DrawBorder(c, borderBounds);
                }
            }
        }
    }
}
