/*
 * Draws trigger-level markers for one waveform's input on a cartesian chart, lets the user drag
 * them with the mouse, and writes the result back to the input's trigger settings. Levels are read
 * with GetTrigger and converted to display units with the input's gain and offset parameters, and
 * they are re-read whenever the system configuration changes. In threshold mode a pair of
 * triangles at the two chart edges marks one level; in the WindowIn and WindowOut comparator modes
 * two pairs of half-triangles mark two levels. After every level, scaling or visibility change the
 * levels are compared with the visible y-range, which updates IsAbove, IsBelow and IsInside and
 * raises TriggerIsOutside or TriggerIsInside. Mouse input flows from PointTest (hover hit) to
 * MouseDown, to MouseMove (the drag changes only the local value), to MouseUp, which pushes both
 * levels to the hardware through SetTriggerLevel.
 */
using System;
using Solrilor.DataSources;
using System.Drawing;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Scales;
using Solrilor.Plots;
using System.Windows.Forms;
using Solrilor.Utils;
using System.Collections.Generic;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Graph.Drawing.SimpleDrawing;
using Solrilor.TransPC.ColorSystem;

namespace Solrilor.Scope
{
    /// <summary>
    /// This shows the trigger level as horizontal trigger level markers.
    /// </summary>
    public class TriggerLevel : CartesianDrawingElement
    {
        /// <summary>
        /// The waveform this marker belongs to; its Color fills every marker shape, and its
        /// DataSource supplies the input.
        /// </summary>
        private TpcWaveform _waveform;
        /// <summary>
        /// Obtained with an 'as' cast from the waveform's data source; most methods return early,
        /// or fall into a catch, when it is null.
        /// </summary>
        private TpcInputDataSource _InputSource;
        private bool _triggerInactive;

