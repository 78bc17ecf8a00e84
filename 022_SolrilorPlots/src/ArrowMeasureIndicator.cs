/*
 * Draws and edits a measurement between two track cursors: a bold arrow joining the cursors'
 * points on their waveforms, thin extension lines, and a bordered box that shows the formatted
 * difference. Each render first runs OnPrepareDrawing, which formats the difference into _text and
 * lays out _boxBounds around the stored arrow position. OnDraw then places the lines and the box
 * from those two results. GetArrowBounds and PointTest also read _boxBounds, so hit tests follow
 * the last prepared layout. Mouse dragging moves InitialArrowPosition across the measured axis,
 * and a cursor value change only requests a redraw. GetDescription and SetDescription convert the
 * settings to and from a description object, which CopyToClipboard uses.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Solrilor.DataSources;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;
using Solrilor.Utils.Extensions;

namespace Solrilor.Plots
{
    /// <summary>
    /// Measurement arrow drawn between two track cursors. Time draws a horizontal arrow with
    /// the label box above it, and Amplitude draws a vertical arrow with the label box to its left
    /// and the text rotated.
    /// </summary>
    public class ArrowMeasureIndicator
        : DrawingElement, ITextNumberFormatting, ITextProperties
    {
        public const int DefaultNumberOfDigits = 4;

        /// <summary>
        /// Owning plot: supplies the default font and the waveform list used to resolve
        /// _CachedAttachedWaveformID, and receives forwarded cursor right-clicks.
        /// </summary>
        private TransASPlotBase _plot;
        private BorderType _borderType = BorderType.Square;
        private float _borderThickness = 0.5f;
        private Color _textColor = Color.White;
        private NumberFormattingMode _NumberFormat;
        private int _NumberOfDigits;
        private bool _ShowUnit;
        private string _ReplaceText;
        private string _text;
        private Color _borderColor;
        /// <summary>
        /// Arrow position in scale units, not screen units: a Y-scale value for Time and an X-scale
        /// value for Amplitude. NaN means not yet placed, and OnPrepareDrawing seeds it from a
        /// cursor point on the next layout.
        /// </summary>
        private double _initialArrowPosition = double.NaN;
        private TrackCursor _cursor1;
        private TrackCursor _cursor2;
        private MeasureType _measureType;
        /// <summary>
        /// Label box in screen coordinates, rebuilt by OnPrepareDrawing. OnDraw, GetArrowBounds and
        /// PointTest read it, so before the first prepare it is empty and hit tests on the box
        /// fail.
        /// </summary>
        private RectangleF _boxBounds = RectangleF.Empty;
        private FontDescription _FontDescription;
        /// <summary>
        /// Reference ID of the second cursor's waveform, read by SetDescription and resolved later
        /// by FinishInitializingMeasureIndicator.
        /// </summary>
        private string _CachedAttachedWaveformID;
        /// <summary>
        /// Screen distance between the press point and the arrow at MouseDown, kept so that
        /// dragging does not make the arrow jump to the pointer.
        /// </summary>
        private double dragOffset = double.NaN;
        /// <summary>
        /// Side result of PointTest, read by GetCursor; it is true only when the last hit test
        /// landed on the arrow line and not just on the box.
        /// </summary>
        private bool _insideArrowBounds;
        /// <summary>
        /// How far each extension line runs past the arrow line.
        /// </summary>
        private float _ShortLineLength = 2f;
        /// <summary>
        /// Gap between the box edge and the arrow line; OnPrepareDrawing and OnDraw must both use
        /// it so that the arrow sits exactly at InitialArrowPosition.
        /// </summary>
        private float _txtLineOffset = 2f;

        /// <summary>
        /// Both cursors must be non-null, because SetEventHandlers subscribes to them at once; the
        /// plot must be non-null as well, since its display supplies the default font.
        /// </summary>
        public ArrowMeasureIndicator(TrackCursor cursor1, TrackCursor cursor2, MeasureType type, TransASPlotBase plot)
        {
            _plot = plot;
            _NumberFormat = NumberFormattingMode.Flexible;
            _NumberOfDigits = DefaultNumberOfDigits;
            _ShowUnit = true;
            _cursor1 = cursor1;
            _cursor2 = cursor2;
            _measureType = type;
            _FontDescription = _plot.WfmDisplay.ExternDisplayElements.DefaultTextItemFont;
            ZOrder = 199;
            SetEventHandlers();
        }

        #region Properties

        public Color TextColor
        {
            get { return _textColor; }
            set
            {
                _textColor = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Type of Border for the Measurement Arrow Indicator or None.
        /// </summary>
        /// <remarks>Square means that a Rectangle is drawn around the Location of the DrawingIndicator.</remarks>
        public BorderType BorderType
        {
            get { return _borderType; }
            set
            {
                if (_borderType == value) return;
                _borderType = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Description:Color of the Border of the Arrow.
        /// </summary>
        public Color BorderColor
        {
            get
            {
                // A transparent stored border colour means "follow the waveform": the first
                // cursor's waveform colour is returned whenever a waveform is attached.
                if (Cursor1.AttachedWaveform != null && _borderColor.CompareArgb(Color.Transparent))
                    return Cursor1.AttachedWaveform.Color;
                return _borderColor;
            }
            set
            {
                if (_borderColor.Equals(value)) return;
                _borderColor = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Description:Thickenss of the Border of the Box.
        /// </summary>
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

        public TrackCursor Cursor1
        {
            get { return _cursor1; }
        }
        public TrackCursor Cursor2
        {
            get { return _cursor2; }
        }
        public double Position1
        {
            get { return Cursor1.Position; }
            set { Cursor1.Position = value; }
        }
        public double Position2
        {
            get { return Cursor2.Position; }
            set { Cursor2.Position = value; }
        }

        /// <summary>
        /// X or Y Measure.
        /// </summary>
        public MeasureType MeasureType
        {
            get { return _measureType; }
            set
            {
                _measureType = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Name Font, Font Color and Background Color of measurement number.
        /// </summary>
        public FontDescription FontDescription
        {
            get { return _FontDescription; }
            set
            {
                _FontDescription = value;
                NeedsRedraw();
            }
        }

        #region ITextNumberFormatting members

        public NumberFormattingMode NumberFormat
        {
            get { return _NumberFormat; }
            set
            {
                _NumberFormat = value;
                NeedsRedraw();
            }
        }

        public int NumberOfDigits
        {
            get { return _NumberOfDigits; }
            set
            {
                _NumberOfDigits = value;
                NeedsRedraw();
            }
        }

        public bool ShowUnit
        {
            get { return _ShowUnit; }
            set
            {
                _ShowUnit = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Unit and Number placeholders:
        /// %X for X-value and for Y-Measure-Indicators %Y.
        /// These are displayed in the Box or next to the arrow.
        /// </summary>
        public string ReplaceText
        {
            get
            {
                // On an empty value the default placeholder for the current MeasureType is stored
                // in the field, so later reads return that stored string.
                if (string.IsNullOrEmpty(_ReplaceText))
                {
                    switch (MeasureType)
                    {
                        case MeasureType.Time: _ReplaceText = "%X"; break;
                        case MeasureType.Amplitude: _ReplaceText = "%Y"; break;
                    }
                }
                return _ReplaceText;
            }
            set
            {
                _ReplaceText = value;
                // Also stores the raw template as Text, but OnPrepareDrawing overwrites _text with
                // the substituted label on the next layout.
                Text = value;
            }
        }

        #endregion

        /// <summary>
        /// Get the formatted Text either ReplaceText (in Box) or Text (next to Arrow).
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Retrurns true of one of the two attached traces is in ECR mode.
        /// </summary>
        public bool IsECR
        {
            get
            {
                // Only the first cursor's waveform is checked; the result is true only when that
                // waveform is a TpcYTWaveformBase in ECR mode.
                bool isECR = false;
                if (Cursor1.AttachedWaveform is TpcYTWaveformBase)
                {
                    TpcYTWaveformBase wfm = (TpcYTWaveformBase)Cursor1.AttachedWaveform;
                    isECR = wfm.IsECRMode;
                }
                return isECR;
            }
        }

        public double InitialArrowPosition
        {
            get
            {
                return _initialArrowPosition;
            }
            set
            {
                _initialArrowPosition = value;
                NeedsRedraw();
            }
        }

        #endregion

        #region Manipulation

        public void SwapCursors()
        {
            // Both cursors already carry the same handlers, so swapping the fields needs no
            // re-subscription. It flips the sign of the displayed difference and moves the arrow
            // head to the other end.
            TrackCursor tmp = Cursor1;
            _cursor1 = null;
            _cursor1 = Cursor2;
            _cursor2 = tmp;
            NeedsRedraw();
        }

        public override void RemoveItself()
        {
            // The cursors are removed with the indicator, because they exist only to define this
            // measurement.
            Cursor1.RemoveItself();
            Cursor2.RemoveItself();
            base.RemoveItself();
        }

        #region Connect and Destroy Events

        public void SetEventHandlers()
        {
            Cursor1.ValueChanged += new EventHandler<CursorEventArgs>(cursor_ValueChanged);
            // Handle MouseClick Event
            Cursor1.TagDrawingElement = this;
            // Right-clicks on either cursor are passed on to the plot through cursor_RightClicked.
            Cursor1.RightClicked += new EventHandler<CursorEventArgs>(cursor_RightClicked);

            Cursor2.ValueChanged += new EventHandler<CursorEventArgs>(cursor_ValueChanged);
            Cursor2.TagDrawingElement = this;
            Cursor2.RightClicked += new EventHandler<CursorEventArgs>(cursor_RightClicked);
        }

        protected override void Dispose(bool disposing)
        {
            // Removing works with fresh delegate instances because delegate equality compares
            // target and method. The handlers come off whichever cursors the fields hold at this
            // point, which after SwapCursors are still the same two objects.
            Cursor1.ValueChanged -= new EventHandler<CursorEventArgs>(cursor_ValueChanged);
            // Handle MouseClick Event
            Cursor1.RightClicked -= new EventHandler<CursorEventArgs>(cursor_RightClicked);

            Cursor2.ValueChanged -= new EventHandler<CursorEventArgs>(cursor_ValueChanged);
            Cursor2.RightClicked -= new EventHandler<CursorEventArgs>(cursor_RightClicked);

            base.Dispose(disposing);
        }

        #endregion

        #region EventHandlers

        private void cursor_ValueChanged(object sender, CursorEventArgs e)
        {
            NeedsRedraw();
        }

        private void cursor_RightClicked(object sender, CursorEventArgs e)
        {
            // The event args are passed through unchanged, so plot listeners see which cursor was
            // clicked.
            _plot.RaiseCursorRightClicked(e);
        }

        #endregion

        #region Interface members

        public ArrowMeasureIndicatorDescription GetDescription()
        {
            ArrowMeasureIndicatorDescription arrow = new ArrowMeasureIndicatorDescription();
            arrow.CrsPos1 = Cursor1.GetPosition();
            arrow.CrsPos2 = Cursor2.GetPosition();
            arrow.CursorLayout1 = (VerticalCursorLayout)Cursor1.CursorLayout;
            arrow.CursorLayout2 = (VerticalCursorLayout)Cursor2.CursorLayout;
            // A waveform ID is written only when the cursors sit on different waveforms; otherwise
            // the property keeps its default, and FinishInitializingMeasureIndicator later finds
            // no match.
            if (!ReferenceEquals(Cursor1.AttachedWaveform, Cursor2.AttachedWaveform))
                arrow.AttachedWaveformID = Cursor2.AttachedWaveform.ReferenceID;
            arrow.ArrowPosition = InitialArrowPosition;
            arrow.BlockNr = Cursor1.BlockNr;
            arrow.Color = TextColor;
            // Color and TextColor both take the text colour, and TextColor is assigned again below
            // with the same value.
            arrow.TextColor = TextColor;          
            
            arrow.FontDescription = _FontDescription;
            arrow.NumberFormat = NumberFormat;
            arrow.NumberOfDigits = NumberOfDigits;
            arrow.ShowUnit = ShowUnit;
            arrow.Type = MeasureType;
            arrow.Text = ReplaceText;
            // A transparent background is stored as Color.Transparent; SetDescription skips that
            // value, so the background keeps its current colour.
            Color backCol = IsBackgroundTransparent ? Color.Transparent : BackgroundColor;
            arrow.BackColor = backCol;
            arrow.BorderColor = BorderColor;
            arrow.BorderThickness = BorderThickness;
            arrow.TextColor = TextColor;
            arrow.BorderType = BorderType;

            return arrow;
        }
        public void SetDescription(ArrowMeasureIndicatorDescription desc)
        {
            Cursor1.SetPosition(desc.CrsPos1);
            Cursor2.SetPosition(desc.CrsPos2);
            Cursor1.CursorLayout = desc.CursorLayout1;
            Cursor2.CursorLayout = desc.CursorLayout2;
            _CachedAttachedWaveformID = desc.AttachedWaveformID;
            InitialArrowPosition = desc.ArrowPosition;
            ReplaceText = desc.Text;
            // Written to the field without NeedsRedraw, but the property setters around it request
            // a redraw anyway.
            _FontDescription = desc.FontDescription;
            NumberFormat = desc.NumberFormat;
            NumberOfDigits = desc.NumberOfDigits;
            ShowUnit = desc.ShowUnit;
            Color backCol = (Color)desc.BackColor;
            if (!backCol.CompareArgb(Color.Transparent))
                BackgroundColor = backCol;
            BorderType = desc.BorderType;
            BorderThickness = desc.BorderThickness;
            Color borderCol = (Color)desc.BorderColor;
            // A transparent stored border falls back to desc.Color, which GetDescription fills
            // from the text colour.
            if (borderCol.CompareArgb(Color.Transparent))
                BorderColor = (Color)desc.Color;
            else
                BorderColor = borderCol;
            TextColor = (Color)desc.TextColor;

            // Has to come last, because it reads the _CachedAttachedWaveformID set above in order
            // to reattach the second cursor.
            FinishInitializingMeasureIndicator();
        }

        /// <summary>
        /// Clearing the position to NaN makes the next OnPrepareDrawing place the arrow again at
        /// the second sorted cursor's point.
        /// </summary>
        public void Rearrange()
        {
            // Reset Position of Arrow to middle of diagram
            InitialArrowPosition = double.NaN;
        }

        public void FinishInitializingMeasureIndicator()
        {
            // finish description for Attached waveform:
            if (_plot != null)
            {
                // Looks up the waveform by reference ID in the plot's current list. When nothing
                // matches, the second cursor keeps the waveform it already has.
                TpcWaveformBase wfm = _plot.GetWaveforms().Find(delegate(TpcWaveformBase item)
                {
                    return item.ReferenceID.Equals(_CachedAttachedWaveformID);
                });
                if (wfm != null)
                {
                    Cursor2.AttachedWaveform = wfm;
                }
            }
        }

        #endregion

        /// <summary>
        /// The caller disposes the returned brush. The isPrinter argument does not change the
        /// result.
        /// </summary>
        protected virtual Brush CreateLabelTextBrush(bool isPrinter)
        {
            Color textColor = this.TextColor;
            Color backCol = this.BackgroundColor;
            // Contrast is adjusted only for a transparent background whose stored colour is
            // exactly white or black; in every other case the text colour is used as it is.
            if (IsBackgroundTransparent)
            {
                if (backCol.CompareArgb(Color.White))
                    textColor = GraphicsHelper.MakeContrast(Color.White, textColor);
                else if (backCol.CompareArgb(Color.Black))
                    textColor = GraphicsHelper.MakeContrast(Color.Black, textColor);
            }
            return new SolidBrush(textColor);
        }

        protected virtual Font CreateLabelFont(FontDescription description)
        {
            return description.CreateFont();
        }

        /// <summary>
        /// Constructs the dynamically content part of the displayed text for the measured interval's distance.
        /// The format should be applied according to other plot's definition.
        /// That's normally: with the attached waveform's accuracy and with the unit of the waveform's data source.
        /// </summary>
        /// <param name="waveform">Waveform whose x-axis will be used to complete the resulting string</param>
        /// <param name="number">Double precision floating number to convert the resulting string, for the adjacent part of the txt for distance measurement
        /// For example, the input value can be 5.7375E-005 but the formatted output could be 57.375 uSec if ReplaceNumber="%X"</param>
        /// <param name="type">Whether to make the measurement of the new string width respectively elevation</param>
        /// <returns>Formatted string to display in the measurement box in the plot</returns>
        private string GetFormattedNumber(TpcWaveformBase waveform, double number, MeasureType type)
        {
            string r = "";
            switch (type)
            {
                // The time difference is formatted with an SI prefix chosen within the range 1E-17
                // to 1E19. The unit is "s" unless the waveform's X axis is an XScaling, which
                // provides its own SI unit.
                case MeasureType.Time:
                    string usedUnit = "s";
                    if (waveform.XAxis is Graph.Scales.XScaling)
                        usedUnit = ((Graph.Scales.XScaling)waveform.XAxis).XAxisSIUnit;
                    if (ShowUnit)
                        r = PhysicalUnit.SIUnit(usedUnit, 1E-17, 1E19).NumberToString(number, NumberFormat, NumberOfDigits, ShowUnit);
                    else
                        r = number.NumberToString(NumberFormat, NumberOfDigits);
                    break;
                case MeasureType.Amplitude:
                    // The metadata is requested only when a data source exists, and it is used
                    // only to decide whether the physical unit can be appended.
                    Solrilor.MeasurementMetaData.AmplitudeMetaData amplMeta =
                        waveform.DataSource != null ? waveform.DataSource.TryGetAmplitudeMetaData() : null;
                    r = number.NumberToString(NumberFormat, NumberOfDigits);
                    if (ShowUnit)
                    {
                        // A non-empty formula unit takes priority over the data-source unit. If
                        // neither is available, the number is shown with no unit.
                        if (!string.IsNullOrEmpty(Cursor1.AttachedWaveform.FormulaUnit))
                            r += waveform.FormulaUnit;
                        else if (amplMeta != null)
                            r += WaveformDataSource.GetPhysicalUnit(Cursor1.AttachedWaveform.LastLinkedDataSource);
                    }
                    break;
            }
            return r;
        }

        /// <summary>
        /// Returns the clickable band around the arrow line, 1.5 units thick, which PointTest uses.
        /// Example for Time: with the box bottom at 48, the band spans 48.75 to 50.25 and contains
        /// the arrow line at 48 + _txtLineOffset = 50.
        /// </summary>
        private RectangleF GetArrowBounds()
        {
            float arrowLineThickness = 1.5f;
            PointF[] va = Cursor1.GetAttachedWfmCursoirPoint();
            PointF[] vb = Cursor2.GetAttachedWfmCursoirPoint();

            // Either cursor may have no point on its waveform; in that case nothing can be hit.
            if (va != null && vb != null && va.Length > 0 && vb.Length > 0)
            {
                PointF start, end;
                switch (MeasureType)
                {
                    case MeasureType.Time:
                        start = va[0];
                        end = vb[0];
                        if (va[0].X > vb[0].X)
                        {
                            start = vb[0];
                            end = va[0];
                        }
                        // The X extent runs from the smaller to the larger cursor X, so the width
                        // is never negative.
                        return new RectangleF(start.X, _boxBounds.Bottom + arrowLineThickness / 2, end.X - start.X,
                            arrowLineThickness);
                    case MeasureType.Amplitude:
                        start = va[0];
                        end = vb[0];
                        if (va[0].Y > vb[0].Y)
                        {
                            start = vb[0];
                            end = va[0];
                        }
                        // For Amplitude the band lies just right of the box, spanning from the
                        // smaller to the larger cursor Y.
                        return new RectangleF(_boxBounds.Right + arrowLineThickness / 2, start.Y,
                            arrowLineThickness, end.Y - start.Y);
                }
                return RectangleF.Empty;
            }
            else
                return RectangleF.Empty;
        }

        #endregion

        #region drawing

        #region Mouse-Operations

        /// <summary>
        /// Lazy iterator: _insideArrowBounds is reset and set only while a caller enumerates the
        /// results, and GetCursor relies on that side effect. A point inside both the box and the
        /// arrow yields two results.
        /// </summary>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            _insideArrowBounds = false;
            float x = ctx.X;
            float y = ctx.Y;
            if (_boxBounds.Contains(x, y))
                yield return new PointTestResult(this, 0, 2);
            if (GetArrowBounds().Contains(x, y))
            {
                _insideArrowBounds = true;
                yield return new PointTestResult(this, 0, 2);
            }
        }

        public override bool MouseDown(MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState)
        {
            // Returning true claims the right press, so that MouseUp can open the popup menu.
            if (e.Button == MouseButtons.Right)
                return true;

            if (e.Button == MouseButtons.Left)
            {
                switch (MeasureType)
                {
                    case MeasureType.Time:
                        // Time stores the arrow position on the Y scale and Amplitude stores it
                        // on the X scale. The offset must use the same scale that MouseMove uses.
                        dragOffset = mousePosMm.Y - (float)(Cursor1.YScale.ToScreen(InitialArrowPosition));
                        break;
                    case MeasureType.Amplitude:
                        dragOffset = mousePosMm.X - (float)(Cursor1.Scale.ToScreen(InitialArrowPosition));
                        break;
                }
                return true;
            }

            // Only presses other than left and right reach the base class.
            return base.MouseDown(e, mousePosMm, isSender, mouseState);
        }

        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            if (e.Button == MouseButtons.Right)
            {
                // The context menu opens on release, not on press.
                RequestPopupMenu();
            }
            else
            {
                bool isDoubleClick = CheckForDoubleClick(e);
                if (isDoubleClick)
                {
                    RequestDoubleClick();
                }
            }

            base.MouseUp(e, mousePosMm, IsSender, mouseState);
        }

        public override bool MouseMove(MouseEventArgs e,
                       PointF mousePosMm,
                       bool isSender,
                       MouseState mouseState,
                       CartesianAxis axis)
        {
            // Only a left-button drag moves the arrow; every other move is still reported as
            // handled.
            if (e.Button == MouseButtons.Left)
            {
                switch (MeasureType)
                {
                    case MeasureType.Time:
                        // Example: the arrow sits at screen Y 50 and the press is at 51, giving
                        // dragOffset 1. Moving to 60 stores FromScreen(59), so the arrow keeps its
                        // 1-unit distance from the pointer.
                        InitialArrowPosition = Cursor1.YScale.FromScreen(mousePosMm.Y - dragOffset);
                        break;
                    case MeasureType.Amplitude:
                        InitialArrowPosition = Cursor1.Scale.FromScreen(mousePosMm.X - dragOffset);
                        break;
                }
            }

            return true;
        }

        public override Cursor GetCursor()
        {
            // The resize cursors show the drag direction: the Time arrow moves vertically and the
            // Amplitude arrow moves horizontally. Over the box alone the hand cursor is shown.
            if (_insideArrowBounds)
                switch (MeasureType)
                {
                    case MeasureType.Time:
                        return Cursors.SizeNS;
                    case MeasureType.Amplitude:
                        return Cursors.SizeWE;
                    default:
                        return Cursors.SizeNS;
                }
            return Cursors.Hand;
        }
        #endregion

        /// <summary>
        /// Calculate the text and the size of the measurement boxes.
        /// </summary>
        protected override void  OnPrepareDrawing(DrawingContext c, int pass,  out bool ok)
        {
            // The sorted pair is used only for the screen points, the seed position and the scale.
            // The measured number below still uses Cursor2 minus Cursor1, so its sign follows the
            // unsorted order.
            TrackCursor[] cursors = SortCursor();
     
            TrackCursor crs1 = cursors[0];
            TrackCursor crs2 = cursors[1];

            PointF[] va = crs1.GetAttachedWfmCursoirPoint();
            PointF[] vb = crs2.GetAttachedWfmCursoirPoint();

            string text = ReplaceText;
            string usedNumberString = "";
            // The description is copied so that printer scaling does not change the stored font.
            FontDescription descr = this._FontDescription.Copy();

            // If drawing on printer dc the font size has to be scaled with the current zoom
            if (c.IsPrinter && !c.IsSnapshot)
                PlotText.ScaleTextSize(c, ref descr);

            if (va != null && vb != null && va.Length > 0 && vb.Length > 0)
            {
                switch (MeasureType)
                {
                    case MeasureType.Time:
                        {
                            // Example: cursor positions 1E-3 and 3E-3 give 2E-3, which may be
                            // shown as "2 ms" with ShowUnit set. Reversed cursors give a negative
                            // value.
                            double number = Cursor2.GetPosition() - Cursor1.GetPosition();
                            usedNumberString = GetFormattedNumber(Cursor1.AttachedWaveform, number, MeasureType);
                            text = text.Replace("%X", usedNumberString);

                            using (Font f = CreateLabelFont(descr))
                            {
                                SizeF sz = GraphicsHelper.MeasureDisplayString(c.graphics, text, f);

                                // Description:Initial Arrow Position
                                if (double.IsNaN(InitialArrowPosition))
                                    _initialArrowPosition = Cursor1.YScale.FromScreen(vb[0].Y);

                                float left = Math.Min(va[0].X, vb[0].X);
                                float right = Math.Max(va[0].X, vb[0].X);

                                float width = sz.Width;
                                float height = sz.Height;

                                // The box is centred between the two X points, and its bottom is
                                // placed _txtLineOffset above the arrow. Example: left 10, right
                                // 30, text width 8 and height 4, arrow at Y 50: the box spans X 16
                                // to 24 and Y 44 to 48, and the arrow line falls at 48 + 2 = 50.
                                _boxBounds = new RectangleF(
                                    left + (right - left) / 2 - width / 2,
                                    (float)(Cursor1.YScale.ToScreen(InitialArrowPosition) - _txtLineOffset - height),
                                    width, sz.Height);

                                if (BorderType == BorderType.Round)
                                {
                                    // Inflating gives the rounded corners room, and it also moves
                                    // the bottom down by 1, so the arrow and its hit band end up 1
                                    // unit further down.
                                    _boxBounds.Inflate(1, 1);
                                }
                            }
                        }
                        break;

                    case MeasureType.Amplitude:
                        {
                            // Amplitude measures the difference of the cursor values, not their
                            // positions.
                            double number = Cursor2.GetValue() - Cursor1.GetValue();
                            usedNumberString = GetFormattedNumber(Cursor1.AttachedWaveform, number, MeasureType);
                            text = text.Replace("%Y", usedNumberString);

                            using (Font f = CreateLabelFont(descr))
                            {
                                SizeF sz = GraphicsHelper.MeasureDisplayString(c.graphics, text, f);
                                // Description:Initial Arrow Position
                                if (double.IsNaN(InitialArrowPosition))
                                    _initialArrowPosition = crs1.Scale.FromScreen(vb[0].X);

                                float top = Math.Min(va[0].Y, vb[0].Y);
                                float bottom = Math.Max(va[0].Y, vb[0].Y);

                                float width = sz.Width;
                                float height = sz.Height;

                                // Width and height are swapped because the text is drawn rotated
                                // by 90 degrees. The box's right edge is _txtLineOffset left of
                                // the arrow's X, and the box is centred vertically between the two
                                // points.
                                _boxBounds = new RectangleF(
                                    (float)(crs1.Scale.ToScreen(InitialArrowPosition) - _txtLineOffset - height),
                                    top + (bottom - top) / 2 - width / 2,
                                    height, width);

                                if (BorderType == BorderType.Round)
                                {
                                    _boxBounds.Inflate(1, 1);
                                }
                            }
                        }
                        break;
                }
            }
            // Stored directly, not through Text, so that no further redraw is requested. If either
            // cursor point is missing, the unsubstituted template is stored and _boxBounds keeps
            // its previous layout.
            _text = text;
            base.OnPrepareDrawing(c, pass, out ok);
        }

        /// <summary>
        /// Orders the cursors by their value for Time, or by their position for Amplitude, and
        /// returns the smaller first.
        /// </summary>
        private TrackCursor[] SortCursor()
        {
            TrackCursor crs1 = Cursor1;
            TrackCursor crs2 = Cursor2;

            switch (MeasureType)
            {
                case MeasureType.Time:
                    // determine the order of measurement and order of cursors accordingly
                    double val1 = crs1.GetValue();
                    double val2 = crs2.GetValue();
                    if (val1 > val2)
                    {
                        crs1 = Cursor2;
                        crs2 = Cursor1;
                    }
                    break;
                case MeasureType.Amplitude:
                    double xVal1 = crs1.GetPosition();
                    double xVal2 = crs2.GetPosition();
                    if (xVal1 > xVal2)
                    {
                        crs1 = Cursor2;
                        crs2 = Cursor1;
                    }
                    break;
            }

            return new TrackCursor[] { crs1, crs2 };
        }

        protected override void OnDraw(DrawingContext c)
        {
            // The base drawing runs first, so the arrow and the box are painted over it.
            base.OnDraw(c);

            try
            {
                TrackCursor crs1 = Cursor1;
                TrackCursor crs2 = Cursor2;

                using (Brush tb = CreateLabelTextBrush(c.IsPrinter && !c.IsSnapshot))
                using (Brush lb = new SolidBrush(BorderColor))
                using (Pen lp = new Pen(lb, 0.5f)) // line pen
                using (Pen bp = new Pen(lb, 0.75f)) // bold line pen
                {
                    // The arrow head goes on the end cap, so it points at the second cursor's end
                    // of the line, and a small circle marks the first cursor's end.
                    AdjustableArrowCap bigArrow = new AdjustableArrowCap(4, 4);
                    bp.CustomEndCap = bigArrow;

                    PointF[] va = crs1.GetAttachedWfmCursoirPoint();
                    PointF[] vb = crs2.GetAttachedWfmCursoirPoint();

                    if (va != null && vb != null && va.Length > 0 && vb.Length > 0)
                    {
                        FontDescription descr = this._FontDescription.Copy();

                        // If drawing on printer dc the font size has to be scaled with the current zoom
                        if (c.IsPrinter && !c.IsSnapshot)
                            PlotText.ScaleTextSize(c, ref descr);
                        switch (MeasureType)
                        {
                            case MeasureType.Time:
                                {
                                    PointF start = va[0];
                                    PointF end = vb[0];
                                    if (va[0].X > vb[0].X)
                                    {
                                        start = vb[0];
                                        end = va[0];
                                    }
                                    // Arrow Lines:
                                    float value = (float)crs1.YScale.ToScreen(InitialArrowPosition);
                                    // The sign is chosen so that each extension line crosses the
                                    // arrow line by _ShortLineLength away from its own cursor
                                    // point, whichever side the arrow is on. Box bottom plus
                                    // _txtLineOffset equals the arrow's Y.
                                    float offsetX = (value > start.Y ? _ShortLineLength : -_ShortLineLength);
                                    c.graphics.DrawLine(lp, start.X, start.Y,
                                        start.X, _boxBounds.Bottom + offsetX + _txtLineOffset);
                                    offsetX = (value > end.Y ? _ShortLineLength : -_ShortLineLength);
                                    c.graphics.DrawLine(lp, end.X, end.Y, end.X,
                                        _boxBounds.Bottom + offsetX + _txtLineOffset);
                                    // The bold line runs from Cursor1's point to Cursor2's point,
                                    // unsorted, so the end cap always sits at Cursor2.
                                    c.graphics.DrawLine(bp, va[0].X, _boxBounds.Bottom + _txtLineOffset,
                                        vb[0].X, _boxBounds.Bottom + _txtLineOffset);

                                    c.graphics.DrawArc(lp,
                                        new RectangleF(va[0].X - 1.25f,
                                            _boxBounds.Bottom + _txtLineOffset - 1.25f,
                                            2.5f, 2.5f), 0, 360);
                                    using (Font f = CreateLabelFont(descr))
                                    {
                                        // Measurement box
                                        // Create the color of the border of the measurement box considering the background and the desired text color:
                                        Color bcoln = BackgroundColor;
                                        // Exact white or black backgrounds are replaced with the
                                        // plot label's alpha variants for the box fill; any other
                                        // background colour fills the box unchanged.
                                        if (IsBackgroundTransparent)
                                        {
                                            if (bcoln.CompareArgb(Color.White))
                                                bcoln = PlotLabel.WhiteAlpha;
                                            else if (bcoln.CompareArgb(Color.Black))
                                                bcoln = PlotLabel.BlackAlpha;
                                        }

                                        Renderer.DrawBorder(c.graphics, this._boxBounds, this.BorderType, bcoln, this.BorderColor, this.BorderThickness);

                                        PointF center = _boxBounds.GetCenterPoint();

                                        DrawingHelper.DrawTextCentered(c.graphics, this.Text, f, tb, center);
                                    }
                                    break;
                                }
                            case MeasureType.Amplitude:
                                {
                                    PointF start = va[0];
                                    PointF end = vb[0];
                                    if (va[0].Y > vb[0].Y)
                                    {
                                        start = vb[0];
                                        end = va[0];
                                    }
                                    // Arrow Lines:
                                    float value = (float)crs1.Scale.ToScreen(InitialArrowPosition);
                                    // Same rule as for Time with the axes exchanged: each
                                    // horizontal extension crosses the vertical arrow line by
                                    // _ShortLineLength.
                                    float offsetY = (value > start.X ? _ShortLineLength : -_ShortLineLength);
                                    c.graphics.DrawLine(lp, start.X, start.Y,
                                        _boxBounds.Right + offsetY + _txtLineOffset, start.Y);
                                    offsetY = (value > end.X ? _ShortLineLength : -_ShortLineLength);
                                    c.graphics.DrawLine(lp, end.X, end.Y,
                                        _boxBounds.Right + offsetY + _txtLineOffset, end.Y);
                                    c.graphics.DrawLine(bp, _boxBounds.Right + _txtLineOffset, va[0].Y,
                                        _boxBounds.Right + _txtLineOffset, vb[0].Y);

                                    c.graphics.DrawArc(lp,
                                        new RectangleF(_boxBounds.Right + _txtLineOffset - 1.25f, va[0].Y - 1.25f,
                                        2.5f, 2.5f), 0, 360);

                                    using (Font f = CreateLabelFont(descr))
                                    {
                                        // Text
                                        PointF center = _boxBounds.GetCenterPoint();
                                        // Create the color of the border of the measurement box considering the background and the desired text color:
                                        Color bkcol = BackgroundColor;
                                        if (IsBackgroundTransparent)
                                        {
                                            if (bkcol.CompareArgb(Color.White))
                                                bkcol = PlotLabel.WhiteAlpha;
                                            else if (bkcol.CompareArgb(Color.Black))
                                                bkcol = PlotLabel.BlackAlpha;
                                        }

                                        Renderer.DrawBorder(c.graphics, this._boxBounds, BorderType, bkcol, BorderColor, BorderThickness);

                                        // The origin moves to the box's bottom-left corner, and
                                        // the -90 degree rotation makes the text run upward with
                                        // its glyph height extending right into the box.
                                        // ResetTransform then returns the Graphics to the identity
                                        // transform.
                                        c.graphics.TranslateTransform(_boxBounds.Left, center.Y + _boxBounds.Height / 2);
                                        c.graphics.RotateTransform(-90f);
                                        c.graphics.DrawText(Text, f, tb, 0, 0);
                                        c.graphics.ResetTransform();
                                    }
                                    break;
                                }
                        }
                    }
                }
            }
            catch (Exception) { } // Draw does not work, maybe because of collection modification in another thread.
        }

        public override void CopyToClipboard()
        {
            // Copies what GetDescription captures, so properties that the description lacks are
            // not copied.
            ArrowMeasureIndicatorDescription desc = GetDescription();
            XmlClipboardObject<ArrowMeasureIndicatorDescription> cs = new XmlClipboardObject<ArrowMeasureIndicatorDescription>(
                desc);
            cs.CopyToClipboard();
        }

        bool ITextProperties.IsBackgroundTransparent
        {
            // Exposes the base flag explicitly to ITextProperties.
            get { return base.IsBackgroundTransparent; }
        }

        #endregion
    }
}
