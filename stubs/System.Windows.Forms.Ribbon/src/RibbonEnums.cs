// Stand-in for the Ribbon library's enums and paint event args: the values the waveform viewer
// sets in its designer code.
using System.Drawing;

namespace System.Windows.Forms
{
    public enum RibbonOrbStyle
    {
        Office_2013
    }

    public enum RibbonTheme
    {
        Blue_2010
    }

    public enum RibbonButtonStyle
    {
        /// <summary>The whole button raises Click.</summary>
        Normal,
        /// <summary>The button raises Click; its arrow part opens DropDownItems.</summary>
        SplitDropDown
    }

    public enum RibbonArrowDirection
    {
        Down,
        Left
    }

    /// <summary>Paint data of a ribbon element (a tab's content area).</summary>
    public class RibbonElementPaintEventArgs : EventArgs
    {
        public RibbonElementPaintEventArgs(Graphics graphics)
        {
            Graphics = graphics;
        }

        public Graphics Graphics { get; private set; }
    }
}
