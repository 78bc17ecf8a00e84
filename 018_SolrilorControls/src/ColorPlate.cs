/*
 * Draws a grid of clickable colour swatches under a caption band, with a button below the grid,
 * and reports picks through events. InitializeColorBoxes computes a fixed layout: the caption
 * rectangle, one ColorBox per cell, and the button rectangle. Paint, mouse hit testing and
 * GetPreferredSize all read those rectangles. The Colors list supplies the colours, and its change
 * events recolour the existing boxes in place, so the layout changes only when
 * InitializeColorBoxes runs again. Mouse moves update hover state, clicks set SelectedColor or
 * raise MoreColorsClicked, and each state change repaints at once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using System.Diagnostics.CodeAnalysis;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Controls.Renderers;
using Solrilor.Utils.Extensions;
using Solrilor.Controls.Properties;
using Solrilor.Utils.GDI;

namespace Solrilor.Controls
{
    public class ColorPlate : Control
    {
        #region fields
        /// <summary>
        /// Stays empty until set. The setter compares by ARGB, so assigning a colour of equal value
        /// counts as no change.
        /// </summary>
        private Color _selectedColor = Color.Empty;
        private bool _isOverButton = false;

        /// <summary>
        /// Grid size from the last InitializeColorBoxes call. It is -1 only before the first call,
        /// which makes GetPreferredSize fall back to the base size.
        /// </summary>
        private int _rows = -1, _columns = -1;
        /// <summary>
        /// Swatch side length and the gaps around swatches, each converted from device-independent
        /// units when the control is constructed.
        /// </summary>
        private int _size = Solrilor.Utils.GDI.DIP.ToPixels(12);
        private int _marginBetween = Solrilor.Utils.GDI.DIP.ToPixels(5);
        private int _marginTop = Solrilor.Utils.GDI.DIP.ToPixels(2);
        private int _marginButton = Solrilor.Utils.GDI.DIP.ToPixels(8);

        private RectangleF _buttonBounds = RectangleF.Empty;
        private RectangleF _textBounds = RectangleF.Empty;

        /// <summary>
        /// Source of the box colours. Boxes take their colours by index in row-major order, so the
        /// box at (row, col) shows item row * columns + col.
        /// </summary>
        private ListWithEvents<Color> _colors = new ListWithEvents<Color>();
        /// <summary>
        /// Index into _colorBoxBounds of the box under the pointer, or -1 when the pointer is over
        /// no box.
        /// </summary>
        private int _overIndex = -1;
        private int _pressedIndex = -1;
        /// <summary>
        /// Box that gets the black selection frame. It is kept apart from _selectedColor so that
        /// when several boxes hold the same colour, the clicked box stays framed.
        /// </summary>
        private int _selectedColorIndex = -1;
        /// <summary>
        /// One entry per grid cell in row-major order. InitializeColorBoxes rebuilds it; list
        /// changes only recolour the entries and never add or remove any.
        /// </summary>
        private List<ColorBox> _colorBoxBounds = new List<ColorBox>();

        private Font _font = new Font("Tahoma", 8f, FontStyle.Bold);
        #endregion

        public ColorPlate()
        {
            // Each hover change calls Refresh for a full repaint, which is drawn off-screen first.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            // Hooked before the first layout so that later additions to Colors reach the boxes.
            // Colors is still empty at this point, so every box starts White.
            Colors.SuspendableListChanged += Colors_ListChanged;
            Paint += ColorPlate_Paint;
            MouseMove += ColorPlate_MouseMove;
            MouseClick += ColorPlate_MouseClick;
            MouseLeave += ColorPlate_MouseLeave;
            InitializeColorBoxes(6, 8);
        }

        /// <summary>
        /// Raised after each layout rebuild, including the one run inside the constructor, before
        /// any outside handler can be attached.
        /// </summary>
        public event EventHandler ColorBoxesInitialized;
        /// <summary>
        /// Rebuilds the whole layout for rows × columns cells: the caption first, the grid below
        /// it, then the button below the last row. Cells beyond Colors.Count get White. Rows and
        /// columns must both be positive, because the button is placed from the first and last box.
        /// </summary>
        private void InitializeColorBoxes(int rows, int columns)
        {
            _rows = rows; _columns = columns;
            _colorBoxBounds.Clear();
            using (Graphics g = this.CreateGraphics())
            {
                // The caption size decides where the grid starts. It is measured with the bold
                // _font, the same font Paint uses to draw it.
                var sizeText = g.MeasureString(ResControls.MainColors, _font);
                _textBounds = new RectangleF(_marginTop, _marginTop, sizeText.Width, sizeText.Height);
                for (int row = 0; row < rows; row++)
                {
                    for (int col = 0; col < columns; col++)
                    {
                        int index = row * columns + col;
                        var color = Color.White;
                        if (index < _colors.Count)
                        {
                            color = _colors[index];
                        }
                        // Each cell steps by _size plus _marginBetween. For example, with 12 px
                        // boxes and 5 px gaps, the box at row 1, column 3 starts 51 px right of
                        // the caption's left edge and 17 px plus 2 × _marginTop below the
                        // caption's bottom.
                        var bounds = new RectangleF(new PointF(_textBounds.Left + col * _size + col * _marginBetween,
                            _textBounds.Bottom + 2 * _marginTop + row * _size + row * _marginBetween),
                            new SizeF(_size, _size));
                        _colorBoxBounds.Add(new ColorBox(color, bounds));
                    }
                }
                var firstBox = _colorBoxBounds[0];
                var lastBox = _colorBoxBounds[_colorBoxBounds.Count - 1];
                // The button row is as tall as the larger of the "more colours" text (in the
                // control's Font) and the palette image.
                float heightText = g.MeasureString(ResControls.MoreColors, this.Font).Height;
                if (heightText < Solrilor.Controls.Properties.Resources.palette.Height)
                {
                    heightText = Solrilor.Controls.Properties.Resources.palette.Height;
                }
                // The button starts at the first box's left edge, _marginButton below the last
                // row. Its width is taken from the last box's right coordinate.
                _buttonBounds = new RectangleF(firstBox.Bounds.Left, lastBox.Bounds.Bottom + _marginButton, lastBox.Bounds.Right, heightText);
            }
            if (ColorBoxesInitialized != null)
            {
                ColorBoxesInitialized(this, EventArgs.Empty);
            }
        }

        #region properties
        public Color SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                // An equal ARGB value means no repaint and no SelectedColorChanged event.
                if (_selectedColor.CompareArgb(value))
                    return;
                _selectedColor = value;
                // The current index is kept while it still points at a box of this colour, as
                // after a click. Otherwise the first box with a matching ARGB is looked up; if
                // none matches, FindIndex gives -1 and no frame is drawn.
                if (_selectedColorIndex < 0 || _selectedColorIndex >= _colorBoxBounds.Count
                    || !_colorBoxBounds[_selectedColorIndex].Color.CompareArgb(value))
                    _selectedColorIndex = _colorBoxBounds.FindIndex(b => b.Color.CompareArgb(value));
                // Refresh paints synchronously, so the new frame is on screen before the event
                // handlers run.
                this.Refresh();
                RaiseSelectedColorChangedEvent();
            }
        }

        public ListWithEvents<Color> Colors
        {
            get { return _colors; }
        }

        /// <summary>
        /// This setter and the other two hover setters repaint only on an actual change, so mouse
        /// moves within one box cause no redraws.
        /// </summary>
        private int OverIndex
        {
            get { return _overIndex; }
            set
            {
                if (_overIndex == value)
                    return;
                _overIndex = value;
                this.Refresh();
            }
        }

        private int PressedIndex
        {
            get { return _pressedIndex; }
            set
            {
                if (_pressedIndex == value)
                    return;
                _pressedIndex = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// Public, but the mouse handlers also drive it. It decides whether the button gets its
        /// grey frame.
        /// </summary>
        public bool IsOverButton
        {
            get { return _isOverButton; }
            set
            {
                if (_isOverButton == value)
                    return;
                _isOverButton = value;
                this.Refresh();
            }
        }
        #endregion

        #region events, raising
        public event EventHandler SelectedColorChanged;

        public event EventHandler MoreColorsClicked;

        protected void RaiseSelectedColorChangedEvent()
        {
            if (SelectedColorChanged != null)
                SelectedColorChanged(this, EventArgs.Empty);
        }

        protected void RaiseMoreColorsClickedEvent()
        {
            if (MoreColorsClicked != null)
                MoreColorsClicked(this, EventArgs.Empty);
        }
        #endregion

        #region events handling
        /// <summary>
        /// Boxes are tested first. Over a box, the button hover is cleared; otherwise the button
        /// rectangle alone decides the button hover and no box is hot.
        /// </summary>
        private void ColorPlate_MouseMove(object sender, MouseEventArgs e)
        {
            int len = _colorBoxBounds.Count;
            for (int i = 0; i < len; i++)
            {
                var box = _colorBoxBounds[i];
                if (box.Bounds.Contains(e.Location))
                {
                    IsOverButton = false;
                    OverIndex = i;
                    return;
                }
            }
            IsOverButton = _buttonBounds.Contains(e.Location);
            OverIndex = -1;
        }

        private void ColorPlate_MouseClick(object sender, MouseEventArgs e)
        {
            // The index is set before SelectedColor so the setter keeps this exact box framed,
            // even when an earlier box holds the same colour. If the colour equals the current
            // one, the setter returns early and no event is raised.
            if (_overIndex >= 0)
            {
                _selectedColorIndex = _overIndex;
                SelectedColor = _colorBoxBounds[_overIndex].Color;
            }
            // MouseMove clears the button hover whenever it sets a box index, so a click on a box
            // does not also raise MoreColorsClicked.
            if (IsOverButton)
            {
                RaiseMoreColorsClickedEvent();
            }
        }

        private void ColorPlate_MouseLeave(object sender, EventArgs e)
        {
            // Clears every highlight so that nothing stays hot after the pointer leaves the
            // control.
            OverIndex = -1;
            PressedIndex = -1;
            IsOverButton = false;
        }

        private void ColorPlate_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            var r = (RectangleF)ClientRectangle;
            // Shrinks the rectangle by the pen width so the border's right and bottom lines fall
            // inside the client area.
            r = new RectangleF(r.X, r.Y, r.Width - Pens.LightGray.Width, r.Height - Pens.LightGray.Width);
            g.DrawRectangle(Pens.Gray, r);

            using (SolidBrush brushMainColors = new SolidBrush(Color.FromArgb(221, 231, 238)))
            {
                // The caption band runs from the caption's left edge to the button's right edge,
                // so it spans the grid width rather than just the text.
                g.FillRectangle(brushMainColors, new RectangleF(_textBounds.X, _textBounds.Y, _buttonBounds.Right, _textBounds.Height));
                g.RenderText(ResControls.MainColors, _font, Brushes.Navy, _textBounds, System.Drawing.ContentAlignment.MiddleLeft);
            }

            for (int i = 0; i < _colorBoxBounds.Count; i++)
            {
                var box = _colorBoxBounds[i];
                if (i == _overIndex)
                {
                    ControlRenderer.RenderColorBox(g, box.Color, box.Bounds, PushButtonState.Hot);
                }
                else
                {
                    ControlRenderer.RenderColorBox(g, box.Color, box.Bounds, PushButtonState.Normal);
                }

                // A value of -1 means no box matches the selected colour, and no frame is drawn.
                if (_selectedColorIndex >= 0)
                {
                    if (i == _selectedColorIndex)
                    {
                        var r1 = box.Bounds;
                        // The frame grows by one DIP on each side, so it sits in the gap around
                        // the swatch instead of covering it.
                        r1.Inflate(DIP.ToPixels(1), DIP.ToPixels(1));
                        g.DrawRectangle(Pens.Black, r1);
                    }
                }
            }

            // The separator sits halfway through the _marginButton gap between the last row and
            // the button.
            g.DrawLine(Pens.LightGray, _buttonBounds.X, _buttonBounds.Y - _marginButton / 2f, _buttonBounds.Right, _buttonBounds.Y - _marginButton / 2f);
            DrawPalette(g, _buttonBounds, IsOverButton);
        }
        #endregion

        /// <summary>
        /// Switches to a 6 × 10 grid of 60 boxes, then replaces Colors. The table holds seven rows
        /// of ten, so the last ten colours stay in Colors but get no box.
        /// </summary>
        public void FillOffice2007Colors()
        {
            InitializeColorBoxes(6, 10);
            var list = new List<Color>
            {
                C(255, 255, 255), C(0, 0, 0), C(246, 234, 210), C(26, 62, 114), C(82, 122, 174), C(186, 70, 66), C(150, 182, 86), C(128, 102, 160), C(75, 172, 198), C(245, 157, 86),
                C(210, 210, 210), C(114, 114, 114), C(182, 174, 166), C(194, 206, 218), C(210, 222, 243), C(238, 206, 206), C(226, 238, 210), C(223, 216, 231), C(210, 234, 240), C(252, 230, 212),
                C(186, 186, 186), C(106, 106, 106), C(154, 150, 142), C(134, 154, 182), C(166, 186, 214), C(218, 158, 158), C(202, 218, 170), C(191, 178, 207), C(165, 213, 226), C(247, 181, 128),
                C(154, 154, 154), C(78, 78, 78), C(114, 110, 106), C(78, 106, 150), C(122, 154, 194), C(202, 114, 110), C(174, 198, 126), C(159, 140, 183), C(120, 192, 212), C(247, 181, 128),
                C(130, 130, 130), C(54, 54, 54), C(78, 74, 70), C(18, 46, 82), C(58, 86, 126), C(134, 50, 46), C(106, 130, 62), C(96, 76, 120), C(56, 129, 148), C(183, 117, 64),
                C(114, 114, 114), C(30, 30, 30), C(54, 50, 50), C(10, 30, 54), C(38, 54, 78), C(86, 34, 30), C(66, 82, 38), C(64, 51, 80), C(37, 86, 99), C(122, 78, 43),
                C(178, 14, 18), C(234, 22, 30), C(254, 186, 10), C(255, 255, 0), C(150, 214, 66), C(26, 170, 66), C(2, 178, 238), C(0, 114, 188), C(47, 54, 153), C(111, 49, 152),
            };
            // The layout is rebuilt before the list changes, so the Clear and AddRange events
            // recolour the new boxes.
            this.Colors.Clear();
            this.Colors.AddRange(list);
        }

        /// <summary>
        /// Builds an opaque colour (alpha 255) from red, green and blue.
        /// </summary>
        private Color C(int red, int green, int blue)
        {
            return Color.FromArgb(red, green, blue);
        }

        #region private members
        /// <summary>
        /// Keeps the box colours in step with Colors; changes past the last box are ignored, and
        /// any other change, such as adding items, copies the box colours from Colors again.
        /// </summary>
        private void Colors_ListChanged(object sender, ListChangedEventArgs<Color> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.ChangedItem:
                    if (e.Index < _colorBoxBounds.Count)
                        _colorBoxBounds[e.Index].Color = e.Item;
                    break;
                // Maps item i to box e.Index + i. For example, three items replaced from index 46
                // in a 48-box grid update boxes 46 and 47 only.
                case ChangeType.ItemRangeReplacement:
                    for (int i = 0; i < e.Items.Length; i++)
                    {
                        if (e.Index + i < _colorBoxBounds.Count)
                            _colorBoxBounds[e.Index + i].Color = e.Items[i];
                    }
                    break;
                // Reset blanks each box to Color.Empty, not the White a fresh layout uses.
                case ChangeType.Reset:
                    foreach (var c in _colorBoxBounds)
                        c.Color = Color.Empty;
                    break;
                default:
                    for (int i = 0; i < _colorBoxBounds.Count; i++)
                        _colorBoxBounds[i].Color = i < _colors.Count ? _colors[i] : Color.Empty;
                    break;
            }
            // Repaints after every kind of change, even one that touched no box.
            Refresh();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching from the public Colors list stops later list changes from calling
                // Refresh on a disposed control.
                Colors.SuspendableListChanged -= Colors_ListChanged;
                Paint -= ColorPlate_Paint;
                MouseMove -= ColorPlate_MouseMove;
                MouseClick -= ColorPlate_MouseClick;
                MouseLeave -= ColorPlate_MouseLeave;
                _font.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Draws the palette image at the button's top-left and the caption to its right after a 2
        /// DIP gap. When isSelected is true (Paint passes the hover state), it also draws a grey
        /// frame around the whole button.
        /// </summary>
        private void DrawPalette(Graphics g, RectangleF bounds, bool isSelected)
        {
            var bmp = Solrilor.Controls.Properties.Resources.palette;
            g.DrawImage(bmp, new PointF(bounds.X, bounds.Y));
            var textBounds = new RectangleF(bounds.X + bmp.Width + Solrilor.Utils.GDI.DIP.ToPixels(2), bounds.Y,
                bounds.Width - bmp.Width - Solrilor.Utils.GDI.DIP.ToPixels(2), bounds.Height);
          
            g.RenderText(ResControls.MoreColors, _font, Brushes.Navy, textBounds, System.Drawing.ContentAlignment.MiddleLeft);
            if (isSelected)
            {
                g.DrawRectangle(Pens.Gray, bounds);
            }
        }
        #endregion

        /// <summary>
        /// Counts one more gap than boxes in each direction. For example, 8 columns of 12 px with 5
        /// px gaps give 8 × 12 + 9 × 5 = 141 px. The height adds the caption, the button,
        /// _marginButton and _marginTop to the grid. The width then grows to the caption or button
        /// width if either is larger, and proposedSize is ignored once a grid exists.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            if (_columns > 0)
            {
                var horSpace = (_columns - 1 + 2) * _marginBetween;
                var width = _columns * _size + horSpace;
                var vertSpace = (_rows - 1 + 2) * _marginBetween;
                var height = _rows * _size + vertSpace + (int)Math.Ceiling(_textBounds.Height) 
                    + (int)Math.Ceiling(_buttonBounds.Height) + _marginButton + _marginTop;
                if (width < _textBounds.Width)
                {
                    width = (int)Math.Ceiling(_textBounds.Width);
                }
                if (width < _buttonBounds.Width)
                {
                    width = (int)Math.Ceiling(_buttonBounds.Width);
                }
                return new Size(width, height);
            }
            return base.GetPreferredSize(proposedSize);
        }

        /// <summary>
        /// One grid cell. Its bounds are fixed at layout time, while its colour can change so list
        /// events can recolour it without a new layout.
        /// </summary>
        internal class ColorBox
        {
            private Color _color;
            private RectangleF _bounds;

            public ColorBox(Color color, RectangleF bounds)
            {
                _color = color;
                _bounds = bounds;
            }

            public Color Color
            {
                get { return _color; }
                set { _color = value; }
            }

            public RectangleF Bounds
            {
                get { return _bounds; }
            }
        }
    }
}
