/*
 * Shows a text label inside a plot cell, placed at relative coordinates from 0 to 1 within the
 * cell's margin area, with an optional border and background. The text the user enters is kept in
 * ReplaceText with variable placeholders; UpdateFormulaValue fetches the variables from the plot's
 * ExternDisplayElements, formats doubles using NumberFormat, NumberOfDigits and ShowUnit, and
 * writes the resolved string to Text, which is parsed into LineElements. Each draw runs
 * CalculateBoxBounds, which lays those elements out as GDI elements and pushes the box back inside
 * the cell; OnDraw then paints the border and the text. A left-button drag turns the pointer
 * position back into relative coordinates and runs a PlotTextMoveCommand on the shared command
 * stack. GetDescription and SetDescription convert the state to and from a PlotTextDescription,
 * which is also used for clipboard copies.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.DataSources;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.HdfFiles;
using Solrilor.Utils;
using Solrilor.Utils.Command;
using Solrilor.Utils.Extensions;
using Solrilor.Utils.Language;
using Font = System.Drawing.Font;

namespace Solrilor.Plots
{
    public class PlotText : DrawingElement, ITextNumberFormatting, ITextProperties
    {
        #region Defines

        /// <summary>
        /// Distance from the box's top-left corner to the point where the left button went down.
        /// MouseMove subtracts it so the grabbed point stays under the pointer instead of the
        /// corner jumping to it.
        /// </summary>
        protected float dragOfsX, dragOfsY;
        /// <summary>
        /// Relative position inside the margin area, where 0 is the left or top edge and 1 is the
        /// right or bottom edge. The UPos and VPos getters report 0 when the stored value is not
        /// finite.
        /// </summary>
        protected double upos, vpos;
        /// <summary>
        /// Box from the last CalculateBoxBounds call, in drawing coordinates. PointTest and the
        /// drag offsets rely on it, so it must be laid out before the first hit test.
        /// </summary>
        protected RectangleF _boxBounds;
        /// <summary>
        /// Screen and printer fonts. For printer output that is not a snapshot, CalculateBoxBounds
        /// rebuilds the printer font from the screen font and scales it.
        /// </summary>
        protected FontDescription _FontDescription, _FontPrinterDescription;
        protected SizeF _TextboxSize;
        /// <summary>
        /// One ExtCachedImage for each image element in the text. It is rebuilt every time
        /// ReplaceText is set and is passed to both layout and drawing.
        /// </summary>
        protected CacheList cachedObjects = new CacheList();
        protected List<LineElement> _textElements = new List<LineElement>();
        /// <summary>
        /// SetMouseUp and SetMouseMoving set these flags, and each of them leaves exactly one of
        /// the two true.
        /// </summary>
        protected bool IsMouseMoving, IsMouseUp;

        private int _NumberOfDigits;
        private bool _ShowUnit;
        private NumberFormattingMode _NumberFormat;
        private string _ReplaceText;
        /// <summary>
        /// Set by a right-button MouseDown, so that only a right release after a right press opens
        /// the popup menu.
        /// </summary>
        private bool rightClicked;
        private readonly CommandStack commandStack;
        #endregion

        /// <summary>
        /// Defaults are four digits with the unit shown. Both fonts and the text color start from
        /// the display's default text item settings.
        /// </summary>
        public PlotText(CommandStack commandStack, TransASPlotBase plot)
        {
            this.commandStack = commandStack;
            _plot = plot;
            _NumberFormat = default(NumberFormattingMode);
            _NumberOfDigits = 4;
            _ShowUnit = true;
            _FontDescription = plot.WfmDisplay.ExternDisplayElements.DefaultTextItemFont;
            _FontPrinterDescription = plot.WfmDisplay.ExternDisplayElements.DefaultTextItemFont;
            _textColor = plot.WfmDisplay.ExternDisplayElements.DefaultTextItemColor;
            ZOrder = 199;
        }

        /// <summary>
        /// u and v are clamped to [0,1]; for example u = 1.3 becomes 1.0 and -0.2 becomes 0.
        /// Setting ReplaceText after Text resolves the variables, so Text ends up holding the
        /// resolved string rather than the template.
        /// </summary>
        public PlotText(CommandStack commandStack, string text, double u, double v, TransASPlotBase plot)
            : this(commandStack, plot)
        {
            upos = Math.Min(1.0, Math.Max(0.0, u));
            vpos = Math.Min(1.0, Math.Max(0.0, v));
            Text = text;
            ReplaceText = text;
        }

        public PlotText(CommandStack commandStack, string text, double u, double v, TrackCursor cursor, TransASPlotBase plot)
            : this(commandStack, text, u, v, plot)
        {
            _cursor = cursor;
        }

        private BorderType _borderType = BorderType.Simple;
        public BorderType BorderType
        {
            get { return _borderType; }
            set
            {
                // An unchanged value returns early, which skips reformatting the variables and the
                // redraw.
                if (_borderType == value) return;
                _borderType = value;
                InvalidateElement();
            }
        }


        /// <summary>
        /// Unlike BorderType, this setter and the two after it invalidate on every assignment, even
        /// when the value is unchanged.
        /// </summary>
        public NumberFormattingMode NumberFormat
        {
            get { return _NumberFormat; }
            set
            {
                _NumberFormat = value;
                InvalidateElement();
            }
        }

        public int NumberOfDigits
        {
            get { return _NumberOfDigits; }
            set
            {
                _NumberOfDigits = value;
                InvalidateElement();
            }
        }

        public bool ShowUnit
        {
            get { return _ShowUnit; }
            set
            {
                _ShowUnit = value;
                InvalidateElement();
            }
        }

        /// <summary>
        /// Reformats every variable in the ReplaceText template with the current format settings,
        /// rewrites Text and then asks for a redraw.
        /// </summary>
        public virtual void InvalidateElement()
        {
            UpdateFormulaValue(ReplaceText);
            NeedsRedraw();
        }

        /// <summary>
        /// The lookup starts out case-insensitive, but UpdateFormulaValue replaces it with the
        /// dictionary returned by GetVariableValues, so the comparer used after that is whatever
        /// that dictionary uses.
        /// </summary>
        Dictionary<string, VariableWrapper> _variables = new Dictionary<string, VariableWrapper>(StringComparer.InvariantCultureIgnoreCase);
        public Dictionary<string, VariableWrapper> Variables
        {
            get { return _variables; }
        }

        public FontDescription FontDescription
        {
            get { return _FontDescription; }
            set
            {
                _FontDescription = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Setting this does not trigger a redraw, and printer layout overwrites it anyway.
        /// </summary>
        public FontDescription FontPrinterDescription
        {
            get { return _FontPrinterDescription; }
            set { _FontPrinterDescription = value; }
        }

        /// <summary>
        /// if valriables (from Measurement/Derived Value are sued, then the ReplaceText holds the Variables the text was originally defined with. The Text holds the resolved information for printing
        /// </summary>
        public string ReplaceText
        {
            get { return _ReplaceText; }
            set
            {
                // Order matters here. Text is first set to the raw template, then
                // UpdateFormulaValue replaces it with the resolved string. In the Viewer edition
                // that update returns early, so Text keeps the template. The image cache is built
                // by parsing the Text that results.
                _ReplaceText = value;
                Text = value;
                UpdateFormulaValue(value);
                cachedObjects.Clear();
                List<LineElement> text = LanguageEngine.ParseSimpleText(Text);
                List<ImageElement> images = LanguageEngine.GetAllElements<ImageElement>(text);
                foreach (ImageElement image in images)
                {
                    cachedObjects.Add(new ExtCachedImage(image));
                }
            }
        }

        public List<LineElement> TextElements
        {
            get { return _textElements; }
            set { _textElements = value; }
        }

        /// <summary>
        /// Positioned GDI elements that CalculateBoxBounds produces and OnDraw consumes.
        /// </summary>
        private List<GdiElement> _gdiTextElements = new List<GdiElement>();
        protected List<GdiElement> GdiTextElements
        {
            get { return _gdiTextElements; }
            set { _gdiTextElements = value; }
        }

        private string _text;
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                // Every assignment parses the text again into line elements.
                TextElements = LanguageEngine.ParseSimpleText(_text);
                NeedsRedraw();
            }
        }

        private Color _textColor;
        public Color TextColor
        {
            get { return _textColor; }
            set
            {
                _textColor = value;
                NeedsRedraw();
            }
        }

        private float _xPos;
        public float xPos
        {
            get { return _xPos; }
            set { _xPos = value; }
        }

        private float _yPos;
        public float yPos
        {
            get { return _yPos; }
            set { _yPos = value; }
        }

        /// <summary>
        /// The setter, unlike the constructor, does not clamp the value to [0,1].
        /// </summary>
        public double UPos
        {
            get
            {
                if (!AuxMath.IsFinite(upos)) return 0;
                return upos;
            }
            set
            {
                upos = value;
                NeedsRedraw();
            }
        }

        public double VPos
        {
            get
            {
                if (!AuxMath.IsFinite(vpos)) return 0;
                return vpos;
            }
            set
            {
                vpos = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// With the default of Transparent no border space is reserved. Any other color makes
        /// CalculateBoxBounds grow the box by 1 on each side.
        /// </summary>
        private Color _borderColor = Color.Transparent;
        public virtual Color BorderColor
        {
            get { return _borderColor; }
            set
            {
                if (_borderColor.Equals(value)) return;
                _borderColor = value;
                NeedsRedraw();
            }
        }

        private float _borderThickness = 0.5f;
        public float BorderThickness
        {
            get { return _borderThickness; }
            set
            {
                if (_borderThickness == value) return;
                _borderThickness = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Does nothing in the Viewer edition. For a known variable, a double is formatted with the
        /// current settings, any other non-null value uses ToString, and null becomes "NotDefined";
        /// the unit is stored in every case. An unknown name changes no entry, but Text is still
        /// rebuilt from the template.
        /// </summary>
        public void UpdateVariable(string variable, object value, string unit)
        {
            if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Viewer) return;

            if (Variables.ContainsKey(variable))
            {
                VariableWrapper vw = Variables[variable];
                if (value is double)
                {
                    // "NoUnit" is passed to the formatter when units are hidden, and an empty
                    // string otherwise.
                    string showUnit = ShowUnit ? "" : "NoUnit";
                    vw.Value = NumberFormat;
                    vw.Value = StringUtils.NumberToString((double)value, NumberFormat, NumberOfDigits, showUnit);
                }
                else if (value != null)
                {
                    vw.Value = value.ToString();
                }
                else
                {
                    vw.Value = "NotDefined";
                }
                vw.Unit = unit;
            }
            Text = _plot.WfmDisplay.ExternDisplayElements.SetVariableValues(Variables, ReplaceText, ShowUnit);
        }
        /// <summary>
        /// Replaces _variables with a fresh set taken from the template. Only double values are
        /// formatted, and they also record the NumberFormat in use; other values stay as
        /// GetVariableValues returned them.
        /// </summary>
        private void UpdateFormulaValue(string replaceText)
        {
            if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Viewer) return;
            Dictionary<string, VariableWrapper> values = _plot.WfmDisplay.ExternDisplayElements.GetVariableValues(replaceText);
            _variables = values;
            string showUnit = ShowUnit ? "" : "NoUnit";
            foreach (var key in values.Keys)
            {
                VariableWrapper vw = values[key];
                if (vw.Value is double)
                {
                    values[key].NumberFormat = NumberFormat;
                    values[key].Value = StringUtils.NumberToString((double)vw.Value, NumberFormat, NumberOfDigits, showUnit);
                }
            }
            // Text is always rebuilt from the template rather than from the previous Text, so
            // placeholders are still there to substitute.
            Text = _plot.WfmDisplay.ExternDisplayElements.SetVariableValues(Variables, replaceText, ShowUnit);
        }

        /// <summary>
        /// The box is laid out as soon as the bounds change, so hit testing works before the next
        /// draw.
        /// </summary>
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            base.SetDrawingBounds(bounds, c);
            CalculateBoxBounds(c);
        }

        /// <summary>
        /// Multiplies the font size by the print ratio. For example, an original size of 200x100
        /// printed at 400x300 gives a ratio of 2, so a 10pt font becomes 20pt. The size is left as
        /// it is when either size is missing.
        /// </summary>
        public static void ScaleTextSize(DrawingContext c, ref FontDescription description)
        {
            if (c.OriginalSize != null && c.PrintSize != null)
            {
                float scaleRatio = GetScaleRatio(c);
                description.Size = description.Size * scaleRatio;
            }


        }

        /// <summary>
        /// Uses the smaller of the width and height ratios so the text fits in both directions.
        /// Returns -1 when either size is missing.
        /// </summary>
        protected static float GetScaleRatio(DrawingContext c)
        {
            float retVal = -1;
            if (c.OriginalSize != null && c.PrintSize != null)
            {
                float w = GetWRatio(c);
                float h = GetHRatio(c);
                retVal = w < h ? w : h;
            }
            return retVal;
        }

        /// <summary>
        /// Print width divided by original width, or -1 when either size is missing. GetHRatio
        /// below works the same way for height.
        /// </summary>
        protected static float GetWRatio(DrawingContext c)
        {
            if (c.OriginalSize != null && c.PrintSize != null)
            {
                return c.PrintSize.Value.Width / c.OriginalSize.Value.Width;
            }
            return -1;
        }

        protected static float GetHRatio(DrawingContext c)
        {
            if (c.OriginalSize != null && c.PrintSize != null)
            {
                return c.PrintSize.Value.Height / c.OriginalSize.Value.Height;
            }
            return -1;
        }

        protected virtual void CalculateBoxBounds(DrawingContext c)
        {

            double x, y;
            FontDescription descr;

            // For printer output that is not a snapshot, the printer font is taken from the screen
            // font again on each layout before scaling. Screen and snapshot output use the screen
            // font unchanged.
            if (c.IsPrinter && !c.IsSnapshot)
            {
                _FontPrinterDescription = _FontDescription;
                descr = _FontPrinterDescription;
            }
            else
            {
                descr = _FontDescription;
            }

            if (c.IsPrinter && !c.IsSnapshot)
            {
                ScaleTextSize(c, ref descr);
            }

            RectangleF cellBetMargin = GetCellBoundsWithMargin();

            // For example, with a margin area starting at Left 10 with Width 100 and a UPos of
            // 0.95, x = 105. A negative width counts as 0, which pins x to the left edge.
            x = cellBetMargin.Left + UPos * Math.Max(0, cellBetMargin.Width);
            y = cellBetMargin.Top + VPos * Math.Max(0, cellBetMargin.Height);

            RectangleF bounds;

            using (Font font = CreateLabelFont(descr))
            {
                List<GdiElement> gdiText = GdiTextElements;
                // Lays the elements out starting at (x, y), returns the overall size, and replaces
                // the GDI element list through the out parameter.
                bounds = LanguageEngine.CalculateBoxBounds(c.graphics, (float)x, (float)y, font, TextElements, cachedObjects, out gdiText);
                GdiTextElements = gdiText;
            }

            float corrX = 0, corrY = 0;

            // If the box would pass the right edge, it shifts left. With x = 105, a box width of
            // 20 and Right at 110, corrX = 105 - (110 - 20) = 15, giving x = 90.
            if (x + bounds.Width > cellBetMargin.Right)
            {
                corrX = (float)(x - ((cellBetMargin.Right - bounds.Width)));
            }
            // This runs after the right-edge check, so a box wider than the area ends up pinned
            // one unit inside the left edge and overflows on the right.
            if (x - corrX < cellBetMargin.Left + 1)
            {
                corrX = (float)(x - (cellBetMargin.Left + 1));
            }
            x -= corrX;

            // Only overflow at the bottom is corrected. A box taller than the area is moved up
            // past the top edge.
            if (y + bounds.Height > cellBetMargin.Bottom)
            {
                corrY = (float)(y - ((cellBetMargin.Bottom - bounds.Height)));
                y = cellBetMargin.Bottom - bounds.Height;
            }

            // Shifts the already positioned GDI elements by the same correction so the text stays
            // inside the moved box.
            LanguageEngine.OffsetCorrection(corrX, corrY, GdiTextElements);

            _boxBounds = new RectangleF((float)x, (float)y, bounds.Width, bounds.Height);

            // The box grows by 1 unit on each side, 2 units in each dimension in total, so the
            // border does not overlap the text.
            if (!BorderColor.CompareArgb(Color.Transparent))
            {
                _boxBounds.Inflate(1, 1);
            }

            // Stores the font that was actually used for layout, so OnDraw draws with the same
            // size it measured with.
            if (c.IsPrinter && !c.IsSnapshot)
            {
                _FontPrinterDescription = descr;
            }
            else
            {
                _FontDescription = descr;
            }
        }

        protected virtual Font CreateLabelFont(FontDescription description)
        {
            return description.CreateFont();
        }
        /// <summary>
        /// When the background is transparent, the text color is adjusted to contrast with
        /// BackgroundColor; otherwise TextColor is used as it is.
        /// </summary>
        protected virtual Brush CreateLabelTextBrush(bool isPrinter)
        {
            Color color = TextColor;
            Color bgrColor = BackgroundColor;
            if (IsBackgroundTransparent)
            {
                color = GraphicsHelper.MakeContrast(bgrColor, color);
            }
            return new SolidBrush(color);
        }

        /// <summary>
        /// Layout runs again on every draw so that font scaling and edge clamping match the current
        /// context. The border is drawn first and the text is drawn over it.
        /// </summary>
        protected override void OnDraw(DrawingContext c)
        {
            CalculateBoxBounds(c);

            FontDescription description = c.IsPrinter && !c.IsSnapshot ? _FontPrinterDescription : _FontDescription;

            // Draw the box
            Renderer.DrawBorder(c.graphics, _boxBounds, BorderType, IsBackgroundTransparent ? Color.Transparent : BackgroundColor, BorderColor, BorderThickness);

            using (Font font = CreateLabelFont(description))
            {
                using (Brush textBrush = CreateLabelTextBrush(c.IsPrinter && !c.IsSnapshot))
                {
                    LanguageEngine.DrawElements(c.graphics, font, textBrush, cachedObjects, GdiTextElements);
                }
            }
        }

        /// <summary>
        /// Yields at most one result, and only when the point is inside the last laid-out box.
        /// </summary>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            RectangleF bound = _boxBounds;
            if (bound.Contains(ctx.X, ctx.Y))
            {
                yield return new PointTestResult(this, 0, 2);
            }
        }

        public override Cursor GetCursor()
        {
            return Cursors.SizeAll;
        }

        /// <summary>
        /// A right press only marks the label for the popup menu. A left press records the grab
        /// offset and breaks command merging on the command stack. Any other button is not handled.
        /// </summary>
        public override bool MouseDown(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState)
        {
            if (e.Button == MouseButtons.Right)
            {
                rightClicked = true;
                return true;
            }

            if (e.Button == MouseButtons.Left)
            {
                dragOfsX = point.X - _boxBounds.Left;
                dragOfsY = point.Y - _boxBounds.Top;
                commandStack.BreakMerging();
                return true;

            }
            return false;
        }

        /// <summary>
        /// Only a left-button drag moves the label, but the move is reported as handled for every
        /// button.
        /// </summary>
        public override bool MouseMove(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState, CartesianAxis axis)
        {
            if (e.Button == MouseButtons.Left)
            {
                SetToScreenPos(point.X - dragOfsX, point.Y - dragOfsY);
                NeedsRedraw();
            }
            return true;
        }

        protected void SetMouseUp()
        {
            IsMouseMoving = false;
            IsMouseUp = true;
        }

        protected void SetMouseMoving()
        {
            IsMouseMoving = true;
            IsMouseUp = false;
        }

        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState)
        {
            // A right release opens the popup menu only if a right press was recorded. Any other
            // release breaks command merging, checks for a double click and passes on to the base
            // class as a click.
            if ((e.Button == MouseButtons.Right) && rightClicked)
            {
                RequestPopupMenu();
                rightClicked = false;
            }
            else
            {
                commandStack.BreakMerging();
                bool hasDblClickEvent = CheckForDoubleClick(e);
                if (hasDblClickEvent)
                {
                    RequestDoubleClick();
                }
                base.MouseUp(e, mousePosMm, true, MouseState.Clicked);
            }
            SetMouseUp();
        }


        TrackCursor _cursor = null;
        TransASPlotBase _plot = null;

        /// <summary>
        /// Converts a drawing position into clamped relative coordinates. For example, with Left at
        /// 10 and Width 100, x = 60 gives 0.5 and x = 200 gives 1. The change goes through the
        /// command stack as a PlotTextMoveCommand.
        /// </summary>
        public virtual void SetToScreenPos(float x, float y)
        {
            RectangleF cellBetMargin = GetCellBoundsWithMargin();

            double upos = Math.Max(0, Math.Min(1, (x - cellBetMargin.Left) / Math.Max(0, cellBetMargin.Width)));
            double vpos = Math.Max(0, Math.Min(1, (y - cellBetMargin.Top) / Math.Max(0, cellBetMargin.Height)));

            var cmd = new PlotTextMoveCommand(this, (double)upos, (double)vpos);
            commandStack.ExecuteCommand(cmd);
        }

        /// <summary>
        /// The cell bounds shrunk by the four margins. All placement and clamping use this area.
        /// </summary>
        protected RectangleF GetCellBoundsWithMargin()
        {
            return RectangleF.FromLTRB(
                CellBounds.Left + marginLeft, CellBounds.Top + marginTop,
                CellBounds.Right - marginRight, CellBounds.Bottom - marginBottom);
        }

        #region Serialization support

        /// <summary>
        /// Saves the template text, not the resolved text. The band index is the position of the
        /// containing HorizontalBand in the first YBandLayout of the enclosing RLayout. A
        /// transparent background is stored as Color.Transparent.
        /// </summary>
        public PlotTextDescription GetDescription()
        {
            PlotTextDescription desc = new PlotTextDescription();

            desc.Text = ReplaceText;
            desc.FontDescription = FontDescription;
            desc.Color = TextColor;
            desc.UPos = UPos;
            desc.VPos = VPos;
            HorizontalBand hb = Container as HorizontalBand;
            RLayout wfLayout = hb.Container.Container as RLayout;
            YBandLayout[] vLayouts = wfLayout.GetObjectsOfTypeFromContainer<YBandLayout>();
            desc.Band = vLayouts[0].HorizontalBands.IndexOf(hb);
            desc.NumberFormat = this.NumberFormat;
            desc.NumberOfDigits = this.NumberOfDigits;
            desc.ShowUnit = this.ShowUnit;

            Color backColor = IsBackgroundTransparent ? Color.Transparent : this.BackgroundColor;

            desc.BackColor = backColor;
            desc.BorderType = this.BorderType;
            desc.BorderThickness = this.BorderThickness;
            desc.BorderColor = this.BorderColor;
            return desc;
        }

        public void SetDescription(PlotTextDescription desc)
        {
            SetDescription(desc, true);
        }

        /// <summary>
        /// A null description is ignored. The format setters run after ReplaceText, and each one
        /// invalidates the element again, so the final Text reflects the restored format settings.
        /// The position is restored only when setLocation is true.
        /// </summary>
        public void SetDescription(PlotTextDescription desc, bool setLocation)
        {
            if (desc == null)
            {
                return;
            }

            Text = desc.Text;
            ReplaceText = desc.Text;
            if (setLocation)
            {
                UPos = desc.UPos;
                VPos = desc.VPos;
            }
            FontDescription = desc.FontDescription;
            TextColor = desc.Color;
            NumberFormat = desc.NumberFormat;
            NumberOfDigits = desc.NumberOfDigits;
            ShowUnit = desc.ShowUnit;
            BackgroundColor = desc.BackColor;
            BorderType = desc.BorderType;
            BorderThickness = desc.BorderThickness;
            BorderColor = desc.BorderColor;
        }

        /// <summary>
        /// Copies the same description used for serialization to the clipboard as XML.
        /// </summary>
        public override void CopyToClipboard()
        {
            PlotTextDescription desc = GetDescription();
            XmlClipboardObject<PlotTextDescription> clipboardObject = new XmlClipboardObject<PlotTextDescription>(desc);
            clipboardObject.CopyToClipboard();
        }

        #endregion

        #region ITextProperties Members

        /// <summary>
        /// Explicit interface member that returns the base class's background transparency.
        /// </summary>
        bool ITextProperties.IsBackgroundTransparent
        {
            get { return base.IsBackgroundTransparent; }
        }


        #endregion
    }
}
