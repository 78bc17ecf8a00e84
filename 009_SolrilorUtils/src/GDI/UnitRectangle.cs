/*
 * Keeps a rectangle as a UnitPoint location plus width and height UnitScalars in one unit, and
 * converts it to other units at a given DPI. Each setter of X, Y, Width or Height first raises a
 * validation event with the four proposed values; handlers may cancel or rewrite them, then all
 * four are stored and a changed event follows. ConvertItself rebuilds the inner parts in a new
 * unit, while event handlers stay on the rectangle.
 */
using System;
using System.Drawing;

namespace Solrilor.Utils.GDI
{
    /// <summary>
    /// Object which represent a Rectangle, in specific unit.
    /// </summary>
    public class UnitRectangle
    {
        private UnitPoint _point;
        private UnitScalar _width;
        private UnitScalar _height;

        public UnitRectangle(float x, float y, float width, float height, Unit unit)
        {
            // Each part gets its own scalar with a 96 DPI source, so conversions treat these
            // values as measured at 96 DPI.
            _point = new UnitPoint(x, y, unit);
            _width = new UnitScalar(width, unit);
            _height = new UnitScalar(height, unit);
        }

        public UnitRectangle(RectangleF rect, Unit unit)
            : this(rect.X, rect.Y, rect.Width, rect.Height, unit)
        {
        }

        public RectangleF ConvertF(float dpi, Unit destUnit)
        {
            var point = _point.Convert(dpi, destUnit);
            var size = new SizeF(_width.Convert(dpi, destUnit),
                _height.Convert(dpi, destUnit));
            return new RectangleF(point, size);
        }

        /// <summary>
        /// In pixels of the dpi given.
        /// </summary>
        public RectangleF ConvertF(float dpi)
        {
            return ConvertF(dpi, Unit.Pixel);
        }

        public Rectangle Convert(float dpi, Unit destUnit)
        {
            // Casting truncates toward zero, unlike the rounding up used elsewhere; e.g. 12.9
            // becomes 12.
            var rectF = ConvertF(dpi, destUnit);
            return new Rectangle((int) rectF.X, (int) rectF.Y, (int) rectF.Width,
                (int) rectF.Height);
        }

        public void ConvertItself(float dpi, Unit destUnit)
        {
            // All values are converted from the current parts before any is replaced; the new
            // objects carry the destination unit, so Unit changes too.
            var point = _point.Convert(dpi, destUnit);
            var size = new SizeF(_width.Convert(dpi, destUnit),
                _height.Convert(dpi, destUnit));
            _point = new UnitPoint(point, destUnit);
            _width = new UnitScalar(size.Width, destUnit);
            _height = new UnitScalar(size.Height, destUnit);
        }

        public event EventHandler LocationChanged;
        public event EventHandler SizeChanged;
        public event EventHandler<LocationAndSizeArgs> ValidateLocation;
        public event EventHandler<LocationAndSizeArgs> ValidateSize;

        protected void RaiseLocationChangedEvent()
        {
            EventHandler handler = LocationChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseSizeChangedEvent()
        {
            EventHandler handler = SizeChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        protected void RaiseValidateLocationEvent(LocationAndSizeArgs arg)
        {
            EventHandler<LocationAndSizeArgs> handler = ValidateLocation;
            handler?.Invoke(this, arg);
        }

        protected void RaiseValidateSizeEvent(LocationAndSizeArgs arg)
        {
            EventHandler<LocationAndSizeArgs> handler = ValidateSize;
            handler?.Invoke(this, arg);
        }

        public RectangleF Rect
        {
            get { return new RectangleF(X, Y, Width, Height); }
        }

        public float X
        {
            get { return _point.X; }
            set
            {
                if (_point.X == value)
                    return;

                // The proposed X goes with the current Y, Width and Height; e.g. setting X to 5 on
                // (10, 20, 30, 40) offers (5, 20, 30, 40) to ValidateLocation handlers.
                var arg = new LocationAndSizeArgs(this, value, Y, Width, Height);
                RaiseValidateLocationEvent(arg);
                // A cancelled change leaves the rectangle untouched and raises no changed event.
                if (arg.Cancel)
                    return;

                // All four validated values are written, so a handler may also move or resize
                // other edges, yet only LocationChanged is raised.
                SetValidatedLocationAndSize(arg);
                RaiseLocationChangedEvent();
            }
        }

        public float Y
        {
            get { return _point.Y; }
            set
            {
                if (_point.Y == value)
                    return;

                var arg = new LocationAndSizeArgs(this, X, value, Width, Height);
                RaiseValidateLocationEvent(arg);
                if (arg.Cancel)
                    return;

                SetValidatedLocationAndSize(arg);
                RaiseLocationChangedEvent();
            }
        }

        public float Top
        {
            get { return Y; }
            set { Y = value; }
        }

        public float Left
        {
            get { return X; }
            set { X = value; }
        }

        /// <summary>
        /// Computed from the current left and width; Right and Bottom have no setters.
        /// </summary>
        public float Right
        {
            get { return Left + Width; }
        }

        public float Bottom
        {
            get { return Top + Height; }
        }

        public float Width
        {
            get { return _width.Value; }
            set
            {
                if (_width.Value == value)
                    return;

                // Size changes go through ValidateSize; e.g. setting Width to 50 on (10, 20, 30,
                // 40) offers (10, 20, 50, 40), and a handler setting WidthToValidate to 45 stores
                // 45.
                var arg = new LocationAndSizeArgs(this, X, Y, value, Height);
                RaiseValidateSizeEvent(arg);
                if (arg.Cancel)
                    return;

                SetValidatedLocationAndSize(arg);
                // Only SizeChanged is raised, even if a handler altered the location.
                RaiseSizeChangedEvent();
            }
        }

        public float Height
        {
            get { return _height.Value; }
            set
            {
                if (_height.Value == value)
                    return;

                var arg = new LocationAndSizeArgs(this, X, Y, Width, value);
                RaiseValidateSizeEvent(arg);
                if (arg.Cancel)
                    return;

                SetValidatedLocationAndSize(arg);
                RaiseSizeChangedEvent();
            }
        }

        public Unit Unit
        {
            get { return _point.Unit; }
        }
        
        /// <summary>
        /// Writes through the inner point and scalars without raising the rectangle's validation
        /// events; each scalar's own ValueChanged may still fire.
        /// </summary>
        private void SetValidatedLocationAndSize(LocationAndSizeArgs arg)
        {
            _point.X = arg.XToValidate;
            _point.Y = arg.YToValidate;
            _width.Value = arg.WidthToValidate;
            _height.Value = arg.HeightToValidate;
        }

        public UnitRectangle Copy()
        {
            // The copy has the same values and unit but none of this rectangle's event handlers.
            return new UnitRectangle(X, Y, Width, Height, Unit);
        }

        public override string ToString()
        {
            return string.Format("X: {0}  Y: {1}  Width: {2}  Height: {3}", X, Y, Width, Height);
        }
    }
}
