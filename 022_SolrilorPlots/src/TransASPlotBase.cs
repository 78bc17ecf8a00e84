/*
 * Provides an abstract plot panel that stacks horizontal bands of Y axes under one shared X
 * scaling and overlays vertical cursors A, B and 24 additional cursors on them. SetupDrawing runs
 * from the constructor and builds the layout, the X scaling, the full-scale and undo/redo buttons,
 * the first band and every cursor, so subclass overrides of CreateXAxis, GetXAxis and
 * CreateHorizontalBand run before the subclass constructor body. Most plot-wide settings (grid,
 * legend, background, horizontal cursors, ruler counts) are pushed to every band and read back
 * from band 0. Each cursor position holder feeds one CursorValueChanged event, which bulk updates
 * mute with a flag. Switching to the Standard application version clamps bands, rulers and extra
 * cursors.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Text;

using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Layout;
using Solrilor.Graph.Misc;
using Solrilor.Graph.Scales;
using Solrilor.Graph.Mappings;

using Solrilor.Utils;
using Solrilor.Utils.Command;
using Solrilor.Utils.Extensions;

using Solrilor.DataSources;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace Solrilor.Plots
{
	/// <summary>
	/// Subclasses supply the X axis and the concrete band type. The horizontalBand list, the
	/// YBandLayout children and the ruler widths are changed together by the methods below, so code
	/// that adds or removes bands should go through SetNumYBands.
	/// </summary>
	public abstract class TransASPlotBase : PanelDrawing
    {
        #region Attributes
        
        /// <summary>
        /// Number of additional vertical cursors. SetupDrawing creates exactly this many, labelled
        /// 'C' + i, which runs from C to Z ('C' + 23 is 'Z'), and the bulk position methods use 2 +
        /// 24 = 26 slots.
        /// </summary>
        public const int maxAddCrs = 24;

        /// <summary>
        /// Size of the combined ruler index space. The disposal loops in the ruler setters treat
        /// indices 0 to 11 as left rulers and 12 to 23 as right rulers, and each side is capped at
        /// 12.
        /// </summary>
        public const int NumRulers = 24;

        /// <summary>
        /// Raised before the traces on dropped left rulers are disposed, with the new, smaller
        /// ruler count in its arguments, so handlers still see the old traces.
        /// </summary>
        public event EventHandler<RulersEventArgs> RulersLeftRemoving;

        /// <summary>
        /// Current right ruler count. It starts at 0, and SetNumRulersRight updates it only after
        /// the bands and the width have been changed.
        /// </summary>
        private int numRulersRight;
        public int NumRulersRight
        {
            get { return numRulersRight; }
        }

        public event EventHandler<RulersEventArgs> RulersRightRemoving;

        public XScaling xScaling;

        public RLayout layout;

        public AbstractCursor lastSelectedCursor;

        public DrawingElement AttachToAnotherWaveform = null;

        public SliceWindow SliceWindow = null;

        /// <summary>
        /// Number of crsC cursors that can be visible, counted from index 0. It is not clamped to
        /// crsC.Length, so any value of 24 or more shows every additional cursor.
        /// </summary>
        protected int numAddCrs;

        protected WaveformDisplay wfmDisplay;

        protected VerticalCursor crsA;
        protected VerticalCursor crsB;
        protected VerticalCursor[] crsC;

        /// <summary>
        /// Holds the visible X interval. SetupDrawing creates it as [-1, 1] and hands it to
        /// xScaling, and PrintSection swaps its value temporarily.
        /// </summary>
        private ValueHolder<Interval<double>> _xAxisDomain;

        /// <summary>
        /// Position holders shared with the cursors built in SetupDrawing. A change to any of them
        /// raises CursorValueChanged unless doNotRaiseCrsValChanged is set.
        /// </summary>
        private ValueHolder<double> _cursorAPos, _cursorBPos;
        private ValueHolder<double>[] _cursorCPos;

        // markers
        private PlayMarker _PlayMarker;
        public PlayMarker PlayMarker
        {
            get { return _PlayMarker; }
            protected set { _PlayMarker = value; }
        }

        private OriginMarker _OriginMarker;
        public OriginMarker OriginMarker
        {
            get { return _OriginMarker; }
            protected set { _OriginMarker = value; }
        }

        protected VideoWindowIndicator _VideoMarker;

        private CommandStack commandStack;
        public CommandStack CommandStack
        {
            get { return commandStack; }
            set { commandStack = value; }
        }

        private YBandLayout _yBands;

        private Button _btUndo;
        private Button _btRedo;
        private Button _btFullScaleX;
        public Button BtFullScaleX
        {
            get { return _btFullScaleX; }
        }

		/// <summary>
		/// Bands in top-to-bottom order. Every band index parameter in this class is an index into
		/// this list, and index 0 is the source for plot-wide getters such as GridType, ShowLegend
		/// and WhiteBackground.
		/// </summary>
		protected List<HorizontalBand> horizontalBand = new List<HorizontalBand>();

        private bool _moreCurveDetails;
        public bool MoreCurveDetails
        {
            get { return _moreCurveDetails; }
            // Setting a new value makes every waveform rebuild its trace data. Assigning the
            // current value does nothing, so no trace work is repeated.
            set
            {
                if (_moreCurveDetails == value)
                {
                    return;
                }

                _moreCurveDetails = value;

                foreach (var wfm in GetWaveforms())
                {
                    wfm.InvalidateTraceData();
                }
            }
        }

        private List<TpcWaveformBase> _StaticWaveforms = new List<TpcWaveformBase>();
        public List<TpcWaveformBase> StaticWaveforms
        {
            get { return _StaticWaveforms; }
        }

        #endregion
        #region Events

        public event EventHandler WaveformDataChanged;
        public event EventHandler<DrawingElementEventArgs> WaveformAdded;
        public event EventHandler<DrawingElementEventArgs> WaveformRemoved;
        public event EventHandler<DrawingElementEventArgs> WaveformChanged;

        public event EventHandler<ColorBoxEventArgs> ColorBoxRightClicked;
        public event EventHandler<ColorBoxEventArgs> ColorBoxDragStart;
        public event EventHandler CursorValueChanged;
        public event EventHandler<CursorEventArgs> CursorRightClicked;
        public event EventHandler NumberOfCursorsChanged;
        public event EventHandler TriggerStripRightClicked;

        #endregion
        #region Constructors

        /// <summary>
        /// The order matters here: SetupDrawing must run before GetXAxis is called, because the
        /// axis and the full-scale button are created inside it. The subscription to GetXAxis also
        /// requires the subclass to return a non-null axis.
        /// </summary>
        public TransASPlotBase(CommandStack commandStack, WaveformDisplay wfmDisplay, string XAxisSIUnit)
        {
            this.DockStyle = DockStyle.Fill;
            this.wfmDisplay = wfmDisplay;
            this.commandStack = commandStack;

			SetupDrawing(commandStack, XAxisSIUnit);

            CartesianAxis xAxis = this.GetXAxis();
            xAxis.EnableZoomingChanged += xAxis_EnableZoomingChanged;

            // ApplicationVersion.Instance is reached through a static member, so this subscription
            // keeps the plot reachable until Dispose removes it.
            ApplicationVersion.Instance.ApplicationVersionTypeChanged += Instance_ApplicationVersionTypeChanged;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Undoes exactly the two subscriptions made in the constructor. It depends on
                // GetXAxis still returning the same axis object.
                CartesianAxis xAxis = this.GetXAxis();
                xAxis.EnableZoomingChanged -= xAxis_EnableZoomingChanged;
                ApplicationVersion.Instance.ApplicationVersionTypeChanged -= Instance_ApplicationVersionTypeChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called once by SetupDrawing for the first band and again by SetNumYBands for each band
        /// added later. The returned band must expose YAxes and TraceColors arrays of matching
        /// length, because UpdateAllUnits and ElementRemoved index both with the same j.
        /// </summary>
        protected abstract HorizontalBand CreateHorizontalBand();

        /// <summary>
        /// Reacts only to a switch to the Standard version. Horizontal cursors are hidden,
        /// additional vertical cursors drop to 0, bands are cut to 4 and rulers on each side are
        /// cut to 1. Switches to any other version change nothing.
        /// </summary>
        private void Instance_ApplicationVersionTypeChanged(object sender, ApplicationEventArgs e)
        {
            if (e.VersionType == ApplicationVersionType.Standard)
            {
                this.ShowHorizontalCursors = false;
                this.NumAddCrs = 0;
                var addHCrs = new List<int>();
                foreach (var b in horizontalBand)
                {
                    addHCrs.Add(b.NumAddHCrs);
                }
                // The current per-band counts are written back through NumAddHCrs, whose setter
                // replaces every entry with 0 while the Standard version is active. This clears
                // the additional horizontal cursors in all bands.
                this.NumAddHCrs = addHCrs.ToArray();
                
                if (this.NrOfAreas > 4)
                {
                    this.SetNumYBands(4);
                }
                
                if (this.NrOfRulersLeft > 1)
                {
                    this.SetNumRulersLeft(1);
                }

                if (this.NrOfRulersRight > 1)
                {
                    this.SetNumRulersRight(1);
                }
            }
        }

        /// <summary>
        /// Shows the full-scale-X button only while the X axis allows zooming. The sender is cast
        /// directly, so this handler must only be attached to a CartesianAxis.
        /// </summary>
        private void xAxis_EnableZoomingChanged(object sender, EventArgs e)
        {
            CartesianAxis xAxis = (CartesianAxis)sender;
            BtFullScaleX.Visible = xAxis.EnableZooming;
        }

        /// <summary>
        /// Adds a <see cref="TpcWaveformBase"/> object to the <see cref="YAxis"/>
        /// addresed by <paramref name="ruler"/>. An optional <paramref name="containerIndex"/>
        /// indicates the segment index in a <see cref="TpcSegmentedCurve"/> at which the
        /// <paramref name="curve"/> applies (and which will later fetch its data using this
        /// index).
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="ruler"></param>
        /// <param name="doFullScale"></param>
        /// <param name="containerIndex"></param>
        public virtual void AddCurve(TpcWaveformBase curve, Point ruler, bool doFullScale, int containerIndex)
        {
            // Wraps the single curve in a one-element list so that the full-scale logic in
            // AddCurves runs the same way for one curve or many.
            List<TpcWaveformBase> curves = new List<TpcWaveformBase>();
            curves.Add(curve);
            AddCurves(curves, ruler, doFullScale, containerIndex);
        }

        /// <summary>
        /// Adds <see cref="TpcWaveformBase"/> objects to the <see cref="YAxes"/>
        /// addresed by <paramref name="ruler"/>. An optional <paramref name="containerIndex"/>
        /// indicates the segment index in a <see cref="TpcSegmentedCurve"/> at which the
        /// <paramref name="curves"/> apply (and which will later fetch their data using this
        /// index).
        /// </summary>
        /// <param name="curves"></param>
        /// <param name="ruler"></param>
        /// <param name="doFullScale"></param>
        /// <param name="containerIndex"></param>
        public virtual void AddCurves(List<TpcWaveformBase> curves, Point ruler, bool doFullScale, int containerIndex)
        {
            // Rulers outside the band or Y-axis range are ignored without error. With doFullScale
            // set, a full X scale runs when the first waveform arrives and a full Y scale when this
            // is the first waveform on its axis.
            int y = ruler.Y;
            if (y >= this.horizontalBand.Count)
            {
                return;
            }

            // ruler.X selects the Y axis within the band and ruler.Y selects the band. For
            // example, (2, 1) means the third axis of the second band.
            int x = ruler.X;
            if (y >= this.horizontalBand.Count || x >= this.horizontalBand[y].YAxes.Length)
            {
                return;
            }

            this.horizontalBand[y].AddCurves(curves, x, containerIndex);

            List<TpcWaveformBase> wfms = GetWaveforms();
            // In the Zoom and Marker slave modes, the X axis is rescaled only when
            // CheckForSameRelatedWindows returns false for the master with the FFT and XY modes.
            // In every other mode, the first waveform added with doFullScale rescales X.
            if (wfmDisplay.Mode == WaveformDisplay.WfmSlaveMode.Zoom
                || wfmDisplay.Mode == WaveformDisplay.WfmSlaveMode.Marker)
            {
                if (!wfmDisplay.CheckForSameRelatedWindows(wfmDisplay.Master, WaveformDisplay.WfmSlaveMode.FFT, WaveformDisplay.WfmSlaveMode.XY))
                {
                    if (wfms.Count == 1 & doFullScale)
                    {
                        this.FullScaleX();
                    }
                }
            }
            else if (wfms.Count == 1 & doFullScale)
            {
                this.FullScaleX();
            }

            // After each addition the trigger strip is pointed at the first waveform of the first
            // band that has any, so it may not be the curve just added.
            if (wfms != null && wfms.Count > 0)
            {
                TriggerStripSelected = wfms[0];
            }

            // The count is taken per Y axis after the add. It equals 1 only when the axis held no
            // curve before, so an axis that already shows curves keeps its Y scale.
            List<TpcWaveformBase> yAxisWfms = this.horizontalBand[y].GetWaveforms(ruler.X);

            if (yAxisWfms.Count == 1 & doFullScale)
            {
                this.horizontalBand[y].FullScaleY(ruler.X);
            }
        }

        #endregion
        #region Cursor

        public bool LockCursorsOnScreen
        {
            // Reads true only if A, B and all 24 additional cursors are locked, hidden ones
            // included. The setter forces the same flag onto all 26 cursors.
            get
            {
                bool IsLocked = true;
                IsLocked &= crsA.IsLockedOnScreen;
                IsLocked &= crsB.IsLockedOnScreen;
                foreach (VerticalCursor cursor in crsC)
                {
                    IsLocked &= cursor.IsLockedOnScreen;
                }

                return IsLocked;
            }
            set
            {
                LockAllCursorsOnScreen(value);
            }
        }

        private void LockAllCursorsOnScreen(bool LockCursors)
        {
            crsA.IsLockedOnScreen = LockCursors;
            crsB.IsLockedOnScreen = LockCursors;
            foreach (VerticalCursor cursor in crsC)
            {
                cursor.IsLockedOnScreen = LockCursors;
            }
        }

        #endregion
        #region Experimental

        private void SetAddCrsVisible(bool visible)
        {
            // Cursor i is shown only when visible is true and i < numAddCrs. For example, with
            // numAddCrs = 3 and cursors shown, crsC[0] to crsC[2] are visible and crsC[3] to
            // crsC[23] are hidden.
            for (int i = 0; i < crsC.Length; i++)
            {
                crsC[i].Visible = visible && i < numAddCrs;
            }
        }

        /// <summary>
        /// Uses the same rule as SetAddCrsVisible, with ShowCursors (the visibility of cursor A) as
        /// the master switch.
        /// </summary>
        protected bool IsVisibleCrsC(int ix)
        {
            return ShowCursors && ix < numAddCrs;
        }

        public void InvalidatePlot()
        {
            base.NeedsRedraw();
        }

        public WaveformDisplay WfmDisplay
        {
            get
            {
                return wfmDisplay;
            }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers that change it bypass SetNumYBands and the
        /// YBandLayout.
        /// </summary>
        public List<Solrilor.Plots.HorizontalBand> GetHorizontalBands()
        {
            return horizontalBand;
        }

		public bool ShowLegend
		{
			// Reads band 0 only. The setter writes every band, so all bands agree unless a band is
			// changed directly.
			get
			{
				return horizontalBand[0].ShowLegend; 
			}

			set
			{
				for(int i = 0; i < horizontalBand.Count; i++)
				{
					this.horizontalBand[i].ShowLegend = value;
				}
				base.NeedsRedraw();
                base.RaisePropertyChangedEvent("ShowLegend");
			}
		}

		public void SetLegendPos(int band, double u, double v)
		{
            this.horizontalBand[band].LegendUPos = u;
            this.horizontalBand[band].LegendVPos = v;
		}

		public void GetLegendPos(int band, out double u, out double v)
		{
            u = this.horizontalBand[band].LegendUPos;
            v = this.horizontalBand[band].LegendVPos;
		}

        public TransASLegend GetLegend(int band)
        {
            // Returns null instead of throwing for an index outside the band list.
            if (band < 0 || band >= this.horizontalBand.Count)
            {
                return null;
            }

            return this.horizontalBand[band].Legend;
        }

		public bool ShowCursors
		{
			// Cursor A's visibility stands for all vertical cursors. The setter applies the value
			// to A and B and, through SetAddCrsVisible, to the first numAddCrs additional cursors,
			// then raises CursorValueChanged and PropertyChanged.
			get
			{
				return crsA.Visible;
			}
			set
			{
				crsA.Visible = value;
				crsB.Visible = value;
				SetAddCrsVisible(value);
				base.NeedsRedraw();
				RaiseCursorValueChanged();
                base.RaisePropertyChangedEvent("ShowCursors");
			}
		}

		public bool ShowHorizontalCursors
		{
			get
			{
                // Reports false when there are no bands. Otherwise it reads band 0.
                return (this.horizontalBand.Count != 0 && this.horizontalBand[0].ShowHorizontalCursors);
			}

			set
			{
                // While the Standard version is active, any request is turned into false before it
                // reaches the bands.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Standard)
                {
                    value = false;
                }

                foreach (var yBand in this.horizontalBand)
                {
                    yBand.ShowHorizontalCursors = value;
                }

				base.NeedsRedraw();
                base.RaisePropertyChangedEvent("ShowHorizontalCursors");
			}
		}

		public int NumAddCrs
		{
			get
			{
				return this.numAddCrs;
			}

			set
			{
                // The Standard version forces 0, so no additional vertical cursor can be shown
                // there. The visibility refresh runs after the count is stored, because
                // SetAddCrsVisible reads numAddCrs.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Standard)
                {
                    value = 0;
                }

				this.numAddCrs = value;
				SetAddCrsVisible(ShowCursors);
				RaiseNumberOfCursorsChanged();
                base.RaisePropertyChangedEvent("NumAddCrs");
			}
		}

		public int[] NumAddHCrs
		{
			// Builds a new array with one entry per band, in band order. Changing the returned
			// array has no effect on the bands.
			get
			{
                var addHCrs = new List<int>();
                foreach (var b in horizontalBand)
                {
                    addHCrs.Add(b.NumAddHCrs);
                }
                return addHCrs.ToArray();
			}

			set
			{
                // While the Standard version is active, the caller's own array is overwritten with
                // zeros before it is applied.
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Standard)
                {
                    for (int i = 0; i < value.Length; i++)
                    {
                        value[i] = 0;
                    }
                }

                // Entries beyond the band count are ignored. Bands beyond the array length keep
                // their current count.
                for (int i = 0; i < value.Length; i++)
                {
                    if (i < this.horizontalBand.Count)
                    { 
                        this.horizontalBand[i].NumAddHCrs = value[i];
                    }
                }
			}
		}

		public VerticalCursor CursorA
		{
			get
			{
				return crsA;
			}
		}

		public VerticalCursor CursorB
		{
			get
			{
				return crsB;
			}
		}

		public VerticalCursor[] CursorC
		{
			get
			{
				return crsC;
			}
		}

		public double CrsA
		{
			get
			{
				return crsA.GetPosition();
			}
			set
			{
				crsA.SetPosition(value);
			}
		}

		public double CrsB
		{
			get
			{
				return crsB.GetPosition();				
			}
			set
			{
				crsB.SetPosition(value);
			}
		}

		/// <summary>
		/// Each Place method moves the cursor in the given band to a screen position and turns on
		/// horizontal cursors for all bands, so the cursor it moved is visible.
		/// </summary>
		public void PlaceCursorAHorizontal(HorizontalBand band, float ScreenPos)
		{
            band.CrsAHorizontal.SetToScreenPos(ScreenPos);
			ShowHorizontalCursors = true;
		}

		public void PlaceCursorBHorizontal(HorizontalBand band, float ScreenPos)
		{
            band.CrsBHorizontal.SetToScreenPos(ScreenPos);
			ShowHorizontalCursors = true;
		}

		public void PlaceCursorCHorizontal(HorizontalBand band, int index, float ScreenPos)
		{
			// index selects one of the band's additional horizontal cursors. It is not
			// range-checked here.
			band.CrsCHorizontal[index].SetToScreenPos(ScreenPos);
			ShowHorizontalCursors = true;
		}

		public void PlaceCursorA(float positionMM)
		{
			// Placing any vertical cursor also sets ShowCursors to true. That turns on A, B and
			// the first numAddCrs additional cursors together and raises CursorValueChanged.
			crsA.SetToScreenPos(positionMM);
			ShowCursors = true;
		}

		public void PlaceCursorB(float positionMM)
		{
			crsB.SetToScreenPos(positionMM);
			ShowCursors = true;
		}

		public void PlacePlayCursor(float positionMM)
		{
            // Unlike the cursor Place methods, this changes no visibility and raises no event of
            // its own.
            PlayMarker.SetToScreenPos(positionMM);
		}

		public void PlaceCursorC(int ix, float positionMM)
		{
			crsC[ix].SetToScreenPos(positionMM);
			ShowCursors = true;
		}

		private void RaiseCursorValueChanged()
		{
            // SetAllCrsPositions and UpdateLockedCursors set this flag while they move many
            // cursors, so the position holders' change events are dropped instead of being raised
            // once per cursor.
            if (doNotRaiseCrsValChanged)
            {
                return;
            }

			if (CursorValueChanged != null)
			{
				CursorValueChanged(this, EventArgs.Empty);
			}
		}

		public void RaiseCursorRightClicked(CursorEventArgs e)
		{
			if (CursorRightClicked != null)
			{
				CursorRightClicked(this, e);
			}
		}

		private void RaiseNumberOfCursorsChanged()
		{
			if (NumberOfCursorsChanged != null)
			{
				NumberOfCursorsChanged(this, EventArgs.Empty);
			}
		}

        public double[] GetAllCrsPositions()
        {
            // The layout is [A, B, C0 … C23], 26 values in all. SetAllCrsPositions expects the
            // same order.
            double[] positions = new double[2 + TransASPlotBase.maxAddCrs];

            positions[0] = crsA.GetPosition();
            positions[1] = crsB.GetPosition();
            for (int i = 0; i < TransASPlotBase.maxAddCrs; i++)
            {
                positions[i + 2] = crsC[i].GetPosition();
            }

            return positions;
        }

        /// <summary>
        /// Set only inside try/finally blocks, so an exception from SetPosition cannot leave cursor
        /// notifications switched off.
        /// </summary>
        private bool doNotRaiseCrsValChanged = false;
        public void SetAllCrsPositions(double[] c)
        {
            // Without the flag, moving 26 cursors would raise CursorValueChanged up to 26 times.
            // Here it is raised once after all positions are set. c must hold at least 26 values,
            // and if a SetPosition throws, that single event is not raised.
            doNotRaiseCrsValChanged = true;
            try
            { 
                this.crsA.SetPosition(c[0]);
			    this.crsB.SetPosition(c[1]);
			    for (int i = 0; i < TransASPlotBase.maxAddCrs; i++)
			    {
                    this.crsC[i].SetPosition(c[i + 2]);
			    }
            }
            finally
            {
                doNotRaiseCrsValChanged = false;
            }

            this.RaiseCursorValueChanged();
        }

        public bool GetCrsPositions(out double crsA, out double crsB)
        {
            // The method returns true in every case. The out parameters hide the fields of the
            // same name, which is why the fields are reached through this.
            crsA = this.crsA.GetPosition();
            crsB = this.crsB.GetPosition();

            return true;
        }

        public virtual string GetCursorAText()
        {
            // The base class returns the fixed text "###" while cursors are shown and an empty
            // string when they are hidden. Subclasses override the Get…Text methods to supply real
            // readouts.
            if (ShowCursors)
            {
                return "###";
            }
            else
            {
                return "";
            }
        }

        public virtual string GetCursorBText()
        {
            if (ShowCursors)
            {
                return "###";
            }
            else
            {
                return "";
            }
        }

        public virtual string GetCursorDiffText()
        {
            if (ShowCursors)
            {
                return "###";
            }
            else
            {
                return "";
            }
        }

        public virtual string GetCursorDiffReciprocalText()
        {
            if (ShowCursors)
            {
                return "###";
            }
            else
            {
                return "";
            }
        }

        public virtual string GetCursorCText(int ix)
        {
            // Follows IsVisibleCrsC, so text is returned only for cursor indices below numAddCrs
            // while cursors are shown.
            if (IsVisibleCrsC(ix))
            {
                return "###";
            }
            else
            {
                return "";
            }
        }

        public void SetCursorA(double crs)
        {
            crsA.SetPosition(crs);
        }
        public void SetCursorB(double crs)
        {
            crsB.SetPosition(crs);
        }

        public void SetPlayCursor(double crs)
        {
            PlayMarker.SetPosition(crs);
        }

        public double GetCursorC(int ix)
        {
            return crsC[ix].GetPosition();
        }

        public void SetCursorC(int ix, double value)
        {
            crsC[ix].SetPosition(value);
        }

        public void SetCursorLayout(VerticalCursorLayout[] curLays)
        {
            // curLays must hold at least 2 + crsC.Length = 26 entries, in the order A, B, C0 …
            // C23, the same order GetCursorLayout returns.
            crsA.CursorLayout = curLays[0];
            crsB.CursorLayout = curLays[1];
            for (int i = 0; i < crsC.Length; i++)
            {
                crsC[i].CursorLayout = curLays[i + 2];
            }
        }

        public VerticalCursorLayout[] GetCursorLayout()
        {
            var curLays = new VerticalCursorLayout[2 + crsC.Length];
            curLays[0] = (VerticalCursorLayout)crsA.CursorLayout;
            curLays[1] = (VerticalCursorLayout)crsB.CursorLayout;
            for (int i = 0; i < crsC.Length; i++)
            {
                curLays[i + 2] = (VerticalCursorLayout)crsC[i].CursorLayout;
            }

            return curLays;
        }

        public void SetCursorLayout(HorizontalCursorLayout[][] curLays)
        {
            // curLays needs one row per band. In each row, entries 0 and 1 go to the horizontal A
            // and B cursors, and entry i (from 2) goes to the band's horizontal cursor C[i - 2].
            for (int b = 0; b < this.horizontalBand.Count; b++)
            {
                this.horizontalBand[b].CrsAHorizontal.CursorLayout = curLays[b][0];
                this.horizontalBand[b].CrsBHorizontal.CursorLayout = curLays[b][1];
                for (int i = 2; i < curLays[b].Length; i++)
                {
                    this.horizontalBand[b].CrsCHorizontal[i - 2].CursorLayout = curLays[b][i];
                }
            }
        }

        public HorizontalCursorLayout[][] GetHorizontalCursorLayout()
        {
            var curLays = new HorizontalCursorLayout[horizontalBand.Count][];
            for (int b = 0; b < horizontalBand.Count; b++)
            {
                // Each row is sized from the vertical cursor count (26). Only 2 + the band's
                // CrsCHorizontal.Length slots are filled, so any slots past that stay null.
                curLays[b] = new HorizontalCursorLayout[2 + crsC.Length];
                curLays[b][0] = (HorizontalCursorLayout)horizontalBand[b].CrsAHorizontal.CursorLayout;
                curLays[b][1] = (HorizontalCursorLayout)horizontalBand[b].CrsBHorizontal.CursorLayout;
                for (int i = 0; i < horizontalBand[b].CrsCHorizontal.Length; i++)
                {
                    curLays[b][i + 2] = (HorizontalCursorLayout)horizontalBand[b].CrsCHorizontal[i].CursorLayout;
                }
            }

            return curLays;
        }

        /// <summary>
        /// While true, UpdateLockedCursors moves nothing. Callers can set it while they position
        /// cursors without the lock coupling.
        /// </summary>
        private bool initializeCursors = false;
        public bool InitializeCursors
        {
            get
            {
                return this.initializeCursors;
            }
            set
            {
                this.initializeCursors = value;
            }
        }

        private bool _cursorsLocked = false;
        public bool CursorsLocked
        {
            get
            {
                return _cursorsLocked;
            }
            set
            {
                    _cursorsLocked = value;
            }
        }

        public void UpdateLockedCursors(VerticalCursor cursor, double diff)
        {
            // Moves cursors that are coupled to the one just moved by the same offset diff. It
            // does nothing when display elements are missing, when CursorsLocked is false or while
            // InitializeCursors is set.
            if (this.WfmDisplay.ExternDisplayElements == null)
            {
                return;
            }

            if (!this.CursorsLocked || this.initializeCursors)
            {
                return;
            }

            // A cursor tagged with an ArrowMeasureIndicator moves the other end of the arrow. That
            // is Cursor1 unless Cursor1 is the moved cursor itself, in which case it is Cursor2.
            if (cursor.TagDrawingElement is ArrowMeasureIndicator)
            {
                ArrowMeasureIndicator arrow = (ArrowMeasureIndicator)cursor.TagDrawingElement;
                if (arrow.Cursor1 != cursor)
                {
                    arrow.Cursor1.SetPositionWithoutLock(arrow.Cursor1.GetPosition() + diff);
                }
                else if (arrow.Cursor2 != cursor)
                {
                    arrow.Cursor2.SetPositionWithoutLock(arrow.Cursor2.GetPosition() + diff);
                }
            }

            // Maps the moved cursor to the same index scheme as GetAllCrsPositions: A = 0, B = 1,
            // crsC[i] = i + 2. A cursor that is not one of these keeps -1.
            int index = -1;
            if (cursor == this.crsA)
            {
                index = 0;
            }
            if (cursor == this.crsB)
            {
                index = 1;
            }
            for (int i = 0; i < this.crsC.Length; i++)
            {
                if (cursor == this.crsC[i])
                {
                    index = i + 2;
                    break;
                }
            }

            // A and B are always coupled to each other. Other links come only from the scalar
            // tables below.
            List<int> cursorsThatCanBeShifted = new List<int>();
            if (index == 0)
            {
                cursorsThatCanBeShifted.Add(1);
            }
            if (index == 1)
            {
                cursorsThatCanBeShifted.Add(0);
            }

            if (this.WfmDisplay.ExternDisplayElements.ScalarTables != null)
            {
                foreach (IGenericScalarTable table in this.WfmDisplay.ExternDisplayElements.ScalarTables)
                {
                    // Only tables whose display instance has this plot as its main drawing add
                    // links. Each link reported by GetRelatedCursors joins the set to be shifted.
                    if (table.WfmDisplayInstance != null && table.WfmDisplayInstance.MainDrawing == this)
                    {
                        int[] rCurs = table.GetRelatedCursors(index);
                        foreach (int i in rCurs)
                        {
                            if (!cursorsThatCanBeShifted.Contains(i))
                            {
                                cursorsThatCanBeShifted.Add(i);
                            }
                        }

                        // Follows links transitively until a pass finds no new cursor. For
                        // example, if moving C0 (index 2) relates to 3 and cursor 3 relates to 5,
                        // the set becomes {3, 5}. The loop ends because each pass adds only
                        // indices not yet in the set.
                        List<int> unchecked1 = new List<int>(rCurs);
                        List<int> uncheckedNew = new List<int>(rCurs);
                        while (uncheckedNew.Count > 0)
                        {
                            uncheckedNew.Clear();
                            foreach (int i in unchecked1)
                            {
                                foreach (int j in table.GetRelatedCursors(i))
                                {
                                    if (!cursorsThatCanBeShifted.Contains(j))
                                    {
                                        uncheckedNew.Add(j);
                                    }
                                }
                            }
                            cursorsThatCanBeShifted.AddRange(uncheckedNew);
                            unchecked1 = new List<int>(uncheckedNew);
                        }
                    }
                }
            }

            // The moved cursor is dropped from the set so it is not shifted by diff a second time.
            if (cursorsThatCanBeShifted.Contains(index))
            {
                cursorsThatCanBeShifted.Remove(index);
            }

            // Followers are moved with SetPositionWithoutLock while notifications are muted.
            // Unlike SetAllCrsPositions, no single CursorValueChanged is raised afterwards.
            doNotRaiseCrsValChanged = true;
            try
            {
                if (cursorsThatCanBeShifted.Contains(0))
                {
                    this.crsA.SetPositionWithoutLock(this.crsA.GetPosition() + diff);
                }

                if (cursorsThatCanBeShifted.Contains(1))
                {
                    this.crsB.SetPositionWithoutLock(this.crsB.GetPosition() + diff);
                }

                for (int i = 0; i < this.crsC.Length; i++)
                {
                    if (cursorsThatCanBeShifted.Contains(i + 2))
                    {
                        this.crsC[i].SetPositionWithoutLock(this.crsC[i].GetPosition() + diff);
                    }
                }
            }
            finally
            {
                doNotRaiseCrsValChanged = false;
            }
        }

        #endregion
        #region Grid

        public bool ShowGrid
        {
            // A grid counts as shown for any type other than None. Turning it on restores
            // LastGridType, so the type that was hidden comes back rather than a default.
            get { return GridType != GridType.None; }
            set
            { 
                if (value)
                {
                    GridType = this.LastGridType;
                }
                else
                {
                    GridType = GridType.None;
                }

                base.RaisePropertyChangedEvent("ShowGrid");
            }
        }

        /// <summary>
        /// Reads band 0, and the setter writes every band and, when the X axis is an FFT axis, that
        /// axis too. Non-None values are remembered in LastGridType. The property change is raised
        /// under the name "ShowGrid".
        /// </summary>
        public GridType GridType
        {
            get { return horizontalBand[0].GridType; }
            set
            {

                for (int i = 0; i < this.horizontalBand.Count; i++)
                {
                    this.horizontalBand[i].GridType = value;
                }

                TransAsFFTXAxis fftXAxis = this.GetXAxis() as TransAsFFTXAxis;
                if (fftXAxis != null)
                {
                    fftXAxis.GridType = value;
                }

                if (value != GridType.None)
                {
                    LastGridType = value;
                }

                base.RaisePropertyChangedEvent("ShowGrid");
            }
        }

        /// <summary>
        /// Starts as Major. The setter ignores None, so it always holds a visible grid type that
        /// ShowGrid can restore.
        /// </summary>
        private GridType _lastGridType = GridType.Major;
        public GridType LastGridType
        {
            get { return _lastGridType; }
            set
            {
                if (value == GridType.None)
                {
                    return;
                }
                _lastGridType = value;
            }
        }

        public Color GridColor
        {
            // Like the other plot-wide appearance properties, this reads band 0 and writes every
            // band.
            get { return horizontalBand[0].GridColor; }
            set
            {
                for (int i = 0; i < this.horizontalBand.Count; i++)
				{
                    this.horizontalBand[i].GridColor = value;
				}
            }
        }

        public bool WhiteBackground
        {
            get
            {
                return horizontalBand[0].WhiteBackground;
            }
            set
            {
				for (int i = 0; i < this.horizontalBand.Count; i++)
				{
                    this.horizontalBand[i].WhiteBackground = value;
				}
            }
        }

        public void SetDefaultColorValues()
        {
            for (int i = 0; i < this.horizontalBand.Count; i++)
            {
                // Each band resets its own colors. The argument true is passed to every band.
                this.horizontalBand[i].SetDefaultColorValues(true);
            }
        }

        /// <summary>
        /// Walks up the Container chain until it meets a HorizontalBand or a plot and returns that
        /// element's WhiteBackground. It throws InvalidOperationException for null input, or when
        /// the chain ends without reaching either.
        /// </summary>
        public static bool IsOnWhiteBackground(DrawingElement obj)
        {
            while (true)
            {
                if (obj == null)
                {
                    throw new InvalidOperationException();
                }

                if (obj.Container is HorizontalBand)
                {
                    return ((HorizontalBand)obj.Container).WhiteBackground;
                }

                if (obj.Container is TransASPlotBase)
                {
                    return ((TransASPlotBase)obj.Container).WhiteBackground;
                }

                obj = obj.Container;
            }
        }

        /// <summary>
        /// Only two axis modes map to a time axis type: TimeZeroAtTrigger gives ZeroAtTrigger and
        /// SamplesZeroAtTriggerOverlay gives Samples. Every other mode gives None.
        /// </summary>
        public static TimeAxisType GetTimeAxisType(TransAsXAxisMode mode)
        {
            TimeAxisType type = TimeAxisType.None;
            if (mode == TransAsXAxisMode.TimeZeroAtTrigger)
            {
                type = TimeAxisType.ZeroAtTrigger;
            }
            else if (mode == TransAsXAxisMode.SamplesZeroAtTriggerOverlay)
            {
                type = TimeAxisType.Samples;
            }

            return type;
        }

        /// <summary>
        /// Searches the bands in order and returns the first axis that FindYScaling reports, or
        /// null if no band owns the scaling.
        /// </summary>
        public TransAsAxis FindYAxis(CartesianAxisScaling yScaling)
        {
			for(int i = 0; i < this.horizontalBand.Count; i++)
			{
				TransAsAxis axis = this.horizontalBand[i].FindYScaling(yScaling);
				if (axis != null)
				{
					return axis;
				}
			}
			return null;
        }

        public static Color MakeContrast(DrawingElement obj, Color col)
        {
			bool whiteBkgnd = TransASPlotBase.IsOnWhiteBackground(obj);
            return MakeContrast(whiteBkgnd, col);
        }

        /// <summary>
        /// Brightness is the weighted sum 0.3 R + 0.59 G + 0.11 B divided by 255. White (1.0) on a
        /// white background becomes Black, black (0.0) on a dark background becomes White, and
        /// yellow (255, 255, 0, about 0.89) is returned unchanged.
        /// </summary>
        public static Color MakeContrast(bool whiteBackground, Color col)
        {
            double l = (0.3 * col.R + 0.59 * col.G + 0.11 * col.B) / 255;
            if (whiteBackground && l > 0.95)
            {
                return Color.Black;
            }
            else if (!whiteBackground && l < 0.05)
            {
                return Color.White;
            }
            else
            {
                return col;
            }
        }

        #endregion
        #region Misc.

        public void AddText(PlotText txt, int yBand)
        {
			// Band indices at or beyond the band count are ignored silently. A redraw is requested
			// only when the text was added.
			if (yBand >= this.horizontalBand.Count)
			{
				return;
			}
            this.horizontalBand[yBand].Add(txt, 0, 12);
            base.NeedsRedraw();
        }

        public void ClearPlotTexts()
        {
            foreach (HorizontalBand yBand in this.horizontalBand)
            {
                yBand.ClearPlotTexts();
            }
        }

        public void AddDrawingElementToMain(DrawingElement drawing, int yBand)
        {
			if (yBand >= this.horizontalBand.Count)
			{
				return;
			}
			this.horizontalBand[yBand].AddDrawingElementToMain(drawing);
        }

        public void AddDrawingElement(CartesianDrawingElement element, int yAxisIndex, int yBand)
        {
			if (yBand >= this.horizontalBand.Count)
			{
				return;
			}
            // The element is tied to the plot's shared X scaling before it is placed, so it pans
            // and zooms with every other curve.
            element.XAxis = xScaling;
            this.horizontalBand[yBand].AddDrawingElement(element, yAxisIndex);
        }

        protected override void OnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            base.OnPrepareDrawing(c, pass, out ok);

            // Axis labels are refreshed only in the first preparation pass, so they match the
            // current curves before anything is drawn.
            if (pass == 0)
            {
                UpdateAllUnits();
            }
        }

        internal static IList<string> GetCurveLabelList(string labelList)
        {
            // Splits on ';' only, so the "; " separators written by GetUnitList leave a leading
            // space. For example, "U[V]; I[A]" becomes "U[V]" and " I[A]". A null or empty input
            // gives an empty list.
            if (string.IsNullOrEmpty(labelList))
            {
                return new List<string>();
            }

            string[] labels = labelList.Split(';');
            return new List<string>(labels);
        }

        /// <summary>
        /// Adds one "Name[Unit]" label per curve whose root data source has amplitude metadata.
        /// Other curves are skipped, so the list can be shorter than curves.
        /// </summary>
        internal static IList<string> GetCurveLabelList(IList<TpcWaveformBase> curves)
        {
            List<string> labels = new List<string>();
            foreach (TpcWaveformBase curve in curves)
            {
                if (curve != null && curve.DataSource != null)
                {
                    WaveformDataSource rootWaveformDS = WaveformDataSource.GetLastDataSource(curve.DataSource);
                    Solrilor.MeasurementMetaData.AmplitudeMetaData ampMetaData = rootWaveformDS.TryGetAmplitudeMetaData();
                    if (ampMetaData != null)
                    {
                        labels.Add(ampMetaData.NameOnly + "[" + ampMetaData.PhysicalUnit + "]");
                    }
                }
            }
            return labels;
        }

        /// <summary>
        /// Takes metadata from each curve's own DataSource, while GetUnitList reads it from the
        /// root source and also skips digital and bus waveforms. The colors line up with the labels
        /// by position only when both skip the same curves.
        /// </summary>
        internal static List<Color> GetCurveColorList(IList<TpcWaveformBase> curves)
        {
            List<Color> colors = new List<Color>();
            foreach (TpcWaveformBase curve in curves)
            {
                if (curve != null && curve.DataSource != null)
                {
                    Solrilor.MeasurementMetaData.AmplitudeMetaData ampMetaData = curve.DataSource.TryGetAmplitudeMetaData();
                    if (ampMetaData != null)
                    {
                        colors.Add(curve.Color);
                    }
                }
            }
            return colors;
        }

        /// <summary>
        /// Builds the "; "-separated label text for one Y axis. Only analog waveforms with root
        /// amplitude metadata take part. A plain curve gives "Name[Unit]", with the unit read from
        /// LastLinkedDataSource.
        /// </summary>
        internal static string GetUnitList(IList<TpcWaveformBase> curves, TransASPlotBase plot)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var curve in curves)
            {
                TpcWaveformBase waveform = curve;
                if (waveform != null && waveform.DataSource != null && !(waveform is TpcDigitalWaveform) && !(waveform is TpcBusWaveform))
                {
                    WaveformDataSource rootWaveformDS = WaveformDataSource.GetLastDataSource(waveform.DataSource);
                    Solrilor.MeasurementMetaData.AmplitudeMetaData ampMetaData = rootWaveformDS.TryGetAmplitudeMetaData();
                    if (ampMetaData != null)
                    {
                        string unit = WaveformDataSource.GetPhysicalUnit(waveform.LastLinkedDataSource);
                        string name = ampMetaData.NameOnly;
                        name = name.Trim();
                        if (sb.Length > 0)
                        {
                            sb.Append("; ");
                        }

                        // For a formula curve the unit is omitted and the name is wrapped. For
                        // example, formula "P" with unit "W" on source "U1" gives "P[W](U1)", and
                        // a formula without a unit gives "P(U1)".
                        if (!String.IsNullOrEmpty(waveform.FormulaName))
                        {
                            sb.Append(waveform.FormulaName);
                            if (!String.IsNullOrEmpty(waveform.FormulaUnit))
                            {
                                sb.Append("[");
                                sb.Append(waveform.FormulaUnit);
                                sb.Append("]");
                            }
                            sb.Append("(");
                        }

                        sb.Append(name);
                        if (String.IsNullOrEmpty(waveform.FormulaName))
                        {
                            sb.Append("[");
                            sb.Append(unit);
                            sb.Append("]");
                        }

                        if (!String.IsNullOrEmpty(waveform.FormulaName))
                        {
                            sb.Append(")");
                        }
                    }
                }
            }
            return sb.ToString();
        }

        public void UpdateAllUnits()
        {
			// For each axis j, the curves are taken from the band's TraceColors[j] boxes. The
			// resulting label and color lists are assigned together, so both follow the same curve
			// list.
			for (int i = 0; i < this.horizontalBand.Count; i++)
			{
				for (int j = 0; j < this.horizontalBand[i].YAxes.Length; j++)
				{
					var curves = this.horizontalBand[i].TraceColors[j].Entries;
					this.horizontalBand[i].YAxes[j].Labels = GetCurveLabelList(GetUnitList(curves, this));
					this.horizontalBand[i].YAxes[j].LabelTextColors = GetCurveColorList(curves);
				}
			}
        }

        public override void Remove (DrawingElement element)
        {
            // Time curves are removed from the first band that contains them. The trigger strip is
            // then pointed at the first remaining waveform, or left unchanged when none remain.
            // All other elements go to the base removal.
            if (element is AbstractTimeCurve)
            {
                for (int i = 0; i < horizontalBand.Count; i++)
                 {
                     if (horizontalBand[i].Contains(element))
                     {
                         horizontalBand[i].Remove(element);
                         break;
                     }
                 }
                List<TpcWaveformBase> wfms = GetWaveforms();
                if (wfms != null && wfms.Count > 0)
                {
                    TriggerStripSelected = wfms[0];
                }
            }
            else
            {
                base.Remove(element);
            } 
        }

        protected override void ElementChanged(DrawingElement drawingElement)
        {
            base.ElementChanged(drawingElement);
            if (drawingElement is AbstractTimeCurve)
            {
                RaiseWaveformChanged((AbstractTimeCurve)drawingElement);
            }
        }

        protected override void ElementRemoved(DrawingElement drawingElement)
        {
            if (drawingElement is TpcWaveformBase)
            {
                TpcWaveformBase curve = (TpcWaveformBase)drawingElement;
                for (int i = 0; i < horizontalBand.Count; i++)
                {
                    // Drops the curve from the first color box of each band that lists it and
                    // resets that axis label with GetUnitList. The break leaves only the inner
                    // loop, so later bands are still searched.
                    for (int j = 0; j < this.horizontalBand[i].TraceColors.Length; j++)
                    {
                        TraceColorBoxes tc = horizontalBand[i].TraceColors[j];
                        if (tc.Entries.Contains(curve))
                        {
                            tc.Entries.Remove(curve);
                            this.horizontalBand[i].YAxes[j].Label = GetUnitList(tc.Entries, this);
                            break;
                        }
                    }
                }
                base.NeedsRedraw();
                // RaiseWaveformRemoved also unsubscribes the curve's DataChanged, which balances
                // the subscription made when it was added.
                RaiseWaveformRemoved(curve);
            }
            else if (drawingElement is HorizontalBand)
            {
                // Removing a whole band reports each of its waveforms as removed, so listeners and
                // data-change subscriptions are released for those curves too.
                HorizontalBand yBand = (HorizontalBand)drawingElement;
                List<TpcWaveformBase> curves = yBand.GetWaveforms();
                foreach (TpcWaveformBase curve in curves)
                {
                    RaiseWaveformRemoved(curve);
                }
            }

            base.ElementRemoved(drawingElement);
        }

        protected void RaiseColorBoxRightClicked(ColorBoxEventArgs e)
        {
            if (ColorBoxRightClicked != null)
            {
                ColorBoxRightClicked(this, e);
            }
        }

        protected void RaiseColorBoxDragStart(ColorBoxEventArgs e)
        {
            if (ColorBoxDragStart != null)
            {
                ColorBoxDragStart(this, e);
            }
        }

        protected void RaiseTriggerStripRightClicked(EventArgs e)
        {
            if (TriggerStripRightClicked != null)
            {
                TriggerStripRightClicked(this, e);
            }
        }

        #endregion
        #region Global layout

        /// <summary>
        /// To be implemented by sub-class, must create the X axis used for the plot (serving
        /// as cursor A movement guide).
        /// </summary>
        public virtual void CreateXAxis(CommandStack commandStack)
        {
		}

        /// <summary>
        /// To be impelemnted by sub-class, must return the X axis currently configured for this plot.
        /// </summary>
        public virtual TransAsAxisBase GetXAxis()
        {
            return null;
        }

		public virtual void SetupDrawing(CommandStack commandStack, string XAxisSIUnit)
        {
            // Runs once, from the constructor. The order matters: the domain holder and xScaling
            // must exist before CreateXAxis and before the cursors, which all take xScaling. The
            // first band must exist before GridType is set, because that setter writes every band.
            this._xAxisDomain = new ValueHolder<Interval<double>>(new Interval<double>(-1.0, 1.0));
            // The ruler width holders are passed to the layout here, so later changes to
            // RulerWidthLeft and RulerWidthRight go through the same holder objects.
            layout = new RLayout("RLayout", rulerWidthLeft, rulerWidthRight);
            this.Add(layout);

            xScaling = new XScalingExtended(this, new LinearMapping(0.0, 1.0, 0.0, 1.0), _xAxisDomain, XAxisSIUnit);
            xScaling.DockStyle = DockStyle.Fill;
            xScaling.SetDomain(new Interval<double>(-1.0, 1.0));
	
            xScaling.Mapping.LimitBMin = -1e11;
            xScaling.Mapping.LimitBMax = +1e11;
            xScaling.Mapping.LimitBMinDiffAbs = 1e-21;

            layout.Add(xScaling, 0, 2, 1, 1);

            // The subclass creates its X axis after xScaling has been added to the layout, so the
            // axis can refer to it.
            this.CreateXAxis(commandStack);

			this._btFullScaleX = new Button();
            this._btFullScaleX.Image = ResUIPlot.FullScaleX1;
            this._btFullScaleX.Alignment = ContentAlignment.BottomLeft;
            this._btFullScaleX.ButtonClicked +=
                delegate(object a, EventArgs b)
                {
                    FullScaleX();
                };
            this._btFullScaleX.MarginBottom = 0.5f;
            this._btFullScaleX.ToolTipText = ResUIPlot.FullScaleX;

            layout.Add(_btFullScaleX, 2, 2, 1, 1);

            this._btUndo = new Button();
            this._btUndo.Image = ResUIPlot.Undo1;
            this._btUndo.Alignment = ContentAlignment.BottomLeft;
            this._btUndo.ButtonClicked +=
                delegate(object a, EventArgs b)
                {
                    // These handlers capture the commandStack argument. Assigning the CommandStack
                    // property later does not change what the undo and redo buttons act on.
                    commandStack.Undo();
                };
            this._btUndo.MarginBottom = 0.5f;
            this._btUndo.MarginLeft = 0.5f;
            this._btUndo.ToolTipText = ResUIPlot.Undo;

            layout.Add(_btUndo, 2, 2, 0, 0);

            this._btRedo = new Button();
            this._btRedo.Image = ResUIPlot.Redo1;
            this._btRedo.Alignment = ContentAlignment.BottomLeft;
            this._btRedo.ButtonClicked +=
                delegate(object a, EventArgs b)
                {
                    commandStack.Redo();
                };
            this._btRedo.MarginBottom = 0.5f;
            // The extra 7 on the left margin places the redo button beside the undo button in the
            // same layout cell.
            this._btRedo.MarginLeft = 0.5f + 7f;
            this._btRedo.ToolTipText = ResUIPlot.Redo;

            layout.Add(_btRedo, 2, 2, 0, 0);

            // Button visibility is set once now and then kept in step by CanUndoRedoChanged, so
            // each button is shown only while its action is possible.
            this._btUndo.Visible = commandStack.CanUndo;
            this._btRedo.Visible = commandStack.CanRedo;

            commandStack.CanUndoRedoChanged +=
                delegate(object a, EventArgs b)
                {
                    this._btUndo.Visible = commandStack.CanUndo;
                    this._btRedo.Visible = commandStack.CanRedo;
                };

            this._yBands = new YBandLayout();
            this.layout.Add(_yBands, 1, 1, 0, 2);
            this._yBands.DockStyle = DockStyle.Fill;

            // The plot always starts with one band. SetNumYBands never goes below one, so getters
            // that read band 0 can rely on it existing.
            HorizontalBand yBand = CreateHorizontalBand();
			this.horizontalBand.Add (yBand);

			foreach(TraceColorBoxes tcs in yBand.TraceColors)
			{
				// Right-clicks on any color box are re-raised as the plot's ColorBoxRightClicked.
				// Bands added later get the same wiring in SetNumYBands.
				tcs.RightClicked += delegate(object sender, ColorBoxEventArgs e)
				{
					this.RaiseColorBoxRightClicked (e);
				};
			}

            this._yBands.Add(yBand);

            GridType = GridType.Major;

            // Starting positions in X axis units: A just left of 0 at -0.01, B just right at
            // +0.01, and all additional cursors at 0.0, inside the initial domain [-1, 1].
            _cursorAPos = new ValueHolder<double>(-0.01);
            _cursorBPos = new ValueHolder<double>(+0.01);

            _cursorCPos = new ValueHolder<double>[maxAddCrs];
            for (int i = 0; i < _cursorCPos.Length; i++)
            {
                _cursorCPos[i] = new ValueHolder<double>(0.0);
            }

            crsA = new VerticalCursor(_cursorAPos, xScaling, Color.Blue, "A", commandStack, this);
            crsB = new VerticalCursor(_cursorBPos, xScaling, Color.Red, "B", commandStack, this);

            crsC = new VerticalCursor[maxAddCrs];
            for (int i = 0; i < crsC.Length; i++)
            {
                // Labels run from C for index 0 to Z for index 23. Each additional cursor gets its
                // own position holder, so it can move on its own.
                crsC[i] = new VerticalCursor(_cursorCPos[i], xScaling, Color.White, ((char)('C' + i)).ToString(), commandStack, this);
            }

            layout.Add(crsA, 1, 1, 1, 1);
            layout.Add(crsB, 1, 1, 1, 1);
            crsA.DockStyle = DockStyle.Fill;
            crsB.DockStyle = DockStyle.Fill;
            for (int i = 0; i < crsC.Length; i++)
            {
			    layout.Add(crsC[i], 1, 1, 1, 1);
                crsC[i].DockStyle = DockStyle.Fill;
            }

            // Every position holder raises CursorValueChanged on change. This is why the bulk
            // setters mute notifications while they run.
            _cursorAPos.ChangedEvent += delegate(object a, HolderEventArgs<double> b)
            {
                RaiseCursorValueChanged();
            };
            _cursorBPos.ChangedEvent += delegate(object a, HolderEventArgs<double> b)
            {
                RaiseCursorValueChanged();
            };

            crsA.RightClicked += delegate(object sender, CursorEventArgs e)
            {
                RaiseCursorRightClicked(e);
            };
            crsB.RightClicked += delegate(object sender, CursorEventArgs e)
            {
                RaiseCursorRightClicked(e);
            };

            for (int i = 0; i < _cursorCPos.Length; i++)
            {
                _cursorCPos[i].ChangedEvent += delegate(object a, HolderEventArgs<double> b)
                {
                    RaiseCursorValueChanged();
                };

                crsC[i].RightClicked += delegate(object sender, CursorEventArgs e)
                {
                    RaiseCursorRightClicked(e);
                };
            }

            // Goes through the property, so the Standard version rule and the visibility refresh
            // apply, and NumberOfCursorsChanged is raised once during setup.
            NumAddCrs = 0;

            // Cursor A is the initially selected cursor.
            lastSelectedCursor = crsA;
        }

        #endregion
        #region YAxis

        public int NrOfAreas
        {
            get { return this.horizontalBand.Count; }
            set
            {
                // Requests are clamped by SetNumYBands, so the property can read back a different
                // count than the one assigned.
                this.SetNumYBands(value);
                base.RaisePropertyChangedEvent("NrOfAreas");
            }
        }

        private void SetNumYBands(int numYBands)
        {
            // The count is clamped to 1–16, or to 1–4 in the Standard version. For example, 20
            // gives 16, or 4 in the Standard version, and 0 gives 1.
            if (numYBands < 1)
            {
                numYBands = 1;
            }

            if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Standard && numYBands > 4)
            {
                numYBands = 4;
            }
            else if (numYBands > 16)
            {
                numYBands = 16;
            }

            if (this.horizontalBand.Count != numYBands)
            {
                // Surplus bands are removed from the end, from both the list and the YBandLayout,
                // before their traces are disposed. Only the lowest bands lose their curves.
                while (this.horizontalBand.Count > numYBands)
                {
                    var yBand = this.horizontalBand[this.horizontalBand.Count - 1];
                    this.horizontalBand.RemoveAt(this.horizontalBand.Count - 1);
                    this._yBands.RemoveLast();
                    yBand.DisposeAllTraces();
                }

                while (this.horizontalBand.Count < numYBands)
                {
                    var band = this.CreateHorizontalBand();
                    foreach (TraceColorBoxes tcs in band.TraceColors)
                    {
                        tcs.RightClicked += delegate(object sender, ColorBoxEventArgs e)
                        {
                            RaiseColorBoxRightClicked(e);
                        };
                    }
                    // ExternDisplayElements must be set whenever bands are added, because its back
                    // color, grid setting and grid color are read for each new band.
                    int ARGBBackColor = WfmDisplay.ExternDisplayElements.ARGBBackColor;
                    if (ARGBBackColor.Equals(Color.Black.ToArgb()))
                    {
                        band.WhiteBackground = false;
                    }
                    else
                    {
                        band.WhiteBackground = true;
                    }
                    if (WfmDisplay.ExternDisplayElements.MinorGrid)
                    {
                        band.GridType = GridType.Minor;
                    }
                    else
                    {
                        band.GridType = GridType.Major;
                    }
                    HorizontalBand firstBand = this.horizontalBand[0];

                    // The grid type and background just chosen from the display settings are then
                    // replaced by the plot's current GridType and WhiteBackground. This makes new
                    // bands match the existing ones, along with the ruler counts and block
                    // description of band 0.
                    band.GridType = this.GridType;
                    band.WhiteBackground = this.WhiteBackground;
                    band.SetNumRulersLeft(_numRulersLeft);
                    band.SetNumRulersRight(this.numRulersRight);
                    band.ShowBlockDescription = firstBand.ShowBlockDescription;
                    this.horizontalBand.Add(band);
                    this._yBands.Add(band);

                    // The grid color comes from the display settings and is applied after the band
                    // joins the list and layout.
                    band.GridColor = Color.FromArgb(WfmDisplay.ExternDisplayElements.ARGBGridColor);
                }

                NeedsRedraw();
            }
        }

        public int NumYBands
        {
            get
            {
                return this.horizontalBand.Count;
            }
        }

        /// <summary>
        /// Total width of the left ruler area, starting at 23. The ruler setters keep a per-ruler
        /// share of this and multiply it by the new count.
        /// </summary>
        internal readonly ValueHolder<float> rulerWidthLeft = new ValueHolder<float>(23);
        public float RulerWidthLeft
        {
            get
            {
                return rulerWidthLeft.Value;
            }
            set
            {
                rulerWidthLeft.Value = value;
            }
        }

        internal readonly ValueHolder<float> rulerWidthRight = new ValueHolder<float>(0);
        public float RulerWidthRight
        {
            get
            {
                return rulerWidthRight.Value;
            }
            set
            {
                rulerWidthRight.Value = value;
            }
        }

        private void RaiseRulersLeftRemovingEvent(int nrOfRulers)
        {
            if (RulersLeftRemoving != null)
            {
                RulersLeftRemoving(this, new RulersEventArgs(nrOfRulers));
            }
        }

        public int NrOfRulersLeft
        {
            // Reads band 0's count. NumRulersLeft returns the plot's stored value, which
            // SetNumRulersLeft keeps equal to it.
            get { return horizontalBand[0].NrOfRulersLeft; }
            set
            {
                SetNumRulersLeft(value);
                base.RaisePropertyChangedEvent("NrOfRulersLeft");
            }
        }

        public int NrOfRulersRight
        {
            get { return horizontalBand[0].NrOfRulersRight; }
            set
            {
                this.SetNumRulersRight(value);
                base.RaisePropertyChangedEvent("NrOfRulersRight");
            }
        }

        private int _numRulersLeft = 1;

        private void SetNumRulersLeft(int numRulers)
        {
            // The count is clamped to 1–12, or to exactly 1 in the Standard version. Nothing
            // happens when the clamped value equals the current count.
            if (numRulers < 1)
            {
                numRulers = 1;
            }
            if (numRulers > 12)
            {
                numRulers = 12;
            }
            if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Standard && numRulers > 1)
            {
                numRulers = 1;
            }
            if (_numRulersLeft != numRulers)
            {
                if (_numRulersLeft > numRulers)
                {
                    // Listeners are told only when rulers are being removed, and before any traces
                    // are disposed.
                    RaiseRulersLeftRemovingEvent(numRulers);
                }

                for (int i = 0; i < this.horizontalBand.Count; i++)
                {
                    var band = this.horizontalBand[i];
                    band.SetNumRulersLeft(numRulers);
                    // Disposes the traces on every left ruler index at or above the new count. For
                    // example, a new count of 3 clears rulers 11 down to 3 and keeps 0–2.
                    for (int j = 12; j > numRulers; j--)
                    {
                        band.DisposeAllTracesForRuler(j - 1);
                    }
                }

                // The per-ruler width is taken from the old count before the field is updated,
                // with a minimum of 10. For example, 23 with 1 ruler going to 3 gives 23 per ruler
                // and a total of 69.
                float rWidth = rulerWidthLeft.Value / _numRulersLeft;
                if (rWidth < 10)
                {
                    rWidth = 10;
                }
                rulerWidthLeft.Value = numRulers * rWidth;

                base.NeedsRedraw();
                // Updated last, because the width calculation above needs the previous count.
                _numRulersLeft = numRulers;
            }
        }

        public int NumRulersLeft
        {
            get { return _numRulersLeft; }
        }

        private void RaiseRulersRightRemovingEvent(int nrOfRulers)
        {
            if (RulersRightRemoving != null)
            {
                RulersRightRemoving(this, new RulersEventArgs(nrOfRulers));
            }
        }

        private void SetNumRulersRight(int numRulers)
        {
            // The right side may have no rulers, so the count is clamped to 0–12, or to at most 1
            // in the Standard version.
            if (numRulers < 0)
            {
                numRulers = 0;
            }
            if (numRulers > 12)
            {
                numRulers = 12;
            }
            if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Standard && numRulers > 1)
            {
                numRulers = 1;
            }

            if (numRulersRight != numRulers)
            {
                if (numRulersRight > numRulers)
                {
                    RaiseRulersRightRemovingEvent(numRulers);
                }

                for (int i = 0; i < this.horizontalBand.Count; i++)
                {
                    var band = this.horizontalBand[i];
                    band.SetNumRulersRight(numRulers);
                    // Right rulers use indices 12 to 23. Any index at or above 12 plus the new
                    // count is cleared. For example, a new count of 2 disposes rulers 23 down to
                    // 14 and keeps 12 and 13.
                    for (int j = NumRulers; j > 12 + numRulers; j--)
                    {
                        band.DisposeAllTracesForRuler(j - 1);
                    }
                }

                // With no previous right rulers there is no width to divide, so 23 per ruler is
                // assumed. For example, going from 0 to 1 gives a right width of 23.
                float rWidth = numRulersRight == 0 ? 23 : rulerWidthRight.Value / numRulersRight;
                if (rWidth < 10)
                {
                    rWidth = 10;
                }
                rulerWidthRight.Value = numRulers * rWidth;

                base.NeedsRedraw();
                numRulersRight = numRulers;
            }

            // Runs even when the count did not change, so the layout's right-side check always
            // reflects whether any right ruler exists.
            layout.CheckRightSide = (numRulers > 0);
        }

        #endregion
        #region XAxisDomainValueHolder

        public virtual ValueHolder<Interval<double>> XAxisDomainValueHolder
        {
            get
            {
                return this._xAxisDomain;
            }
            set
            {
                this._xAxisDomain = value;
            }
        }

        #endregion
        #region Y Axis Wrappers

        public int FindY(DrawingElement obj)
        {
			// Returns the index of the first band that contains obj, or -1 if none does.
			for(int i = 0; i < this.horizontalBand.Count; i++)
			{
				HorizontalBand yBand = this.horizontalBand[i];
				if (yBand.Contains(obj))
				{
					return i;
				}
			}
			return -1;
        }
		
        public TransAsAxis GetYAxis(int xPos, int yBand)
		{
			// Returns null when either index is too large. Negative indices are not checked.
			if (yBand >= this.horizontalBand.Count || xPos >= this.horizontalBand[yBand].YAxes.Length)
			{
				return null;
			}
			return this.horizontalBand[yBand].YAxes[xPos];
		}

        public bool IsAxisLocked
        {
            get
            {
                // Reports the lock state of band 0's first axis only, and false when there is no
                // axis. SetAllAxesLocked writes every axis in every band.
                if (this.horizontalBand.Count == 0 || this.horizontalBand[0].YAxes.Length == 0)
                {
                    return false;
                }

                return (this.horizontalBand[0].YAxes[0].IsAxisLocked);
            }
        }

        public void SetAllAxesLocked(bool locked)
        {
            for (int i = 0; i < this.horizontalBand.Count; i++)
            {
                for (int j = 0; j < this.horizontalBand[i].YAxes.Length; j++)
                {
                    this.horizontalBand[i].YAxes[j].IsAxisLocked = locked;
                }
            }
        }

        #endregion
        #region Misc
        
        protected override void ElementAdded(DrawingElement drawingElement)
        {
            // Each added time curve is announced through RaiseWaveformAdded, which also subscribes
            // to its data changes.
            base.ElementAdded(drawingElement);
            if (drawingElement is AbstractTimeCurve)
            {
                RaiseWaveformAdded((AbstractTimeCurve)drawingElement);
            }
        }

        /// <summary>
        /// Nesting counter. While it is above zero, FullScaleX, FullScaleY and FullScaleYAll return
        /// without doing anything. Each SuspendFullScale call needs a matching ResumeFullScale.
        /// </summary>
        private int _suspendFullScale = 0;

        public void SuspendFullScale()
        {
            _suspendFullScale++;
        }

        public void ResumeFullScale()
        {
            // An unbalanced resume leaves the counter at zero instead of letting it go negative.
            if (_suspendFullScale == 0)
            {
                return;
            }

            _suspendFullScale--;
        }

        public void FullScaleX()
        {
            // Combines the X ranges of the visible Cartesian elements in all bands, ignoring
            // infinite bounds. For example, [0, 2] and [-1, 1] give min -1 and max 2.
            if (_suspendFullScale > 0)
            {
                return;
            }

            Double min = Double.PositiveInfinity;
            Double max = Double.NegativeInfinity;

            List<CartesianDrawingElement> list = GetCartesianDrawingElements();
            
            Double minElem, maxElem;
            foreach (CartesianDrawingElement elem in list)
            {
                if (elem != null && elem.Visible)
                {
                    elem.GetXRange(out minElem, out maxElem);
                    if (!Double.IsInfinity(minElem) && minElem < min)
                    {
                        min = minElem;
                    }
                    if (!Double.IsInfinity(maxElem) && maxElem > max)
                    {
                        max = maxElem;
                    }
                }
            }

            // When no element has a finite range, or the range is a single point, max is not above
            // min and the X scale is left unchanged.
            if (max > min)
            {
                SetFullScaleX(min, max);
            }
        }
        
        /// <summary>
        /// Does nothing in the base class. Subclasses apply the combined range to their X axis
        /// here.
        /// </summary>
        protected virtual void SetFullScaleX(Double min, Double max)
        {
        }

        /// <summary>
        /// For scripting: Scale X axis (without switching mode to fixed).
        /// </summary>
        /// <param name="min">time in seconds (real unit)</param>
        /// <param name="max">time in seconds (real unit)</param>
        public virtual void scaleX(Double min, Double max)
        {
        }

        public List<CartesianAxis> GetYAxes()
        {
            // Scans only direct children of the plot and skips the X axis returned by GetXAxis.
            // Axes nested deeper inside bands are not returned.
            List<CartesianAxis> axisList = new List<CartesianAxis>();
            foreach (DrawingElement elem in ContainedElements)
            {
                if (elem is CartesianAxis && elem != GetXAxis())
                {
                    axisList.Add((CartesianAxis)elem);
                }
            }
            return axisList;
        }

        public void scaleY(CartesianAxis yAxis, Double min, Double max)
        {
			// Matches the axis by reference in every band. Unlike the full-scale methods, it is
			// not blocked by SuspendFullScale.
			foreach (HorizontalBand yBand in this.horizontalBand)
			{
				for (int i = 0; i < yBand.YAxes.Length; i++)
				{
					if (yBand.YAxes[i] == yAxis)
					{
						yBand.scaleY(i, min, max);
					}
				}
			}
        }

        public void FullScaleY(CartesianAxis yAxis)
        {
            // Does nothing while full scaling is suspended.
            if (_suspendFullScale > 0)
            {
                return;
            }

			foreach (HorizontalBand yBand in this.horizontalBand)
			{
				for (int i = 0; i < yBand.YAxes.Length; i++)
				{
					if (yBand.YAxes[i] == yAxis)
					{
						yBand.FullScaleY(i);
					}
				}
			}
        }

        public void FullScaleYAll()
        {
            if (_suspendFullScale > 0)
            {
                return;
            }

            foreach (HorizontalBand yBand in this.horizontalBand)
            {
                yBand.FullScaleYAll();
            }
        }

        public T[] GetObjectList<T>()
        {
            // Searches this element and everything below it, so a type that the plot itself
            // matches is included. ArrayList.ToArray(typeof(T)) builds an array of exactly type T.
            ArrayList list = new ArrayList();
            foreach (DrawingElement e in ThisElementAndBelow)
            {
                if (typeof(T).IsInstanceOfType(e))
                {
                    list.Add(e);
                }
            }
            return (T[])list.ToArray(typeof(T));
        }
        
        public List<CartesianDrawingElement> GetCartesianDrawingElements()
        {
            List<CartesianDrawingElement> elementList = new List<CartesianDrawingElement>();
            foreach (HorizontalBand yBand in this.horizontalBand)
            {
                elementList.AddRange(yBand.GetCartesianDrawingElements());
            }
            return elementList;
        }

        /// <summary>
        /// Returns a list of all <see cref="TpcWaveformBase"/> objects in the plot.
        /// </summary>
        public List<TpcWaveformBase> GetWaveforms()
        {
            // Collects waveforms band by band, so the first entry belongs to the first band that
            // has any. AddCurves and Remove rely on this order to pick the trigger strip waveform.
            List<TpcWaveformBase> wfmList = new List<TpcWaveformBase>();
            foreach (HorizontalBand yBand in this.horizontalBand)
            {
                wfmList.AddRange(yBand.GetWaveforms());
            }
            return wfmList;
        }

        /// <summary>
        /// Returns a list of all <see cref="TpcWaveformBase"/> objects in the plot.
        /// </summary>
        public List<TpcWaveformBase> GetWaveforms(bool onlyVisible)
        {
            List<TpcWaveformBase> wfmList = new List<TpcWaveformBase>();
            foreach (HorizontalBand yBand in this.horizontalBand)
            {
                wfmList.AddRange(yBand.GetWaveforms(onlyVisible));
            }
            return wfmList;
        }

        /// <summary>
        /// Returns a list of all <see cref="TpcWaveformBase"/> objects in the given
        /// main array element.
        /// </summary>
        public List<TpcWaveformBase> GetWaveforms(int xPos, int yHorizontalBand)
        {
			// The band index is not range-checked here, unlike GetYAxis.
			return this.horizontalBand[yHorizontalBand].GetWaveforms(xPos);
        }

        /// <summary>
        /// Returns a list of all <see cref="PlotText"/> texts in the Y plot area
        /// </summary>
        public List<PlotText> GetPlotTexts(int yBand)
        {
            return this.horizontalBand[yBand].GetPlotTexts();
        }

        protected void RaiseWaveformAdded(AbstractTimeCurve curve)
        {
            // Each added waveform's DataChanged is forwarded through WaveformDataChanged.
            // RaiseWaveformRemoved removes the same handler.
            if (curve is TpcWaveformBase)
            {
                TpcWaveformBase wfm = (TpcWaveformBase)curve;
                wfm.DataChanged += Wfm_DataChanged;
            }

            if (WaveformAdded != null)
            {
                WaveformAdded(this, new DrawingElementEventArgs(curve));
            }
        }

        private void Wfm_DataChanged(object sender, EventArgs e)
        {
            // Forwards the waveform as sender, not the plot, so listeners can tell which curve
            // changed.
            if (WaveformDataChanged != null)
            {
                WaveformDataChanged(sender, e);
            }
        }

        protected void RaiseWaveformRemoved(AbstractTimeCurve curve)
        {
            if (curve is TpcWaveformBase)
            {
                TpcWaveformBase wfm = (TpcWaveformBase)curve;
                wfm.DataChanged -= Wfm_DataChanged;
            }

            if (WaveformRemoved != null)
            {
                WaveformRemoved(this, new DrawingElementEventArgs(curve));
            }
        }

        protected void RaiseWaveformChanged(AbstractTimeCurve curve)
        {
            if (WaveformChanged != null)
            {
                WaveformChanged(this, new DrawingElementEventArgs(curve));
            }
        }

        /// <summary>
        /// Converts a point on the given page to the Y axis object addressed by that point.
        /// The point is a tuple of the main array coordinates of the Y axis.
        /// </summary>
        public Point GetYAxisAtPixel(Point p, Graphics g)
        {
            // Converts device pixels to millimetre page coordinates by switching PageUnit to
            // Millimeter just for the transform and then restoring it. The result is the (axis,
            // band) index of the cell under the point.
            PointF[] temp = { p };
            GraphicsUnit unit = g.PageUnit;
            g.PageUnit = GraphicsUnit.Millimeter;
            GraphicsHelper.TransformPoints(g, System.Drawing.Drawing2D.CoordinateSpace.Page, System.Drawing.Drawing2D.CoordinateSpace.Device, temp);
            g.PageUnit = unit;

            return _yBands.GetIndexAtPos(temp[0]);
        }

        public virtual bool IsMouseInXRuler(Point p, Graphics g)
        {
            return false;
        }

        public virtual bool IsMouseInTriggerStrip(Point p, Graphics g)
        {
            return false;
        }

        public virtual TpcWaveformBase TriggerStripSelected
        {
            // The base class has no trigger strip. The getter returns null and the setter ignores
            // the value, so the assignments in AddCurves and Remove only take effect in subclasses
            // that override this.
            get
            {
                return null;
            }
            set
            {
            }
        }

        public virtual bool TriggerStripShowStatusLine
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        protected void AxisModeChanged()
        {
            // Unlike MoreCurveDetails, only visible waveforms are told to rebuild their trace
            // data.
            foreach (TpcWaveformBase wfm in GetWaveforms())
            {
                if (wfm != null && wfm.Visible)
                {
                    wfm.InvalidateTraceData();
                }
            }
        }

        #endregion Misc

        #region Plotting on a graphics area

        public void PrintOn(DrawingContext c, RectangleF rect, System.Drawing.Drawing2D.CoordinateSpace coordinateSpace)
        {
            // Draws the whole display surface into rect. Waveforms whose color equals white by
            // ARGB are drawn black for this call.
            if (IsInvisible())
            {
                return;
            }
            List<TpcWaveformBase> wfms = new List<TpcWaveformBase>();
            try
            {
                List<DrawingElement> list = new List<DrawingElement>(ThisElementAndBelow);
                foreach (DrawingElement element in list)
                {
                    if (element is TpcWaveformBase)
                    {
                        TpcWaveformBase wfm = element as TpcWaveformBase;
                        if (wfm.Color.ToArgb() == Color.White.ToArgb())
                        {
                            wfms.Add(wfm);
                            wfm.Color = Color.Black;
                        }
                    }
                }
                wfmDisplay.DrawingSurface.DrawOn(c, rect, coordinateSpace);
            }
            finally
            {
                // The finally block restores white even if drawing throws, so the on-screen colors
                // are not left changed.
                foreach (TpcWaveformBase wfm in wfms)
                {
                    wfm.Color = Color.White;
                }
            }
        }

        /// <summary>
        /// Print the specified section of the axes X (time axis) range. Specifying values of zero (0)
        /// implies that the axis X range should be left untouched. Anything different from zero implies
        /// that the X axis range (time range) should be overridden temporarily.
        /// </summary>
        public void PrintSection(System.Drawing.Printing.PrintPageEventArgs e, RectangleF bounds, SizeF originalSize, double xMin, double xMax, string title, bool isPreview, int pageNr, int nPages)
        {
            // Reserves 10 units at the top when a title is given and always 5 at the bottom. The
            // page number is drawn only together with the title, so untitled prints get no page
            // number.
            Graphics graphics = e.Graphics;
            DrawingContext c = new DrawingContext(e);
            c.OriginalSize = originalSize;
            c.PrintSize = new SizeF(bounds.Width, bounds.Height);

            int headerHeight = 10;
            RectangleF headerBounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, headerHeight);
            int footerHeight = 5;
            RectangleF footerBounds = new RectangleF(bounds.X, bounds.Bottom - footerHeight, bounds.Width, footerHeight);
            if (!String.IsNullOrEmpty(title))
            {
                bounds.Y = headerBounds.Bottom;
                bounds.Height -= headerHeight;
            }
            bounds.Height -= footerHeight;

            // The X domain is replaced by [xMin, xMax] for the drawing and then set back to the
            // saved interval.
            Interval<double> temp = XAxisDomainValueHolder.Value;
            XAxisDomainValueHolder.Value = new Interval<double>(xMin, xMax);

            PrintOn(c, bounds, System.Drawing.Drawing2D.CoordinateSpace.Page);

            XAxisDomainValueHolder.Value = temp;

            if (!String.IsNullOrEmpty(title))
            {
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;

                using (Font font1 = new Font("Arial", 10, FontStyle.Regular))
                {
                    using (Font font2 = new Font("Arial", 12, FontStyle.Bold))
                    {
                        using (Brush brush = new SolidBrush(Color.Black))
                        {
                            // Saving the graphics state lets the millimetre page unit used for the
                            // header and footer be undone afterwards, so the caller's Graphics
                            // keeps its previous unit.
                            System.Drawing.Drawing2D.GraphicsState gsValue = c.graphics.Save();
                            c.graphics.PageUnit = System.Drawing.GraphicsUnit.Millimeter;
                            try
                            {
                                c.graphics.DrawText(title, font2, brush, headerBounds, format);
                                using (Pen pen = new Pen(Brushes.Black, 0.5f))
                                {
                                    // The frame starts 1 unit above the bottom of the header and
                                    // is as tall as the remaining plot area.
                                    c.graphics.DrawRectangle(pen, headerBounds.X, headerBounds.Y + headerBounds.Height - 1f, headerBounds.Width, bounds.Height);//Print diagram frame
                                }

                                // pageNr is zero-based, so the first page is shown as 1 in the
                                // page number text.
                                String pageText = String.Format(ResUIPlot.PageNumbers, pageNr + 1, nPages);
                                SizeF size = GraphicsHelper.MeasureDisplayString(graphics, pageText, font1);
                                c.graphics.DrawText(pageText, font1, brush, new PointF(footerBounds.Left + footerBounds.Width / 2 - size.Width / 2, footerBounds.Bottom - size.Height));
                            }
                            finally
                            {
                                c.graphics.Restore(gsValue);
                            }
                        }
                    }
                }
            }
        }
        #endregion
        
        #region Edit Text

        public void PlaceNewText(PlotTextEnterTextForm.TextPropertyDescription desc, PointF p)
        {
            // Uses only the band part (Y) of the cell under the point. The text is placed in that
            // band.
            Point horBandFullScaleIndex = _yBands.GetIndexAtPos(p);
            horizontalBand[horBandFullScaleIndex.Y].PlaceNewText(desc, p);
        }

        #endregion

        public YBandLayout YBands
        {
            get { return _yBands; }
        }

        public int GetYBandIndex(HorizontalBand hBand)
        {
            // Returns -1 when the band does not sit directly inside a YBandLayout.
            YBandLayout layoutY = hBand.Container as YBandLayout;
            if (layoutY != null)
            {
                return layoutY.GetYBandIndex(hBand);
            }

            return -1;
        }

        public void Redraw()
        {
            NeedsRedraw();
        }

        public bool GetTimeWindowSamples(TpcWaveformBase wfm, int blk, out long startSample, out long endSample)
        {
            return wfmDisplay.GetTimeWindowSamples(wfm, blk, out startSample, out endSample);
        }


        public bool GetTWin(out Double tStart, out Double tEnd)
        {
            return wfmDisplay.GetTWinFromMaster(out tStart, out tEnd);
        }

        public bool GetXAxisScaling(Solrilor.MeasurementMetaData.TimeMetaData tMetaData, out double t0, out double dt)
        {
            return wfmDisplay.GetXAxisScaling(tMetaData, out t0, out dt);
        }

        public bool IsMasterXAxisOverlay()
        {
            return wfmDisplay.IsMasterXAxisOverlay();
        }

        private VerticalCursor GetCursor(int index)
        {
            // Uses the same index scheme as GetAllCrsPositions: 0 is A, 1 is B, and 2 and above is
            // crsC[index - 2]. Any other index throws.
            if (index == 0)
            {
                return crsA;
            }
            if (index == 1)
            {
                return crsB;
            }
            return crsC[index - 2];
        }

        public VerticalCursor GetCursorA()
        {
            return crsA;
        }

        Dictionary <int, bool> LastCursorState = new Dictionary<int, bool>();
        public void SaveCursorStates()
        {
            // Cleared first, because Dictionary.Add throws on a key that is already present. The
            // saved flags cover all 26 cursors, keyed by cursor index.
            LastCursorState.Clear();

            LastCursorState.Add(0, crsA.IsLockedOnScreen);
            LastCursorState.Add(1, crsB.IsLockedOnScreen);

            for (int i = 0; i < crsC.Length; i++)
            {
                LastCursorState.Add(i+2, GetCursor(i+2).IsLockedOnScreen);                                                               
            }
        }

        public void RestoreCursorStates()
        {
            // Reapplies only what the last save recorded. With no earlier save, nothing changes.
            foreach (int key in LastCursorState.Keys)
            {
                GetCursor(key).IsLockedOnScreen = LastCursorState[key];
            }
        }

        /// <summary>
        /// Carries the ruler count that the removing events are reducing to.
        /// </summary>
        public class RulersEventArgs : EventArgs
        {
            private int _NrOfRulers;
            public int NrOfRulers
            {
                get { return _NrOfRulers; }
            }

            public RulersEventArgs(int nrOfRulers)
            {
                _NrOfRulers = nrOfRulers;
            }
        }
    }
}
