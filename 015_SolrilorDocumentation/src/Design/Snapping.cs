/*
 * Keeps a paper view's snapping grid and zoom in step, and maps positions and sizes between units,
 * pixels and the grid. Assigning GridWidth, or editing its value in place, calls ScaleGrid.
 * ScaleGrid measures the grid against the view's screen DPI and stores the zoomed pixel size and
 * DPI. Zoom changes wait on a 50 ms timer before ScaleGrid runs and ZoomLevelChanged fires. The
 * Fit methods read this shared state, and with EnableGrid off they return values unsnapped.
 */
using System;
using System.Drawing;
using Solrilor.Documentation.ResizingComponents;
using Solrilor.Utils;
using Solrilor.Utils.GDI;
using System.Windows.Forms;


namespace Solrilor.Documentation.Design
{
    public class Snapping : ISnapping
    {
        PaperView _paperView;
        /// <summary>
        /// This is a WinForms timer, so the tick and the rescale run on the UI thread.
        /// </summary>
        Timer _delayedZooming;

        UnitScalar _gridWidth;

        Boolean _enableGrid;
        Single _zoomLevel = 100;
        Int32 _gridPixels100 = 10;
        /// <summary>
        /// NaN until the first ScaleGrid, which the constructor triggers through GridWidth.
        /// </summary>
        Single _gridDPI = Single.NaN;
        /// <summary>
        /// Zoomed grid size in pixels, kept as a float; it is -1 until the first ScaleGrid.
        /// </summary>
        Single _gridPixels = -1;
        Unit _globalUnit = Unit.Millimeter;
        Boolean _showGrid = true;
        Int32 _roundedGridPixel = -1;


        public Snapping(PaperView paperView)
        {
            _delayedZooming = new Timer();
            _delayedZooming.Interval = 50;
            _delayedZooming.Tick += _delayedZooming_Tick;
            // _paperView must be set before GridWidth, because the GridWidth setter calls
            // ScaleGrid, which creates a Graphics from the view.
            _paperView = paperView;
            GridWidth = new UnitScalar(2.5f, Unit.Millimeter);

            using (Graphics graphics = paperView.CreateGraphics())
            {
                // Truncated grid size in pixels at zoom 100. ScaleGrid stores the same value, so
                // ZoomFactor's divisor is ready once the constructor ends.
                _gridPixels100 = (int)_gridWidth.Convert(graphics.DpiX, Unit.Pixel);
            }
        }

        public event EventHandler ZoomLevelChanged;
        public event EventHandler GridDPIChanged;
        public event EventHandler GridWidthChanged;
        public event EventHandler ShowGridChanged;

        protected void RaiseZoomLevelChangedEvent()
        {
            if (ZoomLevelChanged != null)
            {
                ZoomLevelChanged(this, EventArgs.Empty);
            }
        }

        protected void RaiseGridDPIChangedEvent()
        {
            if (GridDPIChanged != null)
            {
                GridDPIChanged(this, EventArgs.Empty);
            }
        }


        void _delayedZooming_Tick(object sender, EventArgs e)
        {
            _delayedZooming.Enabled = false;
            SetZoomLevel();
        }

        void _gridWidth_ValueChanged(object sender, EventArgs e)
        {
            ScaleGrid();
            RaiseGridWidthChangedEvent();
            
        }
        protected void RaiseGridWidthChangedEvent()
        {
            if (GridWidthChanged != null)
            {
                GridWidthChanged(this, EventArgs.Empty);
            }
        }
        protected void RaiseShowGridChangedEvent()
        {
            if (ShowGridChanged != null)
            {
                ShowGridChanged(this, EventArgs.Empty);
            }
        }



