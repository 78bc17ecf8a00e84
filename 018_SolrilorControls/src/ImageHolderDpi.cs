using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;

namespace Solrilor.Controls
{
	/// <summary>
	/// ImageHolderDpi works identical to <see cref="PictureHolder"/> but you can provide more images for different DPI.
	/// <see cref="ImageDpiCollection"/> is used for holding such images.
	/// </summary>
	public class ImageHolderDpi : Control
	{
		/// <summary>
		/// The DPI the images were designed for.
		/// The actual dpi of the images are specified in the ImageCollection (as <see cref="ImageDpiDescription"/>s).
		/// </summary>
		[Browsable(true)]
		[DefaultValue(96f)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public float ImageDpi { get; set; } = 96;

		private ImageDpiCollection _imageCollection;

		public ImageHolderDpi()
		{
			this.ImageCollection = new ImageDpiCollection();
		}

		[Browsable(true)]
		[DefaultValue(null)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public Image Image { get; set; }

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ImageDpiCollection ImageCollection {
			get => _imageCollection;
			set {
				// Unhook the old collection first so a replaced collection no longer triggers
				// repaints of this control.
				if (_imageCollection != null)
					_imageCollection.ListChanged -= _imageCollection_ListChanged;
				_imageCollection = value;
				if (_imageCollection != null)
					_imageCollection.ListChanged += _imageCollection_ListChanged;
			}
		}

		private void _imageCollection_ListChanged(object sender, ListChangedEventArgs<ImageDpiDescription> e)
		{
			// Any change to the image list repaints the control at once.
			this.Refresh();
		}

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.ImageCollection.Dispose();
				// Setting null through the property also unhooks ListChanged.
				this.ImageCollection = null;
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Painting

		protected override void OnPaint(PaintEventArgs pevent)
		{
			Graphics g = pevent.Graphics;
			// The centered image may not cover the whole client area, so the background is cleared
			// first.
			g.Clear(this.BackColor);

			var imageDpi = this.ImageDpi;

			// The out parameter overwrites imageDpi with the value the collection reports, whether
			// or not it found an image.
			var img = this.ImageCollection.FindNearestDpiImage(out imageDpi);
			if (img == null && this.Image != null)
			{
				img = this.Image;
				imageDpi = this.ImageDpi;
			}

			if (img != null)
			{
				var imgSize = DIP.ToPixels(img.Width, img.Height, imageDpi);
				var resizedImg = ImageHelper.ResizeImage(img, imgSize.Width, imgSize.Height);
				img = resizedImg;

				if (!this.Enabled)
					img = ImageHelper.CreateDisabledImage(img);

				var cr = ClientRectangle;
				// The image is centered using the same pixel size it was resized to.
				RectangleF alignedPosition = DrawingHelper.AlignBounds(
					new RectangleF(cr.X, cr.Y, cr.Width, cr.Height),
					new RectangleF(0, 0, imgSize.Width, imgSize.Height),
					ContentAlignment.MiddleCenter);

				DrawingHelper.DrawImageUnscaled(g, img, alignedPosition);

				// The greyed and resized copies were made only for this paint, so they are released once drawn.
				if (!this.Enabled)
					img.Dispose();
				resizedImg.Dispose();
			}
		}

		#endregion
	}
}
