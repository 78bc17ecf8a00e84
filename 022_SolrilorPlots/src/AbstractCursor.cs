using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Solrilor.Graph;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Misc;
using Solrilor.Graph.Scales;
using Solrilor.Utils;
using Solrilor.Utils.Command;

namespace Solrilor.Plots
{
    /// <summary>
    /// Direction in which a cursor moves: a vertical cursor marks an X value, a horizontal one a
    /// Y value.
    /// </summary>
    public enum CursorType
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// The cursor and its (new) position. Handlers of ValueChanging may change Value, and the
    /// cursor then takes the changed value.
    /// </summary>
    public class CursorEventArgs : EventArgs
    {
        public CursorEventArgs(AbstractCursor cursor, double value)
        {
            Cursor = cursor;
            Value = value;
        }

        public AbstractCursor Cursor { get; private set; }

        public double Value { get; set; }
    }

    /// <summary>
    /// A cursor line of a plot. Its position is kept in a value holder in domain units of its
    /// scaling; dragging it with the mouse moves it, right clicking raises RightClicked. A cursor
    /// locked on screen keeps its place on the screen when the domain changes.
    /// </summary>
    public abstract class AbstractCursor : DrawingElement
    {
        protected ValueHolder<double> pos;
        protected CartesianAxisScaling scale;
        protected Color color;
        protected float lineWidth = 1f;
        protected DashStyle shapeType = DashStyle.Solid;
        protected CommandStack commandStack;

        private readonly CursorType _cursorType;
        private readonly TransASPlotBase _plot;
        private string _cursorName;
        private TpcWaveformBase _attachedWaveform;
        private bool _isLockedOnScreen;
        private double _lockedScreenPos;
        private bool _dragging;
        private Font _font = new Font("Arial Narrow", 12f);

        protected AbstractCursor(CursorType type, ValueHolder<double> pos, CartesianAxisScaling scale, Color color, string name,
            CommandStack commandStack, TransASPlotBase plot)
        {
            _cursorType = type;
            this.pos = pos;
            this.scale = scale;
            this.color = color;
            _cursorName = name;
            this.commandStack = commandStack;
            _plot = plot;
            CursorEventEnabled = true;
            CanMoveCursor = true;
            NumberFormat = NumberFormattingMode.TransPC;
            NumberOfDigits = 4;
            ZOrder = 100;
            // Changes of the holder made elsewhere (undo, a layout, the plot) show at once.
            pos.ChangedEvent += Pos_ChangedEvent;
        }

        protected AbstractCursor(CursorType type, ValueHolder<double> pos, CartesianAxisScaling scale, Color color, string name,
            CommandStack commandStack, TransASPlotBase plot, TpcWaveformBase attachedWaveform)
            : this(type, pos, scale, color, name, commandStack, plot)
        {
            AttachedWaveform = attachedWaveform;
        }

        /// <summary>
        /// The settings of the cursor as the layout class of its kind holds them.
        /// </summary>
        public abstract object CursorLayout { get; set; }

        #region Events

        public event EventHandler<CursorEventArgs> RightClicked;

        public event EventHandler<CursorEventArgs> ValueChanging;

        public event EventHandler<CursorEventArgs> ValueChanged;

        /// <summary>
        /// While false, moving the cursor raises neither ValueChanging nor ValueChanged.
        /// </summary>
        public bool CursorEventEnabled { get; set; }

        protected void RaiseRightClicked()
        {
            if (RightClicked != null)
                RightClicked(this, new CursorEventArgs(this, Position));
        }

        #endregion

        #region Properties

        public CursorType CursorType
        {
            get { return _cursorType; }
        }

        public TransASPlotBase Plot
        {
            get { return _plot; }
        }

        public CartesianAxisScaling Scale
        {
            get { return scale; }
        }

        /// <summary>
        /// The Y scaling of the attached waveform; null without one.
        /// </summary>
        public CartesianAxisScaling YScale
        {
            get { return AttachedWaveform == null ? null : AttachedWaveform.YAxis; }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; NeedsRedraw(); }
        }

        public float LineWidth
        {
            get { return lineWidth; }
            set { lineWidth = value; NeedsRedraw(); }
        }

        public DashStyle ShapeType
        {
            get { return shapeType; }
            set { shapeType = value; NeedsRedraw(); }
        }

        public string CursorName
        {
            get { return _cursorName; }
            set { _cursorName = value; NeedsRedraw(); }
        }

        public Font Font
        {
            get { return _font; }
            set { _font = value; NeedsRedraw(); }
        }

        public NumberFormattingMode NumberFormat { get; set; }

        public int NumberOfDigits { get; set; }

        public bool ShowUnit { get; set; }