        public Single ZoomLevel
        {
            get { return _zoomLevel; }
            set
            {
                // Clamped to the range 10 to 100, so the view can only be zoomed out; for example,
                // 150 becomes 100 and 5 becomes 10.
                if (value < 10) value = 10;
                if (value > 100) value = 100;

                // The getter returns the new level at once, while GridDPI and GridPixels keep the
                // old zoom until the timer ticks.
                if (_zoomLevel == value) return;
                _zoomLevel = value;
                // Disabling and re-enabling restarts the 50 ms countdown, so a burst of changes
                // leads to one rescale, 50 ms after the last change.
                if (_delayedZooming.Enabled)
                {
                    _delayedZooming.Enabled = false;
                }
                _delayedZooming.Enabled = true;
            }
        }


        /// <summary>
        /// Truncated zoomed grid pixels divided by truncated unzoomed ones. For example, 9 unzoomed
        /// px at zoom 50 gives 4 / 9 ≈ 0.44 rather than 0.5.
        /// </summary>
        public Single ZoomFactor
        {
            get
            {
                return RoundedGridPixel / (float)_gridPixels100;
            }
        }

        public Boolean IsZooming
        {
            // ZoomLevel never exceeds 100, so this is true only for levels below 100.
            get { return !(this.ZoomLevel == 100); }
        }

        /// <summary>
        /// Returns the whole DPI regarding the grid and the zoomfaktor
        /// </summary>
        public Single GridDPI
        {
            get { return _gridDPI; }
            private set 
            {
                // GridDPIChanged is raised only when the value really changes.
                if (_gridDPI == value) return;
                
                _gridDPI = value;
                RaiseGridDPIChangedEvent();
            }
        }

        /// <summary>
        /// Returns the whole DPI regarding the grid and not the zoomfaktor
        /// </summary>
        public Single GridDPIWithoutZoom
        {
            get
            {
                // Each read creates and disposes a Graphics to get the current screen DPI.
                using (Graphics graphics = _paperView.CreateGraphics())
                {
                    Single pixels = (float)_gridWidth.Convert(graphics.DpiX, Unit.Pixel);
                    Single mm = (float)_gridWidth.Convert(graphics.DpiX, Unit.Millimeter);
                    // Pixels per millimeter times 25.4 gives pixels per inch at zoom 100.
                    return (pixels / mm) * 25.4f;
                }
            }
        }

        public Single GridPixels
        {
            get { return _gridPixels; }
            private set { _gridPixels = value; }
        }

        public Unit GlobalUnit
        {
            get { return _globalUnit; }
            set { _globalUnit = value; }
        }


        public UnitScalar GridWidth
        {
            get
            {
                return _gridWidth;
            }
            set
            {
                // The same value and unit count as unchanged, so no rescale or event follows.
                if (_gridWidth != null && _gridWidth.Value == value.Value && _gridWidth.Unit == value.Unit)
                    return;

                if (_gridWidth != null)
                {
                    // Unhooking the old scalar stops its later edits from rescaling this grid.
                    _gridWidth.ValueChanged -= _gridWidth_ValueChanged;
                }

                _gridWidth = value;

                if (_gridWidth != null)
                {
                    // With this subscription, editing the scalar's value in place rescales the
                    // grid and raises GridWidthChanged, just like assigning a new scalar.
                    _gridWidth.ValueChanged += _gridWidth_ValueChanged;

                    ScaleGrid();
                    RaiseGridWidthChangedEvent();
                }
            }
        }

        /// <summary>
        /// Gibt zurück ob das Grid gemalt wird oder nicht.
        /// Ist das Grid jedoch ausgeschaltet (siehe IsGridEnabled), so wird das Grid nicht verwendet.
        /// </summary>
        public Boolean ShowGrid
        {
            get
            {
                return _showGrid;
            }
            set
            {
                if (_showGrid == value) return;

                _showGrid = value;
                RaiseShowGridChangedEvent();
            }
        }

        /// <summary>
        /// Gibt zurück ob von den SnappingEigenschaften Gebrauch gemacht wird oder nicht
        /// </summary>
        public Boolean EnableGrid
        {
            get
            {
                return _enableGrid;
            }
            set
            {
                // No event is raised here; the Fit methods read EnableGrid each time they snap.
                if (_enableGrid == value) return;
                _enableGrid = value;
            }
        }


