/*
 * Table node that draws a push button in a single named column and runs an optional action when it
 * is clicked. Both constructors create that column, and ButtonBounds centers a ButtonWidth by
 * ButtonHeight rectangle inside its cell. The mouse handlers keep hover and pressed flags that
 * PaintCell passes to RenderButton to pick the button state. While the owning control is read-only
 * the handlers only forward to base, except mouse leave, which always clears the hover flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Solrilor.Utils;
using Solrilor.Utils.GDI;

namespace Solrilor.Controls.Table.Nodes;
public class ButtonNode : Node
{
    /// <summary>
    /// Hover and pressed flags decide the state drawn by RenderButton; each change is followed by
    /// Refresh to repaint.
    /// </summary>
    private bool _isMouseOverButton = false;
    private bool _isMouseDownButton = false;
    private const string ButtonColumnName = "button";

    /// <summary>
    /// Default button size, converted with ToPixels when the node is created.
    /// </summary>
    private int _buttonWidth = 80.ToPixels();
    private int _buttonHeight = 22.ToPixels();

    public ButtonNode() : base()
    {
        AssociatedColumns = new AssociatedColumns();
        AssociatedColumns.Columns.Add(new Column() { Name = ButtonColumnName, Width = 100 });
    }

    public ButtonNode(float nodeHeight) : base(nodeHeight)
    {
        AssociatedColumns = new AssociatedColumns();
        AssociatedColumns.Columns.Add(new Column() { Name = ButtonColumnName, Width = 100 });
    }
    public int ButtonWidth
    {
        get { return _buttonWidth; }
        // Writes the new width to the button column, then reads the column's width back so the
        // field follows the column if the two differ, and repaints.
        set
        {
            if (_buttonWidth == value)
                return;
            _buttonWidth = value;
            int index = AssociatedColumns!.Columns.FindIndex(item => item.Name.Equals(ButtonColumnName));
            AssociatedColumns.Columns[index].Width = _buttonWidth;
            if (_buttonWidth != AssociatedColumns.Columns[index].Width)
                _buttonWidth = AssociatedColumns.Columns[index].Width;
            Refresh();
        }
    }
    public int ButtonHeight
    {
        get { return _buttonHeight; }
        set
        {
            if (_buttonHeight == value)
                return;
            _buttonHeight = value;
            Refresh();
        }
    }
    public RectangleF ButtonBounds
    {
        get
        {
            // Empty when no column carries the button name; otherwise the rectangle is centered in
            // the cell bounds at that column's index.
            int index = AssociatedColumns!.Columns.FindIndex(item => item.Name.Equals(ButtonColumnName));
            if (index < 0)
                return RectangleF.Empty;
            RectangleF bounds = new RectangleF(0, 0, ButtonWidth, ButtonHeight);
            return DrawingHelper.AlignBounds(CellBounds[index], bounds, System.Drawing.ContentAlignment.MiddleCenter);
        }
    }
    public Action? ClickAction { get; set; }
    #region Eventos Handlers Mouse
    public override void OnMouseDown(MouseEventArgs e)
    {
        // Only the left button, and only while the control is editable, shows the pressed look.
        if (Control!.ReadOnly == false && e.Button == MouseButtons.Left)
        {
            _isMouseDownButton = true;
            Refresh();
        }
        base.OnMouseDown(e);
    }
    public override void OnMouseUp(MouseEventArgs e)
    {
        if (Control!.ReadOnly == false && e.Button == MouseButtons.Left)
        {
            _isMouseDownButton = false;
            Refresh();
            // The pressed flag is cleared and a repaint requested before ClickAction runs; with no
            // action set the click only repaints.
            if (ClickAction != null)
                ClickAction();
        }
        base.OnMouseUp(e);
    }
    public override void OnMouseMove(MouseEventArgs e)
    {
        if (Control!.ReadOnly == false)
        {
            bool oldOver = _isMouseOverButton;
            _isMouseOverButton = ButtonBounds.Contains(e.Location);
            // Repaints only when the pointer crosses the button edge, not on every move.
            if (oldOver != _isMouseOverButton)
            {
                Refresh();
            }
        }
        base.OnMouseMove(e);
    }
    public override void OnMouseLeave(MouseEventArgs e)
    {
        _isMouseOverButton = false;
        Refresh();
        base.OnMouseLeave(e);
    }
    #endregion
    public override TableSelectionMode? GetSelectionMode()
    {
        return TableSelectionMode.None;
    }
    public override SizeF MeasureCellSize(TableGraphicContext ctx, RectangleF cellBound, Column column, int index, object? value)
    {
        if (column.Name.Equals(ButtonColumnName))
        {
            // The row grows to fit the button plus a 5-pixel margin, both via ToPixels; other
            // columns use base sizing.
            return new SizeF(cellBound.Width, ButtonHeight + 5.ToPixels());
        }
        return base.MeasureCellSize(ctx, cellBound, column, index, value);
    }
    public override bool PaintCell(TableGraphicContext ctx, RectangleF cellBounds, Column column, int index, object? value)
    {
        Graphics g = ctx.Graphics;
        if (column.Name.Equals(ButtonColumnName))
        {
            // Draws at ButtonBounds rather than the passed cellBounds, and then still lets base
            // paint the cell.
            RenderButton(g, Text, null, Control!, ButtonBounds, _isMouseDownButton, _isMouseOverButton, Control!.ReadOnly);
        }
        return base.PaintCell(ctx, cellBounds, column, index, value);
    }
    public static void RenderButton(Graphics g, string text, Image? image, TableControl table, RectangleF cellBounds, bool isMouseDown, bool isMouseOver, bool disabled)
    {
        // Text is centered both ways in the button rectangle.
        StringFormat sf = new StringFormat();
        sf.Alignment = StringAlignment.Center;
        sf.LineAlignment = StringAlignment.Center;
        Rectangle imageBounds = new Rectangle((int)cellBounds.X, (int)cellBounds.Y, (int)cellBounds.Width, (int)cellBounds.Height);
        using (Font fontButton = new Font("Courier New", 8))
        {
            // State precedence is disabled, then pressed, then hover, then normal. ButtonRenderer
            // draws only the frame with empty text; the label is drawn separately in the table
            // font, gray (160,160,160) when disabled and black otherwise.
            if (disabled)
            {
                using (SolidBrush disabledBrush = new SolidBrush(Color.FromArgb(160, 160, 160)))
                {
                    ButtonRenderer.DrawButton(g, imageBounds, "", fontButton, false, PushButtonState.Disabled);
                    g.DrawString(text, table.Font, disabledBrush, cellBounds, sf);
                }
            }
            else if (isMouseDown)
            {
                ButtonRenderer.DrawButton(g, imageBounds, "", fontButton, false, PushButtonState.Pressed);
                g.DrawString(text, table.Font, Brushes.Black, cellBounds, sf);
            }
            else if (isMouseOver)
            {
                ButtonRenderer.DrawButton(g, imageBounds, "", fontButton, false, PushButtonState.Hot);
                g.DrawString(text, table.Font, Brushes.Black, cellBounds, sf);
            }
            else
            {
                ButtonRenderer.DrawButton(g, imageBounds, "", fontButton, false, PushButtonState.Normal);
                g.DrawString(text, table.Font, Brushes.Black, cellBounds, sf);
            }
            if (image != null)
            {
                // An image sits left-aligned with a 3-pixel inset after ToPixelsF, drawn unscaled
                // over the button; ButtonNode itself passes null.
                RectangleF imageBoundsF = DrawingHelper.AlignBounds(cellBounds, new Rectangle(0, 0, image.Width, image.Height), ((float)3).ToPixelsF(), System.Drawing.ContentAlignment.MiddleLeft);
                DrawingHelper.DrawImageUnscaled(g, image, imageBoundsF);
            }
        }
    }
}
