using System.Runtime.InteropServices;

namespace Solrilor.Utils.Miscellaneous
{
    /// <summary>
    /// The user32 WINDOWPLACEMENT structure (Get/SetWindowPlacement). Its fields are public so that
    /// a placement can be stored in layout files.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT
    {
        public uint length;
        public uint flags;
        public uint showCmd;
        public POINT ptMinPosition;
        public POINT ptMaxPosition;
        public RECT rcNormalPosition;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
