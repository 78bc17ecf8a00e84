/*
 * Defines the text, font, color and border settings of a text item; ITextNumberFormatting adds a
 * unit flag, a number format and a digit count for the numbers in that text.
 */
using Solrilor.DataSources;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;
using System.Drawing;


namespace Solrilor.Plots
{
    public interface ITextProperties
    {
        Color TextColor { get; set; }
        bool IsBackgroundTransparent { get; }
        Color BackgroundColor { get; set; }
        BorderType BorderType { get; set; }
        Color BorderColor { get; set; }
        float BorderThickness { get; set; }
        FontDescription FontDescription { get; set; }

        string Text { get; set; }
        string ReplaceText { get; set; }
    }

    public interface ITextNumberFormatting : ITextProperties 
    {
        bool ShowUnit { get; set; }
        NumberFormattingMode NumberFormat { get; set; }
        int NumberOfDigits { get; set; }
    }

}
