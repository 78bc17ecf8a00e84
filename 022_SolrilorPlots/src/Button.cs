/*
 * Draws a clickable button on a plot, optionally with a narrower pick part to its right marked by
 * a small triangle, and raises ButtonClicked or PickButtonClicked. Hit testing in PointTest sets
 * which part is under the pointer. MouseDown records a left press on that part, and MouseUp raises
 * the part's event only if the pointer is still on that same part. The pointed and pressed flags
 * choose the fills and outlines in OnDraw, which draws nothing for printers. Pens and brushes
 * exist between AllocateDrawingResources and FreeDrawingResources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;
using System.Drawing.Drawing2D;
using Solrilor.Utils;


namespace Solrilor.Plots
{
	public class Button : AlignedBoxDrawingElement
	{
		public event EventHandler ButtonClicked;
		public event EventHandler PickButtonClicked;

		/// <summary>
		/// Width of every pen made in AllocateDrawingResources; the triangle from
		/// DrawFilledTriangle is also 0.25 wide, built from offsets of 0.125 about its centre.
		/// </summary>
		public const float TriangleSize = 0.25f;
		/// <summary>
		/// Sizes in the element's drawing units: the main part is 5 by 5 and the pick part 3 by 5,
		/// so a button with a pick part is 8 wide.
		/// </summary>
		public const float ButtonHeight = 5;
		public const float ButtonWidth = 5;
		public const float PickButtonWidth = 3;
		string toolTipText;
		/// <summary>
		/// _buttonPressed and _pickButtonPressed are set by a left MouseDown and cleared by
		/// MouseUp.
		/// </summary>
		bool _buttonPressed;
		bool _pickButtonPressed;
		bool _isEnabled;
		/// <summary>
		/// Shown as a graded fill only while the main part is neither pointed at nor pressed.
		/// </summary>
		bool downState;
		System.Drawing.Image image;
		/// <summary>
		/// Set only by PointTest, and cleared together by PointTest and MouseLeave; at most one of
		/// the two is true.
		/// </summary>
		bool _pointedButton;
		bool _pointedPickButton;
		Brush fillBrush;
		Pen pen;
		Brush fillBrushHighlighted;
		Pen penHighlighted;
		Pen blackPen;
		Pen lightGray;

		public Button()
		{
			PickButton = false;
			_buttonPressed = false;
			_pickButtonPressed = false;
			_isEnabled = true;
			image = null;
		}

		/// <summary>
		/// The button paints its own fills and outlines in OnDraw, so the base background and
		/// border are switched off.
		/// </summary>
		protected override void InitializeAttributes()
		{
			base.InitializeAttributes();
			fillBackground = false;
			showBorder = false;
			this.ZOrder = 100;
		}

		/// <summary>
		/// Setting it schedules a redraw; the Image and ToolTipText setters do not.
		/// </summary>
		public bool DownState       
		{
			get { return downState; }
			set
			{
				downState = value;
				NeedsRedraw();
			}
		}
		public Image Image
		{
			get { return image; }
			set { image = value; }
		}
		public string ToolTipText
		{
			get { return toolTipText; }
			set { toolTipText = value; }
		}

		/// <summary>
		/// Returns null when no ToolTipText has been set.
		/// </summary>
		public override string GetToolTipText()
		{
			return toolTipText;
		}

		/// <summary>
		/// The main part starts at the top-left of BorderBounds and is GetButtonSize() big, 5 by 5
		/// here.
		/// </summary>
		public RectangleF GetButtonBounds()
		{
			SizeF buttonSize = GetButtonSize();
			return new RectangleF(BorderBounds.X,
				BorderBounds.Y,
				buttonSize.Width,
				buttonSize.Height
				);
		}
		/// <summary>
		/// The pick part sits ButtonWidth to the right of the main part; without PickButton its
		/// size is SizeF.Empty, so Contains never matches it in PointTest.
		/// </summary>
		public RectangleF GetPickButtonBounds()
		{
			SizeF buttonSize = GetPickButtonSize();
			return new RectangleF(BorderBounds.X + ButtonWidth,
				BorderBounds.Y,
				buttonSize.Width,
				buttonSize.Height
				);
		}
    
		/// <summary>
		/// While enabled, the move is reported as handled wherever the pointer is, but a redraw is
		/// requested only inside BorderBounds; when disabled it returns false.
		/// </summary>
		public override bool MouseMove(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState, CartesianAxis axis)
		{
			if (_isEnabled)
			{

				if (BorderBounds.Contains(point.X, point.Y))
				{
					NeedsRedraw();
				}
				return true;

			}
			return false;
		}

		/// <summary>
		/// Clears both pointed flags so no part stays highlighted after the pointer leaves.
		/// </summary>
		public override void MouseLeave()
		{
			if (_isEnabled)
			{
				_pointedButton = false;
				_pointedPickButton = false;
				NeedsRedraw();
				base.MouseLeave();
			}
		}

		void RaiseButtonClickEvent()
		{
			if (ButtonClicked != null)
			{
				ButtonClicked(this, EventArgs.Empty);
			}
		}
		void RaisePickButtonClickEvent()
		{
			if (PickButtonClicked != null)
			{
				PickButtonClicked(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// A click needs press and release on the same part: pressing the main part, moving onto
		/// the pick part and releasing clears _buttonPressed without raising ButtonClicked, because
		/// PointTest has cleared _pointedButton.
		/// </summary>
		public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState)
		{
      if (_isEnabled)
      {
        if (_buttonPressed)
        {
          if (_pointedButton)
          {
            RaiseButtonClickEvent();
        }
        _buttonPressed = false;
        NeedsRedraw();
        }
        if (_pickButtonPressed)
        {
          if (_pointedPickButton)
          {
            RaisePickButtonClickEvent();
        }
        _pickButtonPressed = false;
        NeedsRedraw();
        }
        // Passes MouseState.Inactive so the base class ends any drag that MouseDown began.
        base.MouseUp(e, mousePosMm, true, MouseState.Inactive);
      }
		}

		public override bool MouseDown(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState)
		{
      if (_isEnabled)
      {
        // A left press is consumed here and never reaches the base drag handling; other buttons
        // fall through with MouseState.Clicked.
        if (e.Button == MouseButtons.Left)
        {
        // Which part is pressed depends on the pointed flags from the latest PointTest; a left
        // press on neither part only redraws.
        if (_pointedButton)
        {
          _buttonPressed = true;
        }
        else if (_pointedPickButton)
        {
          _pickButtonPressed = true;
        }
        NeedsRedraw();
        return true; }
        return base.MouseDown(e, point, true, MouseState.Clicked);
      }
      return false;
		}

		/// <summary>
		/// Every pen is TriangleSize wide; FreeDrawingResources disposes each of these objects.
		/// </summary>
		protected override void AllocateDrawingResources()
		{
			fillBrush = new System.Drawing.SolidBrush(Color.FromArgb(255, 131, 144, 179));
			pen = new Pen(Color.FromArgb(255, 10, 36, 106), TriangleSize);
			fillBrushHighlighted = new System.Drawing.SolidBrush(Color.FromArgb(255, 184, 191, 211));
			penHighlighted = new Pen(Color.FromArgb(255, 10, 36, 106), TriangleSize);
			blackPen = new Pen(Color.Black, TriangleSize);
			lightGray = new Pen(Color.Gray, TriangleSize);
		}

		protected override void FreeDrawingResources()
		{
			fillBrush.Dispose();
			pen.Dispose();
			fillBrushHighlighted.Dispose();
			penHighlighted.Dispose();
			blackPen.Dispose();
			lightGray.Dispose();
		}

    protected override void OnDraw(DrawingContext c)
    {
        // Nothing, including the image, appears in printed output.
        if (c.IsPrinter)
        {
            return;
        }

        RectangleF buttonBounds = GetButtonBounds();
        RectangleF pickButtonBound = GetPickButtonBounds();

        if (_isEnabled)
        {
            // Pressed-and-pointed gets the darker fill and pointed alone the lighter one;
            // downState is drawn only when neither holds.
            if (_pointedButton && _buttonPressed)
            {
                c.graphics.FillRectangle(fillBrush, buttonBounds);
                c.graphics.DrawRectangle(pen, buttonBounds.Left, buttonBounds.Top, buttonBounds.Width, buttonBounds.Height);
            }
            else if (_pointedButton)
            {
                c.graphics.FillRectangle(fillBrushHighlighted, buttonBounds);
                c.graphics.DrawRectangle(penHighlighted, buttonBounds.Left, buttonBounds.Top, buttonBounds.Width, buttonBounds.Height);
            }
            else if (downState)
            {
                // Ten strips of equal height, 0.5 each for a height of 5; the alpha 255 - 20 * (10
                // - i) rises from 55 for the strip at buttonBounds.Y to 235 for the tenth.
                float h = buttonBounds.Height / 10.0F;
                for (int i = 0; i < 10; i++)
                {
                    using (Brush b = new SolidBrush(Color.FromArgb(255 - 20 * (10 - i), 250, 100, 5)))
                    {
                        c.graphics.FillRectangle(b, buttonBounds.X, buttonBounds.Y + h * (i), buttonBounds.Width, h);
                    }
                }
                c.graphics.DrawRectangle(blackPen, buttonBounds.Left, buttonBounds.Top, buttonBounds.Width, buttonBounds.Height);
            }

            // The pick part uses the same pressed and highlighted fills, and a press shows only
            // while the pointer is still over it.
            if (_pointedPickButton)
            {
                if (_pickButtonPressed)
                {
                    c.graphics.FillRectangle(fillBrush, pickButtonBound);
                    c.graphics.DrawRectangle(pen, pickButtonBound.Left, pickButtonBound.Top, pickButtonBound.Width, pickButtonBound.Height);
                }
                else if (_pointedPickButton)
                {
                    c.graphics.FillRectangle(fillBrushHighlighted, pickButtonBound);
                    c.graphics.DrawRectangle(penHighlighted, pickButtonBound.Left, pickButtonBound.Top, pickButtonBound.Width, pickButtonBound.Height);
                }
            }

            // The triangle and the gray outlines around both parts come after the fills, so the
            // fills cannot cover them.
            if (PickButton)
            {
                DrawFilledTriangle(c, pickButtonBound, true);
                DrawingHelper.DrawRectangle(c.graphics, lightGray, buttonBounds);
                DrawingHelper.DrawRectangle(c.graphics, lightGray, pickButtonBound);
            }

            DrawButtonImage(c, buttonBounds);
        }
        else
        {
            // NOTE: Disabled button is only possible as PickButton or Button
            if (PickButton)
            {
                DrawFilledTriangle(c, pickButtonBound, false);
            }

            DrawButtonImage(c, buttonBounds);
        }
    }

		/// <summary>
		/// Builds a 0.25-wide triangle centred in the pick part, drawn black when enabled and light
		/// gray otherwise.
		/// </summary>
		void DrawFilledTriangle(DrawingContext c, RectangleF pickButtonBounds, bool isEnabled)
		{
			PointF center = DrawingHelper.GetCenterPoint(pickButtonBounds);

			PointF[] points =  
			{
				new PointF(center.X - 0.125f, center.Y - 0.125f),
				new PointF(center.X + 0.125f, center.Y - 0.125f),
				new PointF(center.X, center.Y + 0.125f)
			};

			c.graphics.DrawPolygon(isEnabled ? Pens.Black : Pens.LightGray, points);
			c.graphics.FillPolygon(isEnabled ? Brushes.Black : Brushes.LightGray, points);
		}
		/// <summary>
		/// With an image, the bounds are turned into device pixels and the page unit is switched to
		/// Pixel for the draw, then restored so later drawing keeps the old units.
		/// </summary>
		void DrawButtonImage(DrawingContext c, RectangleF bounds)
		{
			if (image != null)
			{

				// convert from page units to pixels
				PointF[] pts = new PointF[1] { bounds.Location };
				PointF[] pts2 = new PointF[1] { new PointF(bounds.Width, bounds.Height) };
				GraphicsHelper.TransformPoints(c.graphics, CoordinateSpace.Device, CoordinateSpace.Page, pts);
				GraphicsHelper.TransformPoints(c.graphics, CoordinateSpace.Device, CoordinateSpace.Page, pts2);

				GraphicsUnit oldGraphicsUnit = c.graphics.PageUnit;
				c.graphics.PageUnit = GraphicsUnit.Pixel;

				int x = (int)Math.Round(pts[0].X);
				int y = (int)Math.Round(pts[0].Y);
        
		
				// The transparency is applied to this copy, so the bitmap held by Image is not
				// changed; both the top-left pixel's colour and white become transparent.
				using (Bitmap img = new Bitmap(image))
				{
					img.MakeTransparent(img.GetPixel(0, 0));
					img.MakeTransparent(Color.White);
					Rectangle rect = new Rectangle(x, y, (int)pts2[0].X, (int)pts2[0].Y);
					// Shrinks the image rectangle by 2 pixels on every side, which is 4 in each
					// dimension.
					rect.Inflate(-2, -2);
					c.graphics.DrawImage(img, rect);

				}
				c.graphics.PageUnit = oldGraphicsUnit;
			}
			else
			{
				// Without an image, an ellipse inset by 1 unit on each side is drawn in the main
				// part.
				RectangleF ellipseBound = bounds;
				ellipseBound.Inflate(-1.0f, -1.0f);
				c.graphics.DrawEllipse(blackPen, ellipseBound);
			}

		}

		/// <summary>
		/// When false, the mouse handlers do nothing or return false, and OnDraw shows only a light
		/// gray triangle and the image or ellipse.
		/// </summary>
		public bool Enabled
		{
			get { return _isEnabled; }
			set
			{
				_isEnabled = value;
				NeedsRedraw();

			}
		}

		public bool PickButton
		{
			get;
			set;
		}

		protected virtual SizeF GetButtonSize()
		{
			return new SizeF(ButtonWidth, ButtonHeight);
		}

		protected virtual SizeF GetPickButtonSize()
		{
			if (PickButton)
			{
				return new SizeF(PickButtonWidth, ButtonHeight);
			}
			return SizeF.Empty;
		}

		/// <summary>
		/// Reports 8 by 5 with a pick part and 5 by 5 without, matching the two part rectangles.
		/// </summary>
		protected override SizeF GetContentSize(DrawingContext c)
		{
			if (PickButton)
			{
				return new SizeF(ButtonWidth + PickButtonWidth, ButtonHeight);
			}

			return new SizeF(ButtonWidth, ButtonHeight);
		}

		/// <summary>
		/// Both pointed flags are reset before testing, so they reflect only the latest point; the
		/// main part is tested first. Because this is an iterator, the flags change only when the
		/// caller enumerates the result.
		/// </summary>
		public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
		{
			float x = ctx.X;
			float y = ctx.Y;

			RectangleF bounds = GetButtonBounds();
			RectangleF pickButtonBound = GetPickButtonBounds();

			_pointedButton = false;
			_pointedPickButton = false;
			if (bounds.Contains(x, y))
			{
				_pointedButton = true;
				// NOTE : pickbutton ska inte finnas med
				yield return new PointTestResult(this, 0, 2);
			}
			else if (pickButtonBound.Contains(x, y))
			{
				_pointedPickButton = true;
				yield return new PointTestResult(this, 0, 2);
			}
		}
		public override Cursor GetCursor()
		{
			return Cursors.Default;
		}
	}
}
