// Stand-in for AvalonEdit's TextFormatterFactory (AvalonEdit is not served): formatted text for an
// element, in the element's flow direction.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ICSharpCode.AvalonEdit.Utils
{
    public static class TextFormatterFactory
    {
        public static FormattedText CreateFormattedText(FrameworkElement element, string text, Typeface typeface, double? emSize, Brush foreground)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, element.FlowDirection, typeface,
                emSize ?? (double)element.GetValue(TextBlock.FontSizeProperty), foreground);
        }
    }
}
