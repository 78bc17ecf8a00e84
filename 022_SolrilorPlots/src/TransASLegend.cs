/*
 * Draws a legend box that lists each visible curve of a horizontal band, each with a colour sample
 * and a text built from the curve's parsed legend name. The box position is kept as U/V fractions
 * of the free space inside the cell. ComputeBoxPosition turns those fractions into a rectangle and
 * caches it for PointTest, MouseDown and SetToScreenPos. Dragging turns the mouse position back
 * into fractions and applies them as a LegendMoveCommand on the shared command stack. Three
 * display flags are forced while the application version type is RFFence. GetDescription and
 * SetDescription copy the settings to and from a plain LegendDescription.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;
using Solrilor.Utils.Command;
using Solrilor.Graph;
using Solrilor.Utils;

namespace Solrilor.Plots
{
    /// <summary>
    /// Plain holder for the legend settings passed through GetDescription and SetDescription; Band
    /// is filled by GetDescription but SetDescription does not read it.
    /// </summary>
    public class LegendDescription
    {
        public FontDescription FontDescription;
        public int Band;
        public double UPos;
        public double VPos;
        public bool Visible;

        // Description of trace labelling in the legend
        public bool ShowWaveformSource;
        public bool ShowWaveformBNCSource;
        public bool ShowWaveformFileName;
        public bool ShowOverload;
    };

    /// <summary> Implementation of the Legend class for the transAS. </summary>
    public class TransASLegend : Legend
    {
        /// <summary>
        /// Raw U/V fractions that may hold non-finite values; the UPos and VPos getters report such
        /// values as 0.
        /// </summary>
        protected double upos, vpos;
        /// <summary>
        /// Offset in mm from the box's top-left corner to the point where the drag began, so the
        /// box keeps its grip point under the mouse instead of jumping its corner to the cursor.
        /// </summary>
        private float dragOfsX, dragOfsY;
        /// <summary>
        /// One-shot request set by ResetOverload and used by the next OnDraw, which resets every
        /// TpcWaveform entry and then clears it.
        /// </summary>
        private bool _ResetOverload = false;
        /// <summary>
        /// Rectangle from the most recent ComputeBoxPosition; hit tests and drag offsets use this
        /// last laid-out box, and it is empty until the first layout.
        /// </summary>
        private RectangleF _BoxPosition;
        /// <summary>
        /// Box size from the last layout, needed by SetToScreenPos to work out how much free space
        /// the U/V fractions span.
        /// </summary>
        private SizeF _BoxSize;
        private bool _ShowWaveformSource = true;

        private bool _ShowWaveformBNCSource = true;
        private bool _ShowWaveformFileName = true;
        private bool _ShowOverload = true;
        /// <summary>
        /// Shared undo stack: moves run through it as commands, and BreakMerging is called at both
        /// the start and the end of a drag.
        /// </summary>
        readonly private CommandStack _CommandStack;
        /// <summary>
        /// Band whose TraceColors supply the entries listed by VisibleEntries.
        /// </summary>
        private HorizontalBand _horizontalBand;

        public TransASLegend(CommandStack commandStack, HorizontalBand horizontalBand)
        {
            _CommandStack = commandStack;
            // With U = 1 and V = 0 the box starts at the right edge and the top of the inner area,
            // as ComputeBoxPosition shows.
            upos = 1.0;
            vpos = 0.0;

            ZOrder = 200;        // Legend text is to be drawn over axises and grid

            _horizontalBand = horizontalBand;

            // The singleton's event keeps a reference to this legend until Dispose(true) removes
            // the handler.
            ApplicationVersion.Instance.ApplicationVersionTypeChanged += Instance_ApplicationVersionTypeChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ApplicationVersion.Instance.ApplicationVersionTypeChanged -= Instance_ApplicationVersionTypeChanged;
            }

            base.Dispose(disposing);
        }

        private void Instance_ApplicationVersionTypeChanged(object sender, ApplicationEventArgs e)
        {
            // Each assignment goes through a setter that coerces the value and calls NeedsRedraw,
            // so ShowOverload = true is stored as false here.
            if(e.VersionType == ApplicationVersionType.RFFence)
            {
                ShowWaveformBNCSource = true;
                ShowWaveformFileName = true;
                ShowOverload = true;
            }
        }

        /// <summary>
        /// The flags are read through their getters, so under RFFence the description records the
        /// forced values, not the stored fields.
        /// </summary>
        public LegendDescription GetDescription(int yBand)
        {
            LegendDescription description = new LegendDescription();

            description.FontDescription = FontDescription;
            description.UPos = UPos;
            description.VPos = VPos;
            description.Visible = Visible;
            description.Band = yBand;

            // Customized legend
            description.ShowWaveformSource = ShowWaveformSource;
            description.ShowWaveformBNCSource = ShowWaveformBNCSource;
            description.ShowWaveformFileName = ShowWaveformFileName;
            description.ShowOverload = ShowOverload;

            return description;
        }

        /// <summary>
        /// Every setter calls NeedsRedraw, and the RFFence coercion also applies to values coming
        /// from the description.
        /// </summary>
        public void SetDescription(LegendDescription desc)
        {
            FontDescription = desc.FontDescription;
            UPos = desc.UPos;
            VPos = desc.VPos;
            Visible = desc.Visible;

            // Customized legend
            ShowWaveformSource = desc.ShowWaveformSource;
            ShowWaveformBNCSource = desc.ShowWaveformBNCSource;
            ShowWaveformFileName = desc.ShowWaveformFileName;
            ShowOverload = desc.ShowOverload;
        }

        // Customized legend
        public bool ShowWaveformSource
        {
            get
            {
                return _ShowWaveformSource;
            }
            set
            {
                _ShowWaveformSource = value;
                NeedsRedraw();
            }
        }

        public bool ShowWaveformBNCSource
        {
            get
            {
                // Under RFFence the getter ignores the field, and the setter overwrites the field
                // with true, so the user's earlier choice is lost.
                if(ApplicationVersion.Instance.VersionType == ApplicationVersionType.RFFence)
                    return true;

                return _ShowWaveformBNCSource;
            }
            set
            {
                if(ApplicationVersion.Instance.VersionType == ApplicationVersionType.RFFence)
                    value = true;

                _ShowWaveformBNCSource = value;
                NeedsRedraw();
            }
        }

        public bool ShowWaveformFileName
        {
            get
            {
                // Forced on under RFFence in the same way as ShowWaveformBNCSource.
                if(ApplicationVersion.Instance.VersionType == ApplicationVersionType.RFFence)
                return true;

                return _ShowWaveformFileName;
            }
            set
            {
                if(ApplicationVersion.Instance.VersionType == ApplicationVersionType.RFFence)
                    value = true;

                _ShowWaveformFileName = value;
                NeedsRedraw();
            }
        }

        public bool ShowOverload
        {
            get
            {
                // Unlike the other two flags, this one is forced off under RFFence in both the
                // getter and the setter.
                if(ApplicationVersion.Instance.VersionType == ApplicationVersionType.RFFence)
                    return false;

                return _ShowOverload;
            }
            set
            {
                if(ApplicationVersion.Instance.VersionType == ApplicationVersionType.RFFence)
                    value = false;

                _ShowOverload = value;
                NeedsRedraw();
            }
        }

        public void ResetOverload()
        {
            // Does nothing under RFFence; otherwise the reset waits for the next OnDraw.
            if(ApplicationVersion.Instance.VersionType == ApplicationVersionType.RFFence)
                return;

            _ResetOverload = true;
            NeedsRedraw();
        }

        /// <summary> Create a new brush for (optionally the printer) label scribbling. </summary>
        protected override Brush CreateLabelTextBrush(bool isPrinter)
        {
            return base.CreateLabelTextBrush(isPrinter);
        }

        /// <summary> Create a pen to draw the border of the legend text box (printer or not). </summary>
        protected override Pen CreateBorderPen(bool isPrinter)
        {
            return base.CreateBorderPen(isPrinter);
        }

        /// <summary> Create a new brush for the background of the drawing element
        /// (optionally the printer). </summary>
        protected override Brush CreateBackgroundBrush(bool isPrinter)
        {
            return base.CreateBackgroundBrush(isPrinter);
        }

        /// <summary> Calculate the box position from the U and V position
        /// of the legend inside its cell. </summary>
        protected override RectangleF ComputeBoxPosition(DrawingContext c, SizeF size)
        {
            RectangleF cell = CellBounds;
            RectangleF inner = RectangleF.FromLTRB(cell.Left + marginLeft, cell.Top + marginTop,
                                      cell.Right - marginRight, cell.Bottom - marginBottom);
            // The fraction spans only the free space: inner width 100, box width 40 and UPos 0.5
            // give x = inner.Left + 30. A box wider than the inner area sits at inner.Left.
            float x = inner.Left + (float)UPos * Math.Max(0, inner.Width - size.Width);
            float y = inner.Top + (float)VPos * Math.Max(0, inner.Height - size.Height);
            // Cached for PointTest, MouseDown and SetToScreenPos, which run outside the drawing
            // pass.
            _BoxPosition = new RectangleF(x, y, size.Width, size.Height);
            _BoxSize = size;
            return _BoxPosition;
        }

        /// <summary> Test if this element lies within the required distance from the position
        /// given in the context. </summary>
        /// <returns> The results (if any) are yielded back to the caller. </returns>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            RectangleF box = RectangleF.FromLTRB(_BoxPosition.Left + paddingLeft,
                                _BoxPosition.Top + paddingTop,
                                _BoxPosition.Right - paddingRight,
                                _BoxPosition.Bottom - paddingBottom);
            box = _BoxPosition;

            float x = ctx.X, y = ctx.Y;     // position in mm

            // Hits on the left edge and then the right edge count within 2 mm and report their
            // distance.
            double dist = AuxMath.DistancePointToLine(box.X, box.Y, box.X, box.Y + box.Height, x, y);
            if (dist < 2)
            {
                yield return new PointTestResult(this, dist, 1);
            }
            dist = AuxMath.DistancePointToLine(box.X + box.Width, box.Y, box.X + box.Width, box.Y + box.Height, x, y);
            if (dist < 2)
            {
                yield return new PointTestResult(this, dist, 1);
            }

            // Both ends of these segments are the same point, so these checks measure the distance
            // to the top-left and bottom-right corners.
            dist = AuxMath.DistancePointToLine(box.X, box.Y, box.X, box.Y, x, y);
            if (dist < 2)
            {
                yield return new PointTestResult(this, dist, 1);
            }
            dist = AuxMath.DistancePointToLine(box.Right, box.Bottom, box.Right, box.Bottom, x, y);
            if (dist < 2)
            {
                yield return new PointTestResult(this, dist, 1);
            }

            // Check, if inside the box.
            if (box.Contains(x, y))
            {
                // Inside the box the result has distance 0 and 2 as its third argument, not 1; a
                // point near an edge inside the box yields several results.
                yield return new PointTestResult(this, 0, 2);
            }
        }

        /// <summary> Return the MouseCursor to be shown when the mouse is over this element. </summary>
        public override Cursor GetCursor()
        {
            return Cursors.SizeAll;
        }

        /// <summary> The U and V position of the text box.
        ///
        ///  The position should lie in the range [0, 1]. </summary>
        public double UPos
        {
            get
            {
                // NaN or infinity reads as 0; the setter does not clamp, but SetToScreenPos passes
                // only values clamped to [0, 1] or NaN.
                if (AuxMath.IsFinite(upos) == false)
                {
                    return 0;
                }
                return upos;
            }

            set
            {
                upos = value;
                NeedsRedraw();
            }
        }

        /// <summary> The V position of the text box, see UPos. </summary>
        public double VPos
        {
            get
            {
                if (AuxMath.IsFinite(vpos) == false)
                {
                    return 0;
                }
                return vpos;
            }

            set
            {
                vpos = value;
                NeedsRedraw();
            }
        }

        /// <summary> Mouse button pressed on this element. Starts dragging the legend box. </summary>
        public override bool MouseDown(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState)
        {
            // Offset is measured against the cached box, so it relies on a layout having run.
            dragOfsX = point.X - _BoxPosition.Left;
            dragOfsY = point.Y - _BoxPosition.Top;

            _CommandStack.BreakMerging();
            // The base always receives isSender true and Clicked, whatever the caller passed; the
            // event is always reported as handled.
            base.MouseDown(e, point, true, MouseState.Clicked);
            return true;
        }

        /// <summary> The mouse moves across the screen. </summary>
        public override bool MouseMove(MouseEventArgs e, PointF point, bool isSender,
                                     MouseState mouseState, CartesianAxis axis)
        {
            // Only left-button moves reposition, and each one executes its own LegendMoveCommand
            // through SetToScreenPos.
            if ((e.Button == MouseButtons.Left))
            {
                SetToScreenPos(point.X - dragOfsX, point.Y - dragOfsY);
                NeedsRedraw();
            }
            // The base receives Inactive and no axis whatever the caller passed.
            base.MouseMove(e, point, isSender, MouseState.Inactive, null);
            return true;
    }

        /// <summary> Mouse button was released after a mouse move. Finalizes
        /// dragging or requests the popup menu. </summary>
        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState)
        {
            _CommandStack.BreakMerging();
            // A right-button release also ends the drag bracket above before the popup is
            // requested.
            if (e.Button == MouseButtons.Right	)
            {
                RequestPopupMenu();
            }
            base.MouseUp(e, mousePosMm, true, MouseState.Inactive);
        }

        /// <summary>
        /// Builds one string per entry in VisibleEntries order, so index i matches the entry drawn
        /// at i in OnDraw.
        /// </summary>
        private string[] GetLegendTexts()
        {
            List<DrawingElement> visibleEntries = VisibleEntries();
            string[] texts = new string[visibleEntries.Count];
            for (int i = 0; i < visibleEntries.Count; i++)
            {
                // Only TpcWaveformBase entries have a reference; for others the BNC part is used
                // instead.
                string reference = null;
                var entry = visibleEntries[i];
                if (entry is TpcWaveformBase)
                {
                    reference = (visibleEntries[i] as TpcWaveformBase).Reference;
                }

                WaveformNameParts parts = null;
                // Digital and bus waveforms use their whole legend text as the name, with no
                // parsing.
                if(entry is TpcDigitalWaveform || entry is TpcBusWaveform)
                {
                    parts = new WaveformNameParts(entry.LegendText, null, null);
                }
                else
                {
                    parts = StringUtils.ParseWaveformName(visibleEntries[i].LegendText);
                }

                // texts[i] starts as null, and C# string concatenation treats null as empty.
                // Example: formula F, name N, no reference, BNC B, file names off gives "F(N B)".
                if (!String.IsNullOrEmpty(parts.FormulaName))
                    texts[i] += parts.FormulaName + "(";


                texts[i] += parts.Name;
                if (ShowWaveformBNCSource)
                {
                    if (!string.IsNullOrEmpty(reference))
                    {
                        if (ShowWaveformFileName && !String.IsNullOrEmpty(parts.File))
                        {
                            // When a file part follows, the reference is closed with a comma
                            // rather than a parenthesis.
                            texts[i] += " (" + reference + ",";
                        }
                        else
                        {
                            texts[i] += " (" + reference + ")";
                        }
                    }
                    else
                    {
                        // Without a reference, the parsed BNC part is shown.
                        texts[i] += " " + parts.BNC;
                    }
                }

                if (ShowWaveformFileName)
                {
                    if (ShowWaveformBNCSource && !String.IsNullOrEmpty(reference) && !String.IsNullOrEmpty(parts.File))
                    {
                        // Only in this case is the file text shown without its first character.
                        string file = parts.File;
                        //remove BAR
                        file = file.Remove(0, 1);
                        texts[i] += " " + file;
                    }
                    else
                    {
                        // An empty file part adds only a space, which the Trim below removes from
                        // the end.
                        texts[i] += " " + parts.File;
                    }
                }

                if (!String.IsNullOrEmpty(parts.FormulaName))
                    texts[i] += ")";

                // Trim strips only leading and trailing spaces, such as the one added before an
                // empty BNC part.
                texts[i] = texts[i].Trim();

            }
            return texts;
        }

        /// <summary>
        /// Flattens the entries of all trace colour boxes in band order, skipping null and
        /// invisible curves.
        /// </summary>
        protected override List<DrawingElement> VisibleEntries()
        {
            // combine all TraceColorBoxes to one list
            List<DrawingElement> visibleEntries = new List<DrawingElement>();

            foreach(TraceColorBoxes entry in _horizontalBand.TraceColors)
            {
                foreach(AbstractCurve e in entry.Entries)
                {
                    if(e != null && e.Visible)
                    {
                        visibleEntries.Add(e);
                    }
                }
            }
            return visibleEntries;
        }

        protected override SizeF GetContentSize(DrawingContext c)
        {
            using (Font font = CreateLabelFont(FontDescription))
            {
                // Column widths come from the legend texts, and row height from a fixed sample
                // string; ComputeSize combines them into the box size.
                float[] maxTextLength = GetMaxTextLengths(c, font, GetLegendTexts());
                SizeF fullSize = c.graphics.MeasureText("Abcdefg", font);     // textBox heigth
                float fullHeight = fullSize.Height;
                return ComputeSize(maxTextLength, fullHeight);
            }
        }

        protected float[] GetMaxTextLengths(DrawingContext c, Font font, string[] texts)
        {
            // Entry i goes to column i % columns. With 3 columns and 5 texts, column 0 takes the
            // wider of texts 0 and 3. With fewer texts than columns the array shrinks to the text
            // count.
            int maxRows = Math.Min(texts.Length, columns);
            float[] widths = new float[maxRows];
            for (int i = 0; i < texts.Length; i++)
            {
                SizeF size = c.graphics.MeasureText(texts[i], font);
                float width = size.Width;
                int col = i % columns;      // column to be processed
                widths[col] = Math.Max(widths[col], width);
            }
            return widths;
        }

        /// <summary> Set bounds of this drawing elemen. The size of the drawing object
        /// is determined by a call to GetBaseSize(...) or GetContentSize(...). </summary>
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            DrawingElement de = this;
            base.SetDrawingBounds(bounds, c);
        }

        /// <summary> Draw the content of this element to the given (printer) graphics context. </summary>
        protected override void OnDraw(DrawingContext context)
        {
            // Box bounds must be computed before BorderBounds is read for drawing.
            CalculateBoxBounds(context);
            RectangleF box = BorderBounds;
            RectangleF clip = box;
            clip.Inflate(0.5f, 0.5f);   // inflate clip for correct margins (because of setpixel-Bug)
            context.graphics.SetClip(clip);
            using (Font font = CreateLabelFont(FontDescription))
            {
                // The printer brush is used only for real printing, not for snapshots.
                using (Brush brush = CreateLabelTextBrush(context.IsPrinter && !context.IsSnapshot))
                {
                    string[] texts = GetLegendTexts();
                    float[] maxTextLength = GetMaxTextLengths(context, font, texts);
                    SizeF fullSize = context.graphics.MeasureText("Abcdefg", font);     // textBox heigth
                    float fullHeight = fullSize.Height;

                    DrawBackground(context, box);

                    List<DrawingElement> visibleEntries = VisibleEntries();
                        
                    for (int i = 0; i < visibleEntries.Count; i++)
                    {
                        // The overload flag is pushed into every TpcWaveform on each draw, so a
                        // change to ShowOverload takes effect on the next redraw.
                        if(visibleEntries[i] is TpcWaveform)
                        {
                            (visibleEntries[i] as TpcWaveform).ShowOverloadStatus = ShowOverload;

                            // The request is cleared only after the loop, so every waveform in
                            // this pass gets the reset.
                            if(_ResetOverload == true)
                                (visibleEntries[i] as TpcWaveform).ResetOverload();
                        }

                        // Entry positions are relative to the box and are shifted by its origin
                        // here.
                        RectangleF bp = ComputeEntryPos(i, maxTextLength, fullHeight);
                        bp.X += box.X;
                        bp.Y += box.Y;

                        // A 10 mm sample area sits on the left, and the text starts 11 mm in,
                        // leaving a 1 mm gap.
                        RectangleF leg = bp;                        
                        leg.Width = 10;     //size of box for the colour before the text
                        bp.X += 11;
                        bp.Width -= 11;
                        visibleEntries[i].DrawLegendSample(context, leg);

                        context.graphics.DrawText(texts[i], font, brush, bp);
                        // Restores the legend clip after each entry, so the next entry starts with
                        // the same clip.
                        context.graphics.SetClip(clip);
                    }

                    //disable overload mark
                    if(_ResetOverload == true)
                        _ResetOverload = false;

                    // Drawn last so the border lies over the entries.
                    DrawBorder(context, box);
                }
            }
        }

        /// <summary> Move the box this legend so the box position in screen coorinates is
        /// (x, y) if possible. The item is moved using a command, so it can be undone. </summary>
        public void SetToScreenPos(float x, float y)
        {
            // Reverses ComputeBoxPosition, using the last laid-out box size.
            RectangleF cell = CellBounds;
            RectangleF inner = RectangleF.FromLTRB(cell.Left + marginLeft, cell.Top + marginTop,
                                                   cell.Right - marginRight, cell.Bottom - marginBottom);

            // Example: inner.Left 10, inner width 100, box width 40 and x = 40 give 30 / 60 = 0.5,
            // clamped to [0, 1]. When the box fills the inner area the divisor is 0, giving 1, 0
            // or NaN, and UPos then reads NaN as 0.
            double upos = Math.Max(0, Math.Min(1, (x - inner.Left) / Math.Max(0, inner.Width - _BoxSize.Width)));
            double vpos = Math.Max(0, Math.Min(1, (y - inner.Top) / Math.Max(0, inner.Height - _BoxSize.Height)));

            // The position is not written here; executing the command on the stack applies it.
            LegendMoveCommand cmd = new LegendMoveCommand(this, upos, vpos);
            _CommandStack.ExecuteCommand(cmd);
        }
  }
}