        /// <summary>
        /// Shows the value box beside the cursor.
        /// </summary>
        public bool MeasureIndicatorEnabled { get; set; }

        /// <summary>
        /// Positions are snapped to the nearest sample of the attached (or first) waveform.
        /// </summary>
        public bool MoveCursorFromSampleToSample { get; set; }

        public bool CanMoveCursor { get; set; }

        /// <summary>
        /// The element this cursor belongs to, e.g. the label or measure arrow it carries.
        /// </summary>
        public DrawingElement TagDrawingElement { get; set; }

        public virtual TpcWaveformBase AttachedWaveform
        {
            get { return _attachedWaveform; }
            set
            {
                if (_attachedWaveform != null)
                    _attachedWaveform.DataChanged -= AttachedWaveform_DataChanged;
                _attachedWaveform = value;
                if (_attachedWaveform != null)
                    _attachedWaveform.DataChanged += AttachedWaveform_DataChanged;
            }
        }

        #endregion

        #region Position

        /// <summary>
        /// The position in domain units. Handlers of ValueChanging may change the new value.
        /// </summary>
        public virtual double Position
        {
            get { return pos.Value; }
            set
            {
                double newValue = value;
                if (CursorEventEnabled && ValueChanging != null)
                {
                    CursorEventArgs args = new CursorEventArgs(this, newValue);
                    ValueChanging(this, args);
                    newValue = args.Value;
                }
                pos.Value = newValue;
                NeedsRedraw();
                if (CursorEventEnabled && ValueChanged != null)
                    ValueChanged(this, new CursorEventArgs(this, newValue));
            }
        }

        public double GetPosition()
        {
            return Position;
        }

        public void SetPosition(double position)
        {
            SetPosition(position, TpcWaveformBase.SampleDirection.Nearest);
        }

        public virtual void SetPosition(double position, TpcWaveformBase.SampleDirection direction)
        {
            double nearest = GetNearestSamplePoint(position, direction);
            if (!double.IsNaN(nearest))
                position = nearest;
            Position = position;
            SetScreenLockPos(ScreenPos());
        }

        /// <summary>
        /// The value the cursor stands for; a plain cursor gives its position.
        /// </summary>
        public virtual double GetValue()
        {
            return Position;
        }

        /// <summary>
        /// Screen coordinate (millimetres) of the position.
        /// </summary>
        public double ScreenPos()
        {
            return ScreenPos(1);
        }

        /// <summary>
        /// Screen coordinate of ix times the position (the ix-th harmonic of a frequency cursor).
        /// </summary>
        public virtual double ScreenPos(int ix)
        {
            if (scale == null)
                return double.NaN;
            return scale.ToScreen(Position * ix);
        }

        /// <summary>
        /// Moves a vertical cursor to a screen coordinate as an undoable step; a horizontal
        /// cursor is moved directly.
        /// </summary>
        public void SetToScreenPos(double screenPos)
        {
            double position = scale.FromScreen(screenPos);
            VerticalCursor vertical = this as VerticalCursor;
            if (vertical != null && commandStack != null)
                commandStack.ExecuteCommand(new CursorSetCommand(vertical, position));
            else
                SetPosition(position);
        }

        protected double GetNearestSamplePoint(double position, TpcWaveformBase.SampleDirection direction)
        {
            return GetNearestSamplePoint(position, direction, TpcWaveformBase.SamplePointType.All);
        }

        /// <summary>
        /// The time of the sample of the attached waveform (or the plot's first waveform) nearest
        /// to position, in the given direction. NaN when snapping is off or no sample is found.
        /// Dual recordings have their block 0 as dual block: OnlyDual searches only it,
        /// WithoutDual all others.
        /// </summary>
        protected virtual double GetNearestSamplePoint(double position, TpcWaveformBase.SampleDirection direction, TpcWaveformBase.SamplePointType type)
        {
            if (!MoveCursorFromSampleToSample || double.IsNaN(position))
                return double.NaN;

            TpcWaveformBase waveform = AttachedWaveform;
            if (waveform == null && _plot != null)
            {
                foreach (TpcWaveformBase w in _plot.GetWaveforms(true))
                {
                    if (w.DataSource != null)
                    {
                        waveform = w;
                        break;
                    }
                }
            }
            TransAsAxis axis = _plot == null ? null : _plot.GetXAxis() as TransAsAxis;
            if (waveform == null || waveform.DataSource == null || !waveform.DataSource.IsValid || axis == null)
                return double.NaN;

            int nBlocks = waveform.DataSource.NrOfBlocks;
            int first, last;
            waveform.GetBlockIndexes(out first, out last);
            double best = double.NaN;
            for (int b = Math.Max(0, first); b <= last && b < nBlocks; b++)
            {
                if (nBlocks > 1 && ((type == TpcWaveformBase.SamplePointType.OnlyDual && b != 0)
                    || (type == TpcWaveformBase.SamplePointType.WithoutDual && b == 0)))
                    continue;
                Solrilor.MeasurementMetaData.TimeMetaData tmd = waveform.DataSource.TryGetTimeMetaData(b);
                if (tmd == null || tmd.BlockLength == 0)
                    continue;
                double t0, dt;
                axis.GetXAxisScaling(tmd, out t0, out dt);
                if (!(dt > 0))
                    continue;
                double index = (position - t0) / dt;
                switch (direction)
                {
                    case TpcWaveformBase.SampleDirection.Left: index = Math.Floor(index); break;
                    case TpcWaveformBase.SampleDirection.Right: index = Math.Ceiling(index); break;
                    default: index = Math.Round(index); break;
                }
                index = Math.Max(0, Math.Min(tmd.BlockLength - 1, index));
                double candidate = t0 + index * dt;
                if (double.IsNaN(best) || Math.Abs(candidate - position) < Math.Abs(best - position))
                    best = candidate;
            }
            return best;
        }

