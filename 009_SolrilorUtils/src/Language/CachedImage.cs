using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace Solrilor.Utils.Language
{
	/// <summary>
	/// The image of an ImageElement, read once from Filepath. A file that is missing or no image
	/// gives no image.
	/// </summary>
	public class CachedImage
	{
		private Image _image;
		private bool _loaded;

		public CachedImage(ImageElement element)
		{
			Element = element;
		}

		public ImageElement Element { get; private set; }

		public virtual string Filepath
		{
			get { return Element.Filepath; }
		}

		public Image Image
		{
			get
			{
				if (!_loaded)
				{
					_loaded = true;
					try
					{
						// A copy, so the file is not kept locked.
						using (Image fileImage = Image.FromFile(Filepath))
							_image = new Bitmap(fileImage);
					}
					catch (IOException) { }
					catch (System.OutOfMemoryException) { }
					catch (System.ArgumentException) { }
				}
				return _image;
			}
		}
	}

	/// <summary>
	/// The cached images of a text, found by their file path and size.
	/// </summary>
	public class CacheList : List<CachedImage>
	{
		/// <summary>
		/// The cached image of an element equal to this one; one is added when there is none.
		/// </summary>
		public CachedImage Get(ImageElement element)
		{
			CachedImage cached = Find(c => c.Element == element) ??
				Find(c => c.Element.Filepath == element.Filepath && c.Element.Width == element.Width && c.Element.Height == element.Height);
			if (cached == null)
			{
				cached = new CachedImage(element);
				Add(cached);
			}
			return cached;
		}
	}
}
