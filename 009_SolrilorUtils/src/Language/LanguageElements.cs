using System.Collections.Generic;
using System.Drawing;

namespace Solrilor.Utils.Language
{
	/// <summary>
	/// A piece of a line of simple text: a TextElement or an ImageElement.
	/// </summary>
	public abstract class LanguageElement
	{
	}

	public class TextElement : LanguageElement
	{
		public TextElement(string text)
		{
			Text = text;
		}

		public string Text { get; private set; }
	}

	/// <summary>
	/// An image written as &lt;img src="path" width="80" height="55"&gt;; width and height are
	/// pixels, 0 means the image's own size.
	/// </summary>
	public class ImageElement : LanguageElement
	{
		public ImageElement(string filepath, int width, int height)
		{
			Filepath = filepath;
			Width = width;
			Height = height;
		}

		public string Filepath { get; private set; }

		public int Width { get; private set; }

		public int Height { get; private set; }
	}

	/// <summary>
	/// One line of simple text.
	/// </summary>
	public class LineElement
	{
		private readonly List<LanguageElement> _elements = new List<LanguageElement>();

		public List<LanguageElement> Elements
		{
			get { return _elements; }
		}
	}

	/// <summary>
	/// An element placed by LanguageEngine.CalculateBoxBounds, in the units of the Graphics used.
	/// </summary>
	public class GdiElement
	{
		public GdiElement(LanguageElement element, RectangleF bounds)
		{
			Element = element;
			Bounds = bounds;
		}

		public LanguageElement Element { get; private set; }

		public RectangleF Bounds { get; set; }
	}
}
