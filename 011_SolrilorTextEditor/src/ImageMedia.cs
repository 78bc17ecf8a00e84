/*
 * Image media held through a weak reference, so the image can be garbage-collected while this
 * element still exists. When the target is gone, the image is looked up by Id in the owning
 * Document and cached again.
 */
using System;
using System.Drawing;

namespace Solrilor.TextEditor
{
    public class ImageMedia : AbstractMedia
    {
        WeakReference<Image> _image;

        public ImageMedia(Image image)
        {
            _image = new WeakReference<Image>(image);
        }

        public override object Media
        {
            get
            {
                Image image = null;
                if (_image.TryGetTarget(out image))
                {
                    return image;
                }

                // Document must be set by this point, since the constructor does not assign it; a
                // found element is cast to Image.
                object obj = this.Document.FindElement(this.Id);
                if (obj != null)
                {
                    image = (Image)obj;
                    _image.SetTarget(image);
                }
                return image;
            }
            // Assignments are ignored; the image only comes from the constructor or the document
            // lookup.
            set
            {
            }
        }
    }
}