        /// <summary>
        /// Returns the whole Grid Width
        /// </summary>
        Int32 RoundedGridPixel
        {
            get
            {
                // Truncates instead of rounding, so 9.9 px becomes 9. Gives 0 if the zoomed grid
                // is under one pixel.
                _roundedGridPixel = (int)(_gridWidth.Convert(GridDPI, Unit.Pixel));
                return _roundedGridPixel;
            }
        }

        public void FitAllControlsToGrid()
        {
            // Each content panel is refreshed once, after all of its items have been moved.
            foreach (PaperControl paperControl in this._paperView.PaperControls)
            {
                foreach (ResizableSelection resizable in paperControl.ContentPanel.ResizableItems)
                {
                    FitControlToGrid(resizable.ChildControl);
                }
                paperControl.ContentPanel.Refresh();
            }
        }

        public void FitControlToGrid(Control control)
        {
            // Position and size snap independently of each other, so the far edge falls on a grid
            // line only when both values do.
            control.Location = new Point(FitPixelToPixelGrid(control.Location.X), FitPixelToPixelGrid(control.Location.Y));
            control.Size = new Size(FitPixelToPixelGrid(control.Size.Width), FitPixelToPixelGrid(control.Size.Height));
        }

        /// <summary>
        ///     Fits the given value to the next grid. If zooming is enabled the next "zoomed" grid is chosen 
        /// </summary>
        /// <param name="value"> the value that should be fitted</param>
        /// <returns> the fitted value</returns>
        public float FitUnitToUnitGrid(float value, Unit unit, float dpi)
        {
            // The value is converted to the grid unit; with the grid off it is not snapped.
            return FitUnitToUnitGrid(UnitScalar.ConvertToUnit(value, dpi, unit, this.GridWidth.Unit));
        }
        /// <summary>
        /// Rounds to the nearest multiple of the grid value, in the grid's unit. With a 2.5 grid,
        /// 6.4 gives round(2.56) = 3, so 7.5. Math.Round sends halves to even, so 6.25 gives 2, so
        /// 5.0.
        /// </summary>
        public float FitUnitToUnitGrid(float value)
        {
            if (!this.EnableGrid)
            {
                return value;
            }

            return (float)Math.Round((value / this.GridWidth.Value)) * GridWidth.Value;
        }
        public float FitPixelToUnit(Int32 pixelValue)
        {
            // Grid units per zoomed pixel, times the pixel count; for example, 2.5 mm over 4.72 px
            // turns 19 px into about 10.06 mm. Nothing is snapped here.
            return GridWidth.Value / GridPixels * pixelValue;
        }
        public float FitPixelToUnitGrid(Int32 pixelValue)
        {
            float converted = FitPixelToUnit(pixelValue);
            if (!EnableGrid)
            {
                return converted;
            }
            // Snaps the converted value to the nearest grid multiple in the grid's unit.
            return (float)(Math.Round(converted / GridWidth.Value) * GridWidth.Value);
        }
        public float FitPixelToUnitGrid(float pixels)
        {
            // Same scaling as FitPixelToUnit but for fractional pixels; the result is not rounded
            // to the grid.
            return GridWidth.Value / GridPixels * pixels;
        }

        public float FitPixelToUnitGrid(float pixel, float dpi, float zoomFactor)
        {
            // Works from the caller's DPI and zoom instead of the stored screen state, so it can
            // map pixels measured at another resolution. The grid pixel count is truncated to an
            // int.
            int gridPixels = (int)(_gridWidth.Convert(dpi, Unit.Pixel) * zoomFactor);
            float gridValue =  _gridWidth.Convert(dpi, Unit.Millimeter);

            float converted = GridWidth.Value / gridPixels * pixel;

            if (!EnableGrid)
            {
                return converted;
            }
            return (float)(Math.Round(converted / GridWidth.Value) * GridWidth.Value);
        }

