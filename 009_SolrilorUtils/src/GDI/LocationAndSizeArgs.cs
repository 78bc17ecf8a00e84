/*
 * Carries a proposed location and size for a UnitRectangle to validation handlers, which may
 * rewrite any of the four values or set Cancel; the rectangle then stores whatever the handlers
 * left, unless the change was cancelled.
 */
using System;

namespace Solrilor.Utils.GDI
{
    public class LocationAndSizeArgs : EventArgs
    {
        private float _xToValidate;
        private float _yToValidate;
        private float _widthToValidate;
        private float _heightToValidate;
        private bool _cancel;
        private UnitRectangle _unitRect;

        public LocationAndSizeArgs(UnitRectangle rect, float xToValidate, float yToValidate, float widthToValidate,
            float heightToValidate)
        {
            // UnitRect has a private setter, so handlers can read the rectangle being changed but
            // cannot swap it.
            UnitRect = rect;
            XToValidate = xToValidate;
            YToValidate = yToValidate;
            WidthToValidate = widthToValidate;
            HeightToValidate = heightToValidate;
        }

        public UnitRectangle UnitRect
        {
            get { return _unitRect; }
            private set { _unitRect = value; }
        }

        public float XToValidate
        {
            get { return _xToValidate; }
            set { _xToValidate = value; }
        }

        public float YToValidate
        {
            get { return _yToValidate; }
            set { _yToValidate = value; }
        }

        public float WidthToValidate
        {
            get { return _widthToValidate; }
            set { _widthToValidate = value; }
        }

        public float HeightToValidate
        {
            get { return _heightToValidate; }
            set { _heightToValidate = value; }
        }

        /// <summary>
        /// Starts false; a handler that sets it true stops the rectangle from applying the change.
        /// </summary>
        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }
    }
}