        public TpcWaveform Waveform { get { return _waveform; } }
        public TpcInputDataSource InputSource { get { return _InputSource; } }
        /// <summary>
        /// While true, the left-edge markers are not drawn (the right ones still are) and PointTest
        /// reports no hits, so the markers can neither be hovered nor dragged.
        /// </summary>
        public bool TriggerInactive
        {
            get { return _triggerInactive; }
            set
            {
                _triggerInactive = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// In window mode both flags can be true at once, when one level lies above the visible
        /// range and the other below it.
        /// </summary>
        private bool _IsAbove;
        private bool _IsBelow;
        /// <summary>
        /// Gets a value that indicates, if trigger level is above the visible range.
        /// This value is set in method <see cref="CheckTriggerLevelAboveBelow"/>. 
        /// </summary>
        public bool IsAbove { get { return _IsAbove; } }

        /// <summary>
        /// Gets a value that indicates, if trigger level is below the visible range.
        /// This value is set in method <see cref="CheckTriggerLevelAboveBelow"/>. 
        /// </summary>
        public bool IsBelow { get { return _IsBelow; } }

        /// <summary>
        /// Occurs, when trigger is outside of trigger zone.
        /// </summary>
        public event EventHandler<TriggerStateArgs> TriggerIsOutside;

        /// <summary>
        /// Derives IsAbove and IsBelow from one or two states and raises exactly one event. Because
        /// _IsInside is cleared first, an inside result always passes the transition check in
        /// RaiseTriggerIsInsideEvent, so TriggerIsInside fires on every check that lands inside,
        /// not only on a change; TriggerIsOutside likewise fires on every outside result.
        /// </summary>
        private void RaiseTriggerIsOutsideOrInsideEvent(TriggerStateArgs stateLevel1, TriggerStateArgs stateLevel2)
        {
            _IsInside = false;

            if (!EnableWindowTrigger)
            {
                _IsAbove = stateLevel1.TriggerState == TriggerState.Above;
                _IsBelow = stateLevel1.TriggerState == TriggerState.Below;
            }
            else
            {
                // A level counts as soon as either level is outside; for example, level 1 above
                // and level 2 inside still gives IsAbove.
                _IsAbove = stateLevel1.TriggerState == TriggerState.Above || stateLevel2.TriggerState == TriggerState.Above;
                _IsBelow = stateLevel1.TriggerState == TriggerState.Below || stateLevel2.TriggerState == TriggerState.Below;
            }
            if (!_IsAbove && !IsBelow) //inside
            {
                RaiseTriggerIsInsideEvent(stateLevel1);
                return;
            }
            // The event arguments always carry level 1's state, so when only level 2 is outside,
            // listeners receive TriggerState.None.
            if (TriggerIsOutside != null) TriggerIsOutside(this, stateLevel1);
        }

        private bool _IsInside;
        /// <summary>
        /// Gets a value that indicates, if trigger level is in the trigger zone.
        /// This value is set in method <see cref="CheckTriggerLevelAboveBelow"/>. 
        /// </summary>
        public bool IsInside { get { return _IsInside; } }

        /// <summary>
        /// Occurs, when trigger is inside of trigger zone.
        /// </summary>
        public event EventHandler<TriggerStateArgs> TriggerIsInside;

        /// <summary>
        /// Marks the trigger as inside and clears both outside flags. TriggerIsInside fires only
        /// when _IsInside was false beforehand, so repeated direct calls from Dispose or the
        /// master-disable path do not raise it twice in a row.
        /// </summary>
        private void RaiseTriggerIsInsideEvent(TriggerStateArgs state)
        {
            bool oldState = _IsInside;
            _IsInside = true;
            _IsAbove = false;
            _IsBelow = false;
            if (!oldState && TriggerIsInside != null) TriggerIsInside(this, state);
        }

        /// <summary>
        /// NaN means no level has been read yet. OnDraw skips all drawing while level 1 is NaN, and
        /// every NaN comparison in CheckTriggerLevelAboveBelow is false, so the result is None
        /// (inside).
        /// </summary>
        private double _TriggerLevelValue = double.NaN;
        /// <summary>
        /// Refreshed from the hardware only in window mode; otherwise it keeps its last value,
        /// which is NaN at the start.
        /// </summary>
        private double _TriggerLevelValue2 = double.NaN;
        /// <summary>
        /// Screen y of level 1, captured at the first MouseDown of a press. NaN means no press is
        /// in progress; MouseUp resets it to NaN.
        /// </summary>
        private float _CurrentPos = float.NaN;

        /// <summary>
        /// Owner control for the channel dialog, and the source of the Graphics used to convert
        /// millimetres to pixels in MouseUp.
        /// </summary>
        private Control _scope;
        private int _yBand;  // Welchem Y-Bereich ist dieses Trigger Element zugeordnet?
        /// <summary>
        /// Welchem Y-Bereich ist dieses Trigger Element zugeordnet?
        /// Der Y-Band-Index (0-6) ist der Index des primären Y-Achsenskalierung, die zum Rechnen
        /// genutzt wird. Dort liegt der Triggerlevel. Die Anzeige über die gesamten Y-Band-Breite und ist
        /// ein guter Indikator, ob der Messwert in das Trigger-Band reinpasst.
        /// </summary>
        public int YBand { get { return _yBand; } }

        /// <summary>
        /// Subscribes to configuration and visibility changes and reads the current level. The cast
        /// below assumes the waveform's DataSource is a TpcInputDataSource with an Input.
        /// UpdateTriggerLevel runs before _yBand and _scope are set; the level setters it reaches
        /// call CheckTriggerLevelAboveBelow, which returns at once while yAxis is null.
        /// </summary>
        public TriggerLevel(Control scope, TpcWaveform waveform, int yBand)
            : base()
        {
            this.ZOrder = 200; // Trigger-Element oben drüber zeichnen
            _waveform = waveform;
            _InputSource = _waveform.DataSource as TpcInputDataSource;
            var ts = _InputSource.Input.TransPCSystem;
            if (ts != null)
            {
                // Keeps the markers in step with hardware setting changes; Dispose removes this
                // handler again.
                ts.ConfigurationChanged += system_ConfigurationChanged;
            }

            // subscribe to VisibilityChanged
            VisibilityChanged += TriggerLevel_VisibilityChanged;

            //Read TriggerLevelValue
            UpdateTriggerLevel();

            _yBand = yBand;

            _scope = scope;
        }

        /// <summary>
        /// Dialog to select new Color for Waveform.
        /// Must be created and set to TriggerLevel.
        /// </summary>
        public ChannelDialog Dialog { get; set; }

        /// <summary>
        /// Re-evaluates the above/below state whenever the element's visibility changes.
        /// </summary>
        private void TriggerLevel_VisibilityChanged(object sender, EventArgs e)
        {
            CheckTriggerLevelAboveBelow();
        }

        /// <summary>
        /// Reports a final inside state carrying TriggerState.None, so listeners can drop any
        /// outside indication for this waveform. It then detaches the handlers subscribed in the
        /// constructor before disposing the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            RaiseTriggerIsInsideEvent(new TriggerStateArgs(Waveform, TriggerState.None));

            if (_InputSource == null)
                return;
            var ts = _InputSource.Input?.TransPCSystem; // the waveform's data source may have let go of its input first
            if (ts != null)
            {
                ts.ConfigurationChanged -= system_ConfigurationChanged;
            }

            // unsubscribe to TriggerLevel_VisibilityChanged
            VisibilityChanged -= TriggerLevel_VisibilityChanged;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Check the trigger level position after the scaling domain changed.
        /// </summary>
        /// <param name="xChanged"></param>
        /// <param name="yChanged"></param>
        protected override void OnScalingDomainChanged(bool xChanged, bool yChanged)
        {
            base.OnScalingDomainChanged(xChanged, yChanged);

            CheckTriggerLevelAboveBelow();
        }

        /// <summary>
        /// If trigger level is out of screen bounds, then fire 
        /// TriggerIsOutside event, otherwise TriggerIsInside event.
        /// </summary>
        private void CheckTriggerLevelAboveBelow()
        {
            // Does nothing until a y-axis is attached. It runs from both level setters, from
            // scaling-domain changes and from visibility changes.
            if (yAxis == null) return;
            if (_InputSource == null) return;
            Input input = _InputSource.Input;

            // With the trigger master-disabled, OnDraw draws nothing, so the state is forced to
            // inside with None.
            if (input.TriggerSettings.MasterDisable)
            {
                RaiseTriggerIsInsideEvent(new TriggerStateArgs(Waveform, TriggerState.None));
                return;
            }

            // The visible value range is found by mapping the screen range ends back to values.
            // With yMin = -5 and yMax = 5, a level of 6 gives Above, -7 gives Below, and 0 gives
            // None.
            double yMin = yAxis.FromScreen(yAxis.ScreenRange.First);
            double yMax = yAxis.FromScreen(yAxis.ScreenRange.Last);

            if (!EnableWindowTrigger)
            {
                TriggerState state = TriggerState.None;
                if (TriggerLevelValue > yMax)
                {
                    state = TriggerState.Above;
                }
                else if (yMin > TriggerLevelValue)
                {
                    state = TriggerState.Below;
                }
                RaiseTriggerIsOutsideOrInsideEvent(new TriggerStateArgs(Waveform, state), new TriggerStateArgs(Waveform, TriggerState.None));

                return;
            }
            else
            {
                // Window mode classifies each level on its own against the same range; level 2 is
                // checked whether or not level 1 is outside.
                TriggerState stateLevel1 = TriggerState.None;
                if (TriggerLevelValue > yMax)
                {
                    stateLevel1 = TriggerState.Above;
                }
                else if (yMin > TriggerLevelValue)
                {
                    stateLevel1 = TriggerState.Below;
                }

                TriggerState stateLevel2 = TriggerState.None;
                if (TriggerLevelValue2 > yMax)
                {
                    stateLevel2 = TriggerState.Above;
                }
                else if (yMin > TriggerLevelValue2)
                {
                    stateLevel2 = TriggerState.Below;
                }
                RaiseTriggerIsOutsideOrInsideEvent(new TriggerStateArgs(Waveform, stateLevel1), new TriggerStateArgs(Waveform, stateLevel2));

                return;
            }
        }

        /// <summary>
        /// Hides the markers when the channel's input mode is Off. Otherwise it shows them and
        /// re-reads both levels, so the display follows the new gain, offset and trigger settings.
        /// </summary>
        private void system_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            Input input = _InputSource.Input;

            // No drawing, if channel is off.
            if (input.AmplifierSettings.InputMode == InputMode.Off)
            {
                this.Visible = false;
                return;
            }
            else
            {
                this.Visible = true;
                UpdateTriggerLevel();
            }
        }

        /// <summary>
        /// Reads the raw levels from the input and converts them to display units as raw * gain +
        /// offset. For example, raw level 0.5 with gain 10 and offset 1 displays as 6.
        /// SetTriggerLevel applies the inverse, (6 - 1) / 10 = 0.5. Of the GetTrigger outputs, only
        /// the two level values are used here.
        /// </summary>
        private void UpdateTriggerLevel()
        {
            if (_InputSource == null)
                return;

            Input input = _InputSource.Input;

            var system = input.TransPCSystem;
            if (system != null)
            {
                TPC_EasyTriggerMode mode;
                TPC_EasyTriggerFlags flags;
                TPC_EasyTriggerComperatorMode ccMode;
                double Level;
                double Level2;
                int HoldOffTime;
                int PreTriggerDelay;
                input.GetTrigger(out mode, out ccMode, out flags, out Level, out Level2, out HoldOffTime, out PreTriggerDelay);

                double Rangescaler = input.GetParameter(Parameter.PARAM_GAIN);
                double Offsetscaler = input.GetParameter(Parameter.PARAM_OFFSET);

                Level = Level * Rangescaler + Offsetscaler;
                // The setter's range check and redraw run only when the value actually differs.
                if (TriggerLevelValue != Level)
                    TriggerLevelValue = Level;

                // Level2 is scaled with gain and offset the same way as Level.
                Level2 = Level2 * Rangescaler + Offsetscaler;
                // Outside window mode the hardware's second value is not a level, so
                // TriggerLevelValue2 is left untouched.
                if (EnableWindowTrigger && TriggerLevelValue2 != Level2)
                    TriggerLevelValue2 = Level2;

            }
        }

        /// <summary>
        /// Level 1 in display units. Assigning a different value re-runs the range check, which can
        /// raise an event, and requests a redraw. The hardware is not written here; SetTriggerLevel
        /// does that. Since NaN != NaN, assigning NaN always counts as a change.
        /// </summary>
        public double TriggerLevelValue
        {
            get { return _TriggerLevelValue; }

            set
            {
                if (value != _TriggerLevelValue)
                {
                    _TriggerLevelValue = value;
                    CheckTriggerLevelAboveBelow();
                    NeedsRedraw();
                }
            }
        }

        /// <summary>
        /// Second window level in display units; it behaves the same way as TriggerLevelValue.
        /// </summary>
        public double TriggerLevelValue2
        {
            get { return _TriggerLevelValue2; }

            set
            {
                if (value != _TriggerLevelValue2)
                {
                    _TriggerLevelValue2 = value;
                    CheckTriggerLevelAboveBelow();
                    NeedsRedraw();
                }
            }
        }

        /// <summary>
        /// If software trigger is disabled and SingleShotButton is pressed,
        /// then stop measurement (if needed) and start measurement again.
        /// </summary>
        private void CheckSingleShotMode()
        {
            // Stops the measurement and then starts a new single-shot measurement. This happens
            // only when recording is active, the scope auto trigger is off and single-shot is on;
            // in every other case nothing happens.
            var system = _InputSource.Input.TransPCSystem;
            if (system != null)
            {
                TpcInputDataSource ds = Waveform.DataSource as TpcInputDataSource;
                Input input = ds.Input;
                if (system.Status.IsRecordingActive
                    && !input.Board.TimeBaseSettings.ScopeAutoTrigger
                    && input.Board.TimeBaseSettings.ScopeSingleShot)
                {
                    ScopeMainNavigationStrip.StopMeasurement();
                    ScopeMainNavigationStrip.StartSingleShotMeasurement();
                }
            }
        }


        #region Is Triggermode Window In/Out
        /// <summary>
        /// Creates the pens, the font and the exclamation glyph that OnDraw uses;
        /// FreeDrawingResources must release each of them. The marker fill colour is not held here;
        /// a pen in the waveform colour is created on each draw.
        /// </summary>
        protected override void AllocateDrawingResources()
        {
            linePen = new Pen(System.Drawing.Brushes.White, 0.25f);
            outerPen = new Pen(System.Drawing.Brushes.Yellow, 0.25f);
            selectionPen = new Pen(System.Drawing.Brushes.Yellow, 0.5f);

            font = new Font("Arial", 8.0f);

            _exclamation = new ExclamationDrawing();
            _exclamation.AllocateResources();
        }

        protected override void FreeDrawingResources()
        {
            linePen.Dispose();
            outerPen.Dispose();
            selectionPen.Dispose();
            font.Dispose();

            _exclamation.FreeResources();
        }
        protected override void OnYAxisScalingChanged(CartesianAxisScaling yScaling)
        {
            base.OnYAxisScalingChanged(yScaling);
        }
        
        /// <summary>
        /// linePen draws the line shown while dragging, outerPen outlines every marker, and
        /// selectionPen draws the hover rectangle.
        /// </summary>
        private Pen linePen;
        private Pen outerPen;
        private Pen selectionPen;
        private Font font;
        private ExclamationDrawing _exclamation;

        /// <summary>
        /// Set by PointTest when the pointer is over a level 1 or level 2 marker. They decide which
        /// level MouseMove drags and which markers get the hover rectangle.
        /// </summary>
        private bool _IsHoveringLevel1 = false;
        private bool _IsHoveringLevel2 = false;

        /// <summary>
        /// Draws nothing when there is no input source, when the trigger is master-disabled, or
        /// while level 1 is NaN.
        /// </summary>
        protected override void OnDraw(DrawingContext c)
        {
            if (_InputSource == null) return;

            if (_InputSource.Input.TriggerSettings.MasterDisable)
            {
                return;
            }

            if (!double.IsNaN(TriggerLevelValue))
            {
                // Both screen positions are always computed, but only window mode draws markers at
                // yPosScreen2.
                double yPosScreen = yAxis.ToScreen(TriggerLevelValue);
                double yPosScreen2 = yAxis.ToScreen(TriggerLevelValue2);

                // Draw the selfmade GraphicsPath
                RectangleF rectLevel1Left = GetTriangleBoundsLeft(yPosScreen);
                RectangleF rectLevel1Right = GetTriangleBoundsRight(yPosScreen);

                RectangleF rectLevel2Left = GetTriangleBoundsLeft(yPosScreen2);
                RectangleF rectLevel2Right = GetTriangleBoundsRight(yPosScreen2);
                
                using (var pen = new Pen(_waveform.Color, 0.25f))
                {


                    if (EnableWindowTrigger)
                    {
                        // Each window set is a pair of half-triangles: set 1 is drawn at level1Pos
                        // with the ...Above shapes, set 2 at level2Pos with the ...Below shapes.
                        double level1Pos = yPosScreen;
                        double level2Pos = yPosScreen2;

                        // True exactly when set 2 marks TriggerLevelValue and set 1 marks
                        // TriggerLevelValue2; when false, set 1 marks level 1. Example in WindowIn
                        // mode: screen positions 40 and 20 give isWindowIn false, level1Pos 40 and
                        // level2Pos 20, so set 1 marks level 1.
                        bool isWindowIn = false;

                        // WindowIn places set 1 at the larger screen y and set 2 at the smaller
                        // one; WindowOut does the reverse, so the half-triangle shapes flip
                        // between the two modes.
                        if (IsWindowIn)
                        {
                            isWindowIn = (yPosScreen > yPosScreen2) ? false : true;

                            level1Pos = (yPosScreen > yPosScreen2) ? yPosScreen : yPosScreen2;
                            level2Pos = (yPosScreen > yPosScreen2) ? yPosScreen2 : yPosScreen;
                        }
                        else
                        {
                            isWindowIn = (yPosScreen > yPosScreen2) ? true : false;

                            level1Pos = (yPosScreen > yPosScreen2) ? yPosScreen2 : yPosScreen;
                            level2Pos = (yPosScreen > yPosScreen2) ? yPosScreen : yPosScreen2;
                        }

                        // DrawLevel1
                        PointF[] pointsWindowLeftSet1 = GetWindowPolygonLeftAbove(level1Pos);
                        // Left markers are hidden while TriggerInactive; the right markers are
                        // always drawn.
                        if (!TriggerInactive)
                        {
                            c.graphics.FillPolygon(pen.Brush, pointsWindowLeftSet1);
                            c.graphics.DrawPolygon(outerPen, pointsWindowLeftSet1);
                        }

                        PointF[] pointsWindowRightSet1 = GetWindowPolygonRightAbove(level1Pos);
                        c.graphics.FillPolygon(pen.Brush, pointsWindowRightSet1);
                        c.graphics.DrawPolygon(outerPen, pointsWindowRightSet1);

                        // DrawLevel2
                        PointF[] pointsWindowLeftSet2 = GetWindowPolygonLeftBelow(level2Pos);
                        if (!TriggerInactive)
                        {
                            c.graphics.FillPolygon(pen.Brush, pointsWindowLeftSet2);
                            c.graphics.DrawPolygon(outerPen, pointsWindowLeftSet2);
                        }

                        PointF[] pointsWindowRightSet2 = GetWindowPolygonRightBelow(level2Pos);
                        c.graphics.FillPolygon(pen.Brush, pointsWindowRightSet2);
                        c.graphics.DrawPolygon(outerPen, pointsWindowRightSet2);
                        
                        // The exclamation sits right of the left marker's inner point, on
                        // whichever set currently marks level 1 according to isWindowIn. It is
                        // drawn even when that left marker is hidden.
                        if (Trigger1IsOutOfRange)
                        {
                            if (!isWindowIn)
                            {
                                _exclamation.Draw(c, new PointF(pointsWindowLeftSet1[1].X + 2.5f, pointsWindowLeftSet1[1].Y - 1f));
                            }
                            else
                            {
                                _exclamation.Draw(c, new PointF(pointsWindowLeftSet2[1].X + 2.5f, pointsWindowLeftSet2[1].Y - 1f));
                            }
                        }
                        
                        // Same placement for level 2, on the set that marks TriggerLevelValue2.
                        if (Trigger2IsOutOfRange)
                        {
                            if (!isWindowIn)
                            {
                                _exclamation.Draw(c, new PointF(pointsWindowLeftSet2[1].X + 2.5f, pointsWindowLeftSet2[1].Y - 1f));
                            }
                            else
                            {
                                _exclamation.Draw(c, new PointF(pointsWindowLeftSet1[1].X + 2.5f, pointsWindowLeftSet1[1].Y - 1f));
                            }
                        }
                        
                        // Draw horizontal line
                        if (_IsMovingTrigger && !isWindowIn)
                            c.graphics.DrawLine(linePen, pointsWindowLeftSet1[1], new PointF(pointsWindowRightSet1[0].X, pointsWindowLeftSet1[1].Y));
                        else if (_IsMovingTrigger && isWindowIn)
                            c.graphics.DrawLine(linePen, pointsWindowLeftSet2[1], new PointF(pointsWindowRightSet2[0].X, pointsWindowLeftSet2[1].Y));

                        // While a level is dragged, a line joins the dragged level's left inner
                        // point to its right marker at the same height.
                        if (_IsMovingTrigger2 && !isWindowIn)
                            c.graphics.DrawLine(linePen, pointsWindowLeftSet2[1], new PointF(pointsWindowRightSet2[0].X, pointsWindowLeftSet2[1].Y));
                        else if (_IsMovingTrigger2 && isWindowIn)
                            c.graphics.DrawLine(linePen, pointsWindowLeftSet1[1], new PointF(pointsWindowRightSet1[0].X, pointsWindowLeftSet1[1].Y));
                    }
                    else
                    {
                        // Threshold mode draws one full triangle at each edge, both tips pointing
                        // inward at the level.
                        PointF[] pointsLeftSet1 = GetTrianglePolygonLeft(yPosScreen);
                        if (!TriggerInactive)
                        {
                            c.graphics.FillPolygon(pen.Brush, pointsLeftSet1);
                            c.graphics.DrawPolygon(outerPen, pointsLeftSet1);
                            // A small step glyph beside the left tip shows the slope. It runs from
                            // y-1 to y-3 for ThresholdRising and from y-3 to y-1 for
                            // ThresholdFalling. An out-of-range level replaces it with the
                            // exclamation, and other comparator modes show neither.
                            if (IsPositiveSlope)
                            {
                                if (Trigger1IsOutOfRange)
                                {
                                    _exclamation.Draw(c, new PointF(pointsLeftSet1[1].X + 2.5f, pointsLeftSet1[1].Y - 1f));
                                }
                                else
                                {
                                    c.graphics.DrawLines(pen, new PointF[]{
                                        new PointF(pointsLeftSet1[1].X, pointsLeftSet1[1].Y - 1f),
                                        new PointF(pointsLeftSet1[1].X + 1f, pointsLeftSet1[1].Y - 1f),
                                        new PointF(pointsLeftSet1[1].X + 1.5f, pointsLeftSet1[1].Y - 3f),
                                        new PointF(pointsLeftSet1[1].X + 2.5f, pointsLeftSet1[1].Y - 3f)
                                    });
                                }
                            }
                            else if (IsNegativeSlope)
                            {
                                if (Trigger1IsOutOfRange)
                                {
                                    _exclamation.Draw(c, new PointF(pointsLeftSet1[1].X + 2.5f, pointsLeftSet1[1].Y - 1f));
                                }
                                else
                                {
                                    c.graphics.DrawLines(pen,
                                    new PointF[]{ 
                                    new PointF(pointsLeftSet1[1].X, pointsLeftSet1[1].Y - 3f),
                                    new PointF(pointsLeftSet1[1].X + 1f, pointsLeftSet1[1].Y - 3f),
                                    new PointF(pointsLeftSet1[1].X + 1.5f, pointsLeftSet1[1].Y - 1f),
                                    new PointF(pointsLeftSet1[1].X + 2.5f, pointsLeftSet1[1].Y - 1f)
                                    });
                                }
                            }
                        }

                        // The right triangle's tip is index 0, its left midpoint, which is the end
                        // point of the drag line below.
                        PointF[] pointsRightSet1 = GetTrianglePolygonRight(yPosScreen);
                        c.graphics.FillPolygon(pen.Brush, pointsRightSet1);
                        c.graphics.DrawPolygon(outerPen, pointsRightSet1);

                        if (_IsMovingTrigger)
                            c.graphics.DrawLine(linePen, pointsLeftSet1[1], new PointF(pointsRightSet1[0].X, pointsLeftSet1[1].Y));
                    }
                }
                // The hover rectangle is each marker's 3×3 box grown by 0.5 on every side, giving
                // 4×4. Level 1 takes precedence, and level 2 is outlined only in window mode.
                if (_MouseOver)
                {
                    if (_IsHoveringLevel1)
                    {
                        //Draw a surrounding rectangle on the markers
                        RectangleF bounds = rectLevel1Left;
                        bounds.Inflate(0.5f, 0.5f);
                        DrawingHelper.DrawRectangle(c.graphics, selectionPen, bounds);
                        bounds = rectLevel1Right;
                        bounds.Inflate(0.5f, 0.5f);
                        DrawingHelper.DrawRectangle(c.graphics, selectionPen, bounds);
                    }
                    else if (_IsHoveringLevel2 && EnableWindowTrigger)
                    {
                        RectangleF bounds = rectLevel2Left;
                        bounds.Inflate(0.5f, 0.5f);
                        DrawingHelper.DrawRectangle(c.graphics, selectionPen, bounds);
                        bounds = rectLevel2Right;
                        bounds.Inflate(0.5f, 0.5f);
                        DrawingHelper.DrawRectangle(c.graphics, selectionPen, bounds);
                    }
                }

            }
        }

        /// <summary>
        /// True for WindowIn or WindowOut. Any exception while reading the settings, including a
        /// null input source, gives false, and callers then fall back to threshold behaviour.
        /// </summary>
        public bool EnableWindowTrigger
        {
            get
            {
                try
                {
                    ComparatorMode ComparatorMode = _InputSource.Input.TriggerSettings.ComparatorMode;
                    return ComparatorMode == ComparatorMode.WindowIn || ComparatorMode == ComparatorMode.WindowOut;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Computes the value limits from the amplifier range and offset percent, with the range
        /// scaled by gain and offset like the levels. Example: range 10, gain 1, offset 0 and
        /// OffsetPercent 50 give upper = 10 - 5 = 5 and bottom = -5. Outside window mode, the raw
        /// second value from GetTrigger is added to the bottom limit; in window mode it is zeroed
        /// first.
        /// </summary>
        private void GetUpperAndBottomLimit(out double upperLimit, out double bottomLimit)
        {
            double RangeVolt = _InputSource.Input.AmplifierSettings.RangeVolt;
            double OffsetPercent = _InputSource.Input.AmplifierSettings.OffsetPercent;

            TPC_EasyTriggerMode mode;
            TPC_EasyTriggerFlags flags;
            TPC_EasyTriggerComperatorMode ccMode;
            double Level;
            double Level2;
            int HoldOffTime;
            int PreTriggerDelay;
            _InputSource.Input.GetTrigger(out mode, out ccMode, out flags, out Level, out Level2, out HoldOffTime, out PreTriggerDelay);
            if (EnableWindowTrigger)
            {
                Level2 = 0;
            }

            double Rangescaler = _InputSource.Input.GetParameter(Parameter.PARAM_GAIN);
            double Offsetscaler = _InputSource.Input.GetParameter(Parameter.PARAM_OFFSET);

            RangeVolt = RangeVolt * Rangescaler + Offsetscaler;

            upperLimit = RangeVolt - ((RangeVolt * (OffsetPercent / 100)));
            bottomLimit = (-RangeVolt * (OffsetPercent / 100)) + Level2;
        }

        /// <summary>
        /// Reaching a limit already counts as out of range. Any exception also reports out of
        /// range, so the exclamation is shown. The hardware settings are read again on every call,
        /// which includes every draw.
        /// </summary>
        public bool Trigger1IsOutOfRange
        {
            get
            {
                try
                {
                    double upperLimit;
                    double bottomLimit; GetUpperAndBottomLimit(out upperLimit, out bottomLimit);
                    return (TriggerLevelValue >= upperLimit || TriggerLevelValue <= bottomLimit);
                }
                catch (Exception)
                {
                    return true;
                }
            }
        }

        public bool Trigger2IsOutOfRange
        {
            get
            {
                try
                {
                    double upperLimit;
                    double bottomLimit; GetUpperAndBottomLimit(out upperLimit, out bottomLimit);
                    return (TriggerLevelValue2 >= upperLimit || TriggerLevelValue2 <= bottomLimit);
                }
                catch (Exception)
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Like the other comparator-mode properties here, this reads the input's current setting
        /// on every call and returns false if reading throws.
        /// </summary>
        public bool IsPositiveSlope
        {
            get
            {
                try
                {
                    ComparatorMode ComparatorMode = _InputSource.Input.TriggerSettings.ComparatorMode;
                    return (ComparatorMode == ComparatorMode.ThresholdRising);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public bool IsNegativeSlope
        {
            get
            {
                try
                {
                    ComparatorMode ComparatorMode = _InputSource.Input.TriggerSettings.ComparatorMode;
                    return (ComparatorMode == ComparatorMode.ThresholdFalling);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public bool IsWindowIn
        {
            get
            {
                try
                {
                    ComparatorMode ComparatorMode = _InputSource.Input.TriggerSettings.ComparatorMode;
                    return (ComparatorMode == ComparatorMode.WindowIn);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public bool IsWindowOut
        {
            get
            {
                try
                {
                    ComparatorMode ComparatorMode = _InputSource.Input.TriggerSettings.ComparatorMode;
                    return (ComparatorMode == ComparatorMode.WindowOut);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The four window shapes each fill half of a 3×3 marker box, with a horizontal edge on the
        /// box's middle line. ...Above shapes lie between the middle and the bottom edge, ...Below
        /// shapes between the top and the middle. In the left shapes, index 1 is the inner point
        /// (Right, middle) that OnDraw uses as the anchor for the exclamation and the drag line.
        /// Every polygon repeats a point to close its outline.
        /// </summary>
        protected PointF[] GetWindowPolygonLeftAbove(double yPosScreen)
        {
            RectangleF rect = GetTriangleBoundsLeft(yPosScreen);

            return new PointF[]{
                new PointF(rect.Left, (rect.Top + rect.Bottom)/2),
                new PointF(rect.Right, (rect.Top + rect.Bottom)/2),
                new PointF(rect.Left, rect.Bottom),
                new PointF(rect.Left, (rect.Top + rect.Bottom)/2)
            };
        }

        protected PointF[] GetWindowPolygonRightAbove(double yPosScreen)
        {
            RectangleF rect = GetTriangleBoundsRight(yPosScreen);

            return new PointF[]{
                new PointF(rect.Left, (rect.Top + rect.Bottom)/2),
                new PointF(rect.Right, (rect.Top + rect.Bottom)/2),
                new PointF(rect.Right, rect.Bottom),
                new PointF(rect.Left, (rect.Top + rect.Bottom)/2)
            };
        }

        protected PointF[] GetWindowPolygonLeftBelow(double yPosScreen)
        {
            RectangleF rect = GetTriangleBoundsLeft(yPosScreen);

            return new PointF[]{
                new PointF(rect.Left, rect.Top),
                new PointF(rect.Right, (rect.Top + rect.Bottom)/2),
                new PointF(rect.Left, (rect.Top + rect.Bottom)/2),
                new PointF(rect.Left, rect.Top)
            };
        }

        protected PointF[] GetWindowPolygonRightBelow(double yPosScreen)
        {
            RectangleF rect = GetTriangleBoundsRight(yPosScreen);

            return new PointF[]{
                new PointF(rect.Left, (rect.Top + rect.Bottom)/2),
                new PointF(rect.Right, rect.Top),
                new PointF(rect.Right, (rect.Top + rect.Bottom)/2),
                new PointF(rect.Left, (rect.Top + rect.Bottom)/2)
            };
        }

        /// <summary>
        /// Full triangles filling the box: the left one points right with its tip at index 1, and
        /// the right one points left with its tip at index 0.
        /// </summary>
        protected PointF[] GetTrianglePolygonLeft(double yPosScreen)
        {
            RectangleF rect = GetTriangleBoundsLeft(yPosScreen);

            return new PointF[]{
                new PointF(rect.Left, rect.Top),
                new PointF(rect.Right, (rect.Top + rect.Bottom)/2),
                new PointF(rect.Left, rect.Bottom),
                new PointF(rect.Left, rect.Top)
            };
        }

        protected PointF[] GetTrianglePolygonRight(double yPosScreen)
        {
            RectangleF rect = GetTriangleBoundsRight(yPosScreen);

            return new PointF[]{
                new PointF(rect.Left, (rect.Top + rect.Bottom)/2),
                new PointF(rect.Right, rect.Top),
                new PointF(rect.Right, rect.Bottom),
                new PointF(rect.Left, (rect.Top + rect.Bottom)/2)
            };
        }

        /// <summary>
        /// The marker box is 3 units square and centred vertically on the level, inside the inner
        /// bounds. A level at screen y 40 gives a box from y 38.5 to 41.5. The right box ends at
        /// InnerBounds.Right.
        /// </summary>
        protected RectangleF GetTriangleBoundsLeft(double yPosScreen)
        {
            float xPosMm = this.InnerBounds.Left;
            return new RectangleF(xPosMm, (float)(yPosScreen - 1.5), 3, 3);
        }

        protected RectangleF GetTriangleBoundsRight(double yPosScreen)
        {
            float xPosMm = this.InnerBounds.Right;
            return new RectangleF(xPosMm - 3, (float)(yPosScreen - 1.5), 3, 3);
        }
        #endregion


        /// <summary>
        /// This is an iterator, so nothing here runs until the caller enumerates, including the
        /// reset of the hover flags. While TriggerInactive it yields nothing and leaves the flags
        /// as they were. Each marker hit yields its own result, so overlapping markers can produce
        /// up to four results.
        /// </summary>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            if (TriggerInactive)
                yield break;

            _IsHoveringLevel1 = false;
            _IsHoveringLevel2 = false;

            float xPosMm = ctx.X;
            float yPosMm = ctx.Y;

            // Test mouse on level 1 marker
            double yPos = yAxis.ToScreen(this.TriggerLevelValue);
            if (GetTriangleBoundsLeft(yPos).Contains(xPosMm, yPosMm))
            {
                _IsHoveringLevel1 = true;
                yield return new PointTestResult(this, 0, 1);
            }

            // Test mouse on right level 1 marker
            yPos = yAxis.ToScreen(this.TriggerLevelValue);
            if (GetTriangleBoundsRight(yPos).Contains(xPosMm, yPosMm))
            {
                _IsHoveringLevel1 = true;
                yield return new PointTestResult(this, 0, 1);
            }

            // Test mouse on level 2 marker
            if (EnableWindowTrigger)
            {
                yPos = yAxis.ToScreen(this.TriggerLevelValue2);
                if (GetTriangleBoundsLeft(yPos).Contains(xPosMm, yPosMm))
                {
                    _IsHoveringLevel2 = true;
                    yield return new PointTestResult(this, 0, 1);
                }
                if (GetTriangleBoundsRight(yPos).Contains(xPosMm, yPosMm))
                {
                    _IsHoveringLevel2 = true;
                    yield return new PointTestResult(this, 0, 1);
                }
            }
        }

        private bool _IsPressed;
        private float _DragOffset;
        private bool _IsMovingTrigger;
        private bool _IsMovingTrigger2;
        /// <summary>
        /// The left button starts a press that either drags or, without movement, opens the dialog
        /// on MouseUp, and the event counts as handled. _CurrentPos is taken from level 1 only once
        /// per press cycle. Other buttons go to the base handler.
        /// </summary>
        public override bool MouseDown(System.Windows.Forms.MouseEventArgs e, System.Drawing.PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            if (e.Button == MouseButtons.Left)
            {
                _IsPressed = true;
                if (float.IsNaN(_CurrentPos))
                {
                    _CurrentPos = (float)yAxis.ToScreen(TriggerLevelValue);
                }
                this._DragOffset = mousePosMm.Y - _CurrentPos;
                return true;
            }
            return base.MouseDown(e, mousePosMm, IsSender, mouseState);
        }

        /// <summary>
        /// While true, OnDraw draws the drag line for level 1; MouseMove sets it and MouseUp clears
        /// it.
        /// </summary>
        public bool IsMovingTrigger
        {
            get { return _IsMovingTrigger; }
            set { _IsMovingTrigger = value; }
        }

        public bool IsMovingTrigger2
        {
            get { return _IsMovingTrigger2; }
            set { _IsMovingTrigger2 = value; }
        }

        /// <summary>
        /// _MouseMoved tells MouseUp whether the press was a drag or a click; _MouseOver enables
        /// the hover rectangles in OnDraw.
        /// </summary>
        private bool _MouseMoved;
        private bool _MouseOver;
        /// <summary>
        /// While the button is pressed over a marker, the pointer's y becomes that level directly;
        /// level 1 wins when both are hovered. The hover flags are only changed by PointTest, so a
        /// drag can continue after the pointer leaves the marker. Only the local value changes
        /// here, with a range check and a redraw; the hardware is written on MouseUp.
        /// </summary>
        public override bool MouseMove(System.Windows.Forms.MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState, CartesianAxis axis)
        {
            if (_IsPressed && _IsHoveringLevel1)
            {
                _IsMovingTrigger = true;
                _DragOffset = mousePosMm.Y - _CurrentPos;
                double triggerLevel = yAxis.FromScreen(mousePosMm.Y);
                this.TriggerLevelValue = triggerLevel;
                _MouseMoved = true;
                return true;
            }
            else if (_IsPressed && _IsHoveringLevel2)
            {
                _IsMovingTrigger2 = true;
                _DragOffset = mousePosMm.Y - _CurrentPos;
                double triggerLevel = yAxis.FromScreen(mousePosMm.Y);
                this.TriggerLevelValue2 = triggerLevel;
                _MouseMoved = true;
                return true;
            }
            else
            {
                // With no drag, the element is flagged as hovered and redrawn so the hover
                // rectangle can appear.
                _MouseOver = true;
                NeedsRedraw();
            }

            return base.MouseMove(e, mousePosMm, IsSender, mouseState, axis);
        }

        /// <summary>
        /// Clears hover state so no selection rectangle remains after the pointer leaves.
        /// </summary>
        public override void MouseLeave()
        {
            _MouseOver = false;
            _IsHoveringLevel1 = false;
            _IsHoveringLevel2 = false;
            this.NeedsRedraw();
        }

        /// <summary>
        /// A press without movement opens the dialog, provided one is set. Every mouse up, whatever
        /// the button, then resets the drag state and writes both current levels to the hardware,
        /// even when no drag took place.
        /// </summary>
        public override void MouseUp(System.Windows.Forms.MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            if (!_MouseMoved && _IsPressed)
            {
                if (Dialog != null)
                {
                    double yPosScreen = yAxis.ToScreen(TriggerLevelValue);
                    double yPosScreen2 = yAxis.ToScreen(TriggerLevelValue2);
                    RectangleF tBounds = GetTriangleBoundsLeft(yPosScreen);
                    // The dialog is placed 5 units right of the left level-1 marker, at its
                    // vertical middle. These millimetre values are then converted to pixels for
                    // ShowDialog.
                    float x = tBounds.Right + 5;
                    float y = tBounds.Top + tBounds.Height / 2;

                    using (Graphics g = _scope.CreateGraphics())
                    {
                        x = GraphicsHelper.MMtoPixel(g, x);
                        y = GraphicsHelper.MMtoPixel(g, y);
                    }

                    InputColorItem item = ColorPickerEngine.Instance.GetInputColorItem(_InputSource.Input);
                    Dialog.ShowDialog(_scope, item, (int)x, (int)y);
                }
            }

            _IsPressed = false;
            _MouseMoved = false;
            _IsMovingTrigger = false;
            _IsMovingTrigger2 = false;
            _CurrentPos = float.NaN;
            // Both levels are written together, because the hardware call sets them in one
            // operation.
            this.SetTriggerLevel(TriggerLevelValue, TriggerLevelValue2);
            base.MouseUp(e, mousePosMm, IsSender, mouseState);
        }

        /// <summary>
        /// Set TriggerLevel in the hardware
        /// </summary>
        /// <param name="triggerLevel">Trigger level in volt.</param>
        /// <param name="triggerLevel2">Trigger level in volt.</param>
        public void SetTriggerLevel(double triggerLevel, double triggerLevel2)
        {
            // Only the two levels change. Mode, comparator mode, flags, hold-off time and
            // pre-trigger delay are read back and passed through unchanged. Any exception is
            // swallowed, so a failed write is not reported, and a NaN level 1 writes nothing.
            try
            {
                if (_InputSource != null && !double.IsNaN(triggerLevel))
                {
                    Input input = _InputSource.Input;
                    TransPCSystem system = input.TransPCSystem;
                    if (system != null)
                    {
                        TPC_EasyTriggerMode mode;
                        TPC_EasyTriggerFlags flags;
                        TPC_EasyTriggerComperatorMode ccMode;
                        double Level;
                        double Level2;
                        int HoldOffTime;
                        int PreTriggerDelay;
                        input.GetTrigger(out mode, out ccMode, out flags, out Level, out Level2, out HoldOffTime, out PreTriggerDelay);

                        double Rangescaler = input.GetParameter(Parameter.PARAM_GAIN);
                        double Offsetscaler = input.GetParameter(Parameter.PARAM_OFFSET);

                        // In window mode the larger value becomes level 1 and the smaller becomes
                        // level 2: inputs 3 and 5 give level 1 = 5 and level 2 = 3. Level 2 is
                        // then converted back to raw units with (value - offset) / gain.
                        if (EnableWindowTrigger == true && !double.IsNaN(triggerLevel2))
                        {
                            Level2 = triggerLevel > triggerLevel2 ? triggerLevel2 : triggerLevel;
                            triggerLevel = triggerLevel > triggerLevel2 ? triggerLevel : triggerLevel2;
                            Level2 = (Level2 - Offsetscaler) / Rangescaler;
                        }
                        else
                        {
                            // Otherwise the second hardware value is the range times the
                            // hysteresis percent, e.g. range 10 and hysteresis 5 give 0.5. It is
                            // not passed through the gain/offset conversion.
                            Level2 = input.AmplifierSettings.RangeVolt * (input.TriggerSettings.Hysteresis / 100);
                        }
                        // Inverse of the display scaling in UpdateTriggerLevel: with gain 10 and
                        // offset 1, display 6 becomes raw 0.5.
                        triggerLevel = (triggerLevel - Offsetscaler) / Rangescaler;

                        input.SetTrigger(mode, ccMode, flags, triggerLevel, Level2, HoldOffTime, PreTriggerDelay);
                        // After the write, a running single-shot recording is restarted so it uses
                        // the new levels.
                        CheckSingleShotMode();
                    }
                }
            }
            catch (Exception)
            {
                //do nothing
            }
        }

    }
}
