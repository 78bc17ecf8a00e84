/*
 * Draws an image from an ImageMedia as a single-column element of a visual line. Width and height
 * are the image's pixel size times the element's ZoomFactor. Both fall back to zero when the media
 * holds no object, and Render draws nothing in that case. Clicks and caret positions snap to the
 * element's start or end column, depending on which half is hit.
 */
using System.Drawing;

using ICSharpCode.AvalonEdit.Document;

using Solrilor.Interfaces.Gdi;
using Solrilor.Utils;
using Solrilor.Utils.Events;
using Solrilor.Utils.GDI;

namespace Solrilor.TextEditor.Elements
{
    public class VisualImageElement : VisualDocumentElement
    {
        #region Constructors

#pragma warning disable 419,1587

        /// <summary>
        /// Creates an element that shows an image.
        /// </summary>
        /// <param name="visualLine"></param>
        /// <param name="documentLength">Length of the image element in the document.(Which is needed to calculate the next text offset)</param>
        /// <param name="visualColumn"></param>
        /// <param name="media"></param>
#pragma warning restore 419,1587

        public VisualImageElement(VisualDocumentLine visualLine, int documentLength, int visualColumn, ImageMedia media)
            : base(visualLine, documentLength, visualColumn, 1)
        {
            // The base call fixes the visual length at one column, while documentLength keeps the
            // element's real span in the text.
            _media = media;
        }

        #endregion Constructors


        #region Fields

        private ImageMedia _media;

        #endregion Fields


        #region Properties

        public override float Height
        {
            get
            {
                if (this.Image != null)
                {
                    // For example, a 200-pixel-tall image at ZoomFactor 1.5 takes up 300.
                    return Image.Height * this.ZoomFactor;
                }
                return 0;
            }
        }

        public override float Width
        {
            get
            {
                if (this.Image != null)
                {
                    return Image.Width * this.ZoomFactor;
                }
                return 0;
            }
        }

        public Image Image
        {
            get
            {
                object o = this.ImageMedia.Media;
                // The cast throws InvalidCastException if Media holds an object that isn't an
                // Image.
                if (o != null) return (Image)o;
                return null;
            }
        }

        public ImageMedia ImageMedia
        {
            get { return _media; }
        }
        
        #endregion Properties


        #region Methods

        public override void Dispose()
        { }

        public override void Render(GdiDrawingContext ctx, Unit unit)
        {
            Graphics g = ctx.Graphics;
            if (Image != null)
            {
                g.DrawImage(Image, this.Left, this.VisualLine.Top, this.Width, this.Height);
            }
        }

        public override int GetVisualColumn(PointF point)
        {
            // Points left of the midpoint map to the start column and all others to
            // VisualColumnEnd. For example, Left 10 and Width 40 give a middle of 30, so X 25
            // returns VisualColumn.
            float middle = this.Left + this.Width / 2;
            if (point.X < middle)
            {
                return this.VisualColumn;
            }
            else
            {
                return VisualColumnEnd;
            }
        }

        /// <summary>
        /// Gets the height from visual column. This assumes that the visual line is split in only two.
        /// </summary>
        /// <param name="visualColumn">The visual column.</param>
        /// <returns></returns>
        public override PointF GetVisualPositionFromVisualColumn(int visualColumn)
        {
            PointF position;
            // Only the start column gives the left edge; any other column is placed after the
            // image.
            if (visualColumn == this.VisualColumn)
            {
                position = new PointF(this.Left, this.VisualLine.Top);
            }
            else
            {
                position = new PointF(this.Right, this.VisualLine.Top);
            }
            return position;
        }

        public override float GetVisualHeightFromVisualColumn(int visualColumn)
        {
            // The full image height applies whatever the column.
            return Height;
        }

        #endregion Methods
    }
}
