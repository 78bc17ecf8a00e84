// Stand-in for WPF's colours, brushes, pens, geometry, fonts and drawing (PresentationCore; WPF does
// not exist under Mono): values that keep what they are made of; nothing is drawn.
using System;
using System.Globalization;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public static Color FromRgb(byte r, byte g, byte b)
        {
            return FromArgb(255, r, g, b);
        }
    }

    public static class Colors
    {
        public static Color Black => Color.FromRgb(0, 0, 0);

    }

    public abstract class Brush
    {
        public void Freeze()
        {
        }
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public static class Brushes
    {
        public static SolidColorBrush Black => new SolidColorBrush(Colors.Black);

    }

    public sealed class Pen
    {
        public Pen(Brush brush, double thickness)
        {
            Brush = brush;
            Thickness = thickness;
        }

        public Brush Brush { get; set; }

        public double Thickness { get; set; }

        public void Freeze()
        {
        }
    }

    public abstract class Geometry
    {
        public virtual Rect Bounds => Rect.Empty;
    }

    public abstract class ImageSource
    {
        public abstract double Width { get; }

        public abstract double Height { get; }
    }

    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; }
    }

    public class Typeface
    {
        public Typeface(FontFamily fontFamily, FontStyle style, FontWeight weight, FontStretch stretch)
        {
            FontFamily = fontFamily;
        }

        public FontFamily FontFamily { get; }
    }

    /// <summary>A text with its font; its size is not measured.</summary>
    public class FormattedText
    {
        public FormattedText(string textToFormat, CultureInfo culture, FlowDirection flowDirection, Typeface typeface, double emSize, Brush foreground)
        {
            Text = textToFormat;
        }

        public string Text { get; }

        public double Width => 0;
    }

    /// <summary>Drawing instructions; no surface to draw on.</summary>
    public abstract class DrawingContext : IDisposable
    {
        public abstract void DrawRectangle(Brush brush, Pen pen, Rect rectangle);

        public abstract void DrawGeometry(Brush brush, Pen pen, Geometry geometry);

        public abstract void DrawImage(ImageSource imageSource, Rect rectangle);

        public abstract void DrawLine(Pen pen, Point point0, Point point1);

        public abstract void DrawText(FormattedText formattedText, Point origin);

        public abstract void Close();

        public void Dispose()
        {
            Close();
        }
    }
}

namespace System.Windows
{
    public struct FontStyle
    {
    }

    public struct FontWeight
    {
    }

    public struct FontStretch
    {
    }
}