        private void Pos_ChangedEvent(object sender, HolderEventArgs<double> e)
        {
            NeedsRedraw();
        }

        private void AttachedWaveform_DataChanged(object sender, EventArgs e)
        {
            OnDataChanged();
        }

        /// <summary>
        /// Called when the data of the attached waveform changed.
        /// </summary>
        protected virtual void OnDataChanged()
        {
        }

        #endregion

        #region Lock on screen

        /// <summary>
        /// A locked cursor keeps its screen place when the domain is zoomed or scrolled; its
        /// position follows.
        /// </summary>
        public bool IsLockedOnScreen
        {
            get { return _isLockedOnScreen; }
            set
            {
                _isLockedOnScreen = value;
                SetScreenLockPos(ScreenPos());
            }
        }

        /// <summary>
        /// The locked place as fraction of the screen range (0 at its start, 1 at its end).
        /// </summary>
        public double LockedScreenPos
        {
            get { return _lockedScreenPos; }
            set { _lockedScreenPos = value; }
        }

        /// <summary>
        /// Remembers the given screen coordinate as locked place.
        /// </summary>
        protected void SetScreenLockPos(double screenPos)
        {
            if (scale == null)
                return;
            double first = scale.ScreenRange.First;
            double range = scale.ScreenRange.Last - first;
            if (range != 0 && AuxMath.IsFinite(screenPos))
                _lockedScreenPos = (screenPos - first) / range;
        }

        /// <summary>
        /// Puts a locked cursor back to its locked place on the screen.
        /// </summary>
        protected void SetScreenLockPosition()
        {
            if (scale == null)
                return;
            double first = scale.ScreenRange.First;
            double range = scale.ScreenRange.Last - first;
            if (range == 0)
                return;
            Position = scale.FromScreen(first + _lockedScreenPos * range);
        }

        protected void AxisDomainValueHolder_ChangedEvent(object sender, HolderEventArgs<Interval<double>> e)
        {
            if (_isLockedOnScreen && !IsInvisible())
                SetScreenLockPosition();
        }

        #endregion

        #region Drawing and mouse

        /// <summary>
        /// Brush for texts: black on paper, otherwise in contrast to the band background.
        /// </summary>
        protected Brush GetTxtBrush(DrawingContext c)
        {
            if (c.IsPrinter && !c.IsSnapshot)
                return new SolidBrush(Color.Black);
            return new SolidBrush(TransASPlotBase.MakeContrast(this, Color.Black));
        }

        public override bool MouseDown(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState)
        {
            if (e.Button == MouseButtons.Left && CanMoveCursor)
            {
                if (_plot != null)
                    _plot.lastSelectedCursor = this;
                if (commandStack != null)
                    commandStack.BreakMerging();
                _dragging = true;
                return true;
            }
            return e.Button == MouseButtons.Right;
        }

        public override bool MouseMove(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState, CartesianAxis axis)
        {
            if (_dragging && e.Button == MouseButtons.Left)
            {
                SetToScreenPos(_cursorType == CursorType.Vertical ? point.X : point.Y);
                return true;
            }
            return base.MouseMove(e, point, isSender, mouseState, axis);
        }

        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState)
        {
            if (e.Button == MouseButtons.Right)
                RaiseRightClicked();
            if (_dragging && commandStack != null)
                commandStack.BreakMerging();
            _dragging = false;
            base.MouseUp(e, mousePosMm, isSender, mouseState);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                pos.ChangedEvent -= Pos_ChangedEvent;
                if (_attachedWaveform != null)
                    _attachedWaveform.DataChanged -= AttachedWaveform_DataChanged;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
