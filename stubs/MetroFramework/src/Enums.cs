// Stand-in for MetroFramework's style enums: the values the Metro startup page sets.
namespace MetroFramework
{
    public enum MetroLabelWeight
    {
        Light,
        Regular,
        Bold
    }

    public enum MetroLabelSize
    {
        Small,
        Medium,
        Tall
    }

    public enum MetroTileTextSize
    {
        Small,
        Medium,
        Tall
    }

    public enum MetroColorStyle
    {
        Silver
    }

    public enum MetroThemeStyle
    {
        Light
    }
}
