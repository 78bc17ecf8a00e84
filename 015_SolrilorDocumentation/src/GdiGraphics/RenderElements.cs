using System;
using System.Drawing;
using Solrilor.Utils;
using Solrilor.Utils.GDI;

namespace Solrilor.Documentation.GdiGraphics
{
    /// <summary>
    /// Contains methods for Rendering matters. 
    /// </summary>
    public class RenderElements
    {
        #region Methods
        /// <summary>
        /// Gives a Rectangle calculated for rendering sizeable element.
        /// </summary>
        /// <param name="point">Point of element.</param>
        /// <param name="rectSize">Size of rectangle.</param>
        /// <returns>Rectangle that later can be used for rendering sizeable elements.</returns>
        public static RectangleF GetSizeableRect(PointF point, float rectSize)
        {
            // The rectangle is centred on the point: with point (10, 20) and rectSize 6 it spans x
            // 7..13 and y 17..23, so a handle sits evenly over the corner it marks.
            return new RectangleF(point.X - (rectSize / 2), point.Y - (rectSize / 2), rectSize, rectSize);
        }
        /// <summary>
        /// Draws a small white Rectangle on Graphic area.
        /// </summary>
        /// <param name="g">Graphics to draw on.</param>
        /// <param name="rect">Rectangle to draw.</param>
        public static void DrawSizableRectangle(Graphics g, RectangleF rect)
        {
            DrawSizableRectangle(g, rect, Brushes.White);
        }
        /// <summary>
        /// Draws a small Rectangle with specified color on Graphic area.
        /// </summary>
        /// <param name="g">Graphics to draw on.</param>
        /// <param name="rect">Rectangle to draw.</param>
        /// <param name="color">Brush color for filling rectangle.</param>
        public static void DrawSizableRectangle(Graphics g, RectangleF rect, Brush color)
        {
            // Fill comes before the outline so the gray border stays visible on top of the fill
            // colour.
            g.FillRectangle(color, rect);
            // The pen is disposed after each call, so a new gray pen is made for every handle
            // drawn.
            using (Pen pen = new Pen(Color.Gray, 1f))
            {
                g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height);
            }
        }
        #region Distance conversion
        /// <summary>
        /// Converts a Rectangle from Pixels to Millimeters
        /// </summary>
        /// <param name="dpi">Dots per inch</param>
        /// <param name="rect">Rectangle to  convert</param>
        /// <returns>Rectangle in Millimeters</returns>
        public static Rectangle RectToMillimeters(float dpi, Rectangle rect)
        {
            // The int cast truncates toward zero after conversion, so fractional millimetres are
            // dropped rather than rounded.
            int x = (int)GraphicsHelper.PixeltoMM(dpi, rect.X);
            int y = (int)GraphicsHelper.PixeltoMM(dpi, rect.Y);
            int width = (int)GraphicsHelper.PixeltoMM(dpi, rect.Width);
            int height = (int)GraphicsHelper.PixeltoMM(dpi, rect.Height);
            return new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Converts a Rectangle from Pixels to Millimeters
        /// </summary>
        /// <param name="dpi">Dots per inch</param>
        /// <param name="rect">Rectangle to  convert</param>
        /// <returns>Rectangle in Millimeters</returns>
        public static RectangleF RectToMillimeters(float dpi, RectangleF rect)
        {
            // Unlike the Rectangle overload, this keeps fractional millimetres.
            float x = GraphicsHelper.PixeltoMM(dpi, rect.X);
            float y = GraphicsHelper.PixeltoMM(dpi, rect.Y);
            float width = GraphicsHelper.PixeltoMM(dpi, rect.Width);
            float height = GraphicsHelper.PixeltoMM(dpi, rect.Height);
            return new RectangleF(x, y, width, height);
        }

        /// <summary>
        /// Converts a Point from Pixels to Millimeters
        /// </summary>
        /// <param name="dpi">Dots per inch</param>
        /// <param name="point">Point to  convert</param>
        /// <returns>Point in Millimeters</returns>
        public static Point PointToMillimeters(float dpi, Point point)
        {
            // Truncates each coordinate after conversion, the same as the Rectangle overload.
            int x = (int)GraphicsHelper.PixeltoMM(dpi, point.X);
            int y = (int)GraphicsHelper.PixeltoMM(dpi, point.Y);
            return new Point(x, y);
        }


        /// <summary>
        /// Converts a Point from Pixels to Millimeters
        /// </summary>
        /// <param name="dpi">Dots per inch</param>
        /// <param name="point">Point to  convert</param>
        /// <returns>Point in Millimeters</returns>
        public static PointF PointToMillimeters(float dpi, PointF point)
        {
            float x = GraphicsHelper.PixeltoMM(dpi, point.X);
            float y = GraphicsHelper.PixeltoMM(dpi, point.Y);
            return new PointF(x, y);
        }
        #endregion
        /// <summary>
        /// Draws specified grids on Graphics
        /// </summary>
        /// <param name="grfx">Graphics to be drawn on.</param>
        /// <param name="clientRectangle">Rectangle to create grids on</param>
        /// <param name="gridWidth">The width beetween each grids</param>
        /// <param name="drawFullGrid">Set true to draw full grid lines. Set false to Draw grids with points</param>
        public static void DrawGrid(Graphics grfx, Rectangle clientRectangle, float gridWidth, bool drawFullGrid)
        {
            float offsetY = 0f;
            float offsetX = 0f;

            // Any page unit other than Pixel is treated as millimetres, so the line thickness
            // below is converted into that unit.
            Unit pageUnit = grfx.PageUnit == GraphicsUnit.Pixel ? Unit.Pixel : Unit.Mmilimeter;
            UnitScalar lineThicknessInPixel = new UnitScalar(0.25f, Unit.Pixel);
            // The thickness is fixed at a quarter pixel at 96 dpi, whatever the device resolution,
            // and is expressed in the current page unit.
            float lineThicknessInWindowUnit = lineThicknessInPixel.Convert(96f, pageUnit);
                        
            if (drawFullGrid)
            {
                using (Pen pen = new Pen(Color.LightGray, lineThicknessInWindowUnit))
                {
                    // Lines start at offset 0 and stop before the width is reached, so no line is
                    // drawn on the far edge. The loop only ends if gridWidth is positive; zero or
                    // a negative value never advances the offset.
                    while (offsetX < clientRectangle.Width)
                    {
                        grfx.DrawLine(pen, offsetX, 0f, offsetX, clientRectangle.Height);

                        offsetX += gridWidth;
                    }

                    while (offsetY < clientRectangle.Height)
                    {
                        grfx.DrawLine(pen, 0f, offsetY, clientRectangle.Width, offsetY);
                        offsetY += gridWidth;
                    }
                }
            }
            else
            {
                // Dot mode walks the grid row by row, and offsetX is reset after each row so every
                // row starts again at the left edge.
                while (offsetY < clientRectangle.Height)
                {
                    while (offsetX < clientRectangle.Width)
                    {
                        // Each dot is a 1 by 1 square in the current page unit, so it is larger
                        // under a millimetre page unit than under pixels.
                        grfx.FillRectangle(Brushes.Black, offsetX, offsetY, 1f, 1f);
                        offsetX += gridWidth;
                    }

                    offsetY += gridWidth;
                    offsetX = 0;
                }
            }
        }
        #endregion

        #region Fields
        /// <summary>
        /// Brush color to describe selected element.
        /// </summary>
        public static readonly Brush SelectedBrush = Brushes.Red;
        /// <summary>
        /// Brush color to describe a sizable element default color.
        /// </summary>
        public static readonly Brush DefaultSizeableBrush = Brushes.White;
        #endregion
    }
}
