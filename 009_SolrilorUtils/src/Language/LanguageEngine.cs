using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace Solrilor.Utils.Language
{
	/// <summary>
	/// Simple text: lines of plain text with images written as
	/// &lt;img src="path" width="80" height="55"&gt;. Parses it, lays it out from a top-left
	/// point and draws it.
	/// </summary>
	public static class LanguageEngine
	{
		private static readonly StringFormat _format = CreateFormat();

		private static StringFormat CreateFormat()
		{
			StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone();
			format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
			return format;
		}

		public static List<LineElement> ParseSimpleText(string text)
		{
			List<LineElement> lines = new List<LineElement>();
			if (string.IsNullOrEmpty(text))
				return lines;
			foreach (string lineText in text.Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None))
			{
				LineElement line = new LineElement();
				int pos = 0;
				foreach (Match m in RegexPatterns.TextImage.Matches(lineText))
				{
					if (m.Index > pos)
						line.Elements.Add(new TextElement(lineText.Substring(pos, m.Index - pos)));
					line.Elements.Add(new ImageElement(m.Groups["filepath"].Value, ParseSize(m.Groups["width"].Value), ParseSize(m.Groups["height"].Value)));
					pos = m.Index + m.Length;
				}
				if (pos < lineText.Length)
					line.Elements.Add(new TextElement(lineText.Substring(pos)));
				lines.Add(line);
			}
			return lines;
		}

		private static int ParseSize(string text)
		{
			int size;
			return int.TryParse(text, out size) ? size : 0;
		}

		public static List<T> GetAllElements<T>(List<LineElement> lines)
		{
			return lines.SelectMany(l => l.Elements).OfType<T>().ToList();
		}

		/// <summary>
		/// Places the lines below each other from (x, y), the elements of a line side by side on a
		/// common bottom, and returns the box around them.
		/// </summary>
		public static RectangleF CalculateBoxBounds(Graphics g, float x, float y, Font font, List<LineElement> lines, CacheList cache, out List<GdiElement> gdiElements)
		{
			gdiElements = new List<GdiElement>();
			float width = 0, top = y;
			float fontHeight = font.GetHeight(g);
			foreach (LineElement line in lines)
			{
				List<SizeF> sizes = line.Elements.Select(e => GetSize(g, font, cache, e)).ToList();
				float lineHeight = Math.Max(fontHeight, sizes.Count > 0 ? sizes.Max(s => s.Height) : 0);
				float left = x;
				for (int i = 0; i < sizes.Count; i++)
				{
					gdiElements.Add(new GdiElement(line.Elements[i], new RectangleF(left, top + lineHeight - sizes[i].Height, sizes[i].Width, sizes[i].Height)));
					left += sizes[i].Width;
				}
				width = Math.Max(width, left - x);
				top += lineHeight;
			}
			return new RectangleF(x, y, width, top - y);
		}

		private static SizeF GetSize(Graphics g, Font font, CacheList cache, LanguageElement element)
		{
			TextElement text = element as TextElement;
			if (text != null)
				return g.MeasureString(text.Text, font, PointF.Empty, _format);
			ImageElement image = (ImageElement)element;
			Image picture = cache.Get(image).Image;
			float w = image.Width > 0 ? image.Width : picture != null ? picture.Width : 0;
			float h = image.Height > 0 ? image.Height : picture != null ? picture.Height : 0;
			float scale = PageUnitsPerPixel(g);
			return new SizeF(w * scale, h * scale);
		}

		/// <summary>
		/// Image pixels are taken as 1/96 inch, so images keep their size on screen and paper.
		/// </summary>
		private static float PageUnitsPerPixel(Graphics g)
		{
			float inch;
			switch (g.PageUnit)
			{
				case GraphicsUnit.Millimeter: inch = 25.4f; break;
				case GraphicsUnit.Inch: inch = 1f; break;
				case GraphicsUnit.Point: inch = 72f; break;
				case GraphicsUnit.Document: inch = 300f; break;
				default: inch = g.DpiX; break;
			}
			return inch / 96f / g.PageScale;
		}

		/// <summary>
		/// Moves placed elements back by (x, y), the way the box they were placed in was moved.
		/// </summary>
		public static void OffsetCorrection(float x, float y, List<GdiElement> gdiElements)
		{
			foreach (GdiElement element in gdiElements)
			{
				RectangleF bounds = element.Bounds;
				bounds.Offset(-x, -y);
				element.Bounds = bounds;
			}
		}

		public static void DrawElements(Graphics g, Font font, Brush brush, CacheList cache, List<GdiElement> gdiElements)
		{
			foreach (GdiElement element in gdiElements)
			{
				TextElement text = element.Element as TextElement;
				if (text != null)
				{
					g.DrawString(text.Text, font, brush, element.Bounds.Location, _format);
				}
				else
				{
					Image picture = cache.Get((ImageElement)element.Element).Image;
					if (picture != null)
						g.DrawImage(picture, element.Bounds);
				}
			}
		}
	}
}
