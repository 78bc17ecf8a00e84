/*
 * A WinForms user control that draws a text label followed by a colored line on a filled swatch.
 * It has two modes, chosen by the constructor. Bound to an InputColorItem, it labels itself from
 * the item's indices, opens a ColorDialog on click, and accepts a dropped ColorPickControl,
 * copying that control's LineColor into the item. Built from a color number, it starts a drag of
 * itself when pressed over the swatch. OnPaint recomputes the swatch rectangle that every mouse
 * and drag hit test reads, so no hit registers until the first paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Utils;
using Solrilor.Utils.GDI;
using Solrilor;

namespace Solrilor.TransPC.ColorSystem.UserInterface
{
    public class ColorPickControl : UserControl
    {
        /// <summary>
        /// Layout values, all converted with PixelValueInt or DIP.ToPixels at the point of use.
        /// </summary>
        private DIP _width = 140;
        private DIP _height = 25;
        private DIP _lineOffset = 20;
        private DIP _lineBackgroundOffset = 15;
        private DIP _lineLength = 30;
        private DIP _textLength = 20;
        /// <summary>
        /// True while the cursor is over the swatch; it drives the yellow hover border and gates
        /// clicks and drag starts.
        /// </summary>
        private bool _mouseInColorArea;
        private int _colorNumber;
        private bool _enabled;
        private InputColorItem _item;
        private Font _inputFont = new Font("Arial", 10, FontStyle.Regular);
        private Pen _linePen;
        private RectangleF _lineBackgroundRect;
        private RectangleF _lineBackgroundMouseMoveRect;
        private Color _displayColor;
        private SolidBrush _brush;
        private Color _lineColor;
        private ToolTip _tooltip = new ToolTip();

        /// <summary>
        /// Item-bound mode: the label comes from the item, and the swatch accepts drops and opens a
        /// color dialog on click.
        /// </summary>
        public ColorPickControl(InputColorItem item, int textLength, Color displayColor)
        {
            _textLength = textLength;
            this.Size = new Size(_width.PixelValueInt, _height.PixelValueInt);
            _item = item;
            if(item != null)
            {
                _linePen = new Pen(item.InputColor);
            }
            _tooltip.SetToolTip(this, "R:" + _item.InputColor.R.ToString() + " G: " + _item.InputColor.G.ToString() + " B: " + _item.InputColor.B.ToString());
            _tooltip.AutomaticDelay = 0;
            // Size was already set from the 140 width above, so this later value only changes the
            // text rectangle width used in OnPaint.
            _width = 80;
            _displayColor = displayColor;
            _brush = new SolidBrush(displayColor);
            this.AllowDrop = true;
            this.MouseMove += new MouseEventHandler(ColorPickControl_MouseMove);
            this.MouseLeave += new EventHandler(ColorPickControl_MouseLeave);
            this.MouseClick += new MouseEventHandler(ColorPickControl_MouseClick);
            this.DragOver += new DragEventHandler(ColorPickControl_DragOver);
            this.DragDrop += new DragEventHandler(ColorPickControl_DragDrop);

            // Goes through the Enabled setter below, so it also forces an immediate repaint.
            Enabled = true;
        }

        /// <summary>
        /// Numbered mode: the control shows colorNumber and acts as a drag source whose LineColor
        /// is the color handed to drop targets.
        /// </summary>
        public ColorPickControl(int colorNumber, Color lineColor, Color displayColor, int textLength, int width, int height)
        {
            _textLength = textLength;
            _colorNumber = colorNumber;
            _lineColor = lineColor;
            _linePen = new Pen(lineColor);
            _width = width;
            _height = height;
            this.Size = new Size(_width.PixelValueInt, _height.PixelValueInt);
            _displayColor = displayColor;
            _brush = new SolidBrush(displayColor);
            _tooltip.SetToolTip(this, "R:" + lineColor.R.ToString() + " G: " + lineColor.G.ToString() + " B: " + lineColor.B.ToString());
            _tooltip.AutomaticDelay = 0;
            this.MouseMove += new MouseEventHandler(ColorPickControl_MouseMove);
            this.MouseLeave += new EventHandler(ColorPickControl_MouseLeave);
            this.MouseDown += new MouseEventHandler(ColorPickControl_MouseDown);
            Enabled = true;
        }

        public InputColorItem ColorItem
        {
            get { return _item; }
            set { _item = value; }
        }

        public Color LineColor
        {
            get { return _lineColor; }
        }

        /// <summary>
        /// Stores the flag and repaints at once; when false, OnPaint draws gray text and a gray
        /// swatch, and grays the line.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set 
            { 
                _enabled = value;
                this.Refresh();
            }
        }

        #region Event Handler

        /// <summary>
        /// Passes this control itself as the drag data; the target's DragDrop handler reads
        /// LineColor from it.
        /// </summary>
        private void ColorPickControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (_mouseInColorArea)
            {
                this.DoDragDrop(this, DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// Copy is allowed only over the swatch and only for ColorPickControl data; otherwise the
        /// effect is left unchanged.
        /// </summary>
        private void ColorPickControl_DragOver(object sender, DragEventArgs e)
        {
            if(IsMouseInColorArea() && e.Data.GetDataPresent(typeof(ColorPickControl)))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// The hit test uses the global cursor position because DragEventArgs coordinates are not
        /// used here.
        /// </summary>
        private void ColorPickControl_DragDrop(object sender, DragEventArgs e)
        {
            if (IsMouseInColorArea() && e.Data.GetDataPresent(typeof(ColorPickControl)))
            {
                e.Effect = DragDropEffects.None;
                ColorPickControl tempControl = (ColorPickControl)e.Data.GetData(typeof(ColorPickControl));
                // The dragged control's LineColor becomes this item's input color; Refresh then
                // redraws with the new color.
                _item.SetInputColor(tempControl.LineColor, true);
                this.Refresh();
            }
        }

        /// <summary>
        /// Clicks outside the swatch do nothing; the dialog opens seeded with the item's current
        /// color, also placed in the custom-color slot.
        /// </summary>
        private void ColorPickControl_MouseClick(object sender, MouseEventArgs e)
        {
            if (_mouseInColorArea)
            {
                using (ColorDialog dialog = new ColorDialog())
                {
                    if(_item != null)
                    {
                        dialog.CustomColors = new int[] { GraphicsHelper.ColorRGBToInt(_item.InputColor) };
                        dialog.Color = _item.InputColor;
                    }

                    DialogResult result = dialog.ShowDialog();
                   
                    // A cancelled dialog, or a control with no item, leaves the color unchanged.
                    if(result == DialogResult.OK && _item != null)
                    {
                        _item.SetInputColor(dialog.Color, true);
                        this.Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Clears the hover state when the cursor leaves the control and repaints only if it was
        /// set.
        /// </summary>
        private void ColorPickControl_MouseLeave(object sender, EventArgs e)
        {
            if (_mouseInColorArea)
            {
                _mouseInColorArea = false;
                this.Refresh();
            }
        }

        /// <summary>
        /// Repaints only when the cursor crosses the swatch edge, not on every move.
        /// </summary>
        private void ColorPickControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (_lineBackgroundRect.Contains(new Point(e.X, e.Y)))
            {
                if(!_mouseInColorArea)
                {
                    if (_item != null)
                    {
                        // The tooltip is rebuilt on entry so it shows the item's current RGB,
                        // which may have changed since construction.
                        _tooltip.SetToolTip(this, "R:" + _item.InputColor.R.ToString() + " G: " + _item.InputColor.G.ToString() + " B: " + _item.InputColor.B.ToString());
                    }
                    _mouseInColorArea = true;
                    this.Refresh();
                }
            }
            else
            {
                if(_mouseInColorArea)
                {
                    _mouseInColorArea = false;
                    this.Refresh();
                }
            }
        }

        /// <summary>
        /// Unhooks every handler from both constructors and disposes the font, pen and brush this
        /// control created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.AllowDrop = false;
                this.MouseMove -= new MouseEventHandler(ColorPickControl_MouseMove);
                this.MouseLeave -= new EventHandler(ColorPickControl_MouseLeave);
                this.MouseClick -= new MouseEventHandler(ColorPickControl_MouseClick);
                this.DragOver -= new DragEventHandler(ColorPickControl_DragOver);
                this.DragDrop -= new DragEventHandler(ColorPickControl_DragDrop);
                this.MouseDown -= new MouseEventHandler(ColorPickControl_MouseDown);

                _item = null;
                _inputFont.Dispose();
                _linePen.Dispose();
                _brush.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Mouse

        /// <summary>
        /// Converts the screen cursor position to client coordinates and tests it against the
        /// rectangle computed in the last paint.
        /// </summary>
        private bool IsMouseInColorArea()
        {
            Point test = this.PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));

            if (_lineBackgroundRect.Contains(test))
            {
                return true;
            }

            return false;
        }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            String displayString = "";

            if (_item != null)
            {
                // The parts are joined with no separator; DeviceIndex 1, BoardAddress 2 and
                // InputIndex 0 give "121", because the input is shown 1-based.
                displayString = _item.DeviceIndex.ToString() + _item.BoardAddress.ToString() + (_item.InputIndex + 1).ToString();
                SizeF size = g.MeasureString(displayString, _inputFont);
                // The text is pushed down by a quarter of its measured height to sit roughly
                // centered against the line.
                RectangleF rectF1 = new RectangleF(0, (float)size.Height / 4.0F, _width.PixelValueInt, _height.PixelValueInt);

                if (_enabled == true)
                {
                    g.DrawString(displayString, _inputFont, Brushes.Black, rectF1);
                }
                else
                {
                    g.DrawString(displayString, _inputFont, Brushes.LightGray, rectF1);
                }
            }
            else
            {
                // In numbered mode the label is just the color number.
                displayString = _colorNumber.ToString() ?? "";
                SizeF size = g.MeasureString(displayString, _inputFont);
                RectangleF rectF1 = new RectangleF(0, (float)size.Height / 4.0F, _width.PixelValueInt, _height.PixelValueInt);

                if (_enabled == true)
                {
                    g.DrawString(displayString, _inputFont, Brushes.Black, rectF1);
                }
                else
                {
                    g.DrawString(displayString, _inputFont, Brushes.LightGray, rectF1);
                }
            }

            if (_item != null)
            {
                // When the engine returns a value for this input, the line is drawn in the item's
                // InputColor rather than in the constructor's line color.
                var linecolor = ColorPickerEngine.Instance.GetColorFromInput(_item.DeviceIndex, _item.BoardAddress, _item.InputIndex);
                if (linecolor != null)
                {
                    _lineColor = _item.InputColor;
                }
            }
            
            if (_enabled)
            {
                _linePen.Color = _lineColor;
            }
            else
            {
                // A disabled line is drawn as the average of its channels; RGB (200, 100, 0) gives
                // gray (100, 100, 100).
                int intensity = (_lineColor.R + _lineColor.G + _lineColor.B) / 3;
                _linePen.Color = Color.FromArgb(intensity, intensity, intensity);
            }
            // Pen caps and width are reset on each paint, whichever constructor created the pen.
            _linePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
            _linePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
            _linePen.Width = DIP.ToPixels(4f);

            // This rectangle is the hit area for all mouse and drag handlers. With textLength 20,
            // before pixel conversion, it spans 35 to 75 horizontally.
            _lineBackgroundRect.X = _textLength.PixelValueInt + _lineBackgroundOffset.PixelValueInt;
            _lineBackgroundRect.Y = 0;
            _lineBackgroundRect.Width = _lineLength.PixelValueInt + DIP.ToPixels(10);
            _lineBackgroundRect.Height = _height.PixelValueInt - DIP.ToPixels(2);

            if (_enabled)
            {
                g.FillRectangle(_brush, _lineBackgroundRect);
            }
            else
            {
                using (var lightGrayBrush = new SolidBrush(Color.LightGray))
                {
                    g.FillRectangle(lightGrayBrush, _lineBackgroundRect);
                }
            }

            // With textLength 20 the line runs from 40 to 70 before conversion, leaving a 5-unit
            // margin inside the swatch on each side.
            g.DrawLine(_linePen, _textLength.PixelValueInt + _lineOffset.PixelValueInt, DIP.ToPixels(10),
                                 _textLength.PixelValueInt + _lineOffset.PixelValueInt + _lineLength.PixelValueInt, DIP.ToPixels(10));

            // The hover border uses the same bounds as the swatch, so the highlighted area matches
            // the hit-test area.
            if(_mouseInColorArea)
            {
                _lineBackgroundMouseMoveRect.X = _textLength.PixelValueInt + _lineBackgroundOffset.PixelValueInt;
                _lineBackgroundMouseMoveRect.Y = 0;
                _lineBackgroundMouseMoveRect.Width = _lineLength.PixelValueInt + DIP.ToPixels(10);
                _lineBackgroundMouseMoveRect.Height = _height.PixelValueInt - DIP.ToPixels(2);

                using (Pen myPen = new Pen(Brushes.Yellow, DIP.ToPixels(2f)))
                {
                    g.DrawRectangle(myPen, _lineBackgroundMouseMoveRect.X , _lineBackgroundMouseMoveRect.Y, 
                                           _lineBackgroundMouseMoveRect.Width, _lineBackgroundMouseMoveRect.Height);
                }
            }
        }
    }
}
