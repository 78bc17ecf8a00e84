using System;
using Solrilor.Graph.Drawing.SimpleDrawing;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;

namespace Solrilor.Graph.Layout
{
    /// <summary>
    /// A set of two buttons and a scrollbar element, which provides a
    /// scrollable area. This instance may be a vertical or horizontal
    /// scrollbar.
    /// </summary>
    public class Scrollbar : DrawingElementContainer
    {
        /// <summary>
        /// Passed through to the slider, which measures the content size from it.
        /// </summary>
        private ILayout _layout;
        private ScrollableLayoutDrawing _container;
        private ScrollSlider _slider;
        private ScrollbarType _ScrollbarType = ScrollbarType.Horizontal;

        /// <summary>
        /// Get the slider of the scrollbar
        /// </summary>
        public ScrollSlider Slider
        {
            get { return _slider; }
        }

        /// <summary>
        /// Constructs a new instance of the "Scrollbar" class. Either a horizontal or 
        /// a vertical scrollbar is created using "type"
        /// </summary>
        /// <param name="type">Scrollbar type</param>
        public Scrollbar(ScrollbarType type, ScrollableLayoutDrawing container, ILayout layout)
        {
            ScrollbarType = type;
            _container = container;
            _layout = layout;
            // Fills the grid cell given by ScrollableLayoutDrawing; its thickness is set by that
            // grid's track size.
            this.DockStyle = DockStyle.Fill;

            // The arrow pair depends on orientation: left/right or top/bottom.
            ISimpleDrawing drawing1 = null;
            ISimpleDrawing drawing2 = null;

            if (type == ScrollbarType.Horizontal)
            {
                drawing1 = new ArrowDrawing(ArrowDrawing.ArrowType.Left);
                drawing2 = new ArrowDrawing(ArrowDrawing.ArrowType.Right);
            }
            else
            {
                drawing1 = new ArrowDrawing(ArrowDrawing.ArrowType.Top);
                drawing2 = new ArrowDrawing(ArrowDrawing.ArrowType.Bottom);
            }


            ButtonDrawing btLeft = new ButtonDrawing(drawing1);
            btLeft.Click += btLeft_Click;
            // ClickTimer repeats the step while the button is held, using the same handler as a
            // single click.
            btLeft.ClickTimer += btLeft_ClickTimer;


            ButtonDrawing btRight = new ButtonDrawing(drawing2);
            btRight.Click += btRight_Click;
            btRight.ClickTimer += btRight_ClickTimer;

            // The slider gets the container and the layout so it can size itself relative to the
            // visible area.
            _slider = new ScrollSlider(type, container, layout);
            _slider.DockStyle = DockStyle.Fill;


            // Configure size
            if (type == ScrollbarType.Horizontal)
            {
                // Overridden in practice by Fill docking and the parent's 6 mm track.
                this.Height = 5;

                GridLayoutDrawing grid = new GridLayoutDrawing(1, 3);

                grid.Columns[0].Type = SizeType.Absolute;
                // The arrow buttons are fixed at 6 mm, matching ButtonWidthHeight in
                // ScrollableLayoutDrawing. The percent column in between takes what remains.
                grid.Columns[0].Width = 6;

                grid.Columns[1].Type = SizeType.Percent;

                grid.Columns[2].Type = SizeType.Absolute;
                grid.Columns[2].Width = 6;

                grid.Rows[0].Type = SizeType.Absolute;
                grid.Rows[0].Height = 6;

                grid.Add(btLeft, 0, 0);
                grid.Add(_slider, 0, 1);
                grid.Add(btRight, 0, 2);

                this.Add(grid);
            }
            else if (type == ScrollbarType.Vertical)
            {
                this.Width = 5;

                // Three rows: top arrow, slider, bottom arrow.
                GridLayoutDrawing grid = new GridLayoutDrawing(3, 1);

                grid.Rows[0].Type = SizeType.Absolute;
                grid.Rows[0].Height = 6;

                grid.Rows[1].Type = SizeType.Percent;

                grid.Rows[2].Type = SizeType.Absolute;
                grid.Rows[2].Height = 6;

                grid.Columns[0].Type = SizeType.Absolute;
                grid.Columns[0].Width = 6;

                // btLeft holds the top arrow and btRight the bottom arrow here.
                grid.Add(btLeft, 0, 0);
                grid.Add(_slider, 1, 0);
                grid.Add(btRight, 2, 0);

                this.Add(grid);
            }
            else
                throw new ArgumentException("This type is not supported by the Scrollbar element");
        }

        #region Events

        private void btLeft_Click(object sender, EventArgs e)
        {
            // MoveSliderToLeft passes +StepWidth, which MoveSlider subtracts, so the interval
            // moves toward 0 (left or up).
            _slider.MoveSliderToLeft();
        }

        private void btLeft_ClickTimer(object sender, EventArgs e)
        {
            _slider.MoveSliderToLeft();
        }

        private void btRight_Click(object sender, EventArgs e)
        {
            // Moves the interval toward 100 (right or down).
            _slider.MoveSliderToRight();
        }

        private void btRight_ClickTimer(object sender, EventArgs e)
        {
            _slider.MoveSliderToRight();
        }

        #endregion

        /// <summary>
        /// Get/set (initialization only!) the scrollbar type. Must be done in the constructor, since
        /// vertical and horizontal scrollbars differ in the inner drawing elements and the computed
        /// layout.
        /// </summary>
        public ScrollbarType ScrollbarType
        {
            get { return _ScrollbarType; }
            set 
            {
                // Changing this after construction only redraws; the child grid built for the
                // first type stays.
                _ScrollbarType = value;
                NeedsRedraw();
            }
        }
    }
}
