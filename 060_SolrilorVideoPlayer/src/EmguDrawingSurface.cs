/*
 * Shows an Emgu Mat in a WinForms control, scaled to fit the client area with its aspect ratio
 * kept and centred. Setting Image disposes the previous Mat and repaints. OnPaint draws a resized
 * copy of the frame. OnPaintBackground fills with BackColor and a fitted BackgroundImage only
 * while no frame is set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

using Solrilor.Utils;


namespace Solrilor.VideoPlayer {
    public class EmguDrawingSurface : Control {
        private Emgu.CV.Mat _image = null;

        public EmguDrawingSurface() {
            // Paints into an off-screen buffer so frequent frame updates do not flicker.
            DoubleBuffered = true;
        }

        public Emgu.CV.Mat Image {
            get {
                return _image;
            }
            set {
                if (_image != null) {
                    _image.Dispose();
                    _image = null;
                }

                _image = value;

                Invalidate();
            }
        }


        protected override void OnPaintBackground(PaintEventArgs pevent) {
            try {
                // Once a frame is set, OnPaint covers the area, so the background is painted only
                // while Image is null.
                if (Image == null) {
                    var g = pevent.Graphics;
                    var cliprect = (RectangleF)(pevent.ClipRectangle);

                    g.Clear(BackColor);

                    if (BackgroundImage != null) {
                        var dest = ResizeAndCenterImageToBounds(cliprect, BackgroundImage.Width, BackgroundImage.Height);
                        var scaleImage = ImageHelper.ResizeImage(BackgroundImage, dest.Width, dest.Height);
                        DrawingHelper.DrawImageUnscaled(g, scaleImage, dest);
                        scaleImage.Dispose();
                    }
                }
            }
            catch (Exception) {
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            var g = e.Graphics;

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;

            // The full client area, not the clip rectangle, is used so the fitted rectangle stays
            // the same when only part of the control is invalidated.
            var cliprect = (RectangleF)(ClientRectangle);

            try {
                if (Image != null) {
                    var dest = ResizeAndCenterImageToBounds(cliprect, Image.Width, Image.Height);

                    var image = new Image<Bgr, byte>(Image.Bitmap);
                    var imageRs = image.Resize((int)dest.Width, (int)dest.Height, Inter.Nearest);

                    DrawingHelper.DrawImageUnscaled(g, imageRs.Bitmap, dest);

                    image.Dispose();
                    imageRs.Dispose();
                }
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Uses the smaller of the two ratios so the image fits both dimensions. Example: bounds
        /// 400x300 and a 1920x1080 image give ratios 0.208 and 0.278, so the scale is 0.208 and the
        /// size is 400x225, which AlignBounds then positions with MiddleCenter.
        /// </summary>
        public RectangleF ResizeAndCenterImageToBounds(RectangleF bounds, float imageWidth, float imageHeight) {
            float resizeRatioWidth = bounds.Width / imageWidth;
            float resizeRatioHeight = bounds.Height / imageHeight;
            float scale = (resizeRatioWidth < resizeRatioHeight) ? resizeRatioWidth : resizeRatioHeight;
            float width = imageWidth * scale;
            float height = imageHeight * scale;

            // A zero size, as from empty bounds, becomes 1 so the resize step is never given a
            // zero dimension.
            width = (width == 0) ? 1 : width;
            height = (height == 0) ? 1 : height;

            var newBounds = new RectangleF(0, 0, width, height);
            return DrawingHelper.AlignBounds(bounds, newBounds, ContentAlignment.MiddleCenter);
        }
    }
}