        public Int32 FitPixelToPixelGrid(Int32 pixelValue)
        {
            if (!EnableGrid)
            {
                return pixelValue;
            }

            // Math.Max keeps the divisor at 1 or more when truncation gives 0 at small zoom. For
            // example, a 9 px grid turns 23 into round(2.56) * 9 = 27.
            Int32 gridPixel = Math.Max(1, RoundedGridPixel);
            return (Int32)(Math.Round((double)pixelValue / gridPixel) * gridPixel);
        }
        public int FitUnitToPixelGrid(UnitScalar scalar, float dpi)
        {
            return FitUnitToPixelGrid(scalar.Value, scalar.Unit, dpi);
        }
        public int FitUnitToPixelGrid(float scalar, Unit unit, float dpi)
        {
            // Converts into the grid's unit so the value can be scaled by pixels per grid unit.
            float mms = UnitScalar.ConvertToUnit(scalar, dpi, unit, GridWidth.Unit);
            var gridPixels = RoundedGridPixel;
            // Scales by zoomed grid pixels per grid unit and truncates, with no snapping; for
            // example, 5 mm with 9 px per 2.5 mm gives 18.
            return (int)((gridPixels / GridWidth.Value) * mms);
        }
        private int FitUnitToPixelGrid(float scalar, Unit unit, float dpi, float zoomFactor)
        {
            scalar = UnitScalar.ConvertToUnit(scalar, dpi, unit, GridWidth.Unit);
            // Grid pixels come from the caller's DPI and zoom and are truncated before the
            // division.
            int gridPixels = (int)(_gridWidth.Convert(dpi, Unit.Pixel) * zoomFactor);
            return (int)((gridPixels / GridWidth.Value) * scalar);
        }
        private float FitUnitToPixelGridExactly(float scalar, Unit unit, float dpi, float zoomFactor)
        {
            scalar = UnitScalar.ConvertToUnit(scalar, dpi, unit, GridWidth.Unit);
            int gridPixels = (int)(_gridWidth.Convert(dpi, Unit.Pixel) * zoomFactor);
            // Like the int variant but keeps the fractional pixel result; only the grid pixel
            // count is truncated.
            return (float)(gridPixels / GridWidth.Value * scalar);
        }

        public float ConvertUnitToGrid(float scalar, Unit unit, float dpi, float zoomFactor, Boolean outputIsPixelGrid)
        {
            // Pixel output uses the exact variant. Unit output is only converted into the grid's
            // unit and is not snapped.
            if (outputIsPixelGrid)
            {
                return FitUnitToPixelGridExactly(scalar, unit, dpi, zoomFactor);
            }
            else
            {
                scalar = UnitScalar.ConvertToUnit(scalar, dpi, unit, this.GridWidth.Unit);
                return (float)scalar;
            }
        }

        private void SetZoomLevel()
        {
            // Rescales before raising ZoomLevelChanged, so handlers that read ZoomFactor see the
            // new grid.
            ScaleGrid();
            RaiseZoomLevelChangedEvent();
        }

        private void ScaleGrid()
        {
            float zoomChange = ZoomLevel / 100.0f;

            using (Graphics graphics = _paperView.CreateGraphics())
            {
                // Zoomed grid size in pixels; for example, a grid measuring 9.45 px gives 4.72 at
                // zoom 50.
                GridPixels = _gridWidth.Convert(graphics.DpiX, Unit.Pixel) * zoomChange;

                float mm = _gridWidth.Convert(graphics.DpiX, Unit.Millimeter);

                // Zoomed pixels per millimeter times 25.4. With 4.72 px over 2.5 mm this is about
                // 48, so GridDPI tracks screen DPI times zoom / 100.
                GridDPI = (GridPixels / mm) * 25.4f;

                // Refreshes the unzoomed truncated size used as ZoomFactor's divisor, since the
                // DPI or the grid width may have changed.
                _gridPixels100 = (int)_gridWidth.Convert(graphics.DpiX, Unit.Pixel);
            }
        }
    }
}
