/*
 * Draws a selection frame around one element control on a design surface and lets the user move
 * and resize that element with the mouse. The frame is a transparent panel sized to the element's
 * bounds plus half a handle on every side. It paints a dashed outline, eight sizing handles, a
 * move grip and a close button, and it answers hit tests so that clicks anywhere else fall through
 * to the element. Mouse drags write new bounds into a UnitRectangle held in grid units; the
 * handlers on that rectangle convert it back to pixels and move or size the element, and the
 * element's own events then re-place and resize the frame. Hover flags set on mouse move and
 * sizing or moving flags set on mouse down carry the drag state between events until mouse up or
 * mouse leave clears them all.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

using Solrilor.Documentation.Design;
using Solrilor.Documentation.Elements;
using Solrilor.Documentation.GdiGraphics;
using Solrilor.Utils;
using Solrilor.Utils.GDI;
using Solrilor.Utils.Services;

namespace Solrilor.Documentation.ResizingComponents
{
    /// <summary>
    /// The frame's Location is taken from the element's Location, so it works in the coordinates of
    /// the element's parent, and its handle rectangles are in its own client coordinates.
    /// </summary>
    public class ResizableSelection : Panel
    {
        public delegate bool LimitPositionToBounds();
        /// <summary>
        /// Win32 message that asks which part of a window lies under a screen point. Answering
        /// HTTRANSPARENT (-1) makes the system pass the mouse on to the window underneath.
        /// </summary>
        const int WM_NCHITTEST = 0x84;
        const int HTTRANSPARENT = (-1);
        /// <summary>
        /// WM_MOUSEMOVE and WM_MBUTTONDBLCLK bound the range of client mouse messages that WndProc
        /// forwards under Mono. The down, up and double-click messages of the left, right and
        /// middle buttons all lie between them.
        /// </summary>
        const int WM_MOUSEMOVE = 0x200;
        const int WM_MBUTTONDBLCLK = 0x209;
        /// <summary>
        /// Mono's X11 windows know neither WS_EX_TRANSPARENT nor HTTRANSPARENT, so there the frame
        /// draws its element and passes it the input itself.
        /// </summary>
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;
        /// <summary>
        /// Inset for the dashed outline, in device-independent units: ResizableRect uses half of it
        /// and InnerRect the whole of it.
        /// </summary>
        private readonly Solrilor.Utils.GDI.DIP inflateSize = (DIP)6;
        /// <summary>
        /// Side length of each square sizing handle. Half of it is also the margin that MainRect
        /// adds around the element on every side.
        /// </summary>
        private readonly Solrilor.Utils.GDI.DIP RectSize = (DIP)6;
        /// <summary>
        /// Side length of the square move grip and of the close button.
        /// </summary>
        private readonly Solrilor.Utils.GDI.DIP MovingSize = (DIP)15;
        private System.Drawing.Font _font = new Font("Arial", 9F);

        /// <summary>
        /// Converts between pixels and grid units. It falls back to OwnSnapping, which treats units
        /// as plain pixels, when no Snapping service is found.
        /// </summary>
        private Design.ISnapping _snapping;
        /// <summary>
        /// Shared selection service. It may be null, and then the frame never shows as active and
        /// clicks select nothing.
        /// </summary>
        private ElementSelection _selection;
        private Cursor _moveCursor;
        private DesignPanel _designPanel;
        private LimitPositionToBounds _limitToBounds = null;
        /// <summary>
        /// Element bounds in grid units. SetChildPosition creates it when an element is attached,
        /// and it is reset to null when the element is replaced. Drags write to it, and its change
        /// events move and size the element.
        /// </summary>
        private UnitRectangle _position;
        private ScrollableControl _parentScrollableControl = null;


        /// <summary>
        /// Builds a frame without a design panel. Drags are then not clamped to the paper, and
        /// location and size validation leave values unchanged.
        /// </summary>
        public ResizableSelection(ServiceLocator serviceLocator)
            :this (serviceLocator, null)
        {
        }
        /// <summary>
        /// Hooks the frame's own paint and mouse events, looks up the selection and snapping
        /// services, and loads the move cursor from an embedded resource.
        /// </summary>
        public ResizableSelection(ServiceLocator serviceLocator, DesignPanel designPanel)
        {
            _designPanel = designPanel;
            _moveCursor = ExtensionProperties.LoadCursor("Solrilor.Documentation.ResizingComponents.Cursors.ShiftNSEW.cur");

            this.Paint += new PaintEventHandler(ResizableSelection_Paint);
            this.MouseDown += new MouseEventHandler(ResizableSelection_MouseDown);
            this.MouseMove += new MouseEventHandler(ResizableSelection_MouseMove);
            this.MouseUp += new MouseEventHandler(ResizableSelection_MouseUp);
            this.MouseLeave += new EventHandler(ResizableSelection_MouseLeave);

            _selection = (ElementSelection)serviceLocator.GetService(typeof(ElementSelection));
            if (_selection != null)
            {
                _selection.ActiveElementChanged += new EventHandler<SelectionEventArgs>(selection_ActiveElementChanged);
            }

            // The cast throws if the registered service is not a Snapping. A missing service gives
            // null, which leads to the fallback below.
            _snapping = (Snapping)serviceLocator.GetService(typeof(Snapping));

            if (_snapping == null)
            {
                _snapping = new OwnSnapping();
            }
            
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Padding = new System.Windows.Forms.Padding(0);
        }

        /// <summary>
        /// Adds WS_EX_TRANSPARENT so that, on Windows, siblings underneath are painted first. The
        /// element then shows through wherever OnPaintBackground draws nothing.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x00000020;  //WS_EX_TRANSPARENT
                return cp;
            }
        }

        /// <summary>
        /// Null when the one-argument constructor was used. Every paper clamp and every validation
        /// handler checks it first.
        /// </summary>
        public DesignPanel DesignPanel
        {
            get { return _designPanel; }
        }

        public LimitPositionToBounds LimitToBounds
        {
            get { return _limitToBounds; }
            set { _limitToBounds = value; }
        }

        /// <summary>
        /// Null until an element is attached. SetPixelPosition and SetInitialPoints dereference it.
        /// </summary>
        public UnitRectangle Position
        {
            get { return _position; }
        }

        public ScrollableControl ParentScrollableControl
        {
            get { return _parentScrollableControl; }
            set
            {
                if (_parentScrollableControl != null && _parentScrollableControl.Equals(value))
                {
                    return;
                }
                _parentScrollableControl = value;
            }
        }

        private Control _childControl = null;
        /// <summary>
        /// The getter returns the frame itself when no element is attached, so callers of the
        /// getter never get null.
        /// </summary>
        public Control ChildControl
        {
            get
            {
                if (_childControl == null)
                {
                    return this;
                }
                return _childControl;
            }
            // Swapping elements moves the size, location and focus subscriptions from the old
            // control to the new one and discards the old rectangle. SetChildPosition can then
            // build a fresh rectangle from the new control's pixel bounds. Setting null only hides
            // the frame.
            set
            {
                if (_childControl != null && _childControl.Equals(value))
                {
                    return;
                }
                if (_childControl != null)
                {
                    _childControl.SizeChanged -= new EventHandler(_childControl_SizeChanged);
                    _childControl.LocationChanged -= new EventHandler(_childControl_LocationChanged);
                    _childControl.Enter -= new EventHandler(_childControl_Enter);
                    _childControl.Leave -= new EventHandler(_childControl_Leave);

                    // Clearing the rectangle makes SetChildPosition create a new one with its own
                    // handlers instead of overwriting the old element's rectangle.
                    _position = null;
                }
                _childControl = value;

                if (_childControl != null)
                {
                    // Unless a handle drag is running, this creates the grid-unit rectangle from
                    // the control's current pixel bounds. It runs before the control's events are
                    // hooked and before the frame is sized around the control.
                    SetChildPosition();

                    _childControl.SizeChanged += new EventHandler(_childControl_SizeChanged);
                    _childControl.LocationChanged += new EventHandler(_childControl_LocationChanged);
                    _childControl.Enter += new EventHandler(_childControl_Enter);
                    _childControl.Leave += new EventHandler(_childControl_Leave);
                    Visible = true;
                    SetResizableWindowSize();
                    SetResizableWindowLocation();
                    // Puts the element behind its siblings and the frame in front of them, so the
                    // handles stay above the element they surround.
                    _childControl.SendToBack();
                    BringToFront();
                }
                else
                {
                    Hide();
                }
            }
        }

        /// <summary>
        /// Raised from mouse up when the pointer was last seen over the close button.
        /// </summary>
        public event EventHandler Closing;
        protected void RaiseClosingEvent()
        {
            EventHandler handler = Closing;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Repaints whenever the active element changes, so the outline switches between blue and
        /// black.
        /// </summary>
        void selection_ActiveElementChanged(object sender, SelectionEventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Subscribed in SetChildPosition to the rectangle's SizeChanged event, and so it runs for
        /// every drag step that changes the size.
        /// </summary>
        void _position_SizeChanged(object sender, EventArgs e)
        {
            SetChildSize();
        }

        /// <summary>
        /// Converts the rectangle's grid-unit size to whole pixels at the snapping grid's DPI and
        /// applies it to the element. The element's SizeChanged then resizes the frame. With
        /// OwnSnapping the value is only truncated, so a width of 120.7 becomes 120 pixels.
        /// </summary>
        private void SetChildSize()
        {
            var dpi = _snapping.GridDPI;
            int width = _snapping.FitUnitToPixelGrid(_position.Width, _position.Unit, dpi);
            int height = _snapping.FitUnitToPixelGrid(_position.Height, _position.Unit, dpi);

            ChildControl.Width = width;
            ChildControl.Height = height;
        }

        void _position_LocationChanged(object sender, EventArgs e)
        {
            SetChildLocation();
        }

        /// <summary>
        /// Converts the rectangle's grid-unit X and Y to pixels in the same way and moves the
        /// element. The element's LocationChanged then moves the frame after it.
        /// </summary>
        private void SetChildLocation()
        {
            var dpi = _snapping.GridDPI;
            int x = _snapping.FitUnitToPixelGrid(_position.X, _position.Unit, dpi);
            int y = _snapping.FitUnitToPixelGrid(_position.Y, _position.Unit, dpi);
            ChildControl.Location = new Point(x, y);
        }

        /// <summary>
        /// Keeps the frame wrapped around the element whenever the element moves, whether a drag or
        /// other code moved it.
        /// </summary>
        void _childControl_LocationChanged(object sender, EventArgs e)
        {
            SetResizableWindowLocation();
        }

        void _childControl_SizeChanged(object sender, EventArgs e)
        {
            SetResizableWindowSize();
        }

        /// <summary>
        /// Under Mono the frame hides the element, so an element that takes the focus (a text being
        /// typed into) comes in front of its frame until it loses the focus again.
        /// </summary>
        void _childControl_Enter(object sender, EventArgs e)
        {
            if (IsMono)
            {
                _childControl.BringToFront();
            }
        }

        void _childControl_Leave(object sender, EventArgs e)
        {
            if (IsMono)
            {
                BringToFront();
            }
        }

        /// <summary>
        /// Sizes the frame to MainRect plus one device-independent pixel in each direction.
        /// MainRect already contains half a handle of margin around the element.
        /// </summary>
        private void SetResizableWindowSize()
        {
            var rect = MainRect;
            Width = rect.Width + DIP.ToPixels(1);
            Height = rect.Height + DIP.ToPixels(1);
        }
        /// <summary>
        /// Places the frame at MainRect's top-left corner, which lies half a handle above and to
        /// the left of the element, in the same coordinates as the element's Location.
        /// </summary>
        public void SetResizableWindowLocation()
        {
            var rect = MainRect;
            Location = new Point(rect.X, rect.Y);
        }

        /// <summary>
        /// Each mouse down sets at most one of these flags. MouseMove applies whichever one is set,
        /// and mouse up or mouse leave clears them.
        /// </summary>
        bool _isSizingTopLeft;
        bool _isSizingCenterTop;
        bool _isSizingTopRight;
        bool _isSizingMiddleLeft;
        bool _isSizingMiddleRight;
        bool _isSizingBottomLeft;
        bool _isSizingCenterBottom;
        bool _isSizingBottomRight;
        bool _isMoving;

        /// <summary>
        /// Screen position of the mouse at the start of a drag. Every later move measures its
        /// offset from this point.
        /// </summary>
        private Point _movingPoint;
        private Point _movingPointScreenParent;
        /// <summary>
        /// Copy of Position taken at the start of a drag, so each move computes from the starting
        /// bounds instead of adding up small steps.
        /// </summary>
        private UnitRectangle _origRect;

        /// <summary>
        /// True while any handle drag runs; moving the whole element is not counted.
        /// SetChildPosition checks it so it does not overwrite the rectangle during a resize.
        /// </summary>
        public bool IsSizing
        {
            get 
            {
                return _isSizingBottomLeft
                    || _isSizingBottomRight
                    || _isSizingCenterBottom
                    || _isSizingCenterTop
                    || _isSizingMiddleLeft
                    || _isSizingMiddleRight
                    || _isSizingTopLeft
                    || _isSizingTopRight;
            }
        }

        /// <summary>
        /// Only the left button starts anything. The part hovered at the last mouse move decides
        /// what the drag does. The hover flags are checked in a fixed order, so where two overlap
        /// the earlier one wins. Any left click also makes this frame the active element and takes
        /// the focus, including a click on the close button.
        /// </summary>
        public void ResizableSelection_MouseDown(object sender, MouseEventArgs e)
        {
            var childControl = ChildControl;
            if (childControl != null && e.Button == MouseButtons.Left)
            {
                // Records the start point and a copy of Position before any flag is set, so the
                // first move already sees consistent start values.
                SetInitialPoints(e.Location);

                if (_isHoverTopLeft)
                {
                    _isSizingTopLeft = true;
                    this.EnableMoving(false);
                }
                else if (_isHoverCenterTop)
                {
                    _isSizingCenterTop = true;
                    this.EnableMoving(false);
                }
                else if (_isHoverTopRight)
                {
                    _isSizingTopRight = true;
                    this.EnableMoving(false);
                }
                else if (_isHoverMiddleLeft)
                {
                    _isSizingMiddleLeft = true;
                    this.EnableMoving(false);
                }
                else if (_isHoverMiddleRight)
                {
                    _isSizingMiddleRight = true;
                    this.EnableMoving(false);
                }
                else if (_isHoverBottomLeft)
                {
                    _isSizingBottomLeft = true;
                    this.EnableMoving(false);
                }
                else if (_isHoverCenterBottom)
                {
                    _isSizingCenterBottom = true;
                    this.EnableMoving(false);
                }
                else if (_isHoverBottomRight)
                {
                    _isSizingBottomRight = true;
                    this.EnableMoving(false);
                }
                else if (_isHoverMoving)
                {
                    // The element's layout stays suspended for the whole move and is resumed on
                    // mouse up.
                    ChildControl.SuspendLayout();
                    _isMoving = true;
                }

                if (_selection != null)
                {
                    _selection.ActiveElement = this;
                    _selection.RaiseElementPropertyChanged(this);
                }
                Focus();
            }
        }

        /// <summary>
        /// Hover flags tell which part of the frame lies under the pointer. MouseMove recomputes
        /// them on every move and MouseDown reads them.
        /// </summary>
        private bool _isHoverTopLeft = false;
        private bool _isHoverCenterTop = false;
        private bool _isHoverTopRight = false;
        private bool _isHoverMiddleLeft = false;
        private bool _isHoverMiddleRight = false;
        private bool _isHoverBottomLeft = false;
        private bool _isHoverCenterBottom = false;
        private bool _isHoverBottomRight = false;
        private bool _isHoverMoving = false;
        private bool _isHoverClosing = false;

        /// <summary>
        /// Each move first hit-tests the pointer against the handles, the grip and the close button
        /// to set the cursor and the hover flags. If a drag is running, it then turns the pointer's
        /// travel since mouse down into new bounds on the rectangle. The drag step reads
        /// Cursor.Position in screen coordinates, so it keeps working while the frame moves under
        /// the pointer.
        /// </summary>
        public void ResizableSelection_MouseMove(object sender, MouseEventArgs e)
        {
            _isHoverTopLeft = false;
            _isHoverCenterTop = false;
            _isHoverTopRight = false;
            _isHoverMiddleLeft = false;
            _isHoverMiddleRight = false;
            _isHoverBottomLeft = false;
            _isHoverCenterBottom = false;
            _isHoverBottomRight = false;
            _isHoverMoving = false;
            _isHoverClosing = false;

            var component = ChildControl;

            // The checks run in order. A later match overwrites the cursor set by an earlier one,
            // but each matching hover flag stays set.
            var rect = TopLeft;
            if (rect.Contains(e.Location))
            {
                Cursor.Current = Cursors.SizeNWSE;
                _isHoverTopLeft = true;
            }
            rect = CenterTop;
            if (rect.Contains(e.Location))
            {
                Cursor.Current = Cursors.SizeNS;
                _isHoverCenterTop = true;
            }
            rect = TopRight;
            if (rect.Contains(e.Location))
            {
                Cursor.Current = Cursors.SizeNESW;
                _isHoverTopRight = true;
            }
            rect = MiddleLeft;
            if (rect.Contains(e.Location))
            {
                Cursor.Current = Cursors.SizeWE;
                _isHoverMiddleLeft = true;
            }
            rect = MiddleRight;
            if (rect.Contains(e.Location))
            {
                Cursor.Current = Cursors.SizeWE;
                _isHoverMiddleRight = true;
            }
            rect = BottomLeft;
            if (rect.Contains(e.Location))
            {
                Cursor.Current = Cursors.SizeNESW;
                _isHoverBottomLeft = true;
            }
            rect = CenterBottom;
            if (rect.Contains(e.Location))
            {
                Cursor.Current = Cursors.SizeNS;
                _isHoverCenterBottom = true;
            }
            rect = BottomRight;
            if (rect.Contains(e.Location))
            {
                Cursor.Current = Cursors.SizeNWSE;
                _isHoverBottomRight = true;
            }
            rect = MovingRect;
            if (rect.Contains(e.Location))
            {
                Cursor.Current = _moveCursor;
                _isHoverMoving = true;
            }
            // The close button changes no cursor. It only turns OrangeRed when it is painted while
            // hovered.
            rect = ClosingRect;
            if (rect.Contains(e.Location))
            {
                _isHoverClosing = true;
            }

            // Repaints at once so the close button's hover colour follows the pointer.
            Refresh();
            var screenPoint = Cursor.Position;

            UnitRectangle paperMarginLocationAndSize = null;
            float dpi = _snapping.GridDPI;
            if (DesignPanel != null)
            {
                // Paper rectangle whose Right and Bottom bound the drags below. It stays null
                // without a design panel, and every use of it sits inside a DesignPanel check.
                paperMarginLocationAndSize = DesignPanel.PaperControl.GetPaperMarginZeroBasedSize(true);
            }

            if (component != null)
            {
                // The offset is start minus current, so dragging right or down gives a negative
                // value, and the code subtracts it. For example, a mouse down at screen x 300 and
                // a move to x 320 give -20, and with OwnSnapping the new x becomes _origRect.X +
                // 20.
                var pixelDiffX = _movingPoint.X - screenPoint.X;
                var pixelDiffY = _movingPoint.Y - screenPoint.Y;
                
                float dx = _snapping.FitPixelToUnitGrid(pixelDiffX);
                float dy = _snapping.FitPixelToUnitGrid(pixelDiffY);

                // Top-left handle: the left and top edges follow the pointer, while the right and
                // bottom edges stay where they were at mouse down. The size is therefore derived
                // from _origRect's Right and Bottom, and with a design panel the corner cannot
                // pass zero.
                if (_isSizingTopLeft)
                {
                    var x = _origRect.X - dx;
                    var y = _origRect.Y - dy;

                    if (DesignPanel != null)
                    {
                        if (x < 0)
                        {
                            x = 0;
                        }
                        if (y < 0)
                        {
                            y = 0;
                        }
                    }

                    _position.X = x;
                    _position.Y = y;

                    // Example with OwnSnapping: _origRect from 10,10 to 110,60 and a drag of 5
                    // pixels left and up give X 5, Y 5, Width 105 and Height 55.
                    _position.Width = _origRect.Right - _position.X;
                    _position.Height = _origRect.Bottom - _position.Y;
                }
                // Bottom-right handle: only the width and height change. With a design panel the
                // far edges are clamped to the paper's Right and Bottom, measured from the current
                // position.
                if (_isSizingBottomRight)
                {
                    var width = _origRect.Width - dx;
                    var height = _origRect.Height - dy;

                    if (DesignPanel != null)
                    {
                        if (_position.X + width > paperMarginLocationAndSize.Right)
                        {
                            width = paperMarginLocationAndSize.Right - _position.X;
                        }
                        if (_position.Y + height > paperMarginLocationAndSize.Bottom)
                        {
                            height = paperMarginLocationAndSize.Bottom - _position.Y;
                        }
                    }
                    
                    _position.Width = width;
                    _position.Height = height;
                }
                // Top-right handle: the top and right edges move. If the top would go above zero,
                // it is pinned at zero and the height becomes the original bottom. The right and
                // bottom edges are then clamped to the paper.
                if (_isSizingTopRight)
                {
                    var y = _origRect.Y - dy;
                    var width = _origRect.Width - dx;
                    var height = _origRect.Bottom - y;

                    if (DesignPanel != null)
                    {
                        if (y < 0)
                        {
                            y = 0;
                            height = _origRect.Bottom;
                        }

                        if (_position.X + width > paperMarginLocationAndSize.Right)
                        {
                            width = paperMarginLocationAndSize.Right - _position.X;
                        }
                        if (y + height > paperMarginLocationAndSize.Bottom)
                        {
                            height = paperMarginLocationAndSize.Bottom - y;
                        }
                    }

                    _position.Y = y;

                    _position.Width = width;
                    _position.Height = height;
                }
                // Bottom-left handle: the left and bottom edges move. If the left would pass zero,
                // it is pinned there and the width becomes the original right edge.
                if (_isSizingBottomLeft)
                {
                    var x = _origRect.X - dx;
                    var width = _origRect.Right - x;
                    var height = _origRect.Height - dy;

                    if (DesignPanel != null)
                    {
                        if (x < 0)
                        {
                            x = 0;
                            width = _origRect.Right;
                        }

                        if (_position.Right - width < 0)
                        {
                            width = _position.Right;
                        }

                        if (_position.Top + height > paperMarginLocationAndSize.Bottom)
                        {
                            height = paperMarginLocationAndSize.Bottom - _position.Top;
                        }
                    }

                    _position.X = x;
                    _position.Width = width;
                    _position.Height = height;
                }
                // Top-centre handle: only the top edge moves, and the height is recomputed from
                // the original bottom.
                if (_isSizingCenterTop)
                {
                    var y = _origRect.Y - dy;
                    var height = _origRect.Bottom - (_origRect.Y - dy);

                    if (DesignPanel != null)
                    {
                        if (y < 0)
                        {
                            y = 0;
                        }
                        if (_position.Bottom - height < 0)
                        {
                            height = _position.Bottom;
                        }
                    }
                    _position.Y = y;

                    _position.Height = height;
                }
                // Bottom-centre handle: only the height changes, limited so the bottom stays on
                // the paper.
                if (_isSizingCenterBottom)
                {
                    var height = _origRect.Height - dy;

                    if (DesignPanel != null)
                    {
                        if (_position.Top + height > paperMarginLocationAndSize.Bottom)
                        {
                            height = paperMarginLocationAndSize.Bottom - _position.Top;
                        }
                    }

                    _position.Height = height;
                }
                // Left-centre handle: only the left edge moves, and the width is recomputed from
                // the original right edge so the right edge stays put.
                if (_isSizingMiddleLeft)
                {
                    var x = _origRect.X - dx;
                    var width = _origRect.Right - x;

                    if (DesignPanel != null)
                    {
                        if (x < 0)
                        {
                            x = 0;
                            width = _origRect.Right;
                        }
                        if (_position.Right - width < 0)
                        {
                            width = _position.Right;
                        }
                    }

                    _position.X = x;
                    _position.Width = width;
                }
                // Right-centre handle: only the width changes, limited so the right edge stays on
                // the paper.
                if (_isSizingMiddleRight)
                {
                    var width = _origRect.Width - dx;

                    if (DesignPanel != null)
                    {
                        if (_position.X + width > paperMarginLocationAndSize.Right)
                        {
                            width = paperMarginLocationAndSize.Right - _position.X;
                        }
                    }

                    _position.Width = width;
                }

                // Moving keeps the size and shifts the origin. With a design panel the rectangle
                // is kept between zero and the paper's Right and Bottom. For example, Right 200,
                // Width 50 and x 180 give x 150.
                if (_isMoving)
                {
                    var x = _origRect.X - dx;
                    var y = _origRect.Y - dy;

                    if (DesignPanel != null)
                    {
                        if (x < 0)
                        {
                            x = 0;
                        }

                        if (y < 0)
                        {
                            y = 0;
                        }

                        if (x + _position.Width > paperMarginLocationAndSize.Right)
                        {
                            x = paperMarginLocationAndSize.Right - _position.Width;
                        }

                        if (y + _position.Height > paperMarginLocationAndSize.Bottom)
                        {
                            y = paperMarginLocationAndSize.Bottom - _position.Height;
                        }
                    }
                    
                    _position.X = x;
                    _position.Y = y;

                    //this renders the beginning left position.
                    this.Parent.Refresh();
                }
            }
        }

        /// <summary>
        /// Sets every sizing, moving and hover flag to one value. It is called only with false, to
        /// end a drag and forget the hover state.
        /// </summary>
        private void SetSizingAndMovingFlags(bool enabled)
        {
            _isSizingTopLeft = enabled;
            _isSizingCenterTop = enabled;
            _isSizingTopRight = enabled;
            _isSizingMiddleLeft = enabled;
            _isSizingMiddleRight = enabled;
            _isSizingBottomLeft = enabled;
            _isSizingCenterBottom = enabled;
            _isSizingBottomRight = enabled;
            _isMoving = enabled;
            _isHoverBottomLeft = enabled;
            _isHoverBottomRight = enabled;
            _isHoverCenterBottom = enabled;
            _isHoverCenterTop = enabled;
            _isHoverClosing = enabled;
            _isHoverMiddleLeft = enabled;
            _isHoverMiddleRight = enabled;
            _isHoverMoving = enabled;
            _isHoverTopLeft = enabled;
            _isHoverTopRight = enabled;
        }

        /// <summary>
        /// Ends a drag: it resumes the element's layout after a move, raises Closing if the pointer
        /// was over the close button, and clears every flag. It runs for any button, even when no
        /// drag was started, so the minimum size below is reapplied on each release.
        /// </summary>
        public void ResizableSelection_MouseUp(object sender, MouseEventArgs e)
        {
            if (_isMoving)
            {
                ChildControl.ResumeLayout();
            }

            // Width and height are both compared with GridWidth. With OwnSnapping's grid of 2, a
            // width of 1.5 becomes 2.
            if (_position.Width <= _snapping.GridWidth.Value) _position.Width = _snapping.GridWidth.Value;
            if (_position.Height <= _snapping.GridWidth.Value) _position.Height = _snapping.GridWidth.Value;

            if (_isHoverClosing)
            {
                RaiseClosingEvent();
            }

            SetSizingAndMovingFlags(false);
        }


        /// <summary>
        /// Leaving the frame ends any running drag and clears the hover state. The repaint then
        /// drops the close button's highlight.
        /// </summary>
        void ResizableSelection_MouseLeave(object sender, EventArgs e)
        {
            SetSizingAndMovingFlags(false);
            Refresh();
        }

        /// <summary>
        /// Delete counts as an input key, so it reaches the frame's key events instead of being
        /// taken for dialog processing.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if (keyData == Keys.Delete)
            {
                return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Converts the element's pixel location and size to grid units as pixels × GridWidth /
        /// GridPixels and stores them with GridWidth's unit. With OwnSnapping (grid 2, 10 pixels),
        /// a control at x 50 gets X = 2 / 10 × 50 = 10. The first call creates the rectangle and
        /// subscribes its four handlers; later calls overwrite its values. Nothing happens while a
        /// handle drag runs.
        /// </summary>
        private void SetChildPosition()
        {
            if (IsSizing == true)
            {
                return;
            }

            ChildControl.Margin = new System.Windows.Forms.Padding(0);
            ChildControl.Padding = new System.Windows.Forms.Padding(0);
            var location = ChildControl.Location;
            float x = (_snapping.GridWidth.Value) / _snapping.GridPixels * location.X;
            float y = (_snapping.GridWidth.Value) / _snapping.GridPixels * location.Y;
            
            var size = ChildControl.Size;
            float width = _snapping.GridWidth.Value / _snapping.GridPixels * size.Width;
            float height = _snapping.GridWidth.Value / _snapping.GridPixels * size.Height;

            if (_position == null)
            {
                _position = new UnitRectangle(x, y, width, height, _snapping.GridWidth.Unit);
                _position.LocationChanged += _position_LocationChanged;
                _position.SizeChanged += _position_SizeChanged;
                _position.ValidateLocation += _position_ValidateLocation;
                _position.ValidateSize += _position_ValidateSize;
            }
            else
            {
                _position.X = x;
                _position.Y = y;
                _position.Width = width;
                _position.Height = height;
            }
        }

        /// <summary>
        /// Moves the element to a pixel point by writing grid units into Position; the handlers on
        /// Position's change events then move the element and the frame. An element must already be
        /// attached, or Position is null.
        /// </summary>
        public void SetPixelPosition(int x, int y)
        {
            Position.X = _snapping.FitPixelToUnitGrid(x);
            Position.Y = _snapping.FitPixelToUnitGrid(y);
        }

        /// <summary>
        /// Marks the bottom-right handle as hovered. A mouse down that comes before any mouse move
        /// then starts a bottom-right resize.
        /// </summary>
        public void EnableSizing()
        {
            _isHoverBottomRight = true;
        }

        /// <summary>
        /// Fallback snapping that uses pixels as the unit. Every conversion returns its input,
        /// truncated to int where an int is needed. The grid is 2 pixels wide at 10 grid pixels and
        /// 96 DPI, and every setter ignores its value. ZoomLevel is fixed at 1, so IsZooming is
        /// always false.
        /// </summary>
        private class OwnSnapping : ISnapping
        {
            public Solrilor.Utils.GDI.Unit GlobalUnit { get { return Unit.Pixel; } set { } }
            public int FitPixelToPixelGrid(int pixelValue) => pixelValue;
            public UnitScalar GridWidth { get => _gridWidth; set { } }
            private readonly UnitScalar _gridWidth = new UnitScalar(2, Unit.Pixel);
            public float GridPixels => 10;
            public float GridDPI => 96;
            public float ZoomLevel { get => 1f; set { } }
            public bool IsZooming => ZoomLevel < 1f;
            public float FitPixelToUnitGrid(int pixelValue) => pixelValue;
            public float FitPixelToUnitGrid(float pixels) => pixels;
            public int FitUnitToPixelGrid(UnitScalar scalar, float dpi) => (int)scalar.Value;
            public int FitUnitToPixelGrid(float scalar, Unit unit, float dpi) => (int)scalar;
        }

        /// <summary>
        /// Draws the dashed outline, blue when this frame is the active selection and black
        /// otherwise, then the eight handles, and last the move grip and close button so they lie
        /// over any handle they overlap.
        /// </summary>
        private void ResizableSelection_Paint(object sender, PaintEventArgs e)
        {
            var graphics = e.Graphics;

            var resizableRect = this.ResizableRect;
            var isElementSelected = false;

            if (_selection != null)
            {
                isElementSelected = _selection.ActiveElement != null && _selection.ActiveElement.Equals(this);
            }

            using (Pen pen = new Pen(isElementSelected ? Brushes.Blue : Brushes.Black, DIP.ToPixels(1f)))
            {
                pen.DashStyle = DashStyle.Dash;
                graphics.DrawRectangle(pen, resizableRect);
            }            

            var isHighlighted = _selection != null && this.Equals(_selection.ActiveElement);

            RenderElements.DrawSizableRectangle(graphics, TopLeft, isHighlighted ? RenderElements.SelectedBrush : RenderElements.DefaultSizeableBrush);
            RenderElements.DrawSizableRectangle(graphics, MiddleLeft, isHighlighted ? RenderElements.SelectedBrush : RenderElements.DefaultSizeableBrush);
            RenderElements.DrawSizableRectangle(graphics, CenterTop, isHighlighted ? RenderElements.SelectedBrush : RenderElements.DefaultSizeableBrush);
            RenderElements.DrawSizableRectangle(graphics, BottomLeft, isHighlighted ? RenderElements.SelectedBrush : RenderElements.DefaultSizeableBrush);
            RenderElements.DrawSizableRectangle(graphics, TopRight, isHighlighted ? RenderElements.SelectedBrush : RenderElements.DefaultSizeableBrush);
            RenderElements.DrawSizableRectangle(graphics, MiddleRight, isHighlighted ? RenderElements.SelectedBrush : RenderElements.DefaultSizeableBrush);
            RenderElements.DrawSizableRectangle(graphics, CenterBottom, isHighlighted ? RenderElements.SelectedBrush : RenderElements.DefaultSizeableBrush);
            RenderElements.DrawSizableRectangle(graphics, BottomRight, isHighlighted ? RenderElements.SelectedBrush : RenderElements.DefaultSizeableBrush);

            DrawMovingRectangle(graphics);
            DrawClosingRectangle(graphics);
        }

        /// <summary>
        /// On Windows, hit tests are answered with HTTRANSPARENT for every point off the frame's
        /// handles, grip and close button, so the mouse reaches the element below. Under Mono,
        /// which ignores that answer, mouse messages off the frame are passed on to the deepest
        /// child control of the element under the point.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_NCHITTEST)
            {
                //convert the lParam coordinates relative to the top-left of the this window,
                var p = new Point(m.LParam.ToInt32());
                p = this.PointToClient(p);

                // The Point(int) constructor reads the packed LParam as x in the low word and y in
                // the high word. Only points on the frame's own parts get the default hit test.
                if (!IsOnFrame(p))
                {
                    //Assign the m.Result to transparemt "wall" window to another window that is on the one on the back.
                    m.Result = (IntPtr)HTTRANSPARENT;
                    //Return from here.
                    return;
                }
                //call the base to run any default behaviour.
                base.WndProc(ref m);
                return;
            }
            // Mono ignores HTTRANSPARENT and gives the frame every click, so there the frame hands
            // the mouse input on the element's body to the element's control under the point.
            Control target = _childControl;
            // Client mouse messages carry client coordinates in LParam. The frame tests them
            // directly, then maps them through screen coordinates into the element's control.
            if (m.Msg >= WM_MOUSEMOVE && m.Msg <= WM_MBUTTONDBLCLK && target != null && IsMono
                && !IsOnFrame(new Point(m.LParam.ToInt32())))
            {
                Point p = target.PointToClient(PointToScreen(new Point(m.LParam.ToInt32())));
                if (target.ClientRectangle.Contains(p))
                {
                    // Walks down to the deepest child under the point, converting the point into
                    // each child's client coordinates on the way.
                    for (Control inner = target.GetChildAtPoint(p); inner != null; inner = target.GetChildAtPoint(p))
                    {
                        p = inner.PointToClient(target.PointToScreen(p));
                        target = inner;
                    }
                    // Mono's ReflectMessage hands the message to the control's WndProc as it is.
                    Message message = Message.Create(target.Handle, m.Msg, m.WParam, (IntPtr)((p.Y << 16) | p.X));
                    ReflectMessage(target.Handle, ref message);
                    return;
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// A point on a handle, the move grip or the close button belongs to the frame; every other
        /// point lies on the element's body.
        /// </summary>
        private bool IsOnFrame(Point p)
        {
            bool isEventOnChild = false;
            isEventOnChild |= TopLeft.Contains(p);
            isEventOnChild |= CenterTop.Contains(p);
            isEventOnChild |= TopRight.Contains(p);
            isEventOnChild |= MiddleLeft.Contains(p);
            isEventOnChild |= MiddleRight.Contains(p);
            isEventOnChild |= BottomLeft.Contains(p);
            isEventOnChild |= CenterBottom.Contains(p);
            isEventOnChild |= BottomRight.Contains(p);
            isEventOnChild |= MovingRect.Contains(p);
            isEventOnChild |= ClosingRect.Contains(p);
            return isEventOnChild;
        }

        /// <summary>
        /// This paints no background on purpose. Painting a background here would hide the element
        /// that the frame surrounds. Mono's X11 windows know no WS_EX_TRANSPARENT, so there the
        /// frame hides the element anyway and draws it itself, as the page draws it for printing.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            var drawing = _childControl as Solrilor.Interfaces.Gdi.IControlDrawing;
            if (drawing != null && IsMono)
            {
                // The elements lay out in pixels only on a pixel page unit, as the page paints.
                e.Graphics.PageUnit = GraphicsUnit.Pixel;
                // Draws the element half a handle in from the frame's corner, which is where
                // MainRect places the element inside the frame, so the drawing lines up with the
                // real control.
                var bounds = new RectangleF(RectSize.PixelValueInt / 2, RectSize.PixelValueInt / 2, _childControl.Width, _childControl.Height);
                using (var back = new SolidBrush(_childControl.BackColor))
                {
                    e.Graphics.FillRectangle(back, bounds);
                }
                drawing.DrawOn(new Solrilor.Interfaces.Gdi.GdiDrawingContext(e.Graphics), bounds);
            }
        }

        /// <summary>
        /// With a design panel, a negative X or Y in the event args is replaced by zero. Without
        /// one, the values pass unchanged.
        /// </summary>
        void _position_ValidateLocation(object sender, LocationAndSizeArgs e)
        {
            if (DesignPanel != null)
            {
                UnitRectangle paperMarginLocationAndSize = DesignPanel.PaperControl.GetPaperMarginZeroBasedSize(true);
                if (e.XToValidate < 0f)
                {
                    e.XToValidate = 0f;
                }
                if (e.YToValidate < 0f)
                {
                    e.YToValidate = 0f;
                }
            }
        }

        /// <summary>
        /// With a design panel, a width or height at or below one grid step of the panel's own
        /// Snapping is raised to exactly that step. Without one, the values pass unchanged.
        /// </summary>
        void _position_ValidateSize(object sender, LocationAndSizeArgs e)
        {
            if (DesignPanel != null)
            {
                UnitRectangle paperMarginLocationAndSize = DesignPanel.PaperControl.GetPaperMarginZeroBasedSize(true);
                var gridSize = (DesignPanel.Snapping.GridWidth.Value);
                if (e.WidthToValidate <= gridSize)
                {
                    e.WidthToValidate = gridSize;
                }
                if (e.HeightToValidate <= gridSize)
                {
                    e.HeightToValidate = gridSize;
                }
            }
        }

        /// <summary>
        /// Fills the grip white, then draws the move image scaled to the grip rectangle.
        /// </summary>
        private void DrawMovingRectangle(Graphics g)
        {
            var rect = MovingRect;
            g.FillRectangle(Brushes.White, rect);
            var image = ResDocPlugin.Move_15x15;
            g.DrawImage(image, rect);
        }

        /// <summary>
        /// Close button: filled OrangeRed while hovered and white otherwise, framed in black, and
        /// crossed by two diagonal lines. The lines run corner to corner in a rectangle inset by 3
        /// device-independent pixels on every side.
        /// </summary>
        private void DrawClosingRectangle(Graphics g)
        {
            var rect = ClosingRect;
            RectangleF line = rect;
            line.Inflate(DIP.ToPixels(-3), DIP.ToPixels(-3));
            if (_isHoverClosing)
            {
                using (SolidBrush redBrush = new SolidBrush(Color.OrangeRed))
                {
                    g.FillRectangle(redBrush, rect);
                }
            }
            else
            {
                g.FillRectangle(Brushes.White, rect);
            }
            g.DrawRectangle(Pens.Black, rect);

            using (Pen pen = new Pen(Color.Black, DIP.ToPixels(2f)))
            {
                g.DrawLine(pen, line.Left, line.Top, line.Right, line.Bottom);
                g.DrawLine(pen, line.Right, line.Top, line.Left, line.Bottom);
            }
        }

        /// <summary>
        /// Captures the screen position of the mouse-down point and a copy of Position, and
        /// MouseMove measures every later pointer position against these. Position must be set, so
        /// an element has to be attached.
        /// </summary>
        private void SetInitialPoints(Point mouseLocation)
        {
            var component = ChildControl;

            _movingPoint = this.PointToScreen(mouseLocation);
            _movingPointScreenParent = component.Parent.PointToScreen(mouseLocation);
            _origRect = Position.Copy();
        }

        /// <summary>
        /// Element bounds in its parent's coordinates, grown by half a handle on every side. With a
        /// 6-pixel handle, an element at 100,50 of size 200×80 gives 97,47 of size 206×86. Without
        /// an element, or when the element has no parent, the frame's own bounds are returned.
        /// </summary>
        private Rectangle MainRect
        {
            get
            {
                var childControl = ChildControl;
                if (childControl == null || childControl.Parent == null || childControl == this)
                {
                    return new Rectangle(Location.X, Location.Y, Width, Height);
                }
                var p = childControl.Location;
                return new Rectangle(p.X - (RectSize.PixelValueInt / 2), p.Y - (RectSize.PixelValueInt / 2), childControl.Width + RectSize.PixelValueInt, childControl.Height + RectSize.PixelValueInt);
            }
        }

        /// <summary>
        /// Dashed outline in the frame's client coordinates, inset by half of inflateSize from each
        /// edge. With MainRect 206×86 and a 6-pixel inset it is 3,3 of size 200×80. Because
        /// inflateSize and RectSize are both 6 DIP here, the outline lies on the element's own
        /// edges.
        /// </summary>
        public Rectangle ResizableRect
        {
            get
            {
                var rect = MainRect;
                return new Rectangle(inflateSize.PixelValueInt / 2, inflateSize.PixelValueInt / 2, rect.Width - inflateSize.PixelValueInt, rect.Height - inflateSize.PixelValueInt);
            }
        }
        /// <summary>
        /// Same as ResizableRect but inset by the whole of inflateSize, so it lies inside the
        /// element's edges.
        /// </summary>
        public Rectangle InnerRect
        {
            get
            {
                var rect = MainRect;
                return new Rectangle(inflateSize.PixelValueInt, inflateSize.PixelValueInt, rect.Width - 2 * inflateSize.PixelValueInt, rect.Height - 2 * inflateSize.PixelValueInt);
            }
        }

        /// <summary>
        /// Handles are RectSize squares in frame client coordinates, at the corners and edge
        /// midpoints of MainRect's size. With MainRect 206×86 and a 6-pixel handle, CenterTop
        /// starts at x 206 / 2 - 3 = 100 and MiddleRight at 200,40.
        /// </summary>
        private Rectangle TopLeft
        {
            get
            {
                return new Rectangle(0, 0,
                    RectSize.PixelValueInt, RectSize.PixelValueInt);
            }
        }

        private Rectangle MiddleLeft
        {
            get
            {
                var main = MainRect;
                return new Rectangle(0, main.Height / 2 - (RectSize.PixelValueInt / 2),
                    RectSize.PixelValueInt, RectSize.PixelValueInt);
            }
        }

        private Rectangle CenterTop
        {
            get
            {
                return new Rectangle(MainRect.Width / 2 - (RectSize.PixelValueInt / 2), 0,
                    RectSize.PixelValueInt, RectSize.PixelValueInt);
            }
        }

        private Rectangle BottomLeft
        {
            get
            {
                var main = MainRect;
                return new Rectangle(0, MainRect.Height - RectSize.PixelValueInt,
                    RectSize.PixelValueInt, RectSize.PixelValueInt);
            }
        }

        private Rectangle TopRight
        {
            get
            {
                return new Rectangle(MainRect.Width - RectSize.PixelValueInt, 0,
                    RectSize.PixelValueInt, RectSize.PixelValueInt);
            }
        }

        private Rectangle MiddleRight
        {
            get
            {
                var main = MainRect;
                return new Rectangle(main.Width - RectSize.PixelValueInt, main.Height / 2 - (RectSize.PixelValueInt / 2),
                    RectSize.PixelValueInt, RectSize.PixelValueInt);
            }
        }
        private Rectangle CenterBottom
        {
            get
            {
                var main = MainRect;
                return new Rectangle(main.Width / 2 - (RectSize.PixelValueInt / 2), main.Height - RectSize.PixelValueInt,
                    RectSize.PixelValueInt, RectSize.PixelValueInt);
            }
        }
        /// <summary>
        /// BottomRight ends exactly at MainRect's width and height, which the one-pixel larger
        /// frame still contains.
        /// </summary>
        private Rectangle BottomRight
        {
            get
            {
                var main = MainRect;
                return new Rectangle(main.Width - RectSize.PixelValueInt, MainRect.Height - RectSize.PixelValueInt,
                    RectSize.PixelValueInt, RectSize.PixelValueInt);
            }
        }
        /// <summary>
        /// Move grip: a MovingSize square on the top edge, its left side halfway between TopLeft's
        /// right edge and CenterTop's left edge. With width 206 and a 6-pixel handle it starts at
        /// (6 + 100) / 2 = 53.
        /// </summary>
        private Rectangle MovingRect
        {
            get
            {
                var topLeft = TopLeft;
                var ct = CenterTop;
                return new Rectangle((topLeft.Right + ct.Left) / 2, topLeft.Y,
                    MovingSize.PixelValueInt, MovingSize.PixelValueInt);
            }
        }
        /// <summary>
        /// Close button: a MovingSize square on the top edge, starting halfway between CenterTop's
        /// right edge and TopRight's left edge. With width 206 and a 6-pixel handle it starts at
        /// (106 + 200) / 2 = 153.
        /// </summary>
        private Rectangle ClosingRect
        {
            get
            {
                var topRight = TopRight;
                return new Rectangle((CenterTop.Right + topRight.Left) / 2, topRight.Y,
                    MovingSize.PixelValueInt, MovingSize.PixelValueInt);
            }
        }
    }
}
