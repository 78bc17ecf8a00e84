/*
 * Marks trigger levels flagged as above or below, drawing a white arrow with a "T" at the top or
 * bottom of its bounds and letting the user drag the marker to move a level.
 * SetAboveAndBelowTriggers and the two remove methods maintain the two lists and make the element
 * visible whenever either list is non-empty. Dragging depends on call order: PointTest records
 * whether the top marker was hit, MouseDown picks the first level of the matching list, MouseMove
 * writes values converted from the mouse position, and MouseUp commits them and resets the drag
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

using Solrilor.Graph.Drawing;
using Solrilor.Utils;
using Solrilor.Graph;
using Solrilor.MeasurementMetaData;

namespace Solrilor.Scope
{
    public class MarkTriggerAboveBelow : DrawingElement
    {
        public override bool Visible
        {
            get
            {
                return base.Visible;
            }

            set
            {
                base.Visible = value;
            }
        }

        public bool IsAbove
        {
            // True while at least one level is listed as above; drawing, hit testing and
            // visibility all depend on it.
            get { return _AboveTriggers.Count != 0; }
        }

        public bool IsBelow
        {
            get { return _BelowTriggers.Count != 0; }
        }

        /// <summary>
        /// Merges the given levels into the stored lists without duplicates, then prunes stored
        /// entries whose level has no container or no longer carries the matching flag. A level
        /// passed in AboveTriggers with IsAbove false is therefore added and removed again in the
        /// same call.
        /// </summary>
        public void SetAboveAndBelowTriggers(List<TriggerLevel> AboveTriggers, List<TriggerLevel> BelowTriggers)
        {
            foreach (TriggerLevel level in AboveTriggers)
            {
                if (!_AboveTriggers.Contains(level))
                {
                    _AboveTriggers.Add(level);
                }
            }

            foreach (TriggerLevel level in BelowTriggers)
            {
                if (!_BelowTriggers.Contains(level))
                {
                    _BelowTriggers.Add(level);
                }
            }

            // Prüfen ob vorhandenes nicht mehr gebraucht wird
            List<TriggerLevel> removeFromList = new List<TriggerLevel>();
            foreach (TriggerLevel level in _AboveTriggers)
            {
                if (level.Container == null || !level.IsAbove)
                {
                    removeFromList.Add(level);       // muß entfernt werden
                }
            }

            // Removals happen in a second loop because a List cannot be changed while foreach
            // enumerates it.
            foreach (TriggerLevel level in removeFromList)
            {
                _AboveTriggers.Remove(level);
            }

            removeFromList = new List<TriggerLevel>();
            foreach (TriggerLevel level in _BelowTriggers)
            {
                if (level.Container == null || !level.IsBelow)
                {
                    removeFromList.Add(level);       // muß entfernt werden
                }
            }

            foreach (TriggerLevel level in removeFromList)
            {
                _BelowTriggers.Remove(level);
            }

            Visible = IsAbove || IsBelow;
        }

        public void RemoveAboveTrigger(TriggerLevel level)
        {
            _AboveTriggers.Remove(level);
            Visible = IsAbove || IsBelow;
        }

        public void RemoveBelowTrigger(TriggerLevel level)
        {
            _BelowTriggers.Remove(level);
            Visible = IsAbove || IsBelow;
        }

        public int YBand
        {
            get { return _yBand; }
        }


        /// <summary>
        /// NaN means no drag is in progress; MouseDown stores the first Y here and MouseUp resets
        /// it.
        /// </summary>
        private float _CurrentPos = float.NaN;
        List<TriggerLevel> _AboveTriggers = new List<TriggerLevel>();
        List<TriggerLevel> _BelowTriggers = new List<TriggerLevel>();

        /// <summary>
        /// Starts hidden until a list gains a level; the band number is only stored and exposed
        /// through YBand.
        /// </summary>
        public MarkTriggerAboveBelow(int yBand)
        {
            Visible = false;
            _yBand = yBand;
            ZOrder = 400;
        }

        Pen _WhiteLinePen;
        Font _font;
        int _yBand;

        protected override void AllocateDrawingResources()
        {
            // The pen and font exist between these allocate and free calls, and OnDraw uses both.
            _WhiteLinePen = new Pen(Brushes.White, 2);
            _font = new Font("Arial", 10);
        }

        protected override void FreeDrawingResources()
        {
            _WhiteLinePen.Dispose();
            _font.Dispose();
        }

        protected override void OnDraw(DrawingContext c)
        {
            base.OnDraw(c);
            SizeF TSize = GraphicsHelper.MeasureDisplayString(c.graphics, "T", _font);
            if (IsAbove)
            {
                // Caps are set on the shared pen before each arrow; the upper arrow runs from Y+7
                // to Y+1 so its head points up, with the "T" drawn just below it.
                _WhiteLinePen.StartCap = LineCap.NoAnchor;
                _WhiteLinePen.EndCap = LineCap.ArrowAnchor;

                c.graphics.DrawLine(_WhiteLinePen, new PointF(InnerBounds.X + 2, InnerBounds.Y + 7), new PointF(InnerBounds.X + 2, InnerBounds.Y + 1));
                c.graphics.DrawString("T", _font, _WhiteLinePen.Brush, (InnerBounds.X + 3), (InnerBounds.Y + 7));
            }

            if (IsBelow)
            {
                _WhiteLinePen.StartCap = LineCap.NoAnchor;
                _WhiteLinePen.EndCap = LineCap.ArrowAnchor;

                // The lower arrow runs from Bottom-7 to Bottom-1, head pointing down, and the "T"
                // is raised by its measured height so it ends at the arrow's tail.
                c.graphics.DrawLine(_WhiteLinePen, new PointF(InnerBounds.X + 2, InnerBounds.Bottom - 7), new PointF(InnerBounds.X + 2, InnerBounds.Bottom - 1));
                c.graphics.DrawString("T", _font, _WhiteLinePen.Brush, (InnerBounds.X + 3), InnerBounds.Bottom - 7 - TSize.Height);
            }

        }

        private RectangleF GetAboveBorder()
        {
            // The 4 by 6 hit area spans Y+1 to Y+7, the same span as the upper arrow; the lower
            // area mirrors it at the bottom.
            return new RectangleF(InnerBounds.X, (InnerBounds.Y + 1f), 4f, 6);
        }

        private RectangleF GetBelowBorder()
        {
            return new RectangleF(InnerBounds.X, (InnerBounds.Bottom - 7f), 4f, 6);
        }

        bool _SelectedAbove;

        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            if (!IsAbove && !IsBelow)
            {
                yield break;
            }

            // The flag is cleared on every test and set only when the top area is hit, so
            // MouseDown uses the below list when only the bottom area matched.
            _SelectedAbove = false;
            float x = ctx.X;
            float y = ctx.Y;

            if (IsAbove)
            {
                if (GetAboveBorder().Contains(x, y))
                {
                    _SelectedAbove = true;
                    yield return new PointTestResult(this, 0, 1);
                }
            }

            if (IsBelow)
            {
                if (GetBelowBorder().Contains(x, y))
                {
                    yield return new PointTestResult(this, 0, 1);
                }
            }
        }

        bool _IsPressed;
        float _DragOffset;
        TriggerLevel _CurrentLevel = null;

        public override bool MouseDown(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            if (e.Button == MouseButtons.Left)
            {
                _IsPressed = true;
                // On the first press the position is taken from the mouse itself, so the drag
                // offset starts at zero.
                if (float.IsNaN(_CurrentPos))
                {
                    _CurrentPos = mousePosMm.Y;
                }
                _DragOffset = mousePosMm.Y - _CurrentPos;

                // Uses the first level in the chosen list; returning true reports the left press
                // as handled, while other buttons go to the base.
                if (_SelectedAbove)
                {
                    _CurrentLevel = _AboveTriggers.First();
                }
                else
                {
                    _CurrentLevel = _BelowTriggers.First();
                }

                return (true);
            }

            return base.MouseDown(e, mousePosMm, IsSender, mouseState);
        }

        public override bool MouseMove(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState, CartesianAxis axis)
        {
            if (_IsPressed)
            {
                // Converts the mouse's vertical screen position into a value on the level's own Y
                // axis.
                double NewTriggerLevelValue = _CurrentLevel.YAxis.FromScreen(mousePosMm.Y);

                // With a window trigger the top marker moves the first limit and the bottom marker
                // the second; the second value gets 5% of itself added, so 2.0 becomes 2.1 and
                // -2.0 becomes -2.1.
                if (_CurrentLevel.EnableWindowTrigger)
                {
                    if (_SelectedAbove)
                    {
                        _CurrentLevel.TriggerLevelValue = NewTriggerLevelValue;
                        _CurrentLevel.IsMovingTrigger = true;
                    }
                    else
                    {
                        _CurrentLevel.TriggerLevelValue2 = NewTriggerLevelValue + NewTriggerLevelValue * 0.05;    // low limit showed with little offset 
                        _CurrentLevel.IsMovingTrigger2 = true;
                    }
                }

                else if (!_CurrentLevel.EnableWindowTrigger)
                {
                    // Without a window trigger both values follow the mouse together, the second
                    // again offset by 5%.
                    _CurrentLevel.TriggerLevelValue = NewTriggerLevelValue;
                    _CurrentLevel.IsMovingTrigger = true;
                    _CurrentLevel.TriggerLevelValue2 = NewTriggerLevelValue + NewTriggerLevelValue * 0.05;        // low limit showed with little offset, invisible
                    _CurrentLevel.IsMovingTrigger2 = true;
                }
            }

            return base.MouseMove(e, mousePosMm, IsSender, mouseState, axis);
        }

        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            _SelectedAbove = false;
            if (_CurrentLevel != null)
            {
                // Commits the values written during the drag and clears the moving flags; every
                // drag field is then reset so the next press starts fresh.
                _CurrentLevel.SetTriggerLevel(_CurrentLevel.TriggerLevelValue, _CurrentLevel.TriggerLevelValue2);
                _CurrentLevel.IsMovingTrigger = false;
                _CurrentLevel.IsMovingTrigger2 = false;
            }
            _CurrentLevel = null;
            _IsPressed = false;
            _CurrentPos = float.NaN;

            base.MouseUp(e, mousePosMm, IsSender, mouseState);
        }
    }
}
