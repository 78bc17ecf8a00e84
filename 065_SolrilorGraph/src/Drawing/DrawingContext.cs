/*
 * Holds the graphics surface and print state for one drawing pass, and decides whether output
 * counts as printer output. The constructors set the surface and optional print arguments, and one
 * of them can force the printer flag when there are no print arguments. Zoom and snapshot settings
 * travel with it for drawing code to read.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;

namespace Solrilor.Graph.Drawing
{
    public class DrawingContext
    {
        public Graphics graphics;
        public SizeF? OriginalSize = null;
        public SizeF? PrintSize = null;
        public PrintPageEventArgs printArgs = null;
       
        /// <summary>
        /// This is used when we're trying to get the size of a symbol in a drawing. In this case we don't
        /// have a graphics reference.
        /// </summary>
        private bool? isPrinting = null;

        public DrawingContext(Graphics graphics, PrintPageEventArgs printArgs)
        {
            this.graphics = graphics;
            this.printArgs = printArgs;
        }

        public DrawingContext(Graphics graphics)
        {
            this.graphics = graphics;
            this.printArgs = null;
        }

        public DrawingContext(Graphics graphics, bool FakePrinting) : this(graphics)
        {
            this.isPrinting = FakePrinting;
        }

        public DrawingContext(PrintPageEventArgs printArgs)
        {
            this.graphics = printArgs.Graphics;
            this.printArgs = printArgs;
        }

        public bool IsSnapshot { get; set; }

        private float _zoomFactor = 1f;
        public float ZoomFactor { get { return this._zoomFactor; } set { this._zoomFactor = value; } }
        /// <summary>
        /// Only factors below 1 count, so a factor of 1 or more is not zooming.
        /// </summary>
        public bool IsZooming { get { return ZoomFactor < 1f; } }

        public bool IsPrinter
        {
            get
            {
                // A forced flag from the faking constructor wins; otherwise printer mode depends
                // on whether print arguments exist.
                return isPrinting != null ? isPrinting.Value : (printArgs != null);
            }
        }

        public DrawingContext Copy()
        {
            // The copy keeps only graphics and print arguments, so the forced flag, zoom factor
            // and snapshot setting go back to their defaults.
            return new DrawingContext(this.graphics, this.printArgs);
        }

        public SizeF MeasureDisplayStringWidth(string text, Font font)
        {
            StringFormat format = new StringFormat();
            RectangleF rect = new RectangleF(0, 0, 1000, 1000);
            CharacterRange[] ranges ={ new CharacterRange(0, text.Length) };
            Region[] regions = new Region[1];

            format.SetMeasurableCharacterRanges(ranges);

            regions = graphics.MeasureCharacterRanges(text, font, rect, format);
            rect = regions[0].GetBounds(graphics);

            // The bounds cover the whole string inside a 1000 by 1000 box, and the far edges are
            // padded: a right edge of 40 and a bottom of 12 give 41 by 12.5.
            return new SizeF(rect.Right + 1f, rect.Bottom + 0.5f);
        }
    }
}
