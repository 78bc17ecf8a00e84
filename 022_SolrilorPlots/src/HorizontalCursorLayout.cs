using System.Drawing.Drawing2D;
using Solrilor.Utils;

namespace Solrilor.Plots
{
    /// <summary>
    /// Appearance and position of a horizontal cursor as a view description stores it. A cursor
    /// locked on screen stores its screen place in position, any other its value.
    /// </summary>
    public class HorizontalCursorLayout
    {
        public int color;
        public float lineWidth;
        public string name;
        public DashStyle shape;
        public bool isLockedOnScreen;
        public double position;
        public NumberFormattingMode NumberFormat;
        public int NumberOfDigits;
        public bool ShowUnit;
        public FontDescription font;
        public bool MeasureIndicatorEnabled;
    }
}
