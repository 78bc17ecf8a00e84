/*
 * A picture box that shows one image on a design page at the snapping zoom factor. The image is
 * either fitted with its aspect ratio kept and centered, or stretched to fill the bounds; when no
 * image is loaded, centered placeholder text is drawn instead. Images arrive through the
 * CurrentFilepath setter, which the double-click file dialog feeds, or directly as an in-memory
 * Image. GetPageDescription and SetPageDescription convert to and from ImageElementDescription. A
 * file-backed image stores only its path, an in-memory image stores its encoded bytes and the
 * format GUID, and both store the aspect-ratio flag. The element disposes any image it replaces.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using Solrilor.Documentation.Design;
using System.Xml.Serialization;
using Solrilor.Utils;

using Solrilor.Interfaces.Gdi;

namespace Solrilor.Documentation.Elements
{
    #region Page Image Object 

    public class ImageElement : PictureBox, IControlDrawing
    {
        Snapping _snapping;

        Image _currentImage;
        string _currentFilepath;

        bool _aspectRatio = true;

        /// <summary>
        /// The element starts with zero size, so whoever places it must size it. The zoom factor is
        /// read from the snapping object on every paint.
        /// </summary>
        public ImageElement(Snapping snapping)
        {
            _snapping = snapping;

            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.ContainerControl
                            | ControlStyles.UserPaint
                            | ControlStyles.ResizeRedraw
                            | ControlStyles.SupportsTransparentBackColor
                            | ControlStyles.AllPaintingInWmPaint
                            | ControlStyles.OptimizedDoubleBuffer, true);

            this.Width = 0;
            this.Height = 0;

            this.DoubleClick += new EventHandler(ImageElement_DoubleClick);
            this.Paint += new PaintEventHandler(ImageElement_Paint);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DoubleClick -= new EventHandler(ImageElement_DoubleClick);
                this.Paint -= new PaintEventHandler(ImageElement_Paint);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ClientRectangle is in screen pixels. Dividing its width and height by the zoom gives the
        /// unzoomed rectangle that DrawOn scales back up. For example, at zoom 2 a 400x300 client
        /// gives 200x150, which is drawn at 400x300 after ScaleTransform.
        /// </summary>
        private void ImageElement_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;

            float zoomFactor = _snapping.ZoomFactor;

            GdiDrawingContext drawingContext = new GdiDrawingContext(g, zoomFactor, false);
            RectangleF rect = new RectangleF(this.ClientRectangle.X, this.ClientRectangle.Y, 
                                            this.ClientRectangle.Width / zoomFactor, this.ClientRectangle.Height / zoomFactor);
            this.DrawOn(drawingContext, rect);
        }

        /// <summary>
        /// Expects rect in unzoomed units, because the zoom is applied as a transform and the clip
        /// is set after it. Saving and restoring the state leaves the caller's transform and clip
        /// unchanged.
        /// </summary>
        public void DrawOn(GdiDrawingContext context, RectangleF rect)
        {
            Graphics g = context.Graphics;

            GraphicsState oldState = g.Save();
            g.ScaleTransform(context.ZoomFactor, context.ZoomFactor);
            g.SetClip(rect);

            if (_currentImage != null)
            {
                if(this.AspectRatio)
                {
                    int scaleWidth = -1;
                    int scaleHeight = -1;
                    // ScalePicture only ever shrinks, so an image smaller than rect keeps its
                    // native size and is centered.
                    this.ScalePicture(rect, _currentImage, out scaleWidth, out scaleHeight);

                    RectangleF rectCenter = this.CenterRect(scaleWidth, scaleHeight, rect);
                    g.DrawImage(_currentImage, rectCenter);
                }
                else
                {
                    g.DrawImage(_currentImage, rect);
                }
            }
            else
            {
                PointF center = DrawingHelper.GetCenterPoint(rect);
                DrawingHelper.DrawTextCentered(g, ResDocPlugin.NoImage, Control.DefaultFont, Brushes.Black, center);
            }

            g.Restore(oldState);
        }

        private void ImageElement_DoubleClick(object sender, EventArgs e)
        {
            this.ChangeImage();
        }

        /// <summary>
        /// Disposes the image held before this assignment, so an Image handed in here becomes owned
        /// by this element. This setter does not change CurrentFilepath.
        /// </summary>
        public Image CurrentImage
        {
            get { return _currentImage; }
            set
            {
                if (_currentImage != null)
                {
                    _currentImage.Dispose();
                    _currentImage = null;
                }
                _currentImage = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// A null or empty path disposes the current image and returns without a refresh. For a
        /// non-empty path, the old image is disposed only after the new one loads. If loading
        /// throws, the previous image stays in place while the stored path is still updated.
        /// Image.FromFile keeps the file locked while the loaded image is alive.
        /// </summary>
        public string CurrentFilepath
        {
            get { return _currentFilepath; }
            set
            {
                if ((String.IsNullOrEmpty(value)) && _currentImage != null)
                {
                    _currentImage.Dispose();
                    _currentImage = null;
                }
                _currentFilepath = value;
                if (string.IsNullOrEmpty(_currentFilepath))
                {
                    return;
                }
                try
                {
                    Image loadedImage = System.Drawing.Image.FromFile(_currentFilepath);
                    if (_currentImage != null)
                    {
                        _currentImage.Dispose();
                    }
                    _currentImage = loadedImage;
                }
                catch (Exception)
                {
                }
                this.Refresh();
            }
        }

        /// <summary>
        /// FilterIndex is one-based, so 6 preselects "All Images". Cancelling leaves the image
        /// unchanged, but the control is refreshed either way.
        /// </summary>
        public void ChangeImage()
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "JPG Image (*.jpg)|*.jpg|PNG Image (*.png)|*.png|Bitmap (*.bmp)|*.bmp|WMF Image (*.wmf)|*.wmf|Enhanced Metafile (*.emf)|*.emf|All Images|*.jpg;*.png;*.bmp;*.wmf;*.emf";
                dlg.FilterIndex = 6;
                DialogResult result = dlg.ShowDialog();
                if (result == DialogResult.OK)
                {
                    this.CurrentFilepath = dlg.FileName;
                }
            }

            this.Refresh();
        }

        /// <summary>
        /// This is the control's pixel size, which already includes the zoom.
        /// </summary>
        public SizeF CurrentSizeOnScreen
        {
            get
            {
                return (SizeF)this.Size;
            }
        }

        public bool AspectRatio
        {
            get { return _aspectRatio; }
            set {
          
                _aspectRatio = value;
                this.Refresh();
            }
        }

        #region Private methods

        /// <summary>
        /// Centers a box of the given size on the source's center. For example, source
        /// (0,0,200,100) with a size of 80x100 gives (60,0,80,100).
        /// </summary>
        private RectangleF CenterRect(int width, int height, RectangleF source)
        {
            PointF centerPoint = DrawingHelper.GetCenterPoint(source);
            return new RectangleF(centerPoint.X - width / 2.0f, centerPoint.Y - height / 2.0f, width, height);
        }

        /// <summary>
        /// Fits the image inside bounds while keeping its width-to-height ratio. If the image is
        /// too wide, the width is fitted first and the height is capped if still too large;
        /// otherwise, if it is too tall, the height is fitted first. For example, a 400x200 image
        /// (ratio 2) in 100x100 bounds becomes 100x50. A 100x400 image (ratio 0.25) in 200x200
        /// bounds gets its height capped to 200, giving a width of 50. All results are truncated to
        /// int.
        /// </summary>
        private void ScalePicture(RectangleF bounds, Image image, out int scaleWidth, out int scaleHeight)
        {
            float ratio = image.Width / (float)image.Height;

            scaleWidth = image.Width;
            scaleHeight = image.Height;
            if (bounds.Width < image.Width)
            {
                scaleWidth = (int)bounds.Width;
                scaleHeight = (int)(scaleWidth / ratio);
                if (scaleHeight > bounds.Height)
                {
                    scaleHeight = (int)bounds.Height;
                    scaleWidth = (int)(scaleHeight * ratio);
                }
            }
            else if (bounds.Height < image.Height)
            {
                scaleHeight = (int)bounds.Height;
                scaleWidth = (int)(scaleHeight * ratio);
                if (scaleWidth > bounds.Width)
                {
                    scaleWidth = (int)bounds.Width;
                    scaleHeight = (int)(scaleWidth / ratio);
                }
            }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Gets the page description.
        /// </summary>
        /// <returns>The page description.</returns>
        public ImageElementDescription GetPageDescription()
        {
            try
            {
                // Any exception, for example while encoding the in-memory image, makes the method
                // return null rather than a partial description.
                ImageElementDescription result = null;
                if (String.IsNullOrEmpty(_currentFilepath))
                {
                    // image is only stored in memory: save image data
                    ImageFormat imageFormat = null;
                    byte[] data = ImageHelper.ImageToByteArray(this.CurrentImage, out imageFormat);
                    result = new ImageElementDescription(imageFormat, data);
                }
                else
                {
                    result = new ImageElementDescription(_currentFilepath);
                }
                result.AspectRatio = this.AspectRatio;

                return result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sets the page description.
        /// </summary>
        /// <param name="desc">The display description.</param>
        public void SetPageDescription(ImageElementDescription desc)
        {
            try
            {
                // Embedded bytes take precedence over the file path. The CurrentFilepath setter
                // catches its own load errors, so AspectRatio is still applied after a failed file
                // load. Only a failure while decoding the bytes skips it, and that failure is
                // swallowed, leaving the element's earlier state in place.
                if (desc.Data != null)
                {
                    // read data from attribute
                    Image image = ImageHelper.ByteArrayToImage(desc.Data);
                    this.CurrentImage = image;
                }
                else
                {
                    // read data from image file
                    this.CurrentFilepath = desc.Filepath;
                }
                this.AspectRatio = desc.AspectRatio;
            }
            catch (Exception)
            {
            }
        }

        #endregion 

    }

    /// <summary>
    /// Provides a description structure for the image element.
    /// </summary>
    public class ImageElementDescription
    {
        /// <summary>
        /// Allows an empty instance to be created and then filled through the public setters.
        /// </summary>
        public ImageElementDescription()
        {
        }

        public ImageElementDescription(string filepath)
        {
            this.Filepath = filepath;
        }

        /// <summary>
        /// The format is kept as the string form of its GUID. The byte array is stored by
        /// reference.
        /// </summary>
        public ImageElementDescription(ImageFormat imageFormat, byte[] data)
        {
            this.ImageFormat = imageFormat.Guid.ToString();
            this.Data = data;
        }

        string _filepath;
        bool _aspectRatio;
        string _imageFormat;
        byte[] _data;

        public string Filepath
        {
            get { return _filepath; }
            set { _filepath = value; }
        }

        public bool AspectRatio
        {
            get { return _aspectRatio; }
            set { _aspectRatio = value; }
        }

        public string ImageFormat
        {
            get { return _imageFormat; }
            set { _imageFormat = value; }
        }

        public byte[] Data
        {
            get { return _data; }
            set { _data = value; }
        }
    };

    #endregion

}
