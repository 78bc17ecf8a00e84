/*
 * Holds how one drawing element is placed in a layout cell: a location relative to the cell, a
 * dock style, one margin for all sides, the cell bounds, and optionally an inner LayoutDrawing or
 * IControlDrawing. The constructors chain through the (location, style) one, and each sets at most
 * one of the two inner drawings. Layout and ControlDrawing have no setters, so which inner drawing
 * an instance holds is decided when it is constructed.
 */
using System.Drawing;
using Solrilor.Utils;
using Solrilor.Graph.Layout;
using Solrilor.Interfaces.Gdi;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Описва елемент за чертане към клетка.
    /// </summary>
    public class ControlInfo
    {
        public ControlInfo()
        {
            RelativeLocation = new PointF(0, 0);
            DockStyle = DockStyle.None;
            // MarginAll is set to NaN explicitly, matching the field initializer, so a margin that
            // was never given stays NaN rather than 0.
            _MarginAll = float.NaN;
            _layout = null;
        }

        /// <summary>
        /// This constructor leaves MarginAll at the field initializer's NaN and both inner drawings
        /// null.
        /// </summary>
        public ControlInfo(PointF location, DockStyle style)
        {
            RelativeLocation = location;
            DockStyle = style;
            _layout = null;
        }

        public ControlInfo(PointF location, DockStyle style, LayoutDrawing InnerDrawing)
            : this(location, style)
        {
            this._layout = InnerDrawing;
        }

        public ControlInfo(PointF location, DockStyle style, IControlDrawing InnerDrawing)
            : this(location, style)
        {
            this._ControlDrawing = InnerDrawing;
        }

        public ControlInfo(PointF location, DockStyle style, float MarginAll)
            : this(location, style)
        {
            this.MarginAll = MarginAll;
        }

        /// <summary>
        /// The margin constructor runs first, and it in turn runs the (location, style) one; only
        /// then is the layout stored.
        /// </summary>
        public ControlInfo(PointF location, DockStyle style, float MarginAll, LayoutDrawing InnerDrawing)
            : this(location, style, MarginAll)
        {
            this._layout = InnerDrawing;
        }

        PointF _RelativeLocation;

        /// <summary>
        /// Относително местоположение.
        /// </summary>
        public PointF RelativeLocation
        {
            get
            {
                return
                    _RelativeLocation;
            }
            set {
                _RelativeLocation = value;
            }
        }

        /// <summary>
        /// Фиксиран стил.
        /// </summary>
        public DockStyle DockStyle
        {
            get
            {
                return
                    _DockStyle;
            }
            set {
                _DockStyle = value;
            }
        }

        DockStyle _DockStyle;

        /// <summary>
        /// The initializer runs before every constructor body, so any constructor that does not
        /// take a margin leaves it at NaN.
        /// </summary>
        float _MarginAll = float.NaN;

        /// <summary>
        /// Отстъп във всички посоки.
        /// </summary>
        public float MarginAll
        {
            get
            {
                return
                    _MarginAll;
            }
            set {
                _MarginAll = value;
            }
        }

        LayoutDrawing _layout;

        /// <summary>
        /// Подредба.
        /// </summary>
        public LayoutDrawing Layout
        {
            get
            {
                return
                    _layout;
            }
        }

        IControlDrawing _ControlDrawing;

        /// <summary>
        /// Контрол за чертане.
        /// </summary>
        public IControlDrawing ControlDrawing
        {
            get
            {
                return
                    _ControlDrawing;
            }
        }

        /// <summary>
        /// No constructor sets this, so it stays RectangleF.Empty until it is assigned.
        /// </summary>
        RectangleF _cellBounds;

        /// <summary>
        /// Граници на клетката.
        /// </summary>
        public RectangleF CellBounds
        {
            get
            {
                return
                    _cellBounds;
            }
            set {
                _cellBounds = value;
            }
        }
    }
}
