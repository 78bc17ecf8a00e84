// Stand-in for DotNetMagic's control enums. SoftWhite is 8 and MultiDocument 0, as the designer
// code casts them.
namespace Crownwood.DotNetMagic.Controls
{
    /// <summary>The colour scheme of Office-like tabs.</summary>
    public enum OfficeStyle
    {
        OfficeMix = 0,
        Office2007Cyan = 1,
        SoftWhite = 8
    }

    /// <summary>Where a tab control shows its tabs: MultiDocument shows them on top.</summary>
    public enum VisualAppearance
    {
        MultiDocument = 0
    }

    /// <summary>Which leaves of tabbed groups show their tab headers.</summary>
    public enum DisplayTabModes
    {
        ShowAll
    }

    /// <summary>How a sequence lines up its children: Horizontal is left to right.</summary>
    public enum LayoutDirection
    {
        Horizontal,
        Vertical
    }
}
